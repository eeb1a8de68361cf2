/*
 * Abstract Info base for settings shown with an icon, adding an image file name that defaults to
 * empty plus an item name and description; the self-referencing constraint passes the concrete
 * type on to Info.
 */
using UnityEngine;

namespace Game.Settings
{
    /// <summary>
    /// Root settings class for things with icons
    /// </summary>
    public abstract class ImagedInfo<TypeName> : Info<TypeName> where TypeName : ImagedInfo<TypeName>
    {
        protected ImagedInfo()
        {
        }

        private string imageFileName = string.Empty;
        public string ImageFileName { get { return this.imageFileName; } }

        private string itemName;
        public string ItemName { get { return this.itemName; } }

        private string description;
        public string Description { get { return this.description; } }
    }
}
