/*
 * Checks the instrument manager's connection states under the TestApp registrations: connecting
 * with and without a resource, pausing and resuming, and losing and re-establishing a connection.
 * State changes arrive through ConnectionStateChanged. The tests treat them as asynchronous, so
 * the list is filled under a lock and the tests poll with TestApp.WaitFor instead of asserting
 * right after a call. The order of blackouts is read from TestApp's recorded show and hide
 * entries.
 */
using System.Collections.Generic;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.TypeSystem;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class InstrumentConnectionTests
    {
        private readonly TestApp app = new TestApp();
        /// <summary>
        /// Resolved after app in declaration order, so it is the instance from this test's fresh
        /// locator.
        /// </summary>
        private readonly BaseInstrumentManager instrument = BaseServiceLocator.BaseInstrumentManager;
        private readonly List<InstrumentConnectionState> states = new List<InstrumentConnectionState>();

        public InstrumentConnectionTests()
        {
            // Added under a lock because WaitFor reads the count while the handler may be adding
            // to it.
            instrument.ConnectionStateChanged += (s, e) => { lock (states) states.Add(e.State); };
        }

        private void ConnectAndWait()
        {
            // Counts from the current length so it waits for two new states: Connecting and
            // whatever state the attempt ends in. WaitFor fails the test if they do not arrive in
            // time.
            int before = states.Count;
            instrument.Connect();
            TestApp.WaitFor(() => states.Count >= before + 2);
        }

        [Fact]
        public void ConnectGoesConnectingToConnectedBehindItsBlackouts()
        {
            // A resource must be set before connecting; without one the attempt ends Disconnected,
            // as the next test shows.
            instrument.InstrumentResource = new InstrumentServiceProxy().GetResource("TCPIP0::dmm::INSTR");

            ConnectAndWait();

            Assert.Equal(new List<InstrumentConnectionState> { InstrumentConnectionState.Connecting, InstrumentConnectionState.Connected }, states);
            Assert.True(instrument.IsConnected);
            // The connecting and initializing blackouts are expected strictly in turn, each hidden
            // before the next is shown.
            Assert.Equal(new[] { "show InstrumentConnecting", "hide InstrumentConnecting", "show InstrumentInitializing", "hide InstrumentInitializing" }, app.Blackouts);
        }

        [Fact]
        public void WithoutAnInstrumentTheConnectionEndsDisconnected()
        {
            // No InstrumentResource is set in this test, so the attempt is expected to end
            // Disconnected after only the connecting blackout.
            ConnectAndWait();

            Assert.Equal(new List<InstrumentConnectionState> { InstrumentConnectionState.Connecting, InstrumentConnectionState.Disconnected }, states);
            Assert.Equal(new[] { "show InstrumentConnecting", "hide InstrumentConnecting" }, app.Blackouts);
        }

        [Fact]
        public void PauseBlacksOutUntilResumeConnectsAgain()
        {
            instrument.InstrumentResource = new InstrumentServiceProxy().GetResource("USB0::1::INSTR");
            var events = new List<string>();
            instrument.ConnectionPaused += (s, e) => events.Add("paused");
            instrument.ConnectionResumed += (s, e) => events.Add("resumed");

            instrument.PauseInstrumentCommunication();
            // A second pause on purpose: only one "paused" entry is expected below, so repeating
            // the pause must add nothing.
            instrument.PauseInstrumentCommunication();
            Assert.True(instrument.IsConnectionPaused);
            Assert.True(app.Resolve<BaseBlackoutManager>().IsBlackoutActive(BaseBlackoutType.InstrumentConnectionPaused));

            instrument.ResumeInstrumentConnection();
            TestApp.WaitFor(() => instrument.IsConnected);

            Assert.Equal(new[] { "paused", "resumed" }, events);
            // The first state change is expected to be Disconnected, caused by the pause.
            Assert.Equal(InstrumentConnectionState.Disconnected, states[0]);
            Assert.False(app.Resolve<BaseBlackoutManager>().IsBlackoutActive(BaseBlackoutType.InstrumentConnectionPaused));
        }

        [Fact]
        public void ReconnectClearsTheConnectionLostBlackout()
        {
            instrument.InstrumentResource = new InstrumentServiceProxy().GetResource("GPIB0::7::INSTR");
            // Simulates a lost link with a message, which the test expects to be stored on the
            // lost blackout while the state becomes ConnectionLost.
            instrument.ConnectionLost("cable");
            var lost = (InstrumentConnectionLostBlackout)app.Resolve<BaseBlackoutManager>().GetBlackout(BaseBlackoutType.InstrumentConnectionLost);
            Assert.Equal("cable", lost.ErrorMessage);
            Assert.Equal(InstrumentConnectionState.ConnectionLost, instrument.ConnectionState);

            instrument.Reconnect();
            TestApp.WaitFor(() => instrument.IsConnected);
            // Losing the link again after reconnecting shows that the blackout was hidden in
            // between and now carries the new message.
            instrument.ConnectionLost("again");

            Assert.Contains("hide InstrumentConnectionLost", app.Blackouts);
            Assert.Equal("again", ((InstrumentConnectionLostBlackout)app.Resolve<BaseBlackoutManager>().GetBlackout(BaseBlackoutType.InstrumentConnectionLost)).ErrorMessage);
        }
    }
}
