/*
 * Coin variant of the pooled effect, stored in the pool under the Coin key.
 */
using Elsarex.Framework;

public class VisualEffectCoin : VisualEffectAbstract
{ 
    private const string RESOURCES_FOLDER_COIN = "coinEffect";
    private const VisualEffectAbstract.EffectType SELF_KEY = VisualEffectAbstract.EffectType.Coin;
    
	public override VisualEffectAbstract.EffectType Key { get { return VisualEffectAbstract.EffectType.Coin; } protected set {} }

 	public static void Initialize(ISubscriber<PoolManager.InstantiateResult, VisualEffectAbstract.EffectType> listener)
	{  
	    // Asks PoolManager to instantiate coin effects from the "coinEffect" path and report each
	    // result to listener under the Coin key.
	    PoolManager.InstantiateAll<VisualEffectCoin, VisualEffectAbstract.EffectType>(new string[] { RESOURCES_FOLDER_COIN }, listener, VisualEffectAbstract.EffectType.Coin);
	}
}
