/*
 * Base class for ability visuals. Execute records whether the ability belongs to the enemy and
 * raises OnActivateEvent; subclasses raise OnDeactivateEvent through OnDeactivate when their
 * animation ends. In battle, Awake caches the battle canvas as the UI parent and a non-UI
 * container inside it, and the placement helpers reparent spawned objects under one of the two.
 * The BuildContainer variants wrap each spawned instance in an empty container recorded in a list,
 * so DestroyContainers removes everything an effect built in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elsarex.Framework;
using UnityEngine;

namespace Game.Battle.Visual
{
    public abstract class AbilityVisual : MonoCached
    {
        [SerializeField]
        protected float depthOffset= 0f;

        /// <summary>
        /// Delay before play damage prefabe animation.
        /// </summary>
        [SerializeField] 
        protected float delayBeforePlayDamageAnimation =0f;
        
        public virtual float DelayBeforePlayDamageAnimation
        {
            get { return delayBeforePlayDamageAnimation; }
        }

        #region Animation time recources

        /// <summary>
        /// Delay after skill use and process after complite animation time.
        /// </summary>
        [SerializeField]
        protected float totalAnimationDuration = 2.0f;

        public virtual float TotalAnimationDuration
        {
            get { return totalAnimationDuration; }
        }
        #endregion

        public delegate void OnActivationEventHandler(AbilityVisual ability);
        public delegate void OnDeactivationEventHandler(AbilityVisual ability);

        public event OnActivationEventHandler OnActivateEvent;
        public event OnDeactivationEventHandler OnDeactivateEvent;

        protected bool isEnemy;
        private Transform nonUiContainer;
        private Transform uiContainer;
        /// <summary>
        /// Every container made by PlaceInContainer; emptied only by DestroyContainers.
        /// </summary>
        private List<Transform> containers = new List<Transform>(7);

        protected override void Awake()
        {
            base.Awake();

            // Outside the battle state both containers stay null, so the placement helpers parent
            // objects to the scene root instead.
            if (StateManager.CurrentState == StateManager.State.Battle)
            {
                var state = StateManager.Current as StateBattle;

                uiContainer = state.BattleScreen.BattleCanvas.transform;
                nonUiContainer = state.BattleScreen.NonUiContainerInBattleCanvas;

                transform.SetParent(nonUiContainer, true);
            }
        }

        public static Vector3 PositionOfHeroIcon(HeroIcon heroIcon)
        {
            // A missing icon gives the origin instead of throwing.
            if (heroIcon == null)
                return Vector3.zero;

            return heroIcon.transform.position +
                   new Vector3(0.02f, -0.21f);
        }

        public virtual void Execute(bool isEnemy)
        {
            // isEnemy is set before the activate event fires, so handlers and subclasses see the
            // new value.
            this.isEnemy = isEnemy;
            OnActivate();
        }

        public virtual void TestExecute(bool isEnemy = false)
        {
            Execute(isEnemy);
        }

        protected virtual void OnActivate()
        {
            if (OnActivateEvent != null)
                OnActivateEvent(this);
        }

        protected virtual void OnDeactivate()
        {
            if (OnDeactivateEvent != null)
                OnDeactivateEvent(this);
        }

        protected virtual void OnDestroy()
        {
        }

        protected void TryInvokeAction(Action action)
        {
            if (action != null)
                action();
        }

        protected void PlaceObjectInSelf(UnityEngine.Object obj, bool worldPositionStays = true)
        {
            Transform objectTransform = null;

            // Accepts a GameObject or any Component; other Object types are ignored without error.
            if (obj is GameObject)
            {
                objectTransform = (obj as GameObject).transform;
            }
            else if (obj is Component)
            {
                objectTransform = (obj as Component).transform;
            }

            if (objectTransform != null)
            {
                // Objects go under the non-UI container, not under this object.
                objectTransform.SetParent(nonUiContainer, worldPositionStays);
            }
        }

        protected void PlaceObjectInSelfUI(UnityEngine.Object obj, bool worldPositionStays = true)
        {
            Transform objectTransform = null;

            if (obj is GameObject)
            {
                objectTransform = (obj as GameObject).transform;
            }
            else if (obj is Component)
            {
                objectTransform = (obj as Component).transform;
            }

            if (objectTransform != null)
            {
                // UI counterpart of PlaceObjectInSelf, parenting to the battle canvas.
                objectTransform.SetParent(uiContainer, worldPositionStays);
            }
        }

        protected IEnumerator DestroyObjectAfterDelay(GameObject obj, float delay)
        {
            // Counts scaled frame time each frame; the null check skips an object already
            // destroyed elsewhere.
            while (delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (obj != null)
            {
                GameObject.Destroy(obj);
                obj = null;
            }
        }

        // Function helpers

        protected Transform BuildContainer(Vector3 position, Transform prefab, bool placeToNonUI = false)
        {
            // Identity rotation; with the default placeToNonUI false, the container goes under the
            // UI canvas.
            return BuildContainerBase(position, prefab, Quaternion.identity, placeToNonUI);
        }

        protected Transform BuildContainerBase(Vector3 position, Transform prefab, Quaternion rotation, bool placeToNonUI = false)
        {
            // Returns the wrapper, not the instance; the instance becomes its child at local zero.
            Transform container = new GameObject("container").transform;
            Transform tr = UnityEngine.Object.Instantiate(prefab, position, rotation);
            PlaceInContainer(position, placeToNonUI, container, tr);

            return container;
        }

        protected Transform BuildContainerBaseWithoutInit(Vector3 position, Transform tr,
                                                               bool placeToNonUI = false)
        {
            Transform container = new GameObject("container").transform;
            // Reuses an existing transform instead of instantiating a prefab.
            tr.gameObject.SetActive(false);
            PlaceInContainer(position, placeToNonUI, container, tr);

            return container;
        }

        private void PlaceInContainer(Vector3 position, bool placeToNonUI, Transform container, Transform tr)
        {
            // The instance stays inactive while it is reparented and reset, then is reactivated so
            // it starts with its final placement.
            tr.gameObject.SetActive(false);
            // Registered before placement so DestroyContainers will remove it.
            containers.Add(container);

            if (placeToNonUI)
            {
                PlaceObjectInSelf(container);
            }
            else
            {
                PlaceObjectInSelfUI(container);
            }

            // Container scale is reset to one after reparenting, and its position is set in world
            // space.
            container.localScale = Vector3.one;
            container.position = position;

            tr.SetParent(container);
            tr.localScale = Vector3.one;
            // SetParent keeps world values, so local scale and position are reset afterwards; the
            // rotation given to Instantiate is kept.
            tr.localPosition = Vector3.zero;
            tr.gameObject.SetActive(true);

            AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
            grabber.GrabAnimationsFromObject(container.gameObject, true, 1f);
            grabber.ClearAnimations();
        }

        protected void DestroyContainers()
        {
            foreach (var container in containers)
            {
                // Destroying a container also destroys the instance under it, so references kept
                // by subclasses point to destroyed objects afterwards.
                UnityEngine.Object.Destroy(container.gameObject);
            }

            containers.Clear();
        }

        protected IEnumerator InvokeActionAfterDelay(float delay, Action action)
        {
            // Uses scaled time; a null action is skipped.
            yield return new WaitForSeconds(delay);

            if (action != null)
                action();
        }
    }
}
