namespace Facebook.Unity
{
    /// <summary>
    /// A delegate to notify whether the Unity view is shown.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
