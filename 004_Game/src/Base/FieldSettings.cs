/*
 * Singleton holding the board's width and height, which stay 6 by 6 unless the loaded data sets
 * them.
 */
namespace Base
{
    public sealed class FieldSettings : SingletonBehaviour<FieldSettings>
    {
        private int width = 6;
        private int height = 6;

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }
    }
}
