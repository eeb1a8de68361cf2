/// <summary>
/// Contract for a titled debug console that draws UI and closes.
/// </summary>
public interface IDebugConsole
{
    bool CanShow { get; }
    string Title { get; }

    bool DrawUI();
    void Close();
}
