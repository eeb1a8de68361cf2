using Xunit;

// The Unity stand-in's frame loop, PlayerPrefs and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
