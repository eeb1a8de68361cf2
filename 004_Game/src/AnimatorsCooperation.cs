/*
 * Lets one animator's state drive parameters on a second animator. Each Event fires on state
 * enter, on state exit, or when normalized time passes a point, and then sets its Parameters
 * (bool, int, float or trigger) on AnotherAnimator. AnimatorsCooperationHelper assigns
 * AnotherAnimator to behaviours whose Tag matches. The sended flag makes each Event fire at most
 * once per entry, or once per loop iteration when Loop is set. While AnotherAnimator is null,
 * nothing is sent and nothing is marked as sent.
 */
using System;
using UnityEngine;

public sealed class AnimatorsCooperation : StateMachineBehaviour
{
    public enum EventType
    {
        Enter,
        Exit,
        Time
    }

    [Serializable]
    public sealed class Parameter
    {
        [SerializeField]
        private bool boolValue;
        [SerializeField]
        private int intValue;
        [SerializeField]
        private float floatValue;
        [SerializeField]
        private string anotherParameter = string.Empty;
        [SerializeField]
        private AnimatorControllerParameterType parameterType = AnimatorControllerParameterType.Trigger;

        public AnimatorControllerParameterType ParameterType { get { return parameterType; } set { parameterType = value; } }
        public bool BoolValue { get { return boolValue; } set { boolValue = value; } }
        public int IntValue { get { return intValue; } set { intValue = value; } }
        public float FloatValue { get { return floatValue; } set { floatValue = value; } }

        public void Set(Animator another)
        {
            // Nothing is written when the name is empty or when a float parameter holds NaN.
            if (another == null || string.IsNullOrEmpty(anotherParameter) || (parameterType == AnimatorControllerParameterType.Float && float.IsNaN(floatValue)))
            {
                return;
            }

            // Trigger is the default type, and it ignores all three value fields.
            switch (parameterType)
            {
                case AnimatorControllerParameterType.Bool:
                    another.SetBool(anotherParameter, boolValue);
                    break;
                case AnimatorControllerParameterType.Int:
                    another.SetInteger(anotherParameter, intValue);
                    break;
                case AnimatorControllerParameterType.Float:
                    another.SetFloat(anotherParameter, floatValue);
                    break;
                case AnimatorControllerParameterType.Trigger:
                    another.SetTrigger(anotherParameter);
                    break;
            }
        }
    }
    [Serializable]
    public sealed class Event
    {
        [SerializeField]
        private EventType eventType;
        [SerializeField]
        [Range(0, 1)]
        private float time;
        [SerializeField]
        private bool loop;
        [SerializeField]
        private Parameter[] parameters;

        /// <summary>
        /// True once this Event has fired in the current entry, or in the current iteration when
        /// looping; it is reset by Enter and, for looping events, at each new iteration.
        /// </summary>
        private bool sended;
        /// <summary>
        /// The floor of normalized time at the last iteration change; it is -1 until the first
        /// Enter and 0 right after it.
        /// </summary>
        private int lastIteration = -1;

        public EventType EventType { get { return eventType; } }
        public float Time { get { return time; } }
        public bool Loop { get { return loop; } }
        public Parameter[] Parameters { get { return parameters; } set { parameters = value; } }

        public void Enter(Animator another)
        {
            sended = false;
            lastIteration = 0;
            if (eventType == EventType.Enter)
            {
                SendEvent(another);
            }
        }
        /// <summary>
        /// Exit-type events are never marked as sent before this point, because Enter clears the
        /// flag and only Exit sends them.
        /// </summary>
        public void Exit(Animator another)
        {
            if (eventType == EventType.Exit)
            {
                SendEvent(another);
            }
        }

        /// <summary>
        /// Trace with Loop and Time 0.5: at 0.6 the event fires; at 1.1 the iteration rises to 1,
        /// the flag is cleared and 0.1 stays below 0.5; at 1.6 it fires again. If a frame jumps
        /// from 0.4 to 1.2, the inner check still fires for the missed point before the new
        /// iteration begins. Without Loop, crossing an iteration sets the flag, so the event fires
        /// only once per entry.
        /// </summary>
        public void Update(Animator another, float normalizedTime)
        {
            if (eventType == EventType.Time)
            {
                int currentIteration = Mathf.FloorToInt(normalizedTime);
                // Тригер на початку пройденої ітерації
                if (currentIteration > lastIteration)
                {
                    if (!sended)
                    {
                        // Перевіряю якщо пройдена ітерація, а тригера ще і не було, дивлюсь чи входить point у цю ітерацію
                        if (normalizedTime >= time)
                        {
                            SendEvent(another);

                        }

                    }
                    lastIteration = currentIteration;
                    sended = !loop;
                }

                // With Loop set, a point of 1 is never met on this line, because Repeat returns
                // values below 1; only the iteration-crossing check above can fire it.
                if ((loop ? Mathf.Repeat(normalizedTime, 1) : normalizedTime) >= time)
                {
                    SendEvent(another);
                }

            }
        }

        private void SendEvent(Animator another)
        {
            // Returning before sended is set means a missing target or parameter list leaves the
            // event free to fire later.
            if (sended || another == null || parameters == null)
            {
                return;
            }

            foreach (Parameter parameter in parameters)
            {
                if (parameter != null)
                {
                    parameter.Set(another);
                }
            }

            sended = true;
        }
    }

    [SerializeField]
    private Event[] events;

    [SerializeField]
    private string tag = string.Empty;

    public string Tag { get { return tag; } set { tag = value; } }
    public Event[] Events { get { return events; } set { events = value; } }
    /// <summary>
    /// Set from outside, for example by AnimatorsCooperationHelper.Start; the backing field is not
    /// serialized, so it is null until then.
    /// </summary>
    public Animator AnotherAnimator { get { return another; } set { another = value; } }

    private Animator another;

    /// <summary>
    /// Every callback passes the stored AnotherAnimator, not the animator that is running this
    /// state.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (events != null)
        {
            foreach (Event _event in events)
            {
                if (_event != null)
                {
                    _event.Enter(another);
                }
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if (events != null)
        {
            foreach (Event _event in events)
            {
                if (_event != null)
                {
                    _event.Exit(another);
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame while in the state and feeds its normalized time, which keeps growing past
    /// 1 on looping clips, to each Event.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        if (events != null)
        {
            foreach (Event _event in events)
            {
                if (_event != null)
                {
                    _event.Update(another, stateInfo.normalizedTime);
                }
            }
        }
    }
}
