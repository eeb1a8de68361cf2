/*
 * Drives one side's battle health bar. It has an active fill that eases toward a target fraction,
 * and a passive fill that briefly shows the value before a hit and then fades. It also runs a
 * scale pulse with shadows, a "current/max" label and floating damage numbers. Setup registers the
 * instance in the static EnemyBar or PlayerBar slot, which PlayDamage uses to route each hit to a
 * DamageAnimation. That animation waits a delay, lowers targetActiveLifebarValue, updates the
 * label, spawns effects, then steps FadePassiveBar and ScaleBar together. Update eases the active
 * fill each frame, and Synchronize later reconciles visual health with logic health.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Elsarex.Framework;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
    public class LifeBar : MonoCached
    {
        /// <summary>
        /// Label format, filled as current health then maximum, e.g. "80/200".
        /// </summary>
        private const string HEALTH_FORMAT = "{0}/{1}";

        [SerializeField]
        private RectTransform bar;

        [SerializeField]
        private SpriteRenderer passiveLifeBarImage;

        [SerializeField]
        private RectTransform activaLifeBarFill;

        [SerializeField]
        public MaskedSlider activeLifeBar;

        /// <summary>
        /// Shows the fraction before the latest hit behind the active fill. Its progress is raised
        /// to the old value when a hit lands and lowered to the target once its sprite has faded
        /// out.
        /// </summary>
        [SerializeField]
        private MaskedSlider passiveLifeBar;

        [SerializeField]
        private Image[] shadowSprites;

        [SerializeField]
        private AnimationCurve scaleCurve;

        [SerializeField]
        private float scaleIncreaseValue = 0.2f;

        [SerializeField]
        private float damageAnimationDelay;

        [SerializeField]
        private float scaleAnimationSpeed = 2f;

        [SerializeField]
        private float fadePassiveBarSpeed = 1f;

        [SerializeField]
        private Text text;

        [SerializeField]
        private LifeBarEffect barEffectPrefab;

        [SerializeField]
        private LifeBarDamageText damageEffectPrefab;

        private Session.PlayerType player;

        /// <summary>
        /// Number of ScaleBar pulses currently running. A new pulse only starts while this is zero
        /// or the running pulse is past 0.9 of its time.
        /// </summary>
        private int scaleBarAnimationsCount;

        /// <summary>
        /// Normalized time of the running pulse, from 0 to just over 1. ScaleBar may rewind it to
        /// lengthen a pulse.
        /// </summary>
        private float scaleBarAnimationTime;

        /// <summary>
        /// Visual health in hit points. PlayDamage lowers it immediately, OnHealthMaxChanged and
        /// Synchronize reset it, and Synchronize compares it with logic health.
        /// </summary>
        private int health;

        private LifeBarEffect lastBarEffect;

        private LifeBarDamageText lastDamageEffect;

        /// <summary>
        /// Summed damage shown by the current floating text, so overlapping hits can show one
        /// total.
        /// </summary>
        private int lastIntDamage;

        /// <summary>
        /// Damage type of the previous hit. A bar effect is reused only when that type is not
        /// BaseDamage.
        /// </summary>
        private HealthManager.DamageType lastDamageType;

        /// <summary>
        /// Fraction that the active fill eases toward in Update. Each hit subtracts its damage
        /// divided by maximum health.
        /// </summary>
        private float targetActiveLifebarValue = 1f;

        /// <summary>
        /// Half-width and half-height of the visible area in world units. Setup computes them to
        /// keep damage text on screen, and they stay zero if no CanvasScaler is found.
        /// </summary>
        private Vector3 battleScreenWorldSize = Vector3.zero;

        /// <summary>
        /// True while at least one DamageAnimation is running, as counted by damageAnimationsCount.
        /// Synchronize waits on it.
        /// </summary>
        private bool damageIsPlay = false;
        private int damageAnimationsCount = 0;

        /// <summary>
        /// Raised when a hit's delay ends and the bar starts changing. It starts with an empty
        /// handler so it can be invoked without a null check.
        /// </summary>
        public event System.Action<LifeBar> OnDamage = a => {};


        public static LifeBar EnemyBar { get; private set; }


        public static LifeBar PlayerBar { get; private set; }


        /// <summary>
        /// True when either registered bar has both zero logic health and an emptied passive fill,
        /// i.e. the death has been shown as well as computed.
        /// </summary>
        public static bool IsSomeLifeBarLogicLifesAndVisualLifesIsZero =>
            (EnemyBar != null && EnemyBar.IsLogicLifesAndVisualLifesIsZero) ||
            (PlayerBar != null && PlayerBar.IsLogicLifesAndVisualLifesIsZero);


        public bool IsLogicLifesAndVisualLifesIsZero
        {
            get
            {
                Player playerInstance = null;
                if (Session.Instance != null)
                {
                    switch (this.player)
                    {
                        case Session.PlayerType.Enemy:
                            playerInstance = Session.Instance.Enemy;
                            break;

                        case Session.PlayerType.Local:
                            playerInstance = Session.Instance.Player;
                            break;

                        default:
                            playerInstance = null;
                            break;
                    }
                }

                // Passive progress reaches zero only after FadePassiveBar snaps it to the target.
                // So this stays false until the drain has finished, even when logic health is
                // already zero.
                return playerInstance != null && playerInstance.Health <= 0 &&
                       this.passiveLifeBar != null && this.passiveLifeBar.Progress <= 0;
            }
        }


        public Text LifesText => this.text;

        /// <summary>
        /// Alpha of the passive sprite. It reads as zero without a sprite, which makes
        /// FadePassiveBar end at once.
        /// </summary>
        private float PassiveLifeBarOpacity
        {
            get => this.passiveLifeBarImage != null ? this.passiveLifeBarImage.color.a : 0f;
            set
            {
                if (this.passiveLifeBarImage != null)
                {
                    var color = this.passiveLifeBarImage.color;
                    color.a = value;
                    this.passiveLifeBarImage.color = color;
                }
            }
        }

        /// <summary>
        /// Tints every shadow white with the given alpha and deactivates it below 0.01, so the
        /// shadows vanish when the pulse value is near zero.
        /// </summary>
        private float ShadowOpacity
        {
            set
            {
                foreach (var shadow in this.shadowSprites)
                {
                    shadow.color = new Color(1f, 1f, 1f, value);
                    if (value < 0.01f)
                    {
                        shadow.gameObject.SetActive(false);
                    }
                    else if (!shadow.gameObject.activeSelf)
                    {
                        shadow.gameObject.SetActive(true);
                    }
                }
            }
        }


        /// <summary>
        /// Must run before PlayDamage or Synchronize target this bar, since it fills the static
        /// slot, the player type and the visual health. Any type other than Enemy is registered as
        /// PlayerBar.
        /// </summary>
        public void Setup(Session.PlayerType playerType)
        {
            player = playerType;

            if (player == Session.PlayerType.Enemy)
            {
                EnemyBar = this;
            }
            else
            {
                PlayerBar = this;
            }

            if (text != null)
            {
                // The assignment inside the call also seeds the visual health field from the
                // session player.
                text.text = string.Format(
                    HEALTH_FORMAT,
                    health = SingletonBehaviour<Session>.Instance.GetPlayer(player).Health,
                    SingletonBehaviour<Session>.Instance.GetPlayer(player).HealthMax
                );
            }

            // Keeps the bar in step when maximum health changes. OnDestroy removes this handler.
            SingletonBehaviour<Session>.Instance.GetPlayer(player).OnHealthMaxChanged += OnHealthMaxChanged;

            // Enemy bars fill in the mirrored direction.
            passiveLifeBar.Inverse = activeLifeBar.Inverse = player == Session.PlayerType.Enemy;
            // All three values start at the same normalized health, so no drain shows on the first
            // frame.
            passiveLifeBar.Progress = targetActiveLifebarValue = activeLifeBar.Progress = SingletonBehaviour<Session>.Instance.GetPlayer(player).NormalizedHealth;
            PassiveLifeBarOpacity = 0f;
            ShadowOpacity = 0f;

            //Ищем размер экрана в Worls Space
            var root = UIHelper.FindRootCanvas(gameObject);
            if (root != null)
            {
                var scaler = root.GetComponent<CanvasScaler>();

                if (scaler != null)
                {
                    // The reference resolution gives the aspect ratio. With an orthographic camera
                    // the half-height is orthographicSize, so half-width = size × aspect, e.g. 5 ×
                    // 1920/1080 ≈ 8.89 units.
                    float aspectRatio = Mathf.Abs(scaler.referenceResolution.x / scaler.referenceResolution.y);

                    battleScreenWorldSize.y = Camera.main.orthographicSize;
                    battleScreenWorldSize.x = (battleScreenWorldSize.y * aspectRatio);
                    battleScreenWorldSize.z = 0f;
                }
            }
        }


        /// <summary>
        /// Sends a hit to PlayerBar when the target is the session's local player and to EnemyBar
        /// otherwise. It then starts that bar's DamageAnimation and the squad UI damage animation.
        /// </summary>
        public static void PlayDamage(HealthManager.DamageInfo info, bool playSound = true)
        {
            // Negative values are ignored here, while zero still plays the animation.
            if (info.Value < 0)
                return;

            LifeBar bar = null;
            if (info.Target == SingletonBehaviour<Session>.Instance.Player)
            {
                 bar = PlayerBar;
            }
            else 
            {
                bar = EnemyBar;
            }

            // Visual health drops at once, while the label only shows the new value after the
            // animation delay.
            bar.health -= info.Value;

            float maxHealth = (info.Target != null) ? (float)info.Target.HealthMax : 0f;
            // Damage as a fraction of the target's maximum, e.g. 25 of 200 gives 0.125. It is zero
            // when the maximum is zero or the target is null.
            float weight = maxHealth != 0f ? (float)info.Value / maxHealth : 0f;
            bar.StartCoroutine(bar.DamageAnimation(weight, info.Value, info.Action));
            HeroesSquadUI.PlayOnlyDamageAnimation(info, null, playSound);
        }

        /// <summary>
        /// Resets visual health, label and all fills to the logic values without animation. The
        /// label clamps health to 0..max.
        /// </summary>
        private void OnHealthMaxChanged(Player player)
        {
            health = player.Health;

            int healthMax = player.HealthMax;
            text.text = string.Format(
                HEALTH_FORMAT,
                Mathf.Clamp(health, 0, healthMax),
                healthMax
            );
            
            passiveLifeBar.Progress = targetActiveLifebarValue = activeLifeBar.Progress = player.NormalizedHealth;
        }
        
        /// <summary>
        /// Starts the reconciliation coroutine for this bar's session player.
        /// </summary>
        public void Synchronize()
        {
            StartCoroutine(Synchronize(SingletonBehaviour<Session>.Instance.GetPlayer(player)));
        }

        /// <summary>
        /// One runs per hit, so several may run at once. value is the fraction to remove, intDamage
        /// the number shown, and damageType decides whether the bar effect is reused.
        /// </summary>
        private IEnumerator DamageAnimation(float value, int intDamage, HealthManager.DamageType damageType)
        {
            damageIsPlay = true;
            // Counted so that overlapping hits keep damageIsPlay true until the last one finishes.
            damageAnimationsCount++;

            // Clearing these lets this hit pick up effects that another overlapping animation
            // spawns after this point, and reuse them instead of spawning new ones.
            lastBarEffect = null;
            lastDamageEffect = null;
            lastIntDamage = 0;

            // Counts down by frame time, so the delay is in seconds but ends on a frame boundary.
            float time = damageAnimationDelay;

            while (time > 0f)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            // The component may have been destroyed during the delay, and Unity's equality makes
            // this check true then.
            if (this == null) yield break;

            OnDamage(this);

            // The passive fill is shown opaque at the pre-hit fraction before the target drops.
            // This keeps the lost chunk visible while the active fill eases down.
            passiveLifeBar.Progress = targetActiveLifebarValue;
            PassiveLifeBarOpacity = 1f;
            targetActiveLifebarValue -= value;

            if (SingletonBehaviour<Session>.Instance == null) yield break;
            Player playerInstance = SingletonBehaviour<Session>.Instance.GetPlayer(player);
            if (playerInstance == null) yield break;

            int healthMax = SingletonBehaviour<Session>.Instance.GetPlayer(player).HealthMax;
            text.text = string.Format(
                HEALTH_FORMAT,
                Mathf.Clamp(health, 0, healthMax),
                healthMax
            );

            var canvasRoot = GetComponentInParent<Canvas>();

            if (activaLifeBarFill != null)
            {
                //Бар ефект
                if (lastBarEffect == null || lastDamageType == HealthManager.DamageType.BaseDamage)
                {
                    // Spawns a new edge effect only while more than 10% of the bar remains after
                    // this hit.
                    if (barEffectPrefab != null && targetActiveLifebarValue > 0.1f)
                    {
                        // Parented to the bar first so EdgePosition applies in the bar's local
                        // space. It is then moved under the root canvas keeping its world
                        // position, and given unit scale.
                        var newBarEffect = Instantiate(barEffectPrefab);
                        newBarEffect.transform.SetParent(activeLifeBar.transform.parent, false);
                        newBarEffect.transform.localPosition = activeLifeBar.EdgePosition;
                        newBarEffect.transform.SetParent(canvasRoot.transform, true);
                        newBarEffect.transform.localScale = Vector3.one;
                        lastBarEffect = newBarEffect;
                    }
                }
                else
                {
                    // Reuses the effect that another overlapping hit spawned, moving it to the
                    // current edge.
                    lastBarEffect.transform.SetParent(activeLifeBar.transform.parent, false);
                    lastBarEffect.transform.localPosition = activeLifeBar.EdgePosition;
                    lastBarEffect.transform.SetParent(canvasRoot.transform, true);
                    lastBarEffect.transform.localScale = Vector3.one;
                }


                lastDamageType = damageType;
                //Текст с урном
                if (lastDamageEffect == null)
                {
                    // The first hit to reach this point spawns the text, and on enemy bars it
                    // plays the "uronInvert" animator state.
                    if (damageEffectPrefab != null)
                    {
                        var newDamageEffect = Instantiate(damageEffectPrefab);
                        newDamageEffect.SetText("-" + intDamage);
                        newDamageEffect.transform.SetParent(activeLifeBar.transform.parent, false);
                        newDamageEffect.transform.localPosition = activeLifeBar.EdgePosition;
                        newDamageEffect.transform.SetParent(canvasRoot.transform, true);
                        newDamageEffect.transform.localScale = Vector3.one;

                        if (player == Session.PlayerType.Enemy)
                        {
                            var animators = newDamageEffect.GetComponentsInChildren<Animator>(true);

                            if (animators != null && animators.Length > 0)
                            {
                                animators[0].Play("uronInvert");
                            }
                        }

                        lastDamageEffect = newDamageEffect;
                        lastIntDamage = intDamage;
                    }
                }
                else
                {
                    // Overlapping hits add up, so after hits of 30 and 20 the reused text reads
                    // "-50".
                    lastDamageEffect.SetText("-" + (lastIntDamage += intDamage));
                    lastDamageEffect.transform.SetParent(activeLifeBar.transform.parent, false);
                    lastDamageEffect.transform.localPosition = activeLifeBar.EdgePosition;
                    lastDamageEffect.transform.SetParent(canvasRoot.transform, true);
                    lastDamageEffect.transform.localScale = Vector3.one;
                }

                //Проверка на то, что урон с учётом его отступа от краёв не должен выходить за пределы игрового экрана
                Vector3 validDamageTextPosition = lastDamageEffect != null ? lastDamageEffect.transform.position : Vector3.zero;
                // Margin in world units from the screen edges. Only x is clamped: with half-width
                // 8.89 the text stays between -7.14 and 7.14.
                float minDistanceFromCameraEdgeToDamageText = 1.75f;

                //Слева
                if (validDamageTextPosition.x < -battleScreenWorldSize.x + minDistanceFromCameraEdgeToDamageText)
                {
                    validDamageTextPosition.x = -battleScreenWorldSize.x + minDistanceFromCameraEdgeToDamageText;
                }

                //Справа
                if (validDamageTextPosition.x > battleScreenWorldSize.x - minDistanceFromCameraEdgeToDamageText)
                {
                    validDamageTextPosition.x = battleScreenWorldSize.x - minDistanceFromCameraEdgeToDamageText;
                }

                //Применение
                if (lastDamageEffect != null)
                    lastDamageEffect.transform.position = validDamageTextPosition;
            }

            //Проигрывание основных анимаций
            var anims = new List<IEnumerator>();
            // Both enumerators are stepped by hand once per frame instead of being started as
            // coroutines. They run side by side, and this animation ends only when both have
            // finished.
            anims.Add(FadePassiveBar());
            anims.Add(ScaleBar());

            while (anims.Count > 0)
            {
                for (int i = 0; i < anims.Count; i++)
                {
                    if (!anims[i].MoveNext())
                    {
                        anims.RemoveAt(i);
                        // Steps back after a removal so the element that moved into this index is
                        // not skipped.
                        i--;
                    }
                }
                yield return null;
                if (this == null) yield break;
            }

            // Not reached if the component is destroyed mid-animation.
            damageAnimationsCount--;
            damageIsPlay = damageAnimationsCount > 0;
        }

        /// <summary>
        /// Pulses the bar's scale from 1 to 1 + scaleIncreaseValue × curve over
        /// 1/scaleAnimationSpeed seconds, which is 0.5 s at speed 2. Shadow opacity follows the
        /// same curve value.
        /// </summary>
        private IEnumerator ScaleBar()
        {
            // A pulse already running absorbs the new hit. Past its midpoint its time is mirrored,
            // e.g. 0.7 becomes 0.3, so the pulse lasts longer.
            if (scaleBarAnimationsCount > 0 && scaleBarAnimationTime < 0.9f)
            {
                if (scaleBarAnimationTime > 0.5f)
                {
                    scaleBarAnimationTime = 1f - scaleBarAnimationTime;
                }

                yield break;
            }

            ++scaleBarAnimationsCount;
            bar.localScale = Vector3.one;

            float time = 1f;
            scaleBarAnimationTime = 0f;

            while (scaleBarAnimationTime <= time)
            {
                // After the step that passes 1, t is clamped to 1 for one last frame and then the
                // loop exits.
                scaleBarAnimationTime += Time.deltaTime * scaleAnimationSpeed;
                var t = scaleBarAnimationTime / time;

                if (t > 1f)
                {
                    t = 1f;
                }

                if (scaleCurve != null)
                {
                    t = scaleCurve.Evaluate(t);
                }

                var scale = 1f + t * scaleIncreaseValue;
                bar.localScale = new Vector3(scale, scale, 1f);

                ShadowOpacity = t;

                yield return null;
            }

            --scaleBarAnimationsCount;
        }

        /// <summary>
        /// Fades the passive sprite by fadePassiveBarSpeed alpha per second, one second from full
        /// at speed 1. It then snaps the passive fill to the current target so it sits hidden
        /// behind the active fill.
        /// </summary>
        private IEnumerator FadePassiveBar()
        {
            while (PassiveLifeBarOpacity > 0f)
            {
                PassiveLifeBarOpacity -= Time.deltaTime * fadePassiveBarSpeed;
                yield return null;
            }
            passiveLifeBar.Progress = targetActiveLifebarValue;
        }

        /// <summary>
        /// Waits half a second, then waits until no hit animation has run for a further half
        /// second, repeating if one started meanwhile. If visual and logic health then differ, it
        /// logs a warning and animates the label and fills to the logic value.
        /// </summary>
        private IEnumerator Synchronize(Player player)
        {
            yield return new WaitForSeconds(0.5f);

            do
            {
                while (damageIsPlay)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);
            }
            while (damageIsPlay);

            if (player == null) yield break;

            int targetHealth = player.Health;

            if (health != targetHealth)
            {
                if (Session.Instance != null)
                {
                    var enemy = Session.Instance.GetEnemyOf(player);
                    if (enemy != null && player != null)
                    {
                        // When both players share a name, the player type is logged instead to
                        // tell them apart.
                        Debug.LogWarningF(
                            "Visual health of {0} != logic health: visual = {1}; logic = {2}",
                            enemy.Info.Name == player.Info.Name ? this.player.ToString() : player.Info.Name,
                            health,
                            targetHealth
                        );
                    }   
                }
            }
            else
                yield break;

            int healthMax = player.HealthMax;
            int hpStart = health;
            health = targetHealth;

            // On a gain, the passive fill jumps to the higher fraction and fades in, and the
            // active target is raised at the end. On a loss, the passive fill holds the old target
            // while the active target drops and the passive fill fades out.
            if (hpStart < health)
            {
                passiveLifeBar.Progress = player.NormalizedHealth;
                PassiveLifeBarOpacity = 0f;
            }
            else
            {
                passiveLifeBar.Progress = targetActiveLifebarValue;
                targetActiveLifebarValue = player.NormalizedHealth;
                PassiveLifeBarOpacity = 1f;
            }

            // time advances by three frame times per frame, so the loop spans about a third of a
            // second.
            for (float time = Time.deltaTime * 3f; time < 1f; time += Time.deltaTime * 3f)
            {
                yield return null;

                if (hpStart < health)
                {
                    // (1 − cos(πt))/2 eases from 0 to 1. At t = 0.5 it is 0.5, so a change from
                    // 120 to 80 shows 100 half-way.
                    PassiveLifeBarOpacity = Mathf.Clamp01((1f - Mathf.Cos(time * UnityEngine.Mathf.PI)) * 0.5f);
                }
                else
                {
                    PassiveLifeBarOpacity = 1f - Mathf.Clamp01((1f - Mathf.Cos(time * UnityEngine.Mathf.PI)) * 0.5f);
                }

                if (text != null)
                {
                    text.text = string.Format(
                        HEALTH_FORMAT,
                        Mathf.Clamp(
                            Mathf.RoundToInt(Mathf.Lerp(hpStart, targetHealth, (1f - Mathf.Cos(time * UnityEngine.Mathf.PI)) * 0.5f)),
                            0,
                            healthMax
                        ),
                        healthMax
                    );
                }
            }

            if (text != null)
            {
                text.text = string.Format(
                    HEALTH_FORMAT,
                    Mathf.Clamp(health, 0, healthMax),
                    healthMax
                );
            }

            // Final state: the passive fill is hidden. On a gain the active target is now raised,
            // and on a loss the passive fill is lowered to match.
            PassiveLifeBarOpacity = 0f;
            if (player != null)
            {
                if (hpStart < health)
                {
                    targetActiveLifebarValue = player.NormalizedHealth;
                }
                else
                {
                    if (this.passiveLifeBar != null)
                    {
                        passiveLifeBar.Progress = player.NormalizedHealth;
                    }
                }
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Unsubscribes from maximum-health changes and clears the static slot for this bar's
        /// player type.
        /// </summary>
        private void OnDestroy()
        {
            var session = SingletonBehaviour<Session>.Instance;
            var sessionPlayer = session != null ? session.GetPlayer(player) : null;
            if (sessionPlayer != null)
            {
                sessionPlayer.OnHealthMaxChanged -= OnHealthMaxChanged;
            }

            if (player == Session.PlayerType.Enemy)
            {
                EnemyBar = null;
            }
            else
            {
                PlayerBar = null;
            }
        }

        private void Update()
        {
            if (this.activeLifeBar != null)
            {
                // Eases the active fill toward the target each frame with factor 0.25, so the
                // speed depends on frame rate.
                this.activeLifeBar.Progress = Mathf.LerpClamp(this.activeLifeBar.Progress, this.targetActiveLifebarValue, 0.25f);
            }
        }
    }
}
