/*
 * On a rune prefab part: shows the sprite drawn for the hero class the rune takes (ApplyReplace),
 * on this object's SpriteRenderer or Image.
 */
using System;
using System.Collections.Generic;
using Match3.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
    public class RunesSpritesReplacer : MonoBehaviour
    {
        [Serializable]
        public class ClassSprite
        {
            public HeroClass heroClass;
            public Sprite sprite;
        }

        [SerializeField]
        private List<ClassSprite> sprites = new List<ClassSprite>();

        public void ApplyReplace(HeroClass heroClass)
        {
            ClassSprite found = sprites.Find(s => s.heroClass == heroClass);
            if (found == null)
            {
                return;
            }

            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = found.sprite;
            }
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = found.sprite;
            }
        }
    }
}
