// Xamarin.Forms keeps static state (Application.Current, Device, DependencyService), so the tests
// run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
