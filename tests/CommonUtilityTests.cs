using System;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Utility.Limiters;
using Xunit;

namespace Tests
{
    public class CommonUtilityTests
    {
        // Guard's messages come from the assembly's embedded resources; empty, blank and non-Guid
        // input are refused with ArgumentException naming the parameter, whitespace passes NotNullOrEmpty.
        [Fact]
        public void Guard_RefusesEmptyBlankAndInvalidGuidWithResourceMessages()
        {
            var empty = Assert.Throws<ArgumentException>(() => Guard.ArgumentNotNullOrEmpty("", "key"));
            Assert.Equal("key", empty.ParamName);
            Assert.StartsWith("{0} cannot be empty.", empty.Message);

            Guard.ArgumentNotNullOrEmpty(" ", "key");
            Assert.Throws<ArgumentException>(() => Guard.ArgumentNotNullOrWhiteSpace(" \t", "key"));
            Assert.Throws<ArgumentNullException>(() => Guard.ArgumentNotNullOrWhiteSpace(null, "key"));

            var notGuid = Assert.Throws<ArgumentException>(() => Guard.InstanceIsValidGuid("abc", "id"));
            Assert.StartsWith("'abc' cannot be instantiated as a System.Guid.", notGuid.Message);
            Assert.Throws<ArgumentException>(() => Guard.InstanceIsValidGuid(Guid.Empty.ToString(), "id"));
            Guard.InstanceIsValidGuid(Guid.NewGuid().ToString(), "id");
        }

        // The limiter runs at most Threshold items at once and never two equal items together;
        // a waiting item starts when the equal one running is released.
        [Fact]
        public async Task ItemRateLimiter_SerializesEqualItemsAndCapsConcurrency()
        {
            var limiter = new ItemRateLimiter<string>(2);
            var firstA = await limiter.WaitItemRateAsync("A");
            var secondA = limiter.WaitItemRateAsync("A");
            var b = await limiter.WaitItemRateAsync("B");
            var c = limiter.WaitItemRateAsync("C");
            await Task.Delay(100);
            Assert.False(secondA.IsCompleted);
            Assert.False(c.IsCompleted);

            limiter.Release(firstA);
            Assert.Same(secondA, await Task.WhenAny(secondA, Task.Delay(5000)));
            Assert.False(c.IsCompleted);

            limiter.Release(b);
            Assert.Same(c, await Task.WhenAny(c, Task.Delay(5000)));
        }

        // An item waits while an equal one holds it, and goes on when that one is released.
        [Fact]
        public async Task ItemLimiter_HoldsAnEqualItemUntilTheFirstIsReleased()
        {
            var limiter = new ItemLimiter<string>();
            await limiter.WaitItemAsync("A");
            var secondA = limiter.WaitItemAsync("A");
            await limiter.WaitItemAsync("B");
            await Task.Delay(100);
            Assert.False(secondA.IsCompleted);

            limiter.Release("A");
            Assert.Same(secondA, await Task.WhenAny(secondA, Task.Delay(5000)));
            limiter.Release("A");
        }
    }
}
