/*
 * Base for collection icons that are filled from a hero's local progress, its settings, or
 * neither, and that a snapping scroll view clones. BuildForHero stores SelfHero and SelfHeroLocal,
 * loads the avatar and sets the level text. It then picks either the unique-hero frame or one
 * rarity frame, fades unowned heroes through the alpha of greyscale-shader images, fires the lock
 * or unlock animator trigger and shows the evolution indicator. It also subscribes to
 * BankItem.UniqueSkuUpdated so the unique state refreshes when bank lots change, and OnDestroy
 * removes that handler. BuildEmpty and BuildLocked only reset state and leave the visuals to
 * subclasses.
 */
using System.Linq;
using Game.Settings;
using Match3.Common;
using UI.Bank;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class HeroCollectionIconBase : ScrollRectSnapExtendedClonableObject
{
	private const string TRIGGER_LOCKED = "lock";

	private const string TRIGGER_UNLOCKED = "unlock";

	[SerializeField]
	protected Image avatarImage;

	[SerializeField]
	private ClassGameObject[] backgroundsPrefabs;

	[SerializeField]
	protected Image[] rareFrames;

	[SerializeField]
	protected Text levelText;

	[SerializeField]
	protected GameObject uniqueHeroFrame;

	[SerializeField]
	protected GameObject evolutionPossibleIndicator;

	/// <summary>
	/// Level text shown when there is no local progress; subclasses change it through
	/// DefaultHeroLevel.
	/// </summary>
	private string defaultHeroLevel = string.Empty;

	private static Shader inactiveShader = null;

	public HeroClass BuildedForHeroClass => (!(SelfHero == null)) ? ((HeroClass)SelfHero.Class) : HeroClass.None;

	public HeroSettings SelfHero
	{
		get;
		protected set;
	}

	public Local.HeroProgress SelfHeroLocal
	{
		get;
		protected set;
	}

	/// <summary>
	/// The shader is looked up once and cached in a static field that all icons share.
	/// </summary>
	private static Shader InactiveShader => inactiveShader ?? (inactiveShader = Shader.Find("Custom/greyScaleHero"));

	public virtual bool CanDrag()
	{
		// Dragging needs an owned hero plus one of three things: hero taps are enabled, this is
		// the first tutorial hero, or the second-hero tutorial has already been shown.
		return SelfHeroLocal != null && (HeroCollectionScreen.TapOnHeroEnabled || SelfHeroLocal.Settings.Id == TutorialHeroes.FirstHeroId || TutorialHeroes.IsShowed(TutorialHeroes.TutorialType.SecondHero));
	}

	public override void CopyValuesFromOriginal(ScrollRectSnapExtendedClonableObject original)
	{
		// Only the two hero references are copied; the clone's images are not rebuilt here.
		HeroCollectionIconBase originalIcon = original.GetComponent<HeroCollectionIconBase>();
		if (originalIcon != null)
		{
			SelfHero = originalIcon.SelfHero;
			SelfHeroLocal = originalIcon.SelfHeroLocal;
		}
	}

	public bool IsLocked
	{
		get;
		private set;
	}

	protected string DefaultHeroLevel
	{
		get
		{
			return defaultHeroLevel;
		}
		set
		{
			defaultHeroLevel = value;
		}
	}

	public virtual void BuildForHero(Local.HeroProgress hero, HeroSettings baseHero)
	{
		IsLocked = false;
		if (hero == null && baseHero == null)
		{
			// BuildEmpty is virtual, so a subclass's empty visuals are applied.
			BuildEmpty();
			return;
		}
		if (baseHero == null)
		{
			baseHero = hero.Settings;
		}
		// When both are given, SelfHero takes the progress's settings, while image loading still
		// receives baseHero.
		SelfHero = ((hero != null) ? hero.Settings : baseHero);
		SelfHeroLocal = hero;
		Sprite sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(baseHero, hero, GameObjectsImagesUtils.HeroImageType.Icon, false);
		avatarImage.sprite = sprite;
		SetLevelText(hero);
		// All frames are hidden so that UpdateUniqueState can turn on at most one of them.
		foreach (Image image in rareFrames)
		{
			image.gameObject.SetActive(false);
		}
		UpdateUniqueState();
		// Removing before adding keeps exactly one subscription when the same icon is built
		// repeatedly.
		BankItem.UniqueSkuUpdated -= UpdateUniqueHeroIcon;
		BankItem.UniqueSkuUpdated += UpdateUniqueHeroIcon;
		// Greyscale images become opaque (alpha 1) for an unowned hero and transparent (alpha 0)
		// for an owned one.
		Colorize((hero == null) ? 1f : 0f);
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			// Both triggers are reset so a trigger still pending from an earlier build cannot fire
			// after this one.
			animator.ResetTrigger("lock");
			animator.ResetTrigger("unlock");
			animator.SetTrigger((hero == null) ? "lock" : "unlock");
		}
		if (hero != null && evolutionPossibleIndicator != null)
		{
			int upgradeTarget = Local.HeroProgress.GetUpgradeTarget(hero.Settings);
			// With an upgrade target of 10, a hero with 10 souls shows the indicator and one with
			// 9 does not.
			bool active = hero.CurrentSoulCount >= upgradeTarget;
			evolutionPossibleIndicator.SetActive(active);
		}
		else if (evolutionPossibleIndicator != null)
		{
			evolutionPossibleIndicator.SetActive(false);
		}
	}

	public void SetLevelText(Local.HeroProgress hero)
	{
		// The shown level is the stored one plus one, so CurrentLevel 0 displays "1".
		levelText.text = ((hero != null) ? ((hero.CurrentLevel + 1).ToString()) : DefaultHeroLevel);
	}

	protected bool UpdateUniqueState()
	{
		// A hero is unique only if it is unowned, not buyable, has a frame assigned, has a bank
		// lot and is absent from both squad and collection. Evaluation stops at the first false
		// check.
		bool isUnique = SelfHeroLocal == null && !SelfHero.IsBuyable && uniqueHeroFrame != null && BankItem.IsThereLotForUniqueHero(SelfHero.Id) && Local.PlayerProgress.Instance.HeroesInSquadAndCollection.All((Local.HeroProgress her) => her.Settings.Id != SelfHero.Id);
		levelText.gameObject.SetActive(!isUnique);
		if (uniqueHeroFrame != null)
		{
			uniqueHeroFrame.SetActive(isUnique);
		}
		if (isUnique)
		{
			return true;
		}
		// Unknown rarities fall back to index 0, and the length check means a Legendary hero with
		// only three frames shows no frame.
		int frameIndex = SelfHero.Rarity switch
		{
			Rarity.Common => 0, 
			Rarity.Rare => 1, 
			Rarity.Epic => 2, 
			Rarity.Legendary => 3, 
			_ => 0, 
		};
		if (rareFrames.Length > frameIndex)
		{
			rareFrames[frameIndex].gameObject.SetActive(true);
		}
		return false;
	}

	private void UpdateUniqueHeroIcon()
	{
		// The event can arrive after BuildEmpty or BuildLocked cleared SelfHero, which
		// UpdateUniqueState dereferences.
		if (SelfHero == null)
		{
			return;
		}
		UpdateUniqueState();
	}

	public virtual void BuildEmpty()
	{
		IsLocked = false;
		SelfHero = null;
		SelfHeroLocal = null;
	}

	public virtual void BuildLocked()
	{
		IsLocked = true;
		SelfHero = null;
		SelfHeroLocal = null;
	}

	public void Colorize(float grayScale)
	{
		// Inactive children are included, so hidden images are faded too.
		Image[] images = gameObject.GetComponentsInChildren<Image>(true);
		foreach (Image image in images)
		{
			if (image.material.shader == InactiveShader)
			{
				Color color = image.color;
				color.a = grayScale;
				image.color = color;
			}
		}
	}

	public virtual void Clicked()
	{
		if (SelfHero != null)
		{
			SoundClick.Play();
		}
	}

	private void OnDestroy()
	{
		BankItem.UniqueSkuUpdated -= UpdateUniqueHeroIcon;
	}

	protected GameObject GetBackgroundGameObject(HeroClass heroClass)
	{
		foreach (ClassGameObject classGameObject in backgroundsPrefabs)
		{
			if (classGameObject.Class == heroClass)
			{
				// Returns a new instance of the first background that matches the class, or null
				// if none does; the caller owns it.
				return Object.Instantiate(classGameObject.gameObject);
			}
		}
		return null;
	}
}
