/*
 * Bit flags naming analytics back ends, so they can combine: Flurry | Adjust = 257.
 */
using System;

namespace Analytics {
		
	[Flags]
	public enum AnalyticsService {
		Unknown = 0,
		Flurry = 1 << 0,
		UnityCloud = 1 << 1,
		AppMetrica = 1 << 2,
		AppsFlyer = 1 << 3,
		Amplitude = 1 << 4,
		Facebook = 1 << 5,
		Google = 1 << 6,
		ElsarexCustom = 1 << 7,
		Adjust = 1 << 8
	}

}
