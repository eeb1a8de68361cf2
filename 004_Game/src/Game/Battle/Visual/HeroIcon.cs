/*
 * Shows one hero slot in battle. BuildFromHeroIconInfo stores the hero, the enemy flag and the
 * class colors, hands them to the mana bar, and sets the avatar, level text and rarity frame.
 * ReceiveMana shows a floating "+N" text one frame later and forwards the mana to the bar, merging
 * gains that arrive while the previous text is still fully opaque. On Awake the icon moves to the
 * first sibling position, and child animators that have a "null" state are reset to it.
 */
using UnityEngine;
using System.Collections;
using Elsarex.Framework;

namespace Game.Battle.Visual
{
	public class HeroIcon : MonoCached
	{
		[SerializeField]
		SpriteRenderer heroAvatar = null;

		[SerializeField]
		ManaBar manaBar = null;

		[SerializeField]
		LifeBarDamageText manaTextPrefab = null;
		[SerializeField]
		RectTransform manaTextPosition = null;
		[SerializeField]
		Sprite[] rareFrames = null;
		[SerializeField]
		SpriteRenderer rareFrame = null;
		[SerializeField]
		UnityEngine.UI.Text levelText = null;
		private HeroIconInfo selfIconInfo;
		private LifeBarDamageText lastManaText;
		private int lastManaInt;

		public Match3.Common.HeroClass SelfHeroClass
		{
			// Without a hero, the class reads as HeroClass.All, the same default the info class
			// uses.
			get { return SelfHero != null ? SelfHero.Class : Match3.Common.HeroClass.All; }
		}

		public Hero SelfHero { get; private set; }

		public bool IsSelfEnemy { get; private set; }
		public Sprite IconSprite
		{
			get { return heroAvatar != null ? heroAvatar.sprite : null; }
			set { if (heroAvatar != null) heroAvatar.sprite = value; }
		}

		public UnityEngine.UI.Text LevelText { get { return levelText; } }

		[System.Serializable]
		public class HeroIconInfo
		{
			public Match3.Common.HeroClass heroClass = Match3.Common.HeroClass.All;
			public Color color = Color.white;
			public Color colorLight = Color.white;
			public Color manaTextColor = Color.white;
			public Color manaTextOutlineColor = Color.black;
		}


		public void BuildFromHeroIconInfo(HeroIconInfo info, Hero hero, bool isEnemy)
		{
			IsSelfEnemy = isEnemy;
			this.selfIconInfo = info;
			SelfHero = hero;
			if (manaBar != null)
			{
				manaBar.SetHero(SelfHero, info);
			}
            if (hero != null)
            {
                var sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(
                    hero.Info.Settings, hero.Info, GameObjectsImagesUtils.HeroImageType.Icon);
                heroAvatar.sprite = sprite;

                // The level is shown one higher than CurrentLevel, so 0 displays as "1".
                levelText.text = (hero.Info.CurrentLevel + 1).ToString();
			}
            else
            {
                levelText.text = string.Empty;
            }

			// trigger rare image
			var rare = 0; // commone
            if (hero != null)
            {
                if (hero.Info.Settings.EarnType == Game.Settings.EarnType.Chest)
                    rare = 4;
                else
                    switch (hero.Info.Settings.Rarity)
                    {
                        case Game.Settings.Rarity.Common: rare = 0; break;
                        case Game.Settings.Rarity.Rare: rare = 1; break;
                        case Game.Settings.Rarity.Epic: rare = 2; break;
                        case Game.Settings.Rarity.Legendary: rare = 3; break;
                        default: rare = 0; break;
                    }
            }
            else
            {
                if (isEnemy && Session.Instance is GameOffline)
                    rare = 4;
                else
                    rare = 0;
            }
			rareFrame.sprite = rareFrames[rare];
		}
		public void LinkWithSquadUI(HeroesSquadUI squad)
		{
			if (manaBar != null)
			{
				manaBar.RefreshParamsByPosition();
			}
		}

		public void ReceiveMana(int mana)
		{
			// Negative amounts are ignored, but zero still shows "+0".
			if (mana > -1)
				StartCoroutine(ShowReceivedMana(mana));
		}

		public void SyncMana()
		{
			if (manaBar != null)
			{
				manaBar.SyncMana();
			}
		}

		IEnumerator ShowReceivedMana(int mana)
		{
			// With no live text there is no running total to add to.
			if (lastManaText == null)
				lastManaInt = 0;
				

			//await next frame while other effects can show up in this frame
			yield return null;
			// Once the last text has started fading, a new one is spawned. While it is fully
			// opaque, gains are summed into it: +3 then +2 shows "+5".
			if (lastManaText == null || !UnityEngine.Mathf.Approximately(lastManaText.Alpha, 1))
			{
				if (manaTextPrefab != null && manaTextPosition != null)
				{

					var text = Instantiate(manaTextPrefab);
                    text.SetText("+" + mana);
                    text.SetColor(selfIconInfo.manaTextColor, selfIconInfo.manaTextOutlineColor);
					text.transform.SetParent(manaTextPosition, false);
					text.transform.localScale = Vector3.one;
					text.transform.localPosition = Vector3.zero;

					lastManaText = text;
					lastManaInt = mana;


					Sounds.PlaySound("mana_gain", 0f, 0.35f, null);
				}
			}
			else
			{
				lastManaText.SetText("+" + (lastManaInt += mana));
			}

			// The bar gets each gain on its own, whether or not the text merged it.
			if (manaBar != null)
				manaBar.ReceiveMana(mana);
		}

		protected override void Awake()
		{
			base.Awake();
			transform.SetAsFirstSibling();
            // Animators with a state named "null" on layer 0 start there, with "anim" set to 0.
            var nullState = Animator.StringToHash("null");
            foreach (var anim in this.gameObject.GetComponentsInChildren<Animator>(false))
            {
                if (anim.HasState(0, nullState))
                {
                    anim.SetInteger("anim", 0);
                    anim.Play(nullState);
                }

            }
		}
	}
}
