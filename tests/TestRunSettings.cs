// The tests share machine-wide state (the Mono registry, the product's settings folder, fixed local
// ports of the stand-ins), so test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
