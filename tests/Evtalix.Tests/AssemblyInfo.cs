using Xunit;

// The tests point XDG_CONFIG_HOME (the app-data folder of the settings) at folders of their own: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
