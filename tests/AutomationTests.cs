/*
 * Checks the base automation service against the test app's instrument manager. A SCPI query reply
 * is parsed into a float, boolean or text value whatever the thread culture. Instrument errors
 * travel with the reply, and a missing reply makes the send throw. Starting the automation layer
 * fills in the app's properties. The constructor builds a TestApp and adds the AppAutomation class
 * translation before reading the automation service from the locator. That service then populates
 * a Range property on start, which only AppAutomation adds. Each test sets the instrument's Reply,
 * and Errors where needed, before calling SendSCPI.
 */
using System;
using System.Globalization;
using System.Threading;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Automation;
using Keysight.BenchVue.Common.Automation;
using Keysight.CommunicationsFabric.Protocol;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class AutomationTests
    {
        private readonly BaseAutomationAppService automation;
        private readonly InstrumentManager instrument;

        private class AppAutomation : BaseAutomationAppService
        {
            public AppAutomation(string displayName)
                : base(displayName)
            {
            }

            public override void PopulateAutomationProperties()
            {
                // Only Range is added, so a name never added here, such as Rate, must still read
                // back as null after the layer starts.
                _Properties["Range"] = new BenchVueAutomationProperty();
            }
        }

        public AutomationTests()
        {
            new TestApp();
            AppTemplateClassFactory.Instance.AddClassTranslation(typeof(AppAutomation), typeof(BaseAutomationAppService));
            automation = BaseServiceLocator.BaseAppService.BaseAutomationAppService;
            instrument = (InstrumentManager)BaseServiceLocator.BaseInstrumentManager;
        }

        [Theory]
        [InlineData("+2.5E-01", SCPISequenceStepReturnType.Float, 0.25)]
        [InlineData("1", SCPISequenceStepReturnType.Boolean, true)]
        [InlineData("0", SCPISequenceStepReturnType.Boolean, false)]
        [InlineData("TRUE", SCPISequenceStepReturnType.Boolean, true)]
        [InlineData("DC Volts", SCPISequenceStepReturnType.Text, "DC Volts")]
        public void AQueryReplyIsParsedIntoItsValueOnAnyPcCulture(string reply, SCPISequenceStepReturnType type, object value)
        {
            instrument.Reply = reply;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as its decimal separator and a dot for grouping, so a
            // parse that followed the thread culture would misread or reject "+2.5E-01". The
            // finally puts the thread's culture back for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The parsed value is taken from the reply map's SCPIReturnValue entry and
                // compared with the expected object, so its type must match too, e.g. 0.25 as a
                // double.
                Assert.Equal(value, automation.SendSCPI("MEAS?", true, false, type)["SCPIReturnValue"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheInstrumentErrorsComeWithTheReplyOrTheFailure()
        {
            instrument.Reply = "5";
            instrument.Errors = new[] { "-113,\"Undefined header\"" };

            // With the first flag false, the map carries no return value even though the
            // instrument holds a reply of "5". It still carries the instrument's error strings as
            // an ArgList under SCPIErrorList.
            ArgMap reply = automation.SendSCPI("*OPC", false, true, SCPISequenceStepReturnType.Text);

            Assert.Equal(instrument.Errors, (ArgList)reply["SCPIErrorList"]);
            Assert.Null(reply["SCPIReturnValue"]);
            // A null reply to a query makes SendSCPI throw InvalidOperationException instead of
            // returning a map.
            instrument.Reply = null;
            Assert.Throws<InvalidOperationException>(() => automation.SendSCPI("BAD?", true, true, SCPISequenceStepReturnType.Text));
        }

        [Fact]
        public void StartingTheAutomationLayerPopulatesTheAppsProperties()
        {
            // Range is absent before StartAutomationLayer, which shows the properties are
            // populated at start and not when the service is built.
            Assert.Null(automation.GetAutomationProperty("Range"));

            BaseServiceLocator.BaseAppService.StartAutomationLayer();

            Assert.NotNull(automation.GetAutomationProperty("Range"));
            Assert.Null(automation.GetAutomationProperty("Rate"));
            Assert.True(BaseServiceLocator.BaseAppService.AutomationAvailablity);
        }
    }
}
