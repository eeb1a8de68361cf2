/*
 * Marker attribute for classes that carries no data and is not inherited by subclasses.
 */
using System;

namespace Local
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BaseInfoAttribute : Attribute
    {
    }
}
