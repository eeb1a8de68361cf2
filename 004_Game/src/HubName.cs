/*
 * Keeps the Text on the same object showing the player's name. The name is checked every frame and
 * written only when it differs.
 */
using Local;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class HubName : MonoBehaviour {
    private Text text;

    private void Update() {
        if (PlayerProgress.Instance != null) {
            if (text.text != PlayerProgress.Instance.Name) {
                text.text = PlayerProgress.Instance.Name;
            }
        }
    }

    private void Start() {
        text = GetComponent<Text>();
    }
}
