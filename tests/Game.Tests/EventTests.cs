using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class EventTests : GameRun
    {
        // J27: what the game posts reaches every listener, the last registered first, and a listener's error stops no other.
        [Fact]
        public void PostsReachListenersInReverseOrderPastErrors()
        {
            Start();
            var calls = new List<string>();
            Action<string> first = e => calls.Add("first " + e);
            Action<string> second = e =>
            {
                calls.Add("second " + e);
                // This throws after recording the call; "first" still being called shows the error
                // stops no other listener.
                throw new InvalidOperationException();
            };
            EventManager.Instance.Register(first);
            EventManager.Instance.Register(second);
            try
            {
                // A block placed counts for the daily quest, which posts the change.
                Play("tap 640 500");
                // The second listener registered is called first.
                Assert.Equal(new[] { "second UpdateDailyMission", "first UpdateDailyMission" }, calls);
                Assert.Equal(1, Pref.GetInt("UseBlockNum"));
            }
            finally
            {
                // Run in finally so that a failed assertion leaves no listener on the shared
                // instance.
                EventManager.Instance.Unregister(first);
                EventManager.Instance.Unregister(second);
            }
        }
    }
}
