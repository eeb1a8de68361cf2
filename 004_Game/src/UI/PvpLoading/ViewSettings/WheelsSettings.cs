using System;
using UnityEngine;

namespace UI.PvpLoading.ViewSettings
{
	[Serializable]
	public struct WheelsSettings
	{
		[SerializeField]
		public WheelsSettings.Wheel[] wheels;

		[SerializeField]
		public float speed;

		[SerializeField]
		public AnimationCurve curveStart;

		[SerializeField]
		public AnimationCurve curveEnd;

		[SerializeField]
		public float startAnimationLength;

		[SerializeField]
		public float endAnimationLength;

		[Serializable]
		public struct Wheel
		{
			[SerializeField]
			public RectTransform transform;

			[SerializeField]
			public float direction;

			[SerializeField]
			public float perimetr;
		}
	}
}
