/*
 * Turns the transform's local rotation between two Euler orientations by blending the quaternion
 * components linearly with the curve output.
 */
using UnityEngine;

namespace Elsarex.Framework {
	public class InterpolatorRotation : InterpolatorSingleFunction {
		[SerializeField]
		private Vector3 eulerFrom;
		[SerializeField]
		private Vector3 eulerTo;

		private Quaternion From;
		private Quaternion To;

		private bool isNegative;

		protected override void Interpolate (float f){
			Quaternion localRot;
			if(isNegative){
				localRot.x = From.x - (To.x + From.x) * f;
				localRot.y = From.y - (To.y + From.y) * f;
				localRot.z = From.z - (To.z + From.z) * f;
				localRot.w = From.w - (To.w + From.w) * f;
			}else{
				localRot.x = From.x + (To.x - From.x) * f;
				localRot.y = From.y + (To.y - From.y) * f;
				localRot.z = From.z + (To.z - From.z) * f;
				localRot.w = From.w + (To.w - From.w) * f;
			}
			selfTransform.localRotation = localRot;
		}

		protected override void Awake (){
			base.Awake ();
			
			From = Quaternion.Euler(eulerFrom);
			To = Quaternion.Euler(eulerTo);
			
			// A negative dot product puts To in the opposite hemisphere. Because q and -q describe
			// the same rotation, the blend then heads toward -To, which takes the shorter arc.
			isNegative = From.x * To.x + From.y * To.y + From.z * To.z + From.w * To.w < 0;
		}
	}
}
