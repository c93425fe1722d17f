using Xunit;

// The Sitecore stand-in is one host per process: tests that start it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
