using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The tests share the simulated SPA bus and run Windows Forms message loops: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SPACOM.Tests
{
    /// <summary>
    /// A test that runs on a new single-threaded-apartment thread of its own, so that the window
    /// state one test leaves on a thread (its modal loops, its timers) cannot reach another test.
    /// </summary>
    [XunitTestCaseDiscoverer("SPACOM.Tests.WindowsFactDiscoverer", "SPACOM.Tests")]
    public sealed class WindowsFactAttribute : FactAttribute
    {
    }

    public sealed class WindowsFactDiscoverer : IXunitTestCaseDiscoverer
    {
        private readonly IMessageSink m_sink;

        public WindowsFactDiscoverer(IMessageSink sink)
        {
            m_sink = sink;
        }

        public IEnumerable<IXunitTestCase> Discover(ITestFrameworkDiscoveryOptions options, ITestMethod method, IAttributeInfo attribute)
        {
            yield return new WindowsTestCase(m_sink, options.MethodDisplayOrDefault(), options.MethodDisplayOptionsOrDefault(), method);
        }
    }

    public sealed class WindowsTestCase : XunitTestCase
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Called by the de-serializer", true)]
        public WindowsTestCase()
        {
        }

        public WindowsTestCase(IMessageSink sink, TestMethodDisplay display, TestMethodDisplayOptions options, ITestMethod method)
            : base(sink, display, options, method)
        {
        }

        public override Task<RunSummary> RunAsync(IMessageSink sink, IMessageBus bus, object[] arguments, ExceptionAggregator aggregator, CancellationTokenSource cancellation)
        {
            RunSummary summary = null;
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(null);
                summary = base.RunAsync(sink, bus, arguments, aggregator, cancellation).GetAwaiter().GetResult();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return Task.FromResult(summary);
        }
    }
}
