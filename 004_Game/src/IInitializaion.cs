/// <summary>
/// Contract with a single parameterless Initialize method that returns nothing.
/// </summary>
public interface IInitializaion
{

    void Initialize();

}
