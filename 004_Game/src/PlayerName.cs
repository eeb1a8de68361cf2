/*
 * Writes a non-local player's name into the attached Text, waiting frame by frame for the session
 * and that player to exist if needed. The local player's label is left unchanged. In an offline
 * game, the enemy's name goes through Localizer.LocalizeAndShow instead of being set directly.
 */
using System.Collections;
using Game.Battle;
using Game.Battle.Visual;
using Localization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public sealed class PlayerName : MonoBehaviour
{
    [SerializeField]
    private Session.PlayerType player;

    private void Awake()
    {
        // Only non-local player types are filled in.
        if (player != Session.PlayerType.Local)
        {
            if (SingletonBehaviour<Session>.Instance != null)
            {
                Player p = SingletonBehaviour<Session>.Instance.GetPlayer(player);
                if (p != null)
                {
                    SetName(p.Info.Name);
                }
                else
                {
                    StartCoroutine(WaitForPlayerExist());
                }
            }
            else
            {
                StartCoroutine(WaitForPlayerExist());
            }
        }
    }

    private IEnumerator WaitForPlayerExist()
    {
        while (SingletonBehaviour<Session>.Instance == null)
            yield return null;

        Player p = null;
        // Polls every frame, with no time limit, until the session returns a player of this type.
        while ((p = SingletonBehaviour<Session>.Instance.GetPlayer(player)) == null)
            yield return null;

        SetName(p.Info.Name);
    }

    private void SetName(string name)
    {
        if (SingletonBehaviour<Session>.Instance is GameOffline && player == Session.PlayerType.Enemy)
        {
            Localizer.LocalizeAndShow(GetComponent<Text>(), name);
        }
        else
        {
            GetComponent<Text>().text = name;
        }
    }
}
