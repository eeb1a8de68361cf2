namespace Facebook.Unity
{
    /// <summary>
    /// A delegate to notify completion of SDK initialization.
    /// </summary>
    public delegate void InitDelegate();
}
