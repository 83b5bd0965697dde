using Xunit;

// The forms share one message loop per thread and config files in the working folder: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
