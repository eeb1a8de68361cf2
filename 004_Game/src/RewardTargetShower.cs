/*
 * Reward hint with two layouts, text with an icon or a single text; each Build call shows one
 * layout and hides the other, so they never show together.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardTargetShower : MonoBehaviour
{
    [SerializeField]
    private GameObject group;
    [SerializeField]
    private Text groupedText;
    [SerializeField]
    private Image groupedIconImage;
    [SerializeField]
    private Text singleText;

    public void BuildGroup(string text, Sprite icon)
    {
        singleText.gameObject.SetActive(false);
        group.SetActive(true);
        groupedText.text = text;
        groupedIconImage.sprite = icon;
    }

    public void BuildSingleText(string text)
    {
        singleText.gameObject.SetActive(true);
        group.SetActive(false);
        singleText.text = text;
    }
}
