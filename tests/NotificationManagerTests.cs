using System;
using System.Collections.Generic;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using Microsoft.Practices.Prism.Events;
using Xunit;
using NotificationHub = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// The client's event bus (031 NotificationManager on the Prism event aggregator): every
    /// component listens for StringValuePayload with a filter on its StringPayloadEnum.
    /// </summary>
    public class NotificationManagerTests
    {
        [Fact]
        public void FilteredSubscriberGetsOnlyItsPayloadsUntilUnsubscribed()
        {
            var received = new List<string>();
            NotificationHub hub = NotificationHub.NotificationManagerInstance;
            SubscriptionToken token = hub.Subscribe<StringValuePayload>(
                p => received.Add(p.StringValue),
                ThreadOption.PublisherThread,
                true,
                p => p.StringPayloadEnum == StringValuePayloadEnum.RefreshContractMenu);

            hub.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.RefreshContractMenu, StringValue = "menu" });
            hub.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.AdminUpdateAutotimer, StringValue = "other" });
            hub.Unsubscribe<StringValuePayload>(token);
            hub.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.RefreshContractMenu, StringValue = "late" });

            Assert.Equal(new[] { "menu" }, received);
        }

        [Fact]
        public void BackgroundSubscriberRunsOffThePublishersThread()
        {
            int publisherThread = Thread.CurrentThread.ManagedThreadId;
            int handlerThread = 0;
            using (var done = new ManualResetEventSlim())
            {
                NotificationHub hub = NotificationHub.NotificationManagerInstance;
                SubscriptionToken token = hub.Subscribe<StringValuePayload>(
                    p => { handlerThread = Thread.CurrentThread.ManagedThreadId; done.Set(); },
                    ThreadOption.BackgroundThread,
                    true,
                    p => p.StringPayloadEnum == StringValuePayloadEnum.KillMonthlyScheduler);
                hub.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.KillMonthlyScheduler });
                Assert.True(done.Wait(5000));
                hub.Unsubscribe<StringValuePayload>(token);
            }

            Assert.NotEqual(publisherThread, handlerThread);
        }

        [Fact]
        public void RetryRunsTheActionAgainAfterAFailureAndPublishesOnSuccess()
        {
            int calls = 0;
            var published = new List<string>();
            NotificationHub hub = NotificationHub.NotificationManagerInstance;
            SubscriptionToken token = hub.Subscribe<StringValuePayload>(p => published.Add(p.StringValue), ThreadOption.PublisherThread, true,
                p => p.StringPayloadEnum == StringValuePayloadEnum.RefreshContractMenu);
            int result = Retry.Do<int, StringValuePayload>(() => ++calls == 1 ? throw new InvalidOperationException() : calls, TimeSpan.Zero,
                new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.RefreshContractMenu, StringValue = "done" }, 2);
            hub.Unsubscribe<StringValuePayload>(token);

            Assert.Equal(2, result);
            Assert.Equal(new[] { "done" }, published);
        }
    }
}
