using Xunit;

namespace Tests
{
    // Tests that run the Unity stand-in's one frame loop and its statics share this collection, so they never run side by side.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}
