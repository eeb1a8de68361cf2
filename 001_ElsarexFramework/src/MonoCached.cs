/*
 * MonoCached caches its Transform in Awake and exposes position, rotation, scale and parent
 * through it, with 2D variants that leave z untouched. Build creates a bare GameObject carrying a
 * subclass, and AddChild reparents a transform and sets its local pose.
 */
using UnityEngine;

namespace Elsarex.Framework
{
	public class MonoCached : MonoBehaviour
	{
		/// <summary>
		/// Null until Awake has run, so every property below requires Awake first; subclasses
		/// overriding Awake must call base.Awake.
		/// </summary>
		public Transform selfTransform { get; private set; }

		public Vector2 PosXY
		{
			get
			{
				return this.selfTransform.position;
			}
			set
			{
				// The implicit Vector2-to-Vector3 conversion gives z 0, so the current z is copied
				// back before assigning.
				Vector3 position = value;
				position.z = this.selfTransform.position.z;
				this.selfTransform.position = position;
			}
		}

		public Vector2 PosXYLocal
		{
			get
			{
				return this.selfTransform.localPosition;
			}
			set
			{
				Vector3 position = value;
				position.z = this.selfTransform.localPosition.z;
				this.selfTransform.localPosition = position;
			}
		}

		public Vector3 Position
		{
			get
			{
				return this.selfTransform.position;
			}
			set
			{
				this.selfTransform.position = value;
			}
		}

		public Vector3 PositionLocal
		{
			get
			{
				return this.selfTransform.localPosition;
			}
			set
			{
				this.selfTransform.localPosition = value;
			}
		}

		public Quaternion Rotation
		{
			get
			{
				return this.selfTransform.rotation;
			}
			set
			{
				this.selfTransform.rotation = value;
			}
		}

		public Quaternion RotationLocal
		{
			get
			{
				return this.selfTransform.localRotation;
			}
			set
			{
				this.selfTransform.localRotation = value;
			}
		}

		public Vector3 ScaleLocal
		{
			get
			{
				return this.selfTransform.localScale;
			}
			set
			{
				this.selfTransform.localScale = value;
			}
		}

		public Vector2 ScaleLocalXY
		{
			get
			{
				return this.selfTransform.localScale;
			}
			set
			{
				this.selfTransform.localScale = new Vector3(value.x, value.y, this.selfTransform.localScale.z);
			}
		}

		public Transform Parent
		{
			get
			{
				return this.selfTransform.parent;
			}
			set
			{
				this.selfTransform.parent = value;
			}
		}

		public MonoCached ParentMonoCached
		{
			get
			{
				// Returns null both when there is no parent and when the parent has no MonoCached.
				Transform parent = this.selfTransform.parent;
				if (parent != null)
				{
					return parent.GetComponent<MonoCached>();
				}

				return null;
			}
			set
			{
				// A null value detaches this object to the scene root.
				this.selfTransform.parent = value == null ? null : value.selfTransform;
			}
		}

		protected virtual void Awake()
		{
			this.selfTransform = base.transform;
		}

		public static T Build<T>() where T : MonoCached
		{
			GameObject go = new GameObject();
			// AddComponent runs Awake on the new, active object, so selfTransform is already set
			// when this returns.
			return go.AddComponent<T>();
		}

		public void AddChild(Transform childTransform)
		{
			// Places the child at its parent's origin with no rotation and unit scale.
			AddChild(childTransform, Vector3.zero, Quaternion.identity, Vector3.one);
		}

		public void AddChild(Transform childTransform, Vector3 position, Quaternion rotation, Vector3 scale)
		{
			// Assigning parent keeps the world pose and alters the local values, so the local pose
			// is written afterwards.
			childTransform.parent = this.selfTransform;
			childTransform.localPosition = position;
			childTransform.localRotation = rotation;
			childTransform.localScale = scale;
		}
	}
}
