using Xunit;

// Several tests set the library's static hooks (Alert.Implementation, ProgressUtils.Implementation,
// Localizer.Current) or the registry, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
