using Xunit;

// The game keeps static singletons and the engine stand-in has one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
