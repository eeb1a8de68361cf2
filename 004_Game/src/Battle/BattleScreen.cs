/*
 * Builds the battle scene under this object on wake. Each serialized prefab reference is replaced
 * by an instance parented here. The canvas is then bound to the main camera and the field visual
 * is placed in front of the canvas plane. Finally an empty container is created under the canvas
 * for objects that are not UI.
 */
using Base;
using Battle.Visual;
using Elsarex.Framework;
using UnityEngine;

namespace Battle
{
	public class BattleScreen : MonoCached
	{
		[SerializeField] Canvas battleCanvas;
		[SerializeField] FieldVisual fieldVisual;
		[SerializeField] BattleController battleController;
		[SerializeField] RuneAnimationSettings runeAnimationSettings;
		[SerializeField] AnimationsQueue animationsQueue;

		public Canvas BattleCanvas { get; private set; }
		public Transform NonUiContainerInBattleCanvas { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			// From here on each serialized field refers to its clone, not the prefab it held
			// before.
			this.battleCanvas = Instantiate(this.battleCanvas);
			this.fieldVisual = Instantiate(this.fieldVisual);
			this.battleController = Instantiate(this.battleController);
			this.runeAnimationSettings = Instantiate(this.runeAnimationSettings);
			this.animationsQueue = Instantiate(this.animationsQueue);

			this.battleCanvas.transform.SetParent(transform, false);
			this.fieldVisual.transform.SetParent(transform, false);
			this.battleController.transform.SetParent(transform, false);
			this.runeAnimationSettings.transform.SetParent(transform, false);
			this.animationsQueue.transform.SetParent(transform, false);

			this.BattleCanvas = this.battleCanvas;
			this.battleCanvas.worldCamera = Camera.main;
			// The field sits 5 units nearer the camera than the canvas plane, so it draws in front
			// of the canvas.
			this.fieldVisual.transform.localPosition = new Vector3(0, 0.16f, this.battleCanvas.planeDistance - 5);

			GameObject cont = new GameObject("NonUiContainer");
			this.NonUiContainerInBattleCanvas = cont.transform;
			this.NonUiContainerInBattleCanvas.SetParent(this.BattleCanvas.transform, false);
			// Scaling by referencePixelsPerUnit makes one local unit in the container span that
			// many canvas units; with 100, a child 1 unit wide covers 100.
			float scale = this.BattleCanvas.referencePixelsPerUnit;
			this.NonUiContainerInBattleCanvas.localScale = new Vector3(scale, scale, scale);
		}
	}
}
