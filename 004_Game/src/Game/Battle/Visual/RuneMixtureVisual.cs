/*
 * Visual for a rune built from combined bonuses; on destroy it either hands itself to a super rune
 * or splits two child runes onto a separate root. The Mark methods set flags and remember
 * neighbors before destruction. InitializeChildRunes sorts child visuals into super, bomb and line
 * slots on first use and starts the super rune's destroy.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using System.Collections.Generic;
    using Match3.Field;
    using Match3.Runes;
    using UnityEngine;

    public class RuneMixtureVisual : RuneVisual
    {
        [SerializeField]
        private Transform runeIconSecond;
        [SerializeField]
        private Transform runeIconBomb;


        [SerializeField]
        private RuneBonusVisual verticalRuneNotColored;
        [SerializeField]
        private RuneBonusVisual horizontalRuneNotColored;

        /// <summary>
        /// Filled once by InitializeChildRunes from GetComponentsInChildren, which also counts
        /// components on this object itself.
        /// </summary>
        private RuneVisual[] runes;

        private bool inited;

        private Transform rootNull;

        private RuneVisual upRune;
        private RuneVisual downRune;

        private Transform originalRunesRoot;

        [SerializeField]
        protected Transform bulletPrefab;
        [SerializeField]
        protected Transform bulletForm;

    	public RuneSuperVisual RuneSuper { get; private set; }
        public RuneBonusLineVisual RuneLine { get; private set; }
        public RuneBonusBombVisual RuneBomb { get; private set; }
        public bool IsSuperPurge { get; private set; }
        public bool IsSuperPurgeWithSuperPurge { get; private set; }

        public bool IsBonusWithBomb { get; private set; }
        public bool IsBonusWithLine { get; private set; }

        
        // В случае бомбы
        [SerializeField]
        private float fakeRunesForBombOffest = 2f;
        private List<RuneBonusVisual> fakeRunesForBomb = new List<RuneBonusVisual>(4);



        /// <summary>
        /// Switches PlayDestroyInternal to the super branch; RuneSuperVisual.GetDestroyDuration
        /// reads the double flag when this mixture is passed as destroyer.
        /// </summary>
        public void MarkAsSuperPurge(bool isDoubleSuperPurge)
        {
            this.IsSuperPurge = true;
            this.IsSuperPurgeWithSuperPurge = isDoubleSuperPurge;
        }

        public void MarkAsBomb(Cell leftCell, Cell topCell, Cell rightCell, Cell bottomCell)
        {
            this.IsBonusWithBomb = true;
            this.RememberAroundRunes(leftCell, topCell, rightCell, bottomCell);
        }
        public void MarkAsLine()
        {
            this.IsBonusWithLine = true;
        }

        private Cell[] aroundCells = new Cell[4];
        private Rune[] aroundRunes = new Rune[4];

        /// <summary>
        /// Slots 0 to 3 are left, top, right, bottom. A null cell leaves its rune slot untouched,
        /// so a rune remembered by an earlier call stays there.
        /// </summary>
        public void RememberAroundRunes(Cell left, Cell top, Cell right, Cell bottom)
        {
            this.aroundCells[0] = left;
            this.aroundCells[1] = top;
            this.aroundCells[2] = right;
            this.aroundCells[3] = bottom;
            for (int a = 0; a < this.aroundCells.Length; ++a)
            {
                if (this.aroundCells[a] != null)
                {
                    this.aroundRunes[a] = this.aroundCells[a].Rune;
                }
            }
        }

        public void InitializeChildRunes()
        {
            // The guard makes the scan and the super rune's destroy happen at most once, even
            // though PlayDestroyInternal calls this on every destroy.
            if (this.inited)
			{
				return;
			}
			this.inited = true;

            this.runes = this.GetComponentsInChildren<RuneVisual>();
            foreach (var rune in this.runes)
            {
                // A super rune counts only as a direct child; bombs and lines count at any depth,
                // and the last one found wins.
                if (rune is RuneSuperVisual)
                {
                    if (rune.transform.parent == this.transform)
                    {
                        this.RuneSuper = rune as RuneSuperVisual;
                    }
                }
                else if (rune is RuneBonusBombVisual)
                {
                    this.RuneBomb = rune as RuneBonusBombVisual;
                }
                else if (rune is RuneBonusLineVisual)
                {
                    this.RuneLine = rune as RuneBonusLineVisual;
                }
            }

            if (this.RuneSuper != null)
            {
                // The super rune is passed as its own destroyer at distance 0, with the Move time
                // setting as the third argument.
                this.RuneSuper.PlayDestroy(this.RuneSuper, 0, SingletonMonoBehaviour<RuneAnimationSettings>.Instance.Move.Time); 
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Inserts rootNull between this object and runeRoot and scales it to zero, which hides
            // everything under runeRoot while keeping runeRoot's local placement.
            var root = new GameObject("rootNull");
            this.rootNull = root.transform;
            this.rootNull.SetParent(this.transform, false);
            this.runeRoot.SetParent(this.rootNull, false);
            this.rootNull.localScale = Vector3.zero;
        }

        protected override void PlayDestroyInternal(object destroyer, int distanceFromCenter)
        {
            this.InitializeChildRunes();
            // SuperRune 이펙트
            if (this.IsSuperPurge)
            {
                if(this.RuneSuper != null)
                {
                    // Так. Тут надо перевесить всех детей на новый Parent.
                    foreach(var rune in runes)
                    {
                        if(rune != null && rune.transform.parent == this.transform)
                        {
                            rune.transform.SetParent(this.transform.parent, true);
                        }
                    }

                    this.transform.parent = this.RuneSuper.transform;
                }
            }
            else
            {
                // With fewer than three entries there is no pair to split out, and nothing is
                // played.
                if (this.runes.Length < 3)
                {
                    return;
                }

                // Of entries 1 and 2, the one with positive world z becomes downRune and the other
                // becomes upRune.
                if (this.runes[1].transform.position.z > 0)
                {
                    this.upRune = this.runes[2];
                    this.downRune = this.runes[1];
                }
                else
                {
                    this.upRune = this.runes[1];
                    this.downRune = this.runes[2];
                }

                {
                    // The pair moves onto a new root at this position with world positions kept,
                    // so it stays in place regardless of this object's transform; the delay
                    // coroutine then gets 0, so its wait loop ends at once.
                    var root = new GameObject("mixtureOriginalRunesRoot");
                    this.originalRunesRoot = root.transform;
                    this.originalRunesRoot.position = this.transform.position;
                    this.originalRunesRoot.localScale = Vector3.one;

                    this.upRune.transform.SetParent(this.originalRunesRoot, true);
                    this.downRune.transform.SetParent(this.originalRunesRoot, true);

                    this.StartCoroutine(this.PlayDestroyWithDelay(destroyer, distanceFromCenter, 0f));
                }
            }
        }
        
        /// <summary>
        /// Waits SecondRuneHideDelay, then shrinks x and y from 1 to 0 over SecondRuneHideDuration,
        /// reshaped by the curve when one is set, and finally destroys the rune. Example: halfway
        /// through, t is 0.5 before the curve.
        /// </summary>
        private IEnumerator HideSecondRune(RuneVisual secondRune)
        {
            var settings = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.MixtureRuneSettings;

            var delay = settings.SecondRuneHideDelay;
            while(delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            var time = settings.SecondRuneHideDuration;
            var elapsed = 0f;

            while(elapsed <= time)
            {
                var t = 1f - (elapsed / time);
                if (settings.SecondRuneHideCurve != null) 
                {
                    t = settings.SecondRuneHideCurve.Evaluate(t);
                }

                secondRune.transform.localScale = new Vector3(t, t, 1f);
                elapsed += Time.deltaTime;
                yield return null;
            }

            Destroy(secondRune.gameObject);
        }

        /// <summary>
        /// Shows the mixture at full scale and starts the CrossRuneShow clip on all animators after
        /// refreshing the lists.
        /// </summary>
        private IEnumerator ShowCrossAnimation(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            this.transform.localScale = Vector3.one;
            this.RefreshAnimatorsAndParticlesList();
            this.PlayAnimationOfTypeForAllAnimators(RuneAnimationType.CrossRuneShow);

            yield return null;
        }

        private IEnumerator PlayDestroyWithDelay(object destroyer, int distanceFromCenter, float delay)
        {
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
        }
    }
}
