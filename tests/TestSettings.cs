using Xunit;

// The tests start real services (snmpd, web hosts, stand-ins) and set process-wide state (console, settings):
// they run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
