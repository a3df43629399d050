// The engine stand-in keeps one world per process: the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
