/*
 * Contract for creating a screenshot manager from the instrument, settings and view managers it
 * depends on.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot
{
    public interface IScreenShotFactory
    {
        BaseScreenshotManager GetScreenShotManager(BaseInstrumentManager baseInstrumentManager, BaseSettingsManager baseSettingsManager, BaseViewManager baseViewManager);
    }

}
