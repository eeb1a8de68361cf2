/*
 * Scales the transform's local scale along the straight line from From to To by the curve output
 * f; an f outside 0..1 overshoots past the ends.
 */
using UnityEngine;

namespace Elsarex.Framework {
	public class InterpolatorScale : InterpolatorSingleFunction {
		[SerializeField]
		public Vector3 From;
		[SerializeField]
		public Vector3 To;

		protected override void Interpolate (float f){
			Vector3 localScale;
			localScale.x = From.x + (To.x - From.x) * f;
			localScale.y = From.y + (To.y - From.y) * f;
			localScale.z = From.z + (To.z - From.z) * f;
			
			selfTransform.localScale = localScale;
		}
	}
}
