/*
 * Tests the common SiLA commands of a SiLAServiceGeneric hosted over SOAP. Each test checks both
 * the immediate return code of a call and the events the service later sends to an EventRecorder.
 * xUnit builds a new instance per test, so each test gets its own service, a host on a fresh port
 * and an empty recorder, all closed by Dispose; that is why request ids can be fixed numbers. Most
 * tests begin with Reset, which leaves the device in standby, and add Initialize to reach idle
 * before commands that need it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Xunit;
using ZalnoTo.lanteTor;
using ZalnoTo.SiLA;
using static ZalnoTo.Tests.SiLATestSupport;

namespace ZalnoTo.Tests
{
    /// <summary>
    /// The common SiLA commands over SOAP on a hosted service (the generic demo service), with the
    /// events reaching the PMS stand-in.
    /// </summary>
    public sealed class SiLAServiceBaseTests : IDisposable
    {
        private readonly EventRecorder _events = new EventRecorder();
        /// <summary>
        /// Kept as the object so tests can reach its device through GetDevice, beside the SOAP
        /// client.
        /// </summary>
        private readonly SiLAServiceGeneric _service = new SiLAServiceGeneric(0, 1);
        private readonly ServiceHost _host;
        private readonly ISiLAServiceGeneric _client;

        public SiLAServiceBaseTests()
        {
            _client = Host<ISiLAServiceGeneric>(_service, FreeUri("Generic"), out _host);
        }

        public void Dispose()
        {
            _host.Close();
            _events.Dispose();
        }

        /// <summary>
        /// Resets (request 1) and initializes (request 2) the device.
        /// </summary>
        private void InitializeDevice(bool simulationMode)
        {
            Reset(_client, _events, 1, simulationMode);
            _client.Initialize(2, null);
            _events.WaitFor("ResponseEvent", 2);
        }

        [Fact]
        public void ResetThenInitializeLeadsFromStandbyToIdle()
        {
            Reset(_client, _events, 1, false);
            Assert.Equal(EState.standby, GetState(_client));
            Assert.Equal(ReturnCode.Success, _client.GetDeviceIdentification(2, null, out var identification).returnCode);
            // GetDeviceIdentification answers at once with Success and no event.
            Assert.Equal("1.3", identification.SiLAInterfaceVersion);

            Assert.Equal(Accepted, _client.Initialize(3, null).returnCode);
            Assert.Equal(Finished, _events.WaitFor("ResponseEvent", 3).ReturnValue.returnCode);
            Assert.Equal(EState.idle, GetState(_client));
        }

        [Fact]
        public void DelayRequestedErrorArrivesAsErrorEventAndTheCommandThenCompletes()
        {
            InitializeDevice(false);

            var task = new ContinuationTask();
            task.DefaultTask.TaskType = ContinuationTask.TaskTypeContinue;
            task.Tasks.Add(new ContinuationTask.Task { TaskType = ContinuationTask.TaskTypeAbort, TaskText = "Abort the delay" });
            // The task XML offers Abort and defaults to Continue.
            Assert.Equal(Accepted, _client.Delay(3, null, "PT1S", false, "PT0.2S", task.ToXml()).returnCode);

            ReceivedEvent error = _events.WaitFor("ErrorEvent", 3);
            Assert.Equal(99, error.ReturnValue.returnCode);
            // The ErrorEvent's data names Continue, the default task type. The delay then still
            // finishes and the device returns to idle.
            Assert.Equal("selected task: Continue", error.Data);
            Assert.Equal(Finished, _events.WaitFor("ResponseEvent", 3).ReturnValue.returnCode);
            Assert.Equal(EState.idle, GetState(_client));
        }

        [Fact]
        public void ErrorEventAnsweredWithoutASelectedTaskPutsTheDeviceInErrorWithAStatusEvent()
        {
            InitializeDevice(false);

            // With no default task type set, the device reports inError through a StatusEvent,
            // which carries request id 0.
            Assert.Equal(Accepted, _client.Delay(3, null, "PT1S", false, "PT0.2S", new ContinuationTask().ToXml()).returnCode);
            _events.WaitFor("ErrorEvent", 3);
            ReceivedEvent status = _events.WaitFor("StatusEvent", 0);
            Assert.Equal(ReturnCode.DeviceInError, status.ReturnValue.returnCode);
            // device1 comes from Reset's device id, built as "device" plus request id 1.
            Assert.Contains("device device1 state inError", status.Data);
            Assert.Equal(EState.inError, GetState(_client));
        }

        [Fact]
        public void AbortEndsARunningDelayWithAnAbortedResponse()
        {
            InitializeDevice(false);

            Assert.Equal(Accepted, _client.Delay(3, null, "PT20S", false, "PT0S", "").returnCode);
            Assert.Equal(Accepted, _client.Abort(4, null).returnCode);
            // A 10-second wait on a 20-second delay shows the abort ended it early; the Abort
            // command then finishes on its own.
            Assert.Equal(ReturnCode.CommandAborted, _events.WaitFor("ResponseEvent", 3, 10).ReturnValue.returnCode);
            Assert.Equal(Finished, _events.WaitFor("ResponseEvent", 4).ReturnValue.returnCode);
            Assert.Equal(EState.idle, GetState(_client));
        }

        [Fact]
        public void PauseHoldsTheDeviceUntilDoContinue()
        {
            InitializeDevice(true);

            Assert.Equal(Accepted, _client.Pause(3, null).returnCode);
            _events.WaitFor("ResponseEvent", 3);
            Assert.Equal(EState.paused, GetState(_client));
            Assert.Equal(Accepted, _client.DoContinue(4, null).returnCode);
            _events.WaitFor("ResponseEvent", 4);
            // Only leaving paused is checked, not which state follows DoContinue.
            Assert.NotEqual(EState.paused, GetState(_client));
        }

        [Fact]
        public void InvalidDelayParametersAreRefused()
        {
            Reset(_client, _events, 1, true);
            // Each refusal comes in the immediate return value, before any event. "five seconds"
            // is not an ISO 8601 duration, PT2S against PT1S is refused, and request id 0 gives
            // InvalidReqId.
            Assert.Equal(ReturnCode.InvalidCmdParam, _client.Delay(2, null, "five seconds", false, "PT0S", "").returnCode);
            Assert.Equal(ReturnCode.InvalidCmdParam, _client.Delay(3, null, "PT1S", false, "PT2S", "").returnCode);
            Assert.Equal(ReturnCode.InvalidReqId, _client.Initialize(0, null).returnCode);
        }

        [Fact]
        public void LockedDeviceRefusesAnotherLockIdAndUnlockEndsTheLockTimeout()
        {
            Reset(_client, _events, 1, true);
            Assert.Equal(Accepted, _client.LockDevice(2, "pms-lock", "PT2S", _events.Uri, "PMS").returnCode);
            _events.WaitFor("ResponseEvent", 2);
            // The same lock id may lock again while the device is locked.
            Assert.Equal(Accepted, _client.LockDevice(3, "pms-lock", "PT2S", _events.Uri, "PMS").returnCode);
            _events.WaitFor("ResponseEvent", 3);

            // A different lock id is refused at once with InvalidLockId while the lock holds.
            Assert.Equal(ReturnCode.InvalidLockId, _client.Initialize(4, "other-lock").returnCode);
            Assert.Equal(Accepted, _client.UnlockDevice(5, "pms-lock").returnCode);
            _events.WaitFor("ResponseEvent", 5);
            // After UnlockDevice, the other lock id is accepted because the device is no longer
            // locked.
            Assert.Equal(Accepted, _client.Initialize(6, "other-lock").returnCode);
            _events.WaitFor("ResponseEvent", 6);

            // neither lock's timeout resets the unlocked device
            Thread.Sleep(3000);
            Assert.Equal(EState.idle, GetState(_client));
        }

        [Fact]
        public void CommandNotAllowedInTheCurrentState()
        {
            Reset(_client, _events, 1, true);
            // After Reset alone the device is in standby, where Delay and GetParameters are
            // refused at once with CmdNotAllowed.
            Assert.Equal(ReturnCode.CmdNotAllowed, _client.Delay(2, null, "PT1S", false, "PT0S", "").returnCode);
            Assert.Equal(ReturnCode.CmdNotAllowed, _client.GetParameters(3, null).returnCode);
        }

        [Fact]
        public void ConfigurationIsSetAndReadBackAndBrokenXmlIsRefused()
        {
            Reset(_client, _events, 1, true);
            // Set on the service object, not over SOAP, so the device takes the user-defined Speed
            // parameter below.
            _service.GetDevice.AllowsUserDefinedConfigurationParameters = true;
            const string config = "<ParameterSet><Parameter parameterType=\"Int32\" name=\"Speed\"><Int32>300</Int32></Parameter></ParameterSet>";
            Assert.Equal(Accepted, _client.SetConfiguration(2, null, 0, null, config).returnCode);
            Assert.Equal(Finished, _events.WaitFor("ResponseEvent", 2).ReturnValue.returnCode);

            Assert.Equal(Accepted, _client.GetConfiguration(3, null, 0, null).returnCode);
            // GetConfiguration returns the set in the ResponseEvent's Data, holding the 300
            // written above.
            Assert.Contains("<Int32>300</Int32>", _events.WaitFor("ResponseEvent", 3).Data);

            // Unparseable XML is refused in the immediate return code, with no ResponseEvent.
            Assert.Equal(ReturnCode.InvalidCmdParam, _client.SetConfiguration(4, null, 0, null, "<ParameterSet><Parameter").returnCode);

            // A Note element and an escaped ampersand in a string value are accepted.
            const string noted = "<ParameterSet><Note>speed up</Note><Parameter parameterType=\"String\" name=\"Label\"><String>A &amp; B</String></Parameter></ParameterSet>";
            Assert.Equal(Accepted, _client.SetConfiguration(5, null, 0, null, noted).returnCode);
            Assert.Equal(Finished, _events.WaitFor("ResponseEvent", 5).ReturnValue.returnCode);
        }

        [Fact]
        public void UnknownConfigurationParameterEndsInAnErrorResponse()
        {
            Reset(_client, _events, 1, true);
            const string config = "<ParameterSet><Parameter parameterType=\"String\" name=\"Unknown\"><String>x</String></Parameter></ParameterSet>";
            Assert.Equal(Accepted, _client.SetConfiguration(2, null, 0, null, config).returnCode);
            SiLAReturnValue response = _events.WaitFor("ResponseEvent", 2).ReturnValue;
            // The unknown name passes the immediate check. It fails only in the ResponseEvent,
            // with InvalidConfiguration and the name in the message.
            Assert.Equal(ReturnCode.InvalidConfiguration, response.returnCode);
            Assert.Contains("Unknown", response.message);
        }

        [Fact]
        public void CommandQueueStartsWaitingCommandsInOrderAndRefusesOnePastItsCapacity()
        {
            // Built and called in-process, without a host, so the queue runs with its own
            // constructor arguments; Reset still points its events at the test's recorder.
            var service = new SiLAServiceGeneric(2, 2);
            service.Reset(1, null, "queue", _events.Uri, "PMS", "", false);
            _events.WaitFor("ResponseEvent", 1);
            service.Initialize(2, null);
            _events.WaitFor("ResponseEvent", 2);
            var states = new List<EState>();
            // Subscribed after Initialize, so the list holds only changes the delays cause. The
            // lock keeps the handler from adding while the test reads.
            service.GetDevice.SiLAStateChangedEvent += (sender, e) => { lock (states) states.Add(e.NewState); };

            Assert.Equal(Accepted, service.Delay(3, null, "PT1S", false, "PT0S", "").returnCode);
            Assert.Equal(Accepted, service.Delay(4, null, "PT3S", false, "PT0S", "").returnCode);
            Assert.Equal(Accepted, service.Delay(5, null, "PT0.2S", false, "PT0S", "").returnCode);
            Assert.Equal(Accepted, service.Delay(6, null, "PT0.2S", false, "PT0S", "").returnCode);
            // Four delays are accepted and the fifth is refused with ErrorInCmdQueue.
            Assert.Equal(ReturnCode.ErrorInCmdQueue, service.Delay(7, null, "PT0.2S", false, "PT0S", "").returnCode);

            // Index is the arrival order in the recorder, so 5's response arriving before 6's
            // shows the waiting commands started in queue order.
            Assert.True(_events.WaitFor("ResponseEvent", 5).Index < _events.WaitFor("ResponseEvent", 6).Index);
            // the device stays busy until the last delay has ended
            _events.WaitFor("ResponseEvent", 4);
            lock (states)
                Assert.DoesNotContain(EState.busy, states.Skip(states.IndexOf(EState.idle)));
        }
    }
}
