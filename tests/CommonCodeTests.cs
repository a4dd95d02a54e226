using System;
using System.Collections.Concurrent;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using Xunit;

namespace Tests
{
    public class CommonCodeTests
    {
        private class ConfigChanged : RalvidorEvent { }
        private class StatusChanged : RalvidorEvent { }
        private class ImportantConfigChanged : ConfigChanged { }

        private class Listener : IEventListener
        {
            public readonly BlockingCollection<RalvidorEvent> Received = new BlockingCollection<RalvidorEvent>();
            public bool Throw;

            public void OnEvent(RalvidorEvent ralvidorEvent)
            {
                Received.Add(ralvidorEvent);
                if (Throw)
                {
                    throw new InvalidOperationException("listener fault");
                }
            }

            public RalvidorEvent Next()
            {
                RalvidorEvent e;
                Assert.True(Received.TryTake(out e, TimeSpan.FromSeconds(10)), "no event delivered");
                return e;
            }
        }

        private static T Named<T>(string name) where T : RalvidorEvent, new()
        {
            var e = new T();
            e["name"] = name;
            return e;
        }

        // Each listener gets, in publish order, exactly the events of its subscribed type (or a subtype) that pass its filter.
        // A later event every listener takes shows that nothing else was delivered before it.
        [Fact]
        public void EventRouter_DeliversOnlyToSubscribersOfTypeAndFilter()
        {
            using (var provider = new DefaultEventRouterProvider())
            {
                var router = provider.EventRouter;
                var config = new Listener();
                var status = new Listener();
                var filtered = new Listener();
                router.SubscribeEvent(config, typeof(ConfigChanged));
                router.SubscribeEvent(status, typeof(StatusChanged));
                router.SubscribeEvent(status, typeof(ImportantConfigChanged));
                router.SubscribeEvent(filtered, typeof(ConfigChanged), EventFilter.Equals("name", "RegistrationKey"));

                var other = Named<ConfigChanged>("WebProxy");
                var key = Named<ConfigChanged>("registrationkey");
                var important = Named<ImportantConfigChanged>("RegistrationKey");
                router.PublishEvent(Named<StatusChanged>("x"));
                router.PublishEvent(other);
                router.PublishEvent(key);
                router.PublishEvent(important);

                Assert.Same(other, config.Next());
                Assert.Same(key, config.Next());
                Assert.Same(important, config.Next());
                Assert.IsType<StatusChanged>(status.Next());
                Assert.Same(important, status.Next());
                Assert.Same(key, filtered.Next());
                Assert.Same(important, filtered.Next());
            }
        }

        // A listener subscribed twice gets an event once, keeps getting events after its handler throws,
        // and gets none of a type once both of its subscriptions to that type are removed.
        [Fact]
        public void EventRouter_DeliversOnceSurvivesListenerFaultAndHonoursUnsubscribe()
        {
            using (var provider = new DefaultEventRouterProvider())
            {
                var router = provider.EventRouter;
                var listener = new Listener { Throw = true };
                var filtered = router.SubscribeEvent(listener, typeof(ConfigChanged), EventFilter.AttributeExists("name"));
                router.SubscribeEvent(listener, typeof(ConfigChanged));
                router.SubscribeEvent(listener, typeof(StatusChanged));

                var first = Named<ConfigChanged>("a");
                var second = Named<ConfigChanged>("b");
                router.PublishEvent(first);
                router.PublishEvent(second);
                Assert.Same(first, listener.Next());
                Assert.Same(second, listener.Next());

                router.UnsubscribeEvent(filtered);
                router.UnsubscribeEvent(listener, typeof(ConfigChanged));
                var status = Named<StatusChanged>("s");
                router.PublishEvent(Named<ConfigChanged>("c"));
                router.PublishEvent(status);
                Assert.Same(status, listener.Next());
                Assert.Empty(listener.Received);
            }
        }

        // An item that throws is timed up to the throw, so the pool's averages stay non-negative.
        [Fact]
        public void WorkerThreadPool_TimesAnItemThatThrows()
        {
            using (var pool = new WorkerThreadPool(1, "test"))
            {
                pool.QueueUserWorkItem(_ => { throw new InvalidOperationException("item fault"); });
                Assert.True(pool.WaitForAllItems(10000));

                Assert.InRange(pool.AverageProcessingTime, 0d, 10000d);
                Assert.InRange(pool.AverageTotalTime, 0d, 10000d);
            }
        }
    }
}
