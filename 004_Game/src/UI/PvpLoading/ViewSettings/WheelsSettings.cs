using System;
using UnityEngine;

namespace UI.PvpLoading.ViewSettings
{
	// Token: 0x02000E78 RID: 3704
	[Serializable]
	public struct WheelsSettings
	{
		// Token: 0x04005425 RID: 21541
		[SerializeField]
		public WheelsSettings.Wheel[] wheels;

		// Token: 0x04005426 RID: 21542
		[SerializeField]
		public float speed;

		// Token: 0x04005427 RID: 21543
		[SerializeField]
		public AnimationCurve curveStart;

		// Token: 0x04005428 RID: 21544
		[SerializeField]
		public AnimationCurve curveEnd;

		// Token: 0x04005429 RID: 21545
		[SerializeField]
		public float startAnimationLength;

		// Token: 0x0400542A RID: 21546
		[SerializeField]
		public float endAnimationLength;

		// Token: 0x02000E79 RID: 3705
		[Serializable]
		public struct Wheel
		{
			// Token: 0x0400542B RID: 21547
			[SerializeField]
			public RectTransform transform;

			// Token: 0x0400542C RID: 21548
			[SerializeField]
			public float direction;

			// Token: 0x0400542D RID: 21549
			[SerializeField]
			public float perimetr;
		}
	}
}
