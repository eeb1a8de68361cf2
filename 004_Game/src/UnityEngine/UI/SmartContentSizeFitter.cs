using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Resizes a RectTransform to fit the size of its content.
    /// </summary>

    public class SmartContentSizeFitter : UIBehaviour, ILayoutElement
    {
		[SerializeField] private bool horizontal;
		[SerializeField] private bool vertical;

		[SerializeField] private bool moveChildren;
		[SerializeField] private bool recursively;

		[SerializeField] private Padding padding = new Padding();
		[SerializeField] private Vector2 minSize = Vector2.zero;

		public bool Horizontal {
			get { return horizontal; }
			set {
				if (horizontal != value) {
					horizontal = value;
					UpdateSize();
				}
			}
		}

		public bool Vertical {
			get { return vertical; }
			set {
				if (vertical != value) {
					vertical = value;
					UpdateSize();
				}
			}
		}

		public bool MoveChildren {
			get { return moveChildren; }
			set {
				if (moveChildren != value) {
					moveChildren = value;
					UpdateSize();
				}
			}
		}

		public bool Recursively {
			get { return recursively; }
			set {
				if (recursively != value) {
					recursively = value;
					UpdateSize();
				}
			}
		}

		// Stored parent, will set size for it to maintain layout of current element
		private SmartContentSizeFitter parent = null;

		// Used to prevent multiple call by child elements when setting new size
		private bool resize = false;

		protected override void Awake()
		{
			base.Awake();

			// Try to find first parent fitter and update if found
			FindParent(transform.parent);
			UpdateSize();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			UpdateParentSize();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Try to find first parent fitter and update if found
			FindParent(transform.parent);
			UpdateSize();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			UpdateParentSize();
		}

		protected override void OnBeforeTransformParentChanged()
		{
			base.OnBeforeTransformParentChanged();
		}

		protected override void OnTransformParentChanged()
		{
			base.OnTransformParentChanged();
			UpdateSizeOnParentChanged();
		}

		protected override void OnCanvasGroupChanged()
		{
			base.OnCanvasGroupChanged();
			UpdateSizeOnParentChanged();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			base.OnDidApplyAnimationProperties();
			UpdateSize();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			UpdateSize();
		}

		/// <summary>
		/// Recursively finds fitter on parent tree
		/// </summary>
		private void FindParent(Transform parent)
		{
			if (parent == null || resize)
				return;

			this.parent = parent.GetComponent<SmartContentSizeFitter> ();

			if (this.parent == null)
				FindParent (parent.parent);
		}

		/// <summary>
		/// Update parent size and self size when parent changed
		/// </summary>
		private void UpdateSizeOnParentChanged()
		{
			SmartContentSizeFitter oldParent = parent;
			FindParent (transform.parent);

			if (oldParent != parent && oldParent != null)
				oldParent.UpdateSize ();
			
			UpdateSize ();
		}

		/// <summary>
		/// Update parent size if present
		/// </summary>
		private void UpdateParentSize()
		{
			if (parent != null)
				parent.UpdateSize ();
		}

		/// <summary>
		/// Recursively adds active rect transform childs to the list
		/// </summary>
		private void GetChilds(Transform parent, List<RectTransform> childs)
		{
			foreach (Transform child in parent) {
				if (child is RectTransform && child.gameObject.activeSelf) {
					childs.Add (child as RectTransform);
					GetChilds (child, childs);
				}
			}
		}

		/// <summary>
		/// Calculate size by children
		/// </summary>
		private void UpdateSize()
		{
			if (resize || (!horizontal && !vertical))
				return;

			// get only active childs
			List<RectTransform> childs = new List<RectTransform> ();

			if (!recursively) {
				foreach (Transform child in transform) {
					if (child is RectTransform && child.gameObject.activeSelf)
						childs.Add (child as RectTransform);
				}
			} else {
				GetChilds (transform, childs);
			}

			// No childs - ignore and leave as is
			if (childs.Count < 1)
				return;

			// Init limits
			Vector2 minX = new Vector2 (float.MaxValue, float.MinValue);
			Vector2 minY = new Vector2 (float.MaxValue, float.MinValue);

			// Process limits
			foreach (RectTransform child in childs) {
				Rect rect = child.rect;

				// Get offset from child to actual parent as it can be not direct child and offset
				// must include all chain of objects between them
				Vector3 offset = child.localPosition;
				if (child.parent != transform) {
					Transform current = child.parent;
					do {
						offset += current.localPosition;
						current = current.parent;
					} while (current != transform && current != null);
				}

				// Process x
				minX.x = Mathf.Min (minX.x, rect.xMin + offset.x);
				minX.y = Mathf.Max (minX.y, rect.xMax + offset.x);

				// Process y
				minY.x = Mathf.Min (minY.x, rect.yMin + offset.y);
				minY.y = Mathf.Max (minY.y, rect.yMax + offset.y);
			}

			// Process content padding
			minX.x -= padding.left;
			minX.y += padding.right;
			minY.x -= padding.bottom;
			minY.y += padding.top;

			// Process min size
			if (minX.y - minX.x < minSize.x) {
				float difference = (minSize.x - (minX.y - minX.x)) * 0.5f;
				minX.x -= difference;
				minX.y += difference;
			}

			if (minY.y - minY.x < minSize.y) {
				float difference = (minSize.y - (minY.y - minY.x)) * 0.5f;
				minY.x -= difference;
				minY.y += difference;
			}

			// Process size
			RectTransform rectTransform = transform as RectTransform;
			resize = true;
			rectTransform.sizeDelta = new Vector2(horizontal ? minX.y - minX.x : rectTransform.sizeDelta.x, vertical ? minY.y - minY.x : rectTransform.sizeDelta.y);

			// Adjust childs if needed
			if (moveChildren) {
				foreach (Transform child in transform)
					child.localPosition -= new Vector3(minX.x + (minX.y - minX.x) * 0.5f, minY.x + (minY.y - minY.x) * 0.5f, 0);
			}

			resize = false;

			// Try to notify parent
			UpdateParentSize();
		}

		#region Layout

		void ILayoutElement.CalculateLayoutInputHorizontal()
		{
			if(horizontal)
				UpdateSize ();
		}

		void ILayoutElement.CalculateLayoutInputVertical()
		{
			if(vertical)
				UpdateSize ();
		}

		float ILayoutElement.flexibleHeight
		{
			get
			{
				return 0;
			}
		}

		float ILayoutElement.flexibleWidth
		{
			get
			{
				return 0;
			}
		}

		int ILayoutElement.layoutPriority
		{
			get
			{
				return 0;
			}
		}

		float ILayoutElement.minHeight
		{
			get
			{
				return (transform as RectTransform).sizeDelta.y;
			}
		}

		float ILayoutElement.minWidth
		{
			get
			{
				return (transform as RectTransform).sizeDelta.x;
			}
		}

		float ILayoutElement.preferredHeight
		{
			get
			{
				return (transform as RectTransform).sizeDelta.y;
			}
		}

		float ILayoutElement.preferredWidth
		{
			get
			{
				return (transform as RectTransform).sizeDelta.x;
			}
		}

		#endregion

		#region Helper Classes

		[System.Serializable]
		private class Padding
		{
			public float left = 0;
			public float right = 0;
			public float top = 0;
			public float bottom = 0;
		}

		#endregion
	}
}
