/*
 * Checks ThreadDispatcher's ordering: queued work runs one item at a time in submission order,
 * Invoke blocks until its work is done, and Invoke called from the dispatcher's own thread runs
 * inline instead of waiting on itself.
 */
using System.Collections.Generic;
using System.Threading;
using SELVEVIK.Common.Dispatch;
using Xunit;

namespace SELVEVIK.Tests
{
    public class DispatcherTests
    {
        [Fact]
        public void BeginInvokeRunsInOrderAndInvokeWaits()
        {
            var dispatcher = new ThreadDispatcher(DispatcherId.Logic);
            var order = new List<int>();
            for (var i = 0; i < 50; i++)
            {
                var n = i;
                // Sleeps of 0 to 2 ms (n % 3) would scramble the list if items ran concurrently.
                dispatcher.BeginInvoke(() => { Thread.Sleep(n % 3); order.Add(n); });
            }

            // Invoke is queued behind the 50 items, so when it returns all 51 entries are present
            // in order.
            dispatcher.Invoke(() => order.Add(50));
            Assert.Equal(51, order.Count);
            for (var i = 0; i <= 50; i++)
            {
                Assert.Equal(i, order[i]);
            }
        }

        [Fact]
        public void InvokeFromItsOwnThreadRunsInline()
        {
            var dispatcher = new ThreadDispatcher(DispatcherId.Slicer);
            var ran = false;
            // If the inner Invoke queued its work and waited, it would block the very thread that
            // has to run it, and ran would never be set.
            dispatcher.Invoke(() => dispatcher.Invoke(() => ran = true));
            Assert.True(ran);
        }
    }
}
