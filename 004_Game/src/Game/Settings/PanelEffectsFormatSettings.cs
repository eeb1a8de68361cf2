/*
 * Holds an image file name and a formatting string, read-only after loading; both stay empty when
 * their JSON keys, imageFileName and formatting, are absent.
 */
namespace Game.Settings
{
    public class PanelEffectsFormatSettings : Info<PanelEffectsFormatSettings>
    {
        private string imageFileName = string.Empty;
        private string formatting = string.Empty;

        public string ImageFileName
        {
            get
            {
                return imageFileName;
            }
        }

        public string Formatting
        {
            get
            {
                return formatting;
            }
        }
    }
}
