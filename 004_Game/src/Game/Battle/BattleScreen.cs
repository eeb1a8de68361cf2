/*
 * Builds the battle screen on Awake. It instantiates the field visual, battle controller, rune
 * animation settings and animation queue from their serialized prefab references and parents them
 * under this object. It points the battle canvas at the main camera, places the field in front of
 * the canvas plane, and adds an empty, scaled NonUiContainer to the canvas as a parent for non-UI
 * objects.
 */
using Game.Battle.Visual;
using Elsarex.Framework;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Game.Battle {

    /// <summary>
    /// This component is created as prefab through Instantiate() method
    /// To place it at proper position and change its layer use SetParent()
    /// </summary>
    public class BattleScreen : MonoCached {
        [SerializeField] private Canvas battleCanvas;
        [SerializeField] private FieldVisual fieldVisual;
        [SerializeField] private BattleController battleController;
        [SerializeField] private RuneAnimationSettings runeAnimationSettings;
        [SerializeField] private AnimationsQueue animationsQueue;


        public UnityEngine.Canvas BattleCanvas { get; private set; }
        public Transform NonUiContainerInBattleCanvas { get; private set; }

        protected override void Awake() {
            base.Awake();
            // Each serialized prefab reference is overwritten with its new instance, so later code
            // sees the live copies.
            fieldVisual = Instantiate(fieldVisual);
            battleController = Instantiate(battleController);
            runeAnimationSettings = Instantiate(runeAnimationSettings);
            animationsQueue = Instantiate<AnimationsQueue>(animationsQueue);

            fieldVisual.transform.SetParent(transform, false);
            battleController.transform.SetParent(transform, false);
            runeAnimationSettings.transform.SetParent(transform, false);
            animationsQueue.transform.SetParent(transform, false);

            BattleCanvas = battleCanvas;
            battleCanvas.worldCamera = Camera.main;
            // The field sits 5 units nearer than the canvas plane distance; a distance of 100
            // gives z = 95.
            fieldVisual.transform.localPosition = new Vector3(0, 0.16f, battleCanvas.planeDistance - 5); // HACK: magic constants


            // add non ui container for BattleCanvas
            var nonUiGameObject = new GameObject("NonUiContainer");
            NonUiContainerInBattleCanvas = nonUiGameObject.transform;
            NonUiContainerInBattleCanvas.SetParent(BattleCanvas.transform, false);
            // Scales the container uniformly by the canvas reference pixels per unit; a value of
            // 100 gives a scale of (100, 100, 100).
            NonUiContainerInBattleCanvas.localScale = new Vector3(BattleCanvas.referencePixelsPerUnit,
                BattleCanvas.referencePixelsPerUnit, BattleCanvas.referencePixelsPerUnit);
        }
    }

}
