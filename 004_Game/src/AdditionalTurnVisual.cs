/// <summary>
/// Extra-turn banner: passes its localization key to ChangeText on Start, and subscribes
/// PlayAnimation to the session's OnBonusTurnStart event, removing the handler in the matching
/// override.
/// </summary>
public class AdditionalTurnVisual : MoveTurnVisual
{
    private const string LOCALIZATION_KEY = "extra turn";
	
    protected virtual void Start()
    {
        ChangeText(LOCALIZATION_KEY);
    }

    protected override void SubscribeToEvents()
    {
        Game.Battle.Session.Instance.OnBonusTurnStart += PlayAnimation;
    }

    protected override void UnsubscribeFromEvents()
    {
        Game.Battle.Session.Instance.OnBonusTurnStart -= PlayAnimation;
    }
}
