/*
 * Base for scene components that supply a curve to interpolators; the AnimationCurve variant wraps
 * its curve once and then reuses the wrapper.
 */
using UnityEngine;

namespace Elsarex.Framework {
	public abstract class FunctionMono : MonoCached {
		public abstract Function GetFunction();
	}

	public class FunctionMonoCurve : FunctionMono {
		[SerializeField]
		private AnimationCurve curve;
		private Function function;

		public override Function GetFunction () {
			if(function == null){
				function = new FunctionAnimCurve(curve);
			}

			return function;
		}
	}
}
