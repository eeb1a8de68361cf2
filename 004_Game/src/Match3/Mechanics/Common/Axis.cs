namespace Match3.Mechanics.Common
{
    /**
 * Cardinal directions.
 */
    public enum Axis
    {
        /**
         * East to west.
         */
        Horizontal = 1 << 0,

        /**
         * North to south.
         */
        Vertical = 1 << 1,

        /**
         * Both.
         */
        Both = (Horizontal | Vertical)

    }

}
