using Xunit;

// The forms share one message loop per thread and config files in the working folder: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Finalizers run between the tests, not while the next one draws (see TestWindows.SettleFinalizersAttribute).
[assembly: Caldafen.Tests.TestWindows.SettleFinalizers]
