using Xunit;

// The parts keep static state (component registry, provider settings, WinForms' message loop), so
// the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
