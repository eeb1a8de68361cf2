/*
 * Floating damage number: a LifeBarEffect with a Text whose string, colour and outline colour can
 * be set and whose alpha can be read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
    public class LifeBarDamageText : LifeBarEffect
    {
        [SerializeField]
        private Text text;

        [SerializeField]
        private Outline outline;

        public float Alpha
        {
            get { return this.text.color.a; }
        }

        public void SetText(string text)
        {
            this.text.text = text;
        }

        public void SetColor(Color color)
        {
            this.text.color = color;
        }
        
        /// <summary>
        /// Sets the text colour and the Outline effect colour together.
        /// </summary>
        public void SetColor(Color color, Color outline)
        {
            this.text.color = color;
            this.outline.effectColor = outline;
        }
    }
}
