/*
 * Continuous mechanics bound to STUN, adding nothing beyond its base.
 */
namespace Game.Settings
{
	[ClassByType("STUN")]
	public class StunMechanics : ActiveContinuousMechanics
	{
	}
}
