// The stand-in host keeps one active Rhino document and one active canvas, as the real ones do, so
// the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
