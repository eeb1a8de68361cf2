/*
 * Highlight shown over one field cell. Awake instantiates a child from the serialized prefab,
 * caches every Animator under this object (inactive ones included) and hides the object. Show
 * starts its timing coroutine on the FieldVisual singleton, because Unity cannot start a coroutine
 * on this object while it is inactive. The coroutine waits out the delay, activates the object,
 * restarts the animators, waits the configured selection duration and then hides the object again.
 */
using System.Collections;
using Elsarex.Framework;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class FieldCellSelectionVisual : MonoCached
    {
        [SerializeField]
        Transform selectionPrefab;
        Transform selection;

        Animator[] animators;

        public float ShowDuration
        {
            get
            {
                return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.SuperRuneSettings.SelectionDuration;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            selection = Object.Instantiate(selectionPrefab);
            selection.parent = transform;
            selection.localPosition = Vector3.zero;
            selection.localScale = Vector3.one;
            selection.localRotation = Quaternion.identity;
            // This runs after the child is parented, so the child's animators are collected too.
            animators = gameObject.GetComponentsInChildren<Animator>(true);
            Hide();
        }

        public void Show(float delayInSeconds = 0)
        {
            SingletonMonoBehaviour<FieldVisual>.Instance.StartCoroutine(PlayShowAndHideWithDelay(delayInSeconds, ShowDuration));
        }

        IEnumerator PlayShowAndHideWithDelay(float delay, float showDuration)
        {
            // The wait is counted down with frame deltas, so a delay of zero or less shows the
            // highlight on the next step with no wait.
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            gameObject.SetActive(true);
            foreach (var a in animators)
            {
                // Every cached animator gets the integer parameter set and restarts from the named
                // state on layer 0.
                a.SetInteger("anim", 1);
                a.Play("null", 0);
            }

            delay = showDuration;

            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
