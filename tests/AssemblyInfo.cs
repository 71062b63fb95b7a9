using Xunit;

// The engine stand-in is one global scene: tests run one at a time, each from Player.Reset().
[assembly: CollectionBehavior(DisableTestParallelization = true)]
