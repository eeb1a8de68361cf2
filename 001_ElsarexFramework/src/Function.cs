/*
 * Easing curves that map a progress value t to an output: linear, power, a Unity AnimationCurve,
 * and a power curve split into two halves. Interpolators call Evaluate with t in 0..1 on each
 * frame, or call EvaluateInverse to run the output backwards.
 */
using UnityEngine;

namespace Elsarex.Framework {
	public abstract class Function {
		public abstract float Evaluate(float t);

		/// <summary>
		/// Mirrors the output, not t: for the linear curve, 0.25 gives 0.75.
		/// </summary>
		public float EvaluateInverse(float t){
			return 1-Evaluate(t);
		}
	}

	public abstract class FunctionSingelton<T> : Function where T : Function, new() {
		private static T instance = null;
		/// <summary>
		/// Created on first read and then shared by every instance of T.
		/// </summary>
		public T Instance {
			get{
				if(instance == null) instance = new T();
				return instance;
			}
		}
	}

	public class FunctionLinear : FunctionSingelton<FunctionLinear> {
		public override float Evaluate (float t){
			return t;
		}
	}

	public class FunctionExponential : Function {
		protected float power = 1;

		public FunctionExponential(float power){
			this.power = power;
		}

		public override float Evaluate(float t){
			return Mathf.Pow(t, power);
		}
	}

	public class FunctionAnimCurve : Function {
		AnimationCurve curve;
		
		public FunctionAnimCurve(AnimationCurve curve){
			this.curve = curve;
		}

		public override float Evaluate(float t){
			return curve.Evaluate(t);
		}
	}

	public class FunctionPseudoSigmoid : Function {
		protected float power = 1;
		public FunctionPseudoSigmoid(float power){
			this.power = power;
		}

		/// <summary>
		/// A power curve on each half, joined at 0.5: with power 2, t=0.25 gives (0.5^2)*0.5 =
		/// 0.125 and t=0.75 gives 0.5+(1-0.5^2)*0.5 = 0.875.
		/// </summary>
		public override float Evaluate(float t){
			if(t < 0.5f){
				return Mathf.Pow(t * 2f, power) * 0.5f;
			}else{
				return 0.5f + (1 - Mathf.Pow(1 - (t - 0.5f) * 2f, power)) * 0.5f; 
			}
		}
	}
}
