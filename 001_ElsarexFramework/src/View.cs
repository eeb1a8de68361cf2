/*
 * Base for camera setups that build a Unity Camera from stored settings and register in a static
 * list kept in depth order. RaycastViewsAll collects hits from every registered view flagged as a
 * raycaster, and ScreenTouchRaycaster uses those hits to find touch targets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Elsarex.Framework {
	public abstract class View : IComparable<View> {
		private static List<View> viewList = new List<View>();
		private static List<RaycastHit> hitListBuffer = new List<RaycastHit>();

		[System.ComponentModel.DefaultValue(false)]
		public bool IsRaycaster {get; protected set;}

		protected int viewLayer;
		protected bool useOcclusionCulling;
		protected int depth;
		protected float nearClipPlane;
		protected int cullingMask;
		protected bool isOrtho = true;
		protected float fov = 50;
		protected float farClipPlane = 100;
		private float orthoSize = 10;

		protected Camera cm;

		protected abstract RaycastHit Raycast(Vector2 viewPos);
		protected abstract RaycastHit[] RaycastAll(Vector2 viewPos);

		protected abstract void DestroyViewport();
		
		public int ViewCullLayer {
			get {
				return viewLayer;
			}
		}

		public float OrthoSize {
			get{
				return orthoSize;
			}
			protected set {
				orthoSize = value;
			}
		}

		public virtual Camera Build(){
			if(cm == null){
				GameObject go = new GameObject(GetType().ToString());
				cm = go.AddComponent<Camera>();
			}

			cm.orthographic = isOrtho;

			if(isOrtho){
				// orthoSize holds the full view height and Unity takes half of it, so 10 becomes
				// 5.
				cm.orthographicSize = orthoSize * 0.5f;
			}else{
				cm.fieldOfView = fov;
			}

			cm.depth = depth;
			cm.farClipPlane = farClipPlane;
			cm.nearClipPlane = nearClipPlane;
			cm.cullingMask = cullingMask;
			cm.clearFlags = CameraClearFlags.Nothing;
			cm.useOcclusionCulling = useOcclusionCulling;
			if(!viewList.Contains(this)){
				viewList.Add(this);
			}
			// Re-sorted on every Build so that a changed depth takes effect.
			viewList.Sort();

			return cm;
		}

		public virtual void Destroy(){
			if(cm != null){
				UnityEngine.Object.Destroy(cm.gameObject);
				cm = null;
				viewList.Remove(this);
				DestroyViewport();
			}
		}

		public virtual float ViewportZtoWorld(int layer, float layerDepth) {
			return 1;
		}

		public static RaycastHit[] RaycastViewsAll(Vector2 viewPos){
			// Null rather than empty signals that there are no views, so the caller can fall back
			// to the main camera. Registered views with no raycaster among them yield an empty
			// array.
			if(viewList.Count == 0){
				return null;
			}else{
				for(int i = 0, iend = viewList.Count; i < iend; i++){
					if(viewList[i].IsRaycaster){
						RaycastHit[] rh = viewList[i].RaycastAll(viewPos);
						// Hits are nearest first within each view, and views are visited from
						// highest depth down, so higher-depth views' hits come first.
						Array.Sort(rh, RaycastHitComparison);
						hitListBuffer.AddRange(rh);
					}
				}

				RaycastHit[] hitArray = hitListBuffer.ToArray();
				hitListBuffer.Clear();
				return hitArray;
			}
		}

		private static int RaycastHitComparison(RaycastHit a, RaycastHit b){
			if(a.distance > b.distance){
				return 1;
			}else if(a.distance < b.distance){
				return -1;
			}else{
				return 0;
			}
		}

		#region IComparable implementation

		/// <summary>
		/// The order is reversed, so higher depth sorts first.
		/// </summary>
		int IComparable<View>.CompareTo (View other){
			if(other.depth > depth){
				return 1;
			}else if(other.depth < depth){
				return -1;
			}else{
				return 0;
			}
		}

		#endregion
	}
}
