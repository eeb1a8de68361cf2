/*
 * Shows battle progress as a fill image and a row of reward stars placed along a line between two
 * marker transforms. Awake reads the current battle's rewards, clones one star per reward, and
 * records each star's normalized spot and turn limit. At the start of each enemy turn, the
 * player's turn count is mapped onto that line and the bar animates toward it. A value of 1 shows
 * every star with an empty fill; lower values hide higher-index stars and grow the fill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarsBar : MonoBehaviour
{
    [SerializeField]
    private RectTransform starInObjectTemplate;
    [SerializeField]
    private RectTransform beginStarsLine;
    [SerializeField]
    private RectTransform endStarsLine;
    [SerializeField]
    private Image fillSlider;
    [SerializeField]
    private AnimationCurve starMoveAnimationCurve;
    [SerializeField]
    private float starMoveAnimationTime = 0.5f;

    private Vector2 minStarPosition = Vector2.zero;
    private Vector2 maxStarPosition = Vector2.zero;

    private RectTransform[] stars;
    private Local.BattleInfo battleInfo = null;
    /// <summary>
    /// Keyed by star index, one entry per star, and read directly by UpdateSlider and OnTurnStart.
    /// </summary>
    private Dictionary<int, StarInfo> starsPositions = new Dictionary<int, StarInfo>();
    private int rewardsCount = 0;
    /// <summary>
    /// The running move coroutine, kept so a new turn can stop it before starting another.
    /// </summary>
    private IEnumerator moveAnimation = null;

    class StarInfo
    {
        public float normalizedPosition;
        public int turns;
    }

    void Awake()
    {
        if (this == null)
        {
            return;
        }
        if (SingletonBehaviour<Local.InstancesSystem>.Instance == null)
        {
            Destroy(gameObject);
            return;
        }

        battleInfo = SingletonBehaviour<Local.InstancesSystem>.Instance.CurrentBattleInfo;
        if (battleInfo == null)
        {
            Destroy(gameObject);
            return;
        }

        rewardsCount = battleInfo.GetRewardInfosCount();

        minStarPosition = beginStarsLine.anchoredPosition;
        maxStarPosition = endStarsLine.anchoredPosition;

        stars = new RectTransform[rewardsCount];
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = Instantiate(starInObjectTemplate);
            stars[i].SetParent(starInObjectTemplate.parent);
            stars[i].localScale = Vector3.one;
        }
        starInObjectTemplate.gameObject.SetActive(false);

        // Stars are spread evenly from 0 to 1, and star i takes the turn limit of reward i + 1;
        // with three rewards the positions are 0, 0.5 and 1.
        for (int i = 0, c = stars.Length - 1; i < c; i++)
        {
            starsPositions.Add(i, new StarInfo()
            {
                normalizedPosition = (float)i / (float)c,
                turns = battleInfo.GetRewardInfoByIndex(i + 1).MaxTurns
            });
        }
        // The last star always sits at 1 with a turn limit of 0.
        starsPositions.Add(stars.Length - 1, new StarInfo()
        {
            normalizedPosition = 1.0f,
            turns = 0
        });

        // Starts at the full value, with every star visible at its own spot and the fill empty.
        UpdateSlider(1.0f);
    }

    void Start()
    {
        Game.Battle.Session.Instance.OnTurnStart += OnTurnStart;
    }

    void OnDestroy()
    {
        if (Game.Battle.Session.Instance != null)
        {
            Game.Battle.Session.Instance.OnTurnStart -= OnTurnStart;
        }
    }

    private void OnTurnStart(Game.Battle.Session.PlayerType player)
    {
        if (player == Game.Battle.Session.PlayerType.Enemy)
        {
            int turn = Game.Battle.Session.Instance.PlayerTurnsCount;
            // Scanning from the first star, this finds the last star whose turn limit is still at
            // or above the current turn; it stays 0 if the first limit is already passed.
            int index = 0;
            for (int i = 0; i < rewardsCount; i++)
            {
                StarInfo starInfo = starsPositions[i];
                if (turn <= starInfo.turns)
                {
                    index = i;
                }
                else
                {
                    break;
                }
            }

            StarInfo prevStar = starsPositions[index];
            StarInfo currentStar = starsPositions[index >= (rewardsCount - 1) ? index : index + 1];

            if (index >= rewardsCount - 1)
            {
                UpdateSlider(1.0f);
            }
            else
            {
                // Interpolates between the two stars by turns: with limits 10, 5, 0 at positions
                // 0, 0.5, 1 and turn 7, index is 0 and the result is 0.5 - 0.5 * 2 / 5 = 0.3.
                float normalizedPosition = currentStar.normalizedPosition - (currentStar.normalizedPosition - prevStar.normalizedPosition) * (turn - currentStar.turns) / (prevStar.turns - currentStar.turns);

                // A turn past the first star's limit gives a negative value (turn 12 above gives
                // -0.2), and the bar is then left unchanged.
                if (normalizedPosition >= 0.0f)
                {
                    if (moveAnimation != null)
                    {
                        StopCoroutine(moveAnimation);
                    }
                    StartCoroutine(moveAnimation = SmoothMoveStarToPosition(normalizedPosition));
                }
            }
        }
    }

    private IEnumerator SmoothMoveStarToPosition(float normalizedPosition)
    {
        float time = starMoveAnimationTime;
        float current = 0.0f;

        // Starts from the value currently shown, recovered from the fill, so an interrupted move
        // carries on without a jump.
        float startPosition = 1.0f - fillSlider.fillAmount;

        while (current <= time)
        {
            current += Time.deltaTime;
            float t = current / time;
            // Clamping keeps the last step from reading past the end of the curve when deltaTime
            // overshoots the duration.
            if (t > 1.0f)
            {
                t = 1.0f;
            }
            if (starMoveAnimationCurve != null)
            {
                t = starMoveAnimationCurve.Evaluate(t);
            }
            UpdateSlider(startPosition + (normalizedPosition - startPosition) * t);
            yield return null;
        }

        moveAnimation = null;
    }

    private void UpdateSlider(float normalizedValue)
    {
        Vector2 delta = maxStarPosition - minStarPosition;

        normalizedValue = Mathf.Clamp01(normalizedValue);

        for (int i = 0; i < stars.Length; i++)
        {
            RectTransform star = stars[i];
            StarInfo star0 = starsPositions[i];
            // A star appears once the value reaches the previous star's position and slides with
            // the value until it stops at its own position; the first star compares against
            // itself.
            StarInfo star1 = i < 1 ? starsPositions[0] : starsPositions[i - 1];
            if (normalizedValue >= star1.normalizedPosition)
            {
                star.gameObject.SetActive(true);

                float value = Mathf.Min(normalizedValue, star0.normalizedPosition);
                star.anchoredPosition = minStarPosition + delta * value;
            }
            else
            {
                star.gameObject.SetActive(false);
            }
        }

        // The fill is the complement of the value, so it grows as the value falls.
        fillSlider.fillAmount = 1.0f - normalizedValue;
    }
}
