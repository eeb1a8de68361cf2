/*
 * Inspector component that builds a power or pseudo-sigmoid curve on first request and returns
 * that same object on every later call.
 */
using UnityEngine;

namespace Elsarex.Framework {
	public class FunctionMonoExponent : FunctionMono {
		[SerializeField]
		private float power = 1;
		[SerializeField]
		private bool pseudoSigmoid = false;

		private Function function;

		public override Function GetFunction () {
			if(function == null){
				if(pseudoSigmoid){
					function = new FunctionPseudoSigmoid(power);
				}else{
					function = new FunctionExponential(power);
				}
			}
			return function;
		}
	}
}
