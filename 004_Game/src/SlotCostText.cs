/*
 * Sets its Text once, on Awake, to the squad slot cost for the current number of squad heroes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SlotCostText : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Text>().text = Game.Settings.SquadSettings.Instance.GetSlotCost(Local.PlayerProgress.Instance.Squad.Heroes.Length).ToString();
    }
}
