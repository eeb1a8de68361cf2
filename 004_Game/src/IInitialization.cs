/// <summary>
/// Contract for objects that expose a single parameterless Initialize step.
/// </summary>
public interface IInitialization
{
    void Initialize();
}
