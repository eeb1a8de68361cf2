/*
 * Previews the player's next rank by giving HubRank a temporary PlayerProgress built from the
 * current one, with an empty squad, inventory and collection, a placeholder name, and glory set to
 * the target.
 */
using UnityEngine;

public class UpdateNextRank : MonoBehaviour
{
    [SerializeField] private HubRank hubRank;
    [SerializeField] private GameObject frameWithFullRank;
    [SerializeField] private GameObject frameWithNotFullRank;

    /// <summary>
    /// Public static, so the name shown in the preview can be changed from elsewhere before Start
    /// runs.
    /// </summary>
    [System.NonSerialized] public static string tempName = "temp player";

    void Start()
    {
        var origin = Local.PlayerProgress.Instance;

        var fakeEmptytSquad = new Local.SquadProgress(new Local.HeroProgress[0]);
        // The winstreak end timer is converted to server time, or 0 when unset. The initializer
        // then sets Glory to TargetGlory so the preview shows the target reached.
        var fakeProgress = new Local.PlayerProgress(origin.Glory,
            origin.Grade,
            origin.Rank,
            origin.Gold,
            origin.Diamond,
            origin.TransactionID,
            tempName,
            fakeEmptytSquad,
            new Local.InventoryProgress(),
            new System.Collections.Generic.HashSet<Local.HeroProgress>(),
            null,
            origin.Lifes,
            null,
            null,
            origin.WinstreakStep,
			origin.WinstreakEndTimer != null ? GameCore.ConvertDateTimeToServerTime((System.DateTime)origin.WinstreakEndTimer) : 0)
        { Glory = origin.TargetGlory };

        hubRank.SetPlayer(fakeProgress, false);
        hubRank.SetPlayerTitle(origin.CurrentTitle);

        // The frames switch only when both are assigned, using the same last-rank test as
        // InfoGlory.
        if (frameWithFullRank != null && frameWithNotFullRank != null)
        {
            bool isMax = origin.Grade >= SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.Rank.Length - 1;
            frameWithFullRank.SetActive(isMax);
            frameWithNotFullRank.SetActive(!isMax);
        }
    }
}
