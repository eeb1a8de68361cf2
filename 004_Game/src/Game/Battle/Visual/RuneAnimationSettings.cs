/*
 * Holds the inspector-tuned timings, curves and scales for every rune animation on the board. They
 * are grouped into nested serializable classes and handed out through read-only properties on one
 * scene component. Every time-like value passes through one global speed factor when it is read:
 * stored durations and delays are multiplied by SPEED_MULTIPLIER (0.75), and speeds are divided by
 * it, so the board plays at 16/12 of the authored pace. The two static lookups choose a destroy or
 * pre-destroy timing set from the runtime type of the object causing the destruction. Any other
 * type falls back to the default set.
 */
using System;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class RuneAnimationSettings : SingletonMonoBehaviour<RuneAnimationSettings>
    {
        //Settings for speed of animation
        private const float SPEED = 16f / 12f;

        /// <summary>
        /// Factor applied on every read, 1 / (16/12) = 0.75. Durations and delays are multiplied by
        /// it, so a stored 1 s delay reads as 0.75 s. Speeds are divided by it, so a stored speed
        /// of 2 reads as about 2.667.
        /// </summary>
        private const float SPEED_MULTIPLIER = 1f / SPEED;

        /// <summary>
        /// Read-only accessors over the serialized groups below. The groups are classes, so callers
        /// get the stored instances themselves, not copies.
        /// </summary>
        public SettingsBaseRune BaseRuneSettings
        {
            get { return baseRuneSettings; }
        }

        public SettingsLineRune LineRuneSettings
        {
            get { return lineRuneSettings; }
        }

        public SettingsBombRune BombRuneSettings
        {
            get { return bombRuneSettings; }
        }

        public SettingsSuperRune SuperRuneSettings
        {
            get { return superRuneSettings; }
        }

        public SettingsMixtureRune MixtureRuneSettings
        {
            get { return mixtureRuneSettings; }
        }

        public SettingsPreDestroyRune PreDestroySettings
        {
            get { return preDestroySettings; }
        }

        public SettingsConvertation ConvertationSettings
        {
            get { return convertationSettings; }
        }

        /// <summary>
        /// Vector3 is a struct, so this getter and the other vector getters hand out copies.
        /// Changing a returned copy never alters the stored value.
        /// </summary>
        public Vector3 DefaultScale
        {
            get { return defaultScale; }
        }

        public SettingsVector3 Emergence
        {
            get { return emergence; }
        }

        public SettingsIdle Idle
        {
            get { return idle; }
        }

        public SettingsIconFly IconFly
        {
            get { return iconFly; }
        }

        public SettingsVector3 Select
        {
            get { return select; }
        }

        public SettingsVector3 UnSelect
        {
            get { return unSelect; }
        }

        public SettingsPositionScale Move
        {
            get { return move; }
        }

        /// <summary>
        /// Backed by the field named destroy; the property name differs from the field name.
        /// </summary>
        public SettingsVector3 DestroyOfRune
        {
            get { return destroy; }
        }

        public SettingsVector3 Conversion
        {
            get { return conversion; }
        }

        public SettingsFall Fall
        {
            get { return fall; }
        }

        public SettingsVector3 AdjacentDestroy
        {
            get { return adjacentDestroy; }
        }

        [SerializeField]
        private SettingsBaseRune baseRuneSettings;
        [SerializeField]
        private SettingsLineRune lineRuneSettings;
        [SerializeField]
        private SettingsBombRune bombRuneSettings;
        [SerializeField]
        private SettingsSuperRune superRuneSettings;
        [SerializeField]
        private SettingsMixtureRune mixtureRuneSettings;
        [SerializeField]
        private SettingsPreDestroyRune preDestroySettings;
        [SerializeField]
        private SettingsConvertation convertationSettings;

        /// <summary>
        /// Defaults to Vector3.one and is returned as stored; scales and target vectors in this
        /// class never pass through the speed factor.
        /// </summary>
        [SerializeField]
        private Vector3 defaultScale = Vector3.one;
        [SerializeField]
        private SettingsVector3 emergence;
        [SerializeField]
        private SettingsIdle idle;
        [SerializeField]
        private SettingsVector3 select;
        [SerializeField]
        private SettingsVector3 unSelect;
        [SerializeField]
        private SettingsPositionScale move;
        [SerializeField]
        private SettingsVector3 destroy;
        [SerializeField]
        private SettingsVector3 conversion;
        [SerializeField]
        private SettingsFall fall;
        [SerializeField]
        private SettingsVector3 adjacentDestroy;
        [SerializeField]
        private SettingsIconFly iconFly;

        /// <summary>
        /// Chooses the base-rune destroy timing from the destroyer's runtime type. Line, bomb and
        /// super visuals each get their own set. Anything else, including a mixture visual or null
        /// (every is test fails on null), gets destroyByDefault. Because this is an if/else chain,
        /// the first matching check wins when an object matches more than one type.
        /// </summary>
        public static SettingsBaseRune.Destroy GetBaseDestroySettingsByDestroyer(object destroyer)
        {
            SettingsBaseRune.Destroy settings = Instance.BaseRuneSettings.destroyByDefault;
            if (destroyer is RuneBonusLineVisual)
            {
                settings = Instance.BaseRuneSettings.destroyByLineRune;
            }
            else if (destroyer is RuneBonusBombVisual)
            {
                settings = Instance.BaseRuneSettings.destroyByBombRune;
            }
            else if (destroyer is RuneSuperVisual)
            {
                settings = Instance.BaseRuneSettings.destroyBySuperRune;
            }
            return settings;
        }

        /// <summary>
        /// Uses the same type dispatch as GetBaseDestroySettingsByDestroyer, with an extra branch
        /// for mixture visuals. Unmatched types and null again fall back to destroyByDefault.
        /// </summary>
        public static SettingsPreDestroyRune.Delay GetPreDestroyDelaySettingsByDestroyer(object destroyer)
        {
            SettingsPreDestroyRune.Delay settings = Instance.PreDestroySettings.destroyByDefault;
            if (destroyer is RuneBonusLineVisual)
            {
                settings = Instance.PreDestroySettings.destroyByLineRune;
            }
            else if (destroyer is RuneBonusBombVisual)
            {
                settings = Instance.PreDestroySettings.destroyByBombRune;
            }
            else if (destroyer is RuneSuperVisual)
            {
                settings = Instance.PreDestroySettings.destroyBySuperRune;
            }
            else if (destroyer is RuneMixtureVisual)
            {
                // The as cast cannot give null here, because the is test above has already
                // matched.
                var mixtureDestroyer = destroyer as RuneMixtureVisual;
                // IsSuperPurgeWithSuperPurge is only read when IsSuperPurge is true. Both true
                // gives destroyByDoubleSuperRune, only IsSuperPurge gives destroyBySuperRune, and
                // neither gives destroyByMixtureRune.
                if (mixtureDestroyer.IsSuperPurge)
                {
                    if (mixtureDestroyer.IsSuperPurgeWithSuperPurge)
                    {
                        settings = Instance.PreDestroySettings.destroyByDoubleSuperRune;
                    }
                    else
                    {
                        settings = Instance.PreDestroySettings.destroyBySuperRune;
                    }
                }
                else
                {
                    settings = Instance.PreDestroySettings.destroyByMixtureRune;
                }
            }
            return settings;
        }

        #region Classes
        /// <summary>
        /// Base timing block: a pause, a delay and a duration plus an easing curve. The three times
        /// are multiplied by Multiplier on every read, so the default stored time of 0.25 reads as
        /// 0.1875. The curve is returned unscaled.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public float Pause
            {
                get { return pause * Multiplier; }
            }

            public AnimationCurve Curve
            {
                get { return curve; }
            }

            public float Delay
            {
                get { return delay * Multiplier; }
            }

            public float Time
            {
                get { return time * Multiplier; }
            }

            /// <summary>
            /// Virtual so that a subclass can replace the global factor; SettingsFall returns 1 to
            /// keep its base times as stored.
            /// </summary>
            protected virtual float Multiplier
            {
                get { return SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float pause;
            [SerializeField]
            private AnimationCurve curve;
            [SerializeField]
            private float delay;
            [SerializeField]
            private float time = 0.25f;
        }

        /// <summary>
        /// Adds a target vector, zero by default, to the timing block; only the timing is
        /// speed-scaled, never the vector.
        /// </summary>
        [Serializable]
        public class SettingsVector3 : Settings
        {
            public Vector3 Value
            {
                get { return value; }
            }

            [SerializeField]
            private Vector3 value = Vector3.zero;
        }

        /// <summary>
        /// Same as SettingsVector3 but with a single float target, 0 by default, which is also
        /// returned unscaled.
        /// </summary>
        [Serializable]
        public class SettingsFloat : Settings
        {
            public float Value
            {
                get { return value; }
            }

            [SerializeField]
            private float value;
        }

        /// <summary>
        /// Timing for motions that animate both position and scale. The base curve is joined by a
        /// separate ScaleCurve and a target Scale that defaults to Vector3.one.
        /// </summary>
        [Serializable]
        public class SettingsPositionScale : Settings
        {
            public AnimationCurve ScaleCurve
            {
                get { return scaleCurve; }
            }
            [SerializeField]
            private AnimationCurve scaleCurve;

            public Vector3 Scale
            {
                get { return scale; }
            }
            [SerializeField]
            private Vector3 scale = Vector3.one;
        }

        /// <summary>
        /// Idle delays. This class does not derive from Settings, so each getter applies
        /// SPEED_MULTIPLIER directly; the defaults 1, 10 and 50 read as 0.75, 7.5 and 37.5.
        /// </summary>
        [Serializable]
        public class SettingsIdle
        {
            public float StartBeginDelay
            {
                get { return startBeginDelay * SPEED_MULTIPLIER; }
            }

            public float BeginDelay
            {
                get { return beginDelay * SPEED_MULTIPLIER; }
            }

            public float EndDelay
            {
                get { return endDelay * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float startBeginDelay = 1f;
            [SerializeField]
            private float beginDelay = 10f;
            [SerializeField]
            private float endDelay = 50f;
        }

        /// <summary>
        /// Falls keep Pause, Delay and Time at their stored values, because Multiplier is
        /// overridden to 1. RuneDelay is still multiplied by 0.75, so the default 0.01 reads as
        /// 0.0075. Only the per-rune delay follows the global speed.
        /// </summary>
        [Serializable]
        public class SettingsFall : Settings
        {
            public float RuneDelay
            {
                get { return runeDelay * SPEED_MULTIPLIER; }
            }

            protected override float Multiplier
            {
                get { return 1f; }
            }

            [SerializeField]
            private float runeDelay = 0.01f;
        }

        /// <summary>
        /// FlySpeed is divided by the factor, so the default 1 reads as about 1.333. The two
        /// animation times are multiplied, so 1 reads as 0.75 and 1.2 as 0.9. The guide sizes and
        /// the speed curve are returned unchanged.
        /// </summary>
        [Serializable]
        public class SettingsIconFly
        {
            public float FlySpeed
            {
                get { return flySpeed / SPEED_MULTIPLIER; }
            }

            public float StartGuideSize
            {
                get { return startGuideSize; }
            }

            public float EndGuideSize
            {
                get { return endGuideSize; }
            }

            public AnimationCurve FlySpeedCurve
            {
                get { return flySpeedCurve; }
            }

            public float FlyIconEndAnimationTime
            {
                get { return flyIconEndAnimationTime * SPEED_MULTIPLIER; }
            }

            public float IconNoFlyAnimationTime
            {
                get { return iconNoFlyAnimationTime * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float flySpeed = 1f;
            [SerializeField]
            private float startGuideSize = 5f;
            [SerializeField]
            private float endGuideSize = 0f;
            [SerializeField]
            private AnimationCurve flySpeedCurve;

            [SerializeField]
            private float flyIconEndAnimationTime = 1f;
            [SerializeField]
            private float iconNoFlyAnimationTime = 1.2f;
        }

        /// <summary>
        /// Holds one Delay set per kind of destroyer, filled in the inspector and chosen by
        /// GetPreDestroyDelaySettingsByDestroyer. The fields are public, so Unity serializes them
        /// without SerializeField.
        /// </summary>
        [Serializable]
        public class SettingsPreDestroyRune
        {
            [Serializable]
            public class Delay
            {
                public float StartDelayBeforeAllDestroy
                {
                    get { return startDelayBeforeAllDestroy * SPEED_MULTIPLIER; }
                }

                public float StartDelayBeforeAllDestroyIfConvertation
                {
                    get { return startDelayBeforeAllDestroyIfConvertation * SPEED_MULTIPLIER; }
                }

                /// <summary>
                /// All three delays are multiplied by 0.75; the default 0.1 reads as 0.075, and the
                /// two start delays default to 0, which stays 0.
                /// </summary>
                public float DelayForDistance
                {
                    get { return delayForDistance * SPEED_MULTIPLIER; }
                }

                [SerializeField]
                private float startDelayBeforeAllDestroy;
                [SerializeField]
                private float startDelayBeforeAllDestroyIfConvertation;
                [SerializeField]
                private float delayForDistance = 0.1f;
            }

            public Delay destroyByDefault;
            public Delay destroyByLineRune;
            public Delay destroyByBombRune;
            public Delay destroyBySuperRune;
            public Delay destroyByDoubleSuperRune;
            public Delay destroyByMixtureRune;
        }

        /// <summary>
        /// Destroy timings for ordinary runes, one set per destroyer kind, chosen by
        /// GetBaseDestroySettingsByDestroyer. Unlike the pre-destroy sets, there is no mixture or
        /// double-super entry, so those destroyers use destroyByDefault here.
        /// </summary>
        [Serializable]
        public class SettingsBaseRune
        {
            [Serializable]
            public class Destroy
            {
                public RuneVisual.RuneAnimationType DestroyAnimationType
                {
                    get { return destroyAnimationType; }
                }

                /// <summary>
                /// Default 0.5 reads as 0.375.
                /// </summary>
                public float DelayBeforeFlyIcon
                {
                    get { return delayBeforeFlyIcon * SPEED_MULTIPLIER; }
                }

                /// <summary>
                /// Defaults 1 and, for the visual duration below, 2 read as 0.75 and 1.5.
                /// </summary>
                public float Duration
                {
                    get { return duration * SPEED_MULTIPLIER; }
                }

                public float DurationForDestroyVisual
                {
                    get { return durationForDestroyVisual * SPEED_MULTIPLIER; }
                }

                /// <summary>
                /// Default 1 reads as 0.75.
                /// </summary>
                public float MoveToCenterDelay
                {
                    get { return moveToCenterDelay * SPEED_MULTIPLIER; }
                }

                /// <summary>
                /// A speed, so it is divided by the factor rather than multiplied: the default 2
                /// reads as about 2.667.
                /// </summary>
                public float MoveToCenterSpeed
                {
                    get { return moveToCenterSpeed / SPEED_MULTIPLIER; }
                }

                public float WaitForDestoyAfterMove
                {
                    get { return waitForDestoyAfterMove * SPEED_MULTIPLIER; }
                }

                public AnimationCurve MoveToCenterCurve
                {
                    get { return moveToCenterCurve; }
                }

                [SerializeField]
                private AnimationCurve moveToCenterCurve;
                [SerializeField]
                private RuneVisual.RuneAnimationType destroyAnimationType = RuneVisual.RuneAnimationType.Destroy;
                [SerializeField]
                private float delayBeforeFlyIcon = 0.5f;
                [SerializeField]
                private float duration = 1f;
                [SerializeField]
                private float durationForDestroyVisual = 2f;
                [SerializeField]
                private float moveToCenterDelay = 1f;
                [SerializeField]
                private float moveToCenterSpeed = 2f;
                [SerializeField]
                private float waitForDestoyAfterMove = 1f;
            }

            public Destroy destroyByDefault;
            public Destroy destroyByLineRune;
            public Destroy destroyByBombRune;
            public Destroy destroyBySuperRune;
        }

        /// <summary>
        /// Show and activation durations, both multiplied by 0.75 on read: the defaults 2 and 1
        /// become 1.5 and 0.75.
        /// </summary>
        [Serializable]
        public class SettingsLineRune
        {
            public float ShowDuration
            {
                get { return showDuration * SPEED_MULTIPLIER; }
            }

            public float ActivationDuration
            {
                get { return activationDuration * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float showDuration = 2f;
            [SerializeField]
            private float activationDuration = 1f;
        }

        /// <summary>
        /// Same fields, defaults and scaling as SettingsLineRune, but a separate type, so bomb
        /// runes are tuned apart from line runes.
        /// </summary>
        [Serializable]
        public class SettingsBombRune
        {
            public float ShowDuration
            {
                get { return showDuration * SPEED_MULTIPLIER; }
            }

            public float ActivationDuration
            {
                get { return activationDuration * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float showDuration = 2f;
            [SerializeField]
            private float activationDuration = 1f;
        }

        /// <summary>
        /// Super-rune timings. Every value is a duration or a delay, so all are multiplied by 0.75:
        /// the show duration 2 reads as 1.5, and each value of 1 reads as 0.75. The DoubleSuper
        /// variants are separate fields, tuned apart from the single-super ones.
        /// </summary>
        [Serializable]
        public class SettingsSuperRune
        {
            public float ShowDuration
            {
                get { return showDuration * SPEED_MULTIPLIER; }
            }

            public float ActivationDuration
            {
                get { return activationDuration * SPEED_MULTIPLIER; }
            }

            public float ActivationDoubleSuperDuration
            {
                get { return activationDoubleSuperDuration * SPEED_MULTIPLIER; }
            }

            public float ActivationDurationVisual
            {
                get { return activationDurationVisual * SPEED_MULTIPLIER; }
            }

            public float ActivationEndDuration
            {
                get { return activationEndDuration * SPEED_MULTIPLIER; }
            }

            public float SelectionStartDelay
            {
                get { return selectionStartDelay * SPEED_MULTIPLIER; }
            }

            /// <summary>
            /// Default 0.25 reads as 0.1875, and so does the double-super distance delay below.
            /// </summary>
            public float SelectionDelayForDistance
            {
                get { return selectionDelayForDistance * SPEED_MULTIPLIER; }
            }

            public float SelectionDuration
            {
                get { return selectionDuration * SPEED_MULTIPLIER; }
            }

            public float SelectionDoubleSuperStartDelay
            {
                get { return selectionDoubleSuperStartDelay * SPEED_MULTIPLIER; }
            }

            public float SelectionDoubleSuperDelayForDistance
            {
                get { return selectionDoubleSuperDelayForDistance * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float showDuration = 2f;
            [SerializeField]
            private float activationDuration = 1f;
            [SerializeField]
            private float activationDoubleSuperDuration = 1f;
            [SerializeField]
            private float activationDurationVisual = 1f;
            [SerializeField]
            private float activationEndDuration = 1f;
            [SerializeField]
            private float selectionStartDelay = 1f;
            [SerializeField]
            private float selectionDelayForDistance = 0.25f;
            [SerializeField]
            private float selectionDuration = 1f;
            [SerializeField]
            private float selectionDoubleSuperStartDelay = 1f;
            [SerializeField]
            private float selectionDoubleSuperDelayForDistance = 0.25f;
        }

        /// <summary>
        /// Most fields default to 0, and zero stays zero after scaling, so those steps have no
        /// delay until they are set in the inspector. secondRuneHideDuration defaults to 0.5 and
        /// reads as 0.375; the hide curve is returned unscaled.
        /// </summary>
        [Serializable]
        public class SettingsMixtureRune
        {
            public float SecondRuneHideDelay
            {
                get { return secondRuneHideDelay * SPEED_MULTIPLIER; }
            }

            public float SecondRuneHideDuration
            {
                get { return secondRuneHideDuration * SPEED_MULTIPLIER; }
            }

            public AnimationCurve SecondRuneHideCurve
            {
                get { return secondRuneHideCurve; }
            }

            public float ActivationAfterShowInDelay
            {
                get { return activationAfterShowInDelay * SPEED_MULTIPLIER; }
            }

            public float AroundRunesShowDelay
            {
                get { return aroundRunesShowDelay * SPEED_MULTIPLIER; }
            }

            public float AroundRunesActivationDelay
            {
                get { return aroundRunesActivationDelay * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float secondRuneHideDelay;
            [SerializeField]
            private float secondRuneHideDuration = 0.5f;
            [SerializeField]
            private AnimationCurve secondRuneHideCurve;

            [SerializeField]
            private float activationAfterShowInDelay;

            [SerializeField]
            private float aroundRunesShowDelay;
            [SerializeField]
            private float aroundRunesActivationDelay;
        }

        /// <summary>
        /// Timings for converting runes, all multiplied by 0.75. The default start delay 1 reads as
        /// 0.75, the 0.25 distance delay and durations read as 0.1875, and the 0.3 show-in delay
        /// reads as 0.225. showOutDelay defaults to 0.
        /// </summary>
        [Serializable]
        public class SettingsConvertation
        {
            public float ConvertationStartDelay
            {
                get { return convertationStartDelay * SPEED_MULTIPLIER; }
            }

            public float ConvertationDelayForDistance
            {
                get { return convertationDelayForDistance * SPEED_MULTIPLIER; }
            }

            public float ShowOutDelay
            {
                get { return showOutDelay * SPEED_MULTIPLIER; }
            }

            public float ShowOutDuration
            {
                get { return showOutDuration * SPEED_MULTIPLIER; }
            }

            public float ShowInDelay
            {
                get { return showInDelay * SPEED_MULTIPLIER; }
            }

            public float ShowInDuration
            {
                get { return showInDuration * SPEED_MULTIPLIER; }
            }

            public float CrossRuneShowDuration
            {
                get { return crossRuneShowDuration * SPEED_MULTIPLIER; }
            }

            [SerializeField]
            private float showOutDelay;

            [SerializeField]
            private float convertationStartDelay = 1f;
            [SerializeField]
            private float convertationDelayForDistance = 0.25f;
            [SerializeField]
            private float showOutDuration = 0.25f;
            [SerializeField]
            private float showInDelay = 0.3f;
            [SerializeField]
            private float showInDuration = 0.25f;
            [SerializeField]
            private float crossRuneShowDuration = 0.25f;
        }
        #endregion
    }
}
