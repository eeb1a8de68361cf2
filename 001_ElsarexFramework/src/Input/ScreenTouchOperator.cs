/*
 * Defines touch phase values and an interface that reports whether screen touch data is available
 * and returns it.
 */
using UnityEngine;

namespace Elsarex.Framework.Input{

    public enum ScreenTouchPhase
    {
        None,
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public interface IScreenTouchOperator
    {
        bool InputDataAvalible();

        ScreenTouchData GetInputData();
    }

}
