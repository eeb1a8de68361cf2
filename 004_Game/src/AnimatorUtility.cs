/*
 * Drives a list of configured animators from a scene object. On Awake every state name is hashed,
 * and unless the static IsGlobalGameMode flag is set, all animators are frozen. After one unscaled
 * second, each entry waits its own delay and then jumps to its state at its start time. With
 * replay on, the whole set is held and replayed every replayTime seconds. AnimatedObjects is also
 * exposed, so other code such as AnimatorUtilityGrabber can take the list and play it itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AnimatorUtility : MonoBehaviour
{

    [Serializable]
    public class AnimatedObject
    {
        [SerializeField]
        private GameObject gameObject;
        [SerializeField]
        private float delay;
        [SerializeField]
        private float time;
        /// <summary>
        /// Not serialized, so it stays 0 until RefreshStateHash runs, which AnimatorUtility.Awake
        /// does for every entry.
        /// </summary>
        [NonSerialized]
        private int stateHash;
        [SerializeField]
        private bool hierarchy = true;
        [SerializeField]
        private string state = string.Empty;

        [SerializeField]
        private List<Animator> animators = new List<Animator>();

        public GameObject GameObject { get { return gameObject; } set { gameObject = value; } }
        public bool Hierarchy { get { return hierarchy; } set { hierarchy = value; } }
        public string State { get { return state; } set { state = value; } }
        public int StateHash { get { return stateHash; } }
        public float Delay { get { return delay; } set { delay = value; } }
        public float Time { get { return time; } set { time = value; } }
        public List<Animator> Animators { get { return animators; } set { animators = value; } }

        public void ForEachAnimator(Action<Animator> func)
        {
            if (func == null)
            {
                return;
            }

            foreach (Animator animator in animators)
            {
                if (animator != null)
                {
                    func(animator);
                }
            }
        }

        public void RefreshStateHash()
        {
            stateHash = Animator.StringToHash(state);
        }
    }


    [SerializeField]
    private List<AnimatedObject> animatedObjects = new List<AnimatedObject>();
    [SerializeField]
    private bool replay = false;
    [SerializeField]
    private float replayTime = 5f;   

    /// <summary>
    /// Static, so it applies to every AnimatorUtility at once; when it is true, Awake leaves the
    /// animators untouched.
    /// </summary>
    public static bool IsGlobalGameMode { get; set; }

    public List<AnimatedObject> AnimatedObjects { get { return animatedObjects; } }
    public bool IsReplay { get { return replay; } set { replay = value; } }
    public float ReplayTime { get { return replayTime; } set { replayTime = value; } }


    private static Action<AnimatedObject> animationRoutineAction = (obj) => obj.ForEachAnimator((animator) =>   // Локальное дейсвие
    {
        animator.speed = 0;
    });

    /// <summary>
    /// Used on each replay: calls Play(0) and holds the animator at speed 0 until PlayAnimation
    /// sets the speed back to 1.
    /// </summary>
    private static Action<Animator> replayAction = (animator) =>  // Локальное дейсвие
    {
        animator.Play(0);
        animator.speed = 0f;
    };



    private void Awake()
    {
        // Refresh state hash
        foreach (AnimatedObject obj in animatedObjects)
        {
            obj.RefreshStateHash();
        }

        if (!IsGlobalGameMode)
        {
            ForEachObject(animationRoutineAction);                               // Остановка анимаций

            StartCoroutine(Delay(1f));
        }
    }

    private void ForEachObject(Action<AnimatedObject> func)
    {
        if (func == null)
        {
            return;
        }

        foreach (AnimatedObject obj in animatedObjects)
        {
            if (obj != null && obj.Animators != null && obj.Animators.Count > 0)
            {
                func(obj);
            }
        }
    }

    private IEnumerator Delay(float delay)
    {
        ForEachObject(animationRoutineAction); // Остановка анимаций

        // Unscaled, so this first wait ends even while Time.timeScale is 0; the per-entry delays
        // that follow use scaled time.
        yield return new WaitForUnscaledSeconds(delay);

        ForEachObject((obj) => StartCoroutine(PlayAnimation(obj)));   // Старт анимаций c небольшой задержкой

        if (replay)
        {
            StartCoroutine(Replay());
        }
    }

    private IEnumerator PlayAnimation(AnimatedObject obj)
    {
        yield return new WaitForSeconds(obj.Delay);                    // Определяем задержку анимаций

        obj.ForEachAnimator((animator) =>                              // Локальное действие
        {
            animator.speed = 1;
            // HasState guards against a state name that is missing from layer 0; the animator
            // still gets speed 1 and keeps its current state. A Time of 0.5 starts the clip
            // halfway through.
            if (animator.HasState(0, obj.StateHash)) animator.Play(obj.StateHash, 0, obj.Time);  // Воспроизведение анимации
        });
    }

    // При вызове корутина запускается на вновь
    private IEnumerator Replay()
    {
        // Example: with replayTime 5 and Delay 0.5 at timeScale 1, the first start is at 1.5 s,
        // replays trigger at 6 s, 11 s and so on, and each one plays 0.5 s later.
        yield return new WaitForSeconds(replayTime);                   // Задержка

        ForEachObject((obj) =>
        {

            obj.ForEachAnimator(replayAction);                         // Остановка анимаций  Возвращение в исходное состояние

            StartCoroutine(PlayAnimation(obj));                        // Старт анимаций
        });

        // Starting a fresh Replay keeps the cycle running until the GameObject is deactivated or
        // this component is destroyed.
        StartCoroutine(Replay());
    }
}
