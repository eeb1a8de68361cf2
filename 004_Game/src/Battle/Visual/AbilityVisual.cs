/*
 * Base class for ability visual effects shown in battle. On Awake, if the game is in the battle
 * state, it caches the battle canvas as the UI container and a separate non-UI container from the
 * battle screen, and moves itself under the non-UI one. Subclasses call Execute to record the side
 * and raise the activation event. They then use the placement and container helpers to spawn
 * effect prefabs under one of those two parents, and the coroutine helpers to destroy objects or
 * run actions later. Containers built here are tracked in a list until DestroyContainers removes
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elsarex.Framework;
using UnityEngine;

namespace Battle.Visual
{
    public abstract class AbilityVisual : MonoCached
    {
        /// <summary>
        /// Both delegates receive the visual that raised the event, so one handler can serve
        /// several visuals and unsubscribe from the right one.
        /// </summary>
        public delegate void OnActivationEventHandler(AbilityVisual ability);
        public delegate void OnDeactivationEventHandler(AbilityVisual ability);

        [SerializeField]
        protected float depthOffset;
        [SerializeField]
        protected float totalAnimationDuration = 2F;
        [SerializeField]
        protected float delayBeforePlayDamageAnimation = 0;

        protected bool isEnemy;

        private Transform nonUiContainer;
        private Transform uiContainer;

        private event OnActivationEventHandler activated;
        private event OnDeactivationEventHandler deactivated;

        /// <summary>
        /// Every container made by BuildContainerBase is added here so DestroyContainers can
        /// destroy them together; 7 is only the starting capacity.
        /// </summary>
        private List<Transform> containers = new List<Transform>(7);

        /// <summary>
        /// Public wrapper over the private activated event, so outside code can subscribe and
        /// unsubscribe but only this class raises it, through OnActivate.
        /// </summary>
        public event OnActivationEventHandler OnActivateEvent
        {
            add
            {
                this.activated += value;
            }
            remove
            {
                this.activated -= value;
            }
        }

        public event OnDeactivationEventHandler OnDeactivateEvent
        {
            add
            {
                this.deactivated += value;
            }
            remove
            {
                this.deactivated -= value;
            }
        }

        /// <summary>
        /// Virtual so a subclass can return a computed delay instead of the serialized field.
        /// </summary>
        public virtual float DelayBeforePlayDamageAnimation
        {
            get
            {
                return this.delayBeforePlayDamageAnimation;
            }
        }

        public virtual float TotalAnimationDuration
        {
            get
            {
                return this.totalAnimationDuration;
            }
        }

        /// <summary>
        /// Outside the Battle state both containers stay null, and the Place helpers then pass null
        /// to SetParent, which moves objects to the scene root. The cast assumes Current is a
        /// StateBattle whenever CurrentState is Battle.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (StateManager.CurrentState == StateManager.State.Battle)
            {
                var state = StateManager.Current as StateBattle;
                this.uiContainer = state.BattleScreen.BattleCanvas.gameObject.transform;
                this.nonUiContainer = state.BattleScreen.NonUiContainerInBattleCanvas;
                // Passing true keeps the world position, so the visual stays where it was spawned
                // while changing parent.
                this.transform.SetParent(this.nonUiContainer, true);
            }
        }

        /// <summary>
        /// Returns the icon's world position plus a fixed offset, or the origin when no icon is
        /// given.
        /// </summary>
        public static Vector3 PositionOfHeroIcon(HeroIcon heroIcon)
        {
            if (heroIcon == null)
            {
                return Vector3.zero;
            }                       
            return heroIcon.transform.position + new Vector3(0.02f, -0.21f);
        }

        /// <summary>
        /// The shown subclass override calls this base first, so isEnemy is stored and activation
        /// listeners are notified before its own work.
        /// </summary>
        public virtual void Execute(bool isEnemy)
        {
            this.isEnemy = isEnemy;
            this.OnActivate();
        }

        /// <summary>
        /// Same as Execute, with isEnemy defaulting to false so it can be called without choosing a
        /// side.
        /// </summary>
        public virtual void TestExecute(bool isEnemy = false)
        {
            this.Execute(isEnemy);
        }

        protected virtual void OnActivate()
        {
            if (this.activated != null)
            {
                this.activated(this);
            }
        }

        /// <summary>
        /// Nothing in this class calls OnDeactivate; subclasses raise it to signal that their
        /// effect has ended, which listeners such as the test executor use to destroy the visual.
        /// </summary>
        protected virtual void OnDeactivate()
        {
            if (this.deactivated != null)
            {
                this.deactivated(this);
            }
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Accepts either a GameObject or any Component and reparents its transform under the
        /// non-UI container; any other Object type is ignored.
        /// </summary>
        protected void PlaceObjectInSelf(UnityEngine.Object obj, bool worldPositionStays = true)
        {
            Transform objTransform = null;
            if (obj is GameObject)
            {
                objTransform = (obj as GameObject).transform;
            }
            else if (obj is Component)
            {
                objTransform = (obj as Component).transform;
            }
            if (objTransform != null)
            {
                objTransform.SetParent(this.nonUiContainer, worldPositionStays);
            }
        }

        /// <summary>
        /// Same as PlaceObjectInSelf but parents under the battle canvas transform.
        /// </summary>
        protected void PlaceObjectInSelfUI(UnityEngine.Object obj, bool worldPositionStays = true)
        {
            Transform objTransform = null;
            if (obj is GameObject)
            {
                objTransform = (obj as GameObject).transform;
            }
            else if (obj is Component)
            {
                objTransform = (obj as Component).transform;
            }
            if (objTransform != null)
            {
                objTransform.SetParent(this.uiContainer, worldPositionStays);
            }
        }

        /// <summary>
        /// Counts the delay down by frame time, checking once per frame; a delay of zero or less
        /// destroys on the first step without yielding. The null check skips objects that were
        /// already destroyed elsewhere.
        /// </summary>
        protected IEnumerator DestroyObjectAfterDelay(GameObject obj, float delay)
        {
            while (delay > 0F)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (obj != null)
            {
                Destroy(obj);
                obj = null;
            }
        }

        /// <summary>
        /// Shortcut for BuildContainerBase with no rotation.
        /// </summary>
        protected Transform BuildContainer(Vector3 position, Transform prefab, bool placeToNonUI = false)
        {
            return this.BuildContainerBase(position, prefab, Quaternion.identity, placeToNonUI);
        }

        /// <summary>
        /// Builds an empty "container" object at the given position and places a fresh prefab
        /// instance at its origin. The instance stays inactive while it is reparented and rescaled,
        /// then is activated. The container goes under the UI container unless placeToNonUI is set,
        /// and it is recorded for DestroyContainers.
        /// </summary>
        protected Transform BuildContainerBase(Vector3 position, Transform prefab, Quaternion rotation, bool placeToNonUI = false)
        {
            var container = new GameObject("container").transform;

            var instance = Instantiate(prefab, position, rotation) as Transform;
            instance.gameObject.SetActive(false);

            this.containers.Add(container);

            if (placeToNonUI)
            {
                PlaceObjectInSelf(container);
            }
            else
            {
                PlaceObjectInSelfUI(container);
            }

            // Scale is reset after reparenting because SetParent keeps the world transform, which
            // can leave a non-unit local scale under a scaled parent.
            container.localScale = Vector3.one;
            container.position = position;

            // SetParent keeps world position by default, so localScale and localPosition are set
            // explicitly afterwards to sit the instance at the container's origin at unit scale.
            instance.SetParent(container);
            instance.localScale = Vector3.one;
            instance.localPosition = Vector3.zero;
            instance.gameObject.SetActive(true);

            // The grabber is used only for the work done by GrabAnimationsFromObject on the
            // container hierarchy; it is cleared and dropped right after.
            var utilityGrabber = new AnimatorUtilityGrabber();
            utilityGrabber.GrabAnimationsFromObject(container.gameObject, true, 1F);
            utilityGrabber.ClearAnimations();

            return container;
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, while the list is cleared at once
        /// so a later build starts a fresh set.
        /// </summary>
        protected void DestroyContainers()
        {
            foreach (var container in this.containers)
            {
                Destroy(container.gameObject);
            }
            this.containers.Clear();
        }

        /// <summary>
        /// WaitForSeconds uses scaled time; a null action just ends the coroutine after the wait.
        /// </summary>
        protected IEnumerator InvokeActionAfterDelay(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);

            if (action != null)
            {
                action();
            }
        }
    }
}
