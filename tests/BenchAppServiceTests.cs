using System.Collections.Generic;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class BenchAppServiceTests
    {
        private readonly TestApp app = new TestApp();
        private readonly BaseBenchAppService bench = BaseServiceLocator.BaseAppService.BaseBenchAppService;

        [Fact]
        public void TheTileUpdateTitlesTheNewTile()
        {
            var titles = new List<string>();
            var indexes = new List<int>();
            bench.TitleChanged += (s, e) => titles.Add(e.Title);
            bench.BenchIndexChanged += (s, e) => indexes.Add(e.Index);
            var instrumentTile = new TileModel
            {
                TileIndex = 2,
                RelatedResources = new List<RelatedResource> { new RelatedResource { InstrumentClass = "DMM", UserFriendlyDescriptor = "USB0", Instrument = new Instrument { ModelNumber = "M1" } } }
            };

            bench.OnTileUpdated(new TileModel { TileIndex = 1 });
            bench.OnTileUpdated(instrumentTile);

            // A tile with no related resources is titled with the application display name. A tile
            // with an instrument joins class, model number and descriptor with " // ", e.g. DMM,
            // M1 and USB0 give "DMM // M1 // USB0".
            Assert.Equal(new[] { BaseConstants.ApplicationDisplayName, "DMM // M1 // USB0" }, titles);
            Assert.Equal(new[] { 1, 2 }, indexes);
            // The tile passed last becomes ConnectedTile, the very same object.
            Assert.Same(instrumentTile, bench.ConnectedTile);
        }

        [Fact]
        public void RefreshAndDeviceClearReachTheInstrumentBehindTheirBlackouts()
        {
            var instrument = (InstrumentManager)BaseServiceLocator.BaseInstrumentManager;
            instrument.InstrumentResource = new InstrumentResource { ResourceDescriptor = "GPIB0::5::INSTR" };

            bench.DeviceRefresh();
            bench.DeviceClear();

            Assert.Equal(new[] { "refresh GPIB0::5::INSTR", "clear GPIB0::5::INSTR" }, instrument.Serviced);
            // Each action shows its own blackout before reaching the instrument and hides it
            // afterwards, so the pairs come in call order and neither in-progress flag stays set.
            Assert.Equal(new[] { "show InstrumentRefresh", "hide InstrumentRefresh", "show DeviceClear", "hide DeviceClear" }, app.Blackouts);
            Assert.False(instrument.IsRefreshInProgress || instrument.IsDeviceClearInProgress);
        }

        [Fact]
        public void StateSaveAndLoadReachTheStateManager()
        {
            var state = new byte[] { 1, 2, 3 };

            Assert.Equal(10.0, bench.StateSave().GetFloat64("Range"));
            Assert.Equal(-1, bench.StateLoad(state));
            Assert.Same(state, ((StateManager)BaseServiceLocator.BaseStateManager).Loaded);
        }

        [Fact]
        public void TheLicenceStaysOffWithTheStandInsRefusing()
        {
            var licence = BaseServiceLocator.BaseLicenseManager;
            int changes = 0;
            licence.LicensesChanged += (s, e) => changes++;

            licence.CheckLicensing();
            bench.LicenseEnable(false);

            // CheckLicensing and LicenseEnable(false) each raise LicensesChanged once, giving 2,
            // and neither licence flag turns on.
            Assert.Equal(2, changes);
            Assert.False(licence.IsProVersionLicensed || licence.IsGlobalLicenseEnabled);
        }
    }
}
