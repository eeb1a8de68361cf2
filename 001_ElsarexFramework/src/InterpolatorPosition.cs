/*
 * Moves the transform's local position along the straight line from From to To by the curve output
 * f; an f outside 0..1 overshoots past the ends.
 */
using UnityEngine;

namespace Elsarex.Framework {
	public class InterpolatorPosition : InterpolatorSingleFunction {
		[SerializeField]
		public Vector3 From;
		[SerializeField]
		public Vector3 To;

		protected override void Interpolate (float f){
			Vector3 localPos;
			localPos.x = From.x + (To.x - From.x) * f;
			localPos.y = From.y + (To.y - From.y) * f;
			localPos.z = From.z + (To.z - From.z) * f;
			
			selfTransform.localPosition = localPos;
		}
	}
}
