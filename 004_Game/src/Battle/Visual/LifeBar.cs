/*
 * Animated health bar for one side of a battle, created by LifeBarBuilder and bound when the
 * battle starts. Setup ties the bar to the local player or the enemy, publishes it through a
 * static property and fills both sliders. PlayDamage routes a damage report to the matching bar,
 * subtracts the damage from its visual health and starts DamageAnimation. That animation drops the
 * active slider, shows the old level on the fading passive slider, pulses the bar scale and spawns
 * or reuses floating effects. Synchronize later waits for running damage animations to finish,
 * then eases the visual health to the logic health if they differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Battle.Visual
{
    public class LifeBar : Elsarex.Framework.MonoCached
    {
        /// <summary>
        /// Added to a base scale of 1 at the curve's peak: with curve output 1 and 0.2 here, the
        /// bar reaches scale 1.2.
        /// </summary>
        [UnityEngine.SerializeField]
        private float scaleIncreaseValue = 0.2F; // +20%
        [UnityEngine.SerializeField]
        private float scaleAnimationSpeed = 2F;  // ~0.5s
        [UnityEngine.SerializeField]
        private float fadePassiveBarSpeed = 1F;
        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform bar;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image passiveLifeBarImage;
        /// <summary>
        /// Only tested for null: when it is missing, DamageAnimation skips every floating effect.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform activaLifeBarFill;
        [UnityEngine.SerializeField]
        private MaskedSlider activeLifeBar;
        [UnityEngine.SerializeField]
        private MaskedSlider passiveLifeBar;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image[] shadowSprites;
        [UnityEngine.SerializeField]
        private UnityEngine.AnimationCurve scaleCurve;
        [UnityEngine.SerializeField]
        private float damageAnimationDelay;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text text;

        [UnityEngine.SerializeField]
        private LifeBarEffect barEffectPrefab;
        [UnityEngine.SerializeField]
        private LifeBarDamageText damageEffectPrefab;

        /// <summary>
        /// Chooses which Game player this bar reads and which static slot, EnemyBar or PlayerBar,
        /// it occupies.
        /// </summary>
        private Game.PlayerType player;
        /// <summary>
        /// Shared by overlapping ScaleBar runs: the count marks a pulse in progress, and the time
        /// is that pulse's normalized progress, which a new hit can rewind.
        /// </summary>
        private int scaleBarAnimationsCount = 0;
        private float scaleBarAnimationTime = 0F;
        /// <summary>
        /// Visual health: lowered at once by PlayDamage, and reset to the logic health by
        /// OnHealthMaxChanged and Synchronize.
        /// </summary>
        private int health;

        private const string HEALTH_FORMAT = "{0}/{1}";

        /// <summary>
        /// Set by Setup and cleared by OnDestroy; PlayDamage uses them to find the bar for a damage
        /// target.
        /// </summary>
        public static LifeBar EnemyBar { get; private set; }
        public static LifeBar PlayerBar { get; private set; }

        /// <summary>
        /// Cleared when each DamageAnimation starts. Another DamageAnimation that finishes its
        /// delay first can set them, and that is when the reuse branches below apply.
        /// </summary>
        private LifeBarEffect lastBarEffect;
        private LifeBarDamageText lastDamageEffect;
        private int lastIntDamage = 0;
        private HealthManager.DamageType lastDamageType;

        /// <summary>
        /// True when either registered bar has logic health at or below zero and a fully drained
        /// passive slider.
        /// </summary>
        public static bool IsSomeLifeBarLogicLifesAndVisualLifesIsZero
        {
            get
            {
                return (EnemyBar != null && EnemyBar.IsLogicLifesAndVisualLifesIsZero) ||
                    (PlayerBar != null && PlayerBar.IsLogicLifesAndVisualLifesIsZero);
            }
        }
        /// <summary>
        /// A drained passive slider means the fading old-health layer has caught up, so both the
        /// logic and the visuals show an empty bar. This is false when Game is missing or the
        /// player type is neither Local nor Enemy.
        /// </summary>
        public bool IsLogicLifesAndVisualLifesIsZero
        {
            get
            {
                Player logicLife = null;
                if (SingletonBehaviour<Game>.Instance != null)
                {
                    switch (player)
                    {
                        case Game.PlayerType.Local:
                            logicLife = SingletonBehaviour<Game>.Instance.Player;
                            break;
                        case Game.PlayerType.Enemy:
                            logicLife = SingletonBehaviour<Game>.Instance.Enemy;
                            break;
                    }
                }
                if (logicLife != null &&
                    logicLife.Health <= 0 &&
                    passiveLifeBar != null &&
                    passiveLifeBar.Progress <= 0F)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// damageAnimationsCount counts DamageAnimation coroutines in progress; damageIsPlay stays
        /// true while any remain, and Synchronize waits on it.
        /// </summary>
        private bool damageIsPlay = false;
        private int damageAnimationsCount = 0;

        /// <summary>
        /// World point derived from the canvas reference size and used to limit damage text
        /// horizontally; it stays zero if no root canvas or scaler is found.
        /// </summary>
        private UnityEngine.Vector3 battleScreenWorldSize = UnityEngine.Vector3.zero;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event System.Action<LifeBar> OnDamage = (a) => { };

        /// <summary>
        /// Must run after Game's players exist, since it reads the player's health and subscribes
        /// to that player's maximum-health changes; LifeBarBuilder calls it on battle start.
        /// </summary>
        public void Setup(Game.PlayerType playerType)
        {
            this.player = playerType;
            if (this.player == Game.PlayerType.Enemy)
                LifeBar.EnemyBar = this;
            else
                LifeBar.PlayerBar = this;

            if (this.text != null)
            {
                this.health = SingletonBehaviour<Game>.Instance.GetPlayer(this.player).Health;
                this.text.text = string.Format(HEALTH_FORMAT, this.health, SingletonBehaviour<Game>.Instance.GetPlayer(this.player).HealthMax);
            }

            SingletonBehaviour<Game>.Instance.GetPlayer(this.player).OnHealthMaxChanged += OnHealthMaxChanged;

            // The enemy's sliders fill in the opposite direction.
            bool inverse = this.player == Game.PlayerType.Enemy;
            this.activeLifeBar.Inverse = inverse;
            this.passiveLifeBar.Inverse = inverse;

            this.activeLifeBar.Progress = 1F;
            this.passiveLifeBar.Progress = 1F;
            // The passive layer and the shadows stay hidden until a hit shows them.
            this.PassiveLifeBarOpacity = 0F;
            this.ShadowOpacity = 0F;

            var rootCanvas = UI.UIHelper.FindRootCanvas(this.gameObject);
            if (rootCanvas != null)
            {
                var scaler = rootCanvas.GetComponent<UnityEngine.UI.CanvasScaler>();
                if (scaler != null)
                {
                    // Converts the scaled reference resolution to a world point through the main
                    // camera and halves it; DamageAnimation uses its x as the horizontal limit.
                    var size = scaler.referenceResolution * scaler.scaleFactor;
                    this.battleScreenWorldSize = UnityEngine.Camera.main.ScreenToWorldPoint(size) / 2;
                }
            }
        }

        /// <summary>
        /// Zero or negative damage is ignored, and any target other than the local Player instance
        /// goes to the enemy bar. The slider drop is damage divided by the target's maximum health:
        /// 30 damage with HealthMax 200 moves the bar by 0.15, while a null target or a zero
        /// maximum gives 0.
        /// </summary>
        public static void PlayDamage(HealthManager.DamageInfo info)
        {
            if (info.Value <= 0)
            {
                return;
            }

            LifeBar lifeBar = null;
            if (object.ReferenceEquals(info.Target, SingletonBehaviour<Game>.Instance.Player))
            {
                // health down
                lifeBar = LifeBar.PlayerBar;
            }
            else
            {
                lifeBar = LifeBar.EnemyBar;
            }
            // Visual health drops at once, before the animation delay, so text written later in
            // the animation already shows the new value.
            lifeBar.health -= info.Value;

            var normilized = info.Target == null ? 0F : info.Target.HealthMax;
            normilized = normilized == 0F ? 0F : info.Value / normilized;
            lifeBar.StartCoroutine(lifeBar.DamageAnimation(normilized, info.Value, info.Action));

            HeroesSquadUI.PlayOnlyDamageAnimation(info);
        }

        /// <summary>
        /// Resets visual health to the logic value and sets both sliders to the normalized health
        /// without animation; the text is clamped to the range 0 to HealthMax.
        /// </summary>
        private void OnHealthMaxChanged(Player player)
        {
            this.health = player.Health;
            
            var healthMax = player.HealthMax;
            this.text.text = string.Format(HEALTH_FORMAT, Mathf.Clamp(this.health, 0, healthMax), healthMax);

            this.activeLifeBar.Progress = this.passiveLifeBar.Progress = player.NormalizedHealth;
        }

        /// <summary>
        /// Starts the coroutine that reconciles visual health with the logic player's health once
        /// animations settle.
        /// </summary>
        public void Synchronize()
        {
            StartCoroutine(this.Synchronize(SingletonBehaviour<Game>.Instance.GetPlayer(this.player)));
        }

        /// <summary>
        /// Each call is counted in damageAnimationsCount so Synchronize waits while it runs. After
        /// damageAnimationDelay seconds it raises OnDamage, freezes the current level on the opaque
        /// passive slider and lowers the active slider by value. It then places floating effects at
        /// the slider edge and steps FadePassiveBar and ScaleBar together each frame.
        /// </summary>
        private IEnumerator DamageAnimation(float value, int intDamage, HealthManager.DamageType damageType)
        {
            damageAnimationsCount++;
            damageIsPlay = true;

            lastBarEffect = null;
            lastDamageEffect = null;
            lastIntDamage = 0;

            float time = damageAnimationDelay;

            while (time > 0F)
            {
                time -= UnityEngine.Time.deltaTime;
                yield return null;
            }

            this.OnDamage(this);

            // The passive slider keeps the level from before this hit, so the difference shows as
            // a strip that later fades.
            this.passiveLifeBar.Progress = this.activeLifeBar.Progress;
            this.PassiveLifeBarOpacity = 1F;
            this.activeLifeBar.Progress -= value;

            var healthMax = SingletonBehaviour<Game>.Instance.GetPlayer(this.player).HealthMax;
            this.text.text = string.Format(HEALTH_FORMAT, Mathf.Clamp(this.health, 0, healthMax), healthMax);

            if (this.activaLifeBarFill != null)
            {
                // A new edge effect is made when none is held or the last damage type was NONE,
                // and only if the active slider stays above 0.1 after the drop, so none appears on
                // a nearly empty bar.
                if (lastBarEffect == null || lastDamageType == HealthManager.DamageType.NONE)
                {
                    if (barEffectPrefab != null &&
                        this.activeLifeBar.Progress > 0.1F)
                    {
                        var effect = Instantiate(barEffectPrefab);
                        // The effect is first parented to the slider's parent so that
                        // EdgePosition, given in that local space, puts it at the bar edge; it is
                        // then moved under the canvas with its world position kept.
                        effect.transform.SetParent(this.activeLifeBar.transform.parent, false);
                        effect.transform.localPosition = this.activeLifeBar.EdgePosition;
                        effect.transform.SetParent(this.passiveLifeBarImage.canvas.transform, true);
                        effect.transform.localScale = UnityEngine.Vector3.one;

                        lastBarEffect = effect;
                    }
                }
                else
                {
                    lastBarEffect.transform.SetParent(this.activeLifeBar.transform.parent, false);
                    lastBarEffect.transform.localPosition = this.activeLifeBar.EdgePosition;
                    lastBarEffect.transform.SetParent(this.passiveLifeBarImage.canvas.transform, true);
                    lastBarEffect.transform.localScale = UnityEngine.Vector3.one;
                }
                lastDamageType = damageType;

                if (lastDamageEffect == null)
                {
                    if (damageEffectPrefab != null)
                    {
                        var effect = Instantiate(damageEffectPrefab);
                        effect.SetText("-" + intDamage);
                        effect.transform.SetParent(this.activeLifeBar.transform.parent, false);
                        effect.transform.localPosition = this.activeLifeBar.EdgePosition;
                        effect.transform.SetParent(this.passiveLifeBarImage.canvas.transform, true);
                        effect.transform.localScale = UnityEngine.Vector3.one;

                        if (this.player == Game.PlayerType.Enemy)
                        {
                            // Enemy damage text plays a different named state on its first
                            // animator, to match the inverted bar.
                            var animators = effect.GetComponentsInChildren<UnityEngine.Animator>(true);
                            if (animators != null && animators.Length > 0)
                            {
                                animators[0].Play("uronInvert", 0);
                            }
                        }

                        lastDamageEffect = effect;
                        lastIntDamage = intDamage;
                    }
                }
                else
                {
                    // A label created by an overlapping run is reused and shows the running total:
                    // hits of 12 and then 8 make it read -20.
                    lastDamageEffect.SetText("-" + ( this.lastIntDamage += intDamage ));
                    lastDamageEffect.transform.SetParent(this.activeLifeBar.transform.parent, false);
                    lastDamageEffect.transform.localPosition = this.activeLifeBar.EdgePosition;
                    lastDamageEffect.transform.SetParent(this.passiveLifeBarImage.canvas.transform, true);
                    lastDamageEffect.transform.localScale = UnityEngine.Vector3.one;
                }

                // Keeps the text within sidePadding world units of each horizontal limit: with a
                // limit of 5, x stays between -3.25 and 3.25.
                if (lastDamageEffect != null)
                {
                    var pos = lastDamageEffect.transform.position;
                    var sidePadding = 1.75f;
                    if (pos.x < -this.battleScreenWorldSize.x + sidePadding)
                    {
                        pos.x = -this.battleScreenWorldSize.x + sidePadding;
                    }
                    if (pos.x > this.battleScreenWorldSize.x - sidePadding)
                    {
                        pos.x = this.battleScreenWorldSize.x - sidePadding;
                    }
                    lastDamageEffect.transform.position = pos;
                }
            }


            // Both coroutines are stepped by hand in this loop, so the run ends only when the fade
            // and the scale pulse have both finished. Decrementing i after a removal keeps the
            // next item from being skipped.
            var anims = new List<IEnumerator>();
            anims.Add(FadePassiveBar());
            anims.Add(ScaleBar());

            while (anims.Count > 0)
            {
                for (int i = 0; i < anims.Count; i++)
                {
                    if (!anims[i].MoveNext())
                    {
                        anims.RemoveAt(i);
                        --i;
                    }
                }
                yield return null;
            }

            // damageIsPlay stays true while another DamageAnimation is still counted.
            damageAnimationsCount--;
            damageIsPlay = damageAnimationsCount > 0;
        }

        /// <summary>
        /// Pulses the bar scale along scaleCurve over 1/scaleAnimationSpeed seconds and drives
        /// shadow opacity with the same value. If a pulse is already running and is under 0.9 of
        /// the way through, this call starts nothing; past 0.5 it mirrors the progress, so 0.7
        /// becomes 0.3 and the running pulse lasts longer.
        /// </summary>
        private IEnumerator ScaleBar()
        {
            if (this.scaleBarAnimationsCount > 0 &&
                this.scaleBarAnimationTime < 0.9F)
            {
                if (this.scaleBarAnimationTime > 0.5F)
                {
                    this.scaleBarAnimationTime = 1F - this.scaleBarAnimationTime;
                }
                yield break;
            }

            this.scaleBarAnimationsCount++;
            this.bar.localScale = UnityEngine.Vector3.one;

            float time = 1F;
            this.scaleBarAnimationTime = 0F;
            // The progress check comes before the increment, so t is clamped and the last frame
            // evaluates the curve at 1.
            while (this.scaleBarAnimationTime <= time)
            {
                this.scaleBarAnimationTime += UnityEngine.Time.deltaTime * this.scaleAnimationSpeed;

                var t = this.scaleBarAnimationTime / time;
                if (t > 1f)
                {
                    t = 1f;
                }
                
                if (this.scaleCurve != null)
                {
                    t = this.scaleCurve.Evaluate(t);
                }

                // With curve output 0.5 and scaleIncreaseValue 0.2, x and y scale to 1.1 while z
                // stays 1.
                var scale = 1F + t * this.scaleIncreaseValue;
                this.bar.localScale = new UnityEngine.Vector3(scale, scale, 1F);
                this.ShadowOpacity = t;
                yield return null;
            }
            this.scaleBarAnimationsCount--;
        }

        /// <summary>
        /// Reads and writes only the alpha of the passive image's color; with no image it reads 0
        /// and ignores writes.
        /// </summary>
        private float PassiveLifeBarOpacity
        {
            get
            {
                return this.passiveLifeBarImage == null ? 0F : this.passiveLifeBarImage.color.a;
            }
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
        /// Sets every shadow to white with the given alpha, disables shadows below 0.01 alpha and
        /// re-enables them when the alpha rises again.
        /// </summary>
        private float ShadowOpacity
        {
            set
            {
                for (int i = 0; i < this.shadowSprites.Length; ++i)
                {
                    this.shadowSprites[i].color = new UnityEngine.Color(1F, 1F, 1F, value);
                    if (value < 0.01F)
                    {
                        this.shadowSprites[i].gameObject.SetActive(false);
                    }
                    else if (!this.shadowSprites[i].gameObject.activeSelf)
                    {
                        this.shadowSprites[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Fades by fadePassiveBarSpeed alpha per second, so at speed 1 a fully opaque strip is
        /// gone in about a second. It then aligns the passive slider with the active one so nothing
        /// shows after fading.
        /// </summary>
        private IEnumerator FadePassiveBar()
        {
            while (this.PassiveLifeBarOpacity > 0F)
            {
                this.PassiveLifeBarOpacity -= UnityEngine.Time.deltaTime * this.fadePassiveBarSpeed;
                yield return null;
            }
            this.passiveLifeBar.Progress = this.activeLifeBar.Progress;
        }

        /// <summary>
        /// Waits 0.5 s, then loops: it waits while damage animations run, waits another 0.5 s, and
        /// repeats if a new animation began in the meantime. If visual and logic health then match,
        /// it stops; otherwise it logs a warning and eases to the logic value over about a third of
        /// a second.
        /// </summary>
        private IEnumerator Synchronize(Player player)
        {
            yield return new UnityEngine.WaitForSeconds(0.5F);

            do
            {
                while (this.damageIsPlay)
                {
                    yield return null;
                }

                yield return new UnityEngine.WaitForSeconds(0.5F);
            }
            while (this.damageIsPlay);

            if (player == null)
            {
                yield break;
            }


            int targetHealth = player.Health;
            if (this.health != targetHealth)
            {
                if (SingletonBehaviour<Game>.Instance != null)
                {
                    var enemy = SingletonBehaviour<Game>.Instance.GetEnemyOf(player);
                    if (enemy != null && player != null)
                    {
                        // Uses the side name instead of the player name when both players share a
                        // name, so the warning still says which bar differs.
                        Debug.LogWarningF(
                            "Visual health of {0} != logic health: visual = {1}; logic = {2}",
                            (enemy.Info.Name == player.Info.Name ? this.player.ToString() : player.Info.Name),
                            this.health,
                            targetHealth);
                    }
                }
            }
            else
            {
                yield break;
            }

            var healthMax = player.HealthMax;
            var hpStart = this.health;
            this.health = targetHealth;

            // For healing, the passive slider jumps to the new level and fades in, and the active
            // slider is raised at the end. For damage, the active slider drops at once while the
            // passive slider holds the old level and fades out.
            if (hpStart < this.health)
            {
                this.passiveLifeBar.Progress = player.NormalizedHealth;
                this.PassiveLifeBarOpacity = 0F;
            }
            else
            {
                this.passiveLifeBar.Progress = this.activeLifeBar.Progress;
                this.activeLifeBar.Progress = player.NormalizedHealth;
                this.PassiveLifeBarOpacity = 1F;
            }

            float time = 0F;
            // time rises by 3 per second, so the loop takes about 1/3 s. (1 - cos(pi*time))/2
            // eases from 0 to 1 and gives 0.5 at time 0.5; going from 80 to 60, the text shows 70
            // at that point.
            while ((time += UnityEngine.Time.deltaTime * 3) < 1)
            {
                yield return null;

                if (hpStart < this.health)
                {
                    this.PassiveLifeBarOpacity = Mathf.Clamp01((1F - Mathf.Cos(time * Mathf.PI)) * 0.5F);
                }
                else
                {
                    this.PassiveLifeBarOpacity = 1F - Mathf.Clamp01((1F - Mathf.Cos(time * Mathf.PI)) * 0.5F);
                }

                if (this.text != null)
                {
                    this.text.text = string.Format(HEALTH_FORMAT,
                        Mathf.Clamp(Mathf.RoundToInt(Mathf.Lerp(hpStart, targetHealth, (1F - Mathf.Cos(time * Mathf.PI)) * 0.5F)), 0, healthMax),
                        healthMax);
                }
            }

            if (this.text != null)
            {
                this.text.text = string.Format(HEALTH_FORMAT,
                    Mathf.Clamp(this.health, 0, healthMax),
                    healthMax);
            }

            this.PassiveLifeBarOpacity = 0F;

            if (player != null)
            {
                if (hpStart < this.health)
                {
                    if (this.activeLifeBar != null)
                        this.activeLifeBar.Progress = player.NormalizedHealth;
                }
                else
                {
                    if (this.passiveLifeBar != null)
                        this.passiveLifeBar.Progress = player.NormalizedHealth;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Skips the unsubscribe when Game or its player is already gone, then clears the static
        /// slot chosen by the player field.
        /// </summary>
        private void OnDestroy()
        {
            var game = SingletonBehaviour<Game>.Instance;
            var gamePlayer = game != null ? game.GetPlayer(this.player) : null;
            if (gamePlayer != null)
                gamePlayer.OnHealthMaxChanged -= OnHealthMaxChanged;

            if (this.player == Game.PlayerType.Enemy)
                LifeBar.EnemyBar = null;
            else
                LifeBar.PlayerBar = null;
        }
    }

    /// <summary>
    /// Instantiates the LifeBar prefab under itself on Awake and calls Setup with the serialized
    /// side once the battle starts.
    /// </summary>
    public class LifeBarBuilder : Elsarex.Framework.MonoCached
    {
        [UnityEngine.SerializeField]
        private Game.PlayerType player;
        [UnityEngine.SerializeField]
        private LifeBar lifeBar;

        protected override void Awake()
        {
            base.Awake();

            // Replaces the prefab reference with the new instance, so every later use refers to
            // the copy.
            this.lifeBar = Instantiate(this.lifeBar);
            this.lifeBar.GetComponent<UnityEngine.RectTransform>().SetParent(this.transform);
            this.lifeBar.transform.localScale = UnityEngine.Vector3.one;
            this.lifeBar.transform.localPosition = UnityEngine.Vector3.zero;

            BattleController.OnBattleStart += BattleController_OnBattleStart;
        }

        private void BattleController_OnBattleStart()
        {
            // Unsubscribes first so the handler runs only once; the this == null check uses
            // Unity's object equality to skip a builder destroyed before the battle started.
            BattleController.OnBattleStart -= BattleController_OnBattleStart;
            if (this == null)
            {
                return;
            }
            this.lifeBar.Setup(this.player);
        }
    }
}
