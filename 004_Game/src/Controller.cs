/*
 * An empty IController marker and an abstract generic singleton base that carries it.
 */
using UnityEngine;

public abstract class ControllerSingletonAbstract<T> : SingletonMonoBehaviour<T>, IController where T : ControllerSingletonAbstract<T>
{
}

public interface IController
{
}
