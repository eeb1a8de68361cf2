/*
 * Abstract base for loaded records that have a display name, a description and an image file name.
 * The image name defaults to empty, while the name and description stay null if the data omits
 * them.
 */
namespace Base
{
    public abstract class ImagedInfo<TypeName> : Info<TypeName> where TypeName : ImagedInfo<TypeName>
    {
        private string itemName;
        private string description;
        private string imageFileName = string.Empty;

        protected ImagedInfo()
        {}

        public string ImageFileName { get { return this.imageFileName; } }
        public string ItemName { get { return itemName; } }
        public string Description { get { return description; } }
    }
}
