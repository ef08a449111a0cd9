using Xunit;

// The Silverlight stand-in keeps the application, focus and visual states in static members, as
// the runtime does, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
