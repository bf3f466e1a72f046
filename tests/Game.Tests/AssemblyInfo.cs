using Xunit;

// The engine stand-in is global state, as Unity is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
