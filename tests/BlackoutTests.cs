/*
 * Tests BaseBlackoutManager on its own. Blackouts are kept by a string key, and showing, updating
 * and hiding each raise their own event carrying the blackout. Hiding the second of two blackouts
 * raises a show event for the one left. A repeated key, an unknown key or a blackout without a
 * type throws a plain Exception and leaves the active set as it was.
 */
using System;
using System.Collections.Generic;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class BlackoutTests
    {
        [Fact]
        public void BlackoutIsShownUpdatedAndHiddenByKeyWithItsEvents()
        {
            var manager = new BaseBlackoutManager();
            var events = new List<string>();
            manager.ShowBlackoutEvent += (s, e) => events.Add("show " + e.BlackoutInfo.Key);
            manager.UpdateBlackoutEvent += (s, e) => events.Add("update " + e.BlackoutInfo.Key);
            manager.HideBlackoutEvent += (s, e) => events.Add("hide " + e.BlackoutInfo.Key);

            manager.ShowBlackout("export", new ExportInProgressBlackout(true));
            // While shown, the blackout is found by its type, here ExportInProgress.
            Assert.True(manager.IsBlackoutActive(BaseBlackoutType.ExportInProgress));
            manager.UpdateBlackout("export");
            manager.HideBlackout("export");

            Assert.Equal(new[] { "show export", "update export", "hide export" }, events);
            Assert.False(manager.IsAnyBlackoutActive());
        }

        [Fact]
        public void HidingOneOfTwoBlackoutsReopensTheOther()
        {
            var manager = new BaseBlackoutManager();
            manager.ShowBlackout("first", new BaseBlackout(BaseBlackoutType.InstrumentConnecting));
            manager.ShowBlackout("second", new BaseBlackout(BaseBlackoutType.InstrumentInitializing));
            BaseBlackout reopened = null;
            // The handler is attached after both shows, so it records only the show raised by
            // hiding "second".
            manager.ShowBlackoutEvent += (s, e) => reopened = e.BlackoutInfo;

            manager.HideBlackout("second");

            Assert.Equal("first", reopened.Key);
            // The reopened blackout is the same object the manager returns when asked for its type
            // over all modes.
            Assert.Same(reopened, manager.GetBlackout(BaseBlackoutTarget.AllModes, BaseBlackoutType.InstrumentConnecting));
        }

        [Fact]
        public void ShowingAKeyTwiceOrHidingOrUpdatingAnUnknownKeyThrows()
        {
            var manager = new BaseBlackoutManager();
            manager.ShowBlackout("key", new BaseBlackout(BaseBlackoutType.DeviceClear));

            Assert.Throws<Exception>(() => manager.ShowBlackout("key", new BaseBlackout(BaseBlackoutType.DeviceClear)));
            Assert.Throws<Exception>(() => manager.HideBlackout("other"));
            Assert.Throws<Exception>(() => manager.UpdateBlackout("other"));
            Assert.Throws<Exception>(() => manager.ShowBlackout("typeless", new BaseBlackout()));
            // After the four refused calls, only the first "key" blackout is active.
            Assert.Single(manager.ActiveBlackouts);
        }
    }
}
