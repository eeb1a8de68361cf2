/*
 * A result that also carries a callback identifier, visible only inside this assembly.
 */
namespace Facebook.Unity
{
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
