namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Defines gravities for aligning with sides and corners. This mirrors the Android
    /// Gravity class intentionally, so Unity users are getting behavior consistent with the
    /// Android Gravity API.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// <para>
        /// Gravity: Push object to the bottom of its container, not changing its size.
        /// </para>
        /// </summary>
        BOTTOM = 0x50,

        /// <summary>
        /// <para>
        /// Gravity: Push bject to the left of its container, not changing its size.
        /// </para>
        /// </summary>
        LEFT = 0x03,

        /// <summary>
        /// <para>
        /// Gravity: Place object in the horizontal center of its container, not changing its size.
        ///
        /// </para>
        /// </summary>
        CENTER_HORIZONTAL = 0x01,

        /// <summary>
        /// <para>
        /// Gravity: Push object to the right of its container, not changing its size.
        /// </para>
        /// </summary>
        RIGHT = 0x05,

        /// <summary>
        /// <para>
        /// Gravity: Push object to the top of its container, not changing its size.
        /// </para>
        /// </summary>
        TOP = 0x30,
    }


}
