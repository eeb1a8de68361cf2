/*
 * Draws one hero's battle-loading portrait. The portrait image depends on whether the hero is
 * preparing, has won or was beaten. A beaten hero is tinted with a slightly reddish colour, and
 * the other states use plain white. After a sprite is loaded, the image takes the sprite's native
 * size and its pivot is moved to the sprite's own pivot point. The hero is set in place by
 * positioning the RectTransform.
 */
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace UI.BattleLoading
{
    /// <summary>
    /// A class that handles visualization of hero avatars : position, sprite, etc.
    /// 
    /// ExecuteInEditMode is used to position avatars accurately when using special
    /// images.
    /// </summary>
    [ExecuteInEditMode]
    public sealed class HeroAvatar : MonoCached
    {
        [SerializeField]
        private Image image = null;

        /// <summary>
        /// Read through Hero by the avatar layout code to get each hero's image offsets.
        /// </summary>
        private Game.Settings.HeroSettings hero;

        private readonly Color32 whiteColor = new Color32(255, 255, 255, 255);
        private readonly Color32 beatenColor = new Color32(240, 214, 214, 255);

        public enum HeroState
        {
            Prepare,
            Winner,
            Beaten
        }

        #region Properties
        public Game.Settings.HeroSettings Hero     { get { return hero;            } }
        #endregion Properties


        /// <summary>
        /// Turns the sprite's local bounds back into a normalized pivot, because bounds are
        /// measured from the sprite's pivot. With center (0.5, 1) and size (2, 4), the result is
        /// (-0.5/2+0.5, -1/4+0.5) = (0.25, 0.25).
        /// </summary>
        public static Vector2 GetPivot(Sprite sprite)
        {
            Bounds bounds = sprite.bounds;
            Vector2 pivot = -bounds.center;
            Vector2 size = bounds.size;
            
            return new Vector2(pivot.x / size.x + 0.5f, pivot.y / size.y + 0.5f);
        }

        public void Build(Game.Settings.HeroSettings hero, HeroState state, Local.HeroProgress localHero)
        {
            // The field is assigned before the null check, so a failed Build leaves Hero returning
            // null.
            if ((this.hero = hero) == null)
            {
                Debug.LogWarning("Build HeroAvatar failed: hero is null");
                return;
            }

            GameObjectsImagesUtils.HeroImageType type = GameObjectsImagesUtils.HeroImageType.StartBattle;
            switch (state)
            {
                case HeroState.Winner:
                    type = GameObjectsImagesUtils.HeroImageType.WinBattle;
                    image.color = whiteColor;
                    break;

                case HeroState.Beaten:
                    type = GameObjectsImagesUtils.HeroImageType.LoseBattle;
                    image.color = beatenColor;
                    break;
                // Prepare, and any unlisted state, falls back to the start-of-battle image in
                // white.
                default:
                    type = GameObjectsImagesUtils.HeroImageType.StartBattle;
                    image.color = whiteColor;
                    break;
            }
            image.sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(hero, localHero, type, false);

            // With no sprite found, the previous size and pivot are kept.
            if (image.sprite != null)
            {
                image.SetNativeSize();
                image.rectTransform.pivot = GetPivot(image.sprite);

            }
        }
    }
}
