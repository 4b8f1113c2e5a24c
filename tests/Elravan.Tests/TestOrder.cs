using Xunit;

// The app's tests and the data layer's share process-wide state (Application.Current, the
// phone's main-thread loop, Database.Current): the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
