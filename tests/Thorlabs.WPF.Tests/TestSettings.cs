using Xunit;

// The simulated filter behind the device tests is one process-wide state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
