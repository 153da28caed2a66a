/*
 * Tests a SOAP-hosted SiLAServiceRalreLio that drives a SimulatedShaker. One ShakerFixture is
 * shared by every test in the class, so the simulator, host and EventRecorder are created once.
 * Each test first calls Initialize, which resets the service, sends PortName and DefaultShakeSpeed
 * through SetConfiguration and then initializes. Commands go through Run, which checks the
 * immediate Accepted code and waits for the ResponseEvent with the same request id. Results are
 * checked against that event's code and against what the simulator answers to queries such as
 * getShakeTargetSpeed.
 */
using System;
using System.ServiceModel;
using System.Threading;
using ShakerSimulator;
using Xunit;
using ZalnoTo.lanteTor;
using static ZalnoTo.Tests.SiLATestSupport;

namespace ZalnoTo.Tests
{
    /// <summary>
    /// The shaker's service hosted over SOAP, driving the simulated shaker on a pseudo-terminal.
    /// There is one shaker driver a process, so all tests share it.
    /// </summary>
    public sealed class ShakerFixture : IDisposable
    {
        private readonly ServiceHost _host;
        /// <summary>
        /// Counter behind NextId. Interlocked.Increment returns the new value, so ids start at 1,
        /// where the base tests show id 0 refused with InvalidReqId. Ids never repeat while the
        /// fixture lives, which matters because WaitFor returns the first recorded event of a kind
        /// and id.
        /// </summary>
        private int _requestId;

        public SimulatedShaker Shaker { get; private set; }
        public EventRecorder Events { get; private set; }
        public ISiLAServiceRalreLio Client { get; private set; }

        public ShakerFixture()
        {
            Shaker = new SimulatedShaker();
            // Started once here, and its PortName is what the tests configure, so every service in
            // the class talks to this one simulator.
            Shaker.Start();
            Events = new EventRecorder();
            Client = Host<ISiLAServiceRalreLio>(new SiLAServiceRalreLio(0, 1), FreeUri("Shaker"), out _host);
        }

        public int NextId()
        {
            return Interlocked.Increment(ref _requestId);
        }

        /// <summary>
        /// Resets the service, configures the port and speed, and initializes the shaker.
        /// </summary>
        public ReceivedEvent Initialize(string portName, int speed)
        {
            return Initialize(Client, portName, speed);
        }

        /// <summary>
        /// Takes any client, so a service object used in-process can be initialized like the hosted
        /// one. SetConfiguration must end with Finished, but Initialize's response is returned
        /// unchecked so callers can also assert an error.
        /// </summary>
        public ReceivedEvent Initialize(ISiLAServiceRalreLio client, string portName, int speed)
        {
            Reset(client, Events, NextId(), false);
            // For speed 500 the Int32 element reads <Int32>500</Int32>.
            string config = "<ParameterSet>" +
                            "<Parameter parameterType=\"String\" name=\"PortName\"><String>" + portName + "</String></Parameter>" +
                            "<Parameter parameterType=\"Int32\" name=\"DefaultShakeSpeed\"><Int32>" + speed + "</Int32></Parameter>" +
                            "</ParameterSet>";
            Assert.Equal(Finished, Run(id => client.SetConfiguration(id, null, 0, null, config)).ReturnValue.returnCode);
            return Run(id => client.Initialize(id, null));
        }

        /// <summary>
        /// Calls a command that must be accepted and returns its response event.
        /// </summary>
        public ReceivedEvent Run(Func<int, SiLAReturnValue> command)
        {
            int id = NextId();
            Assert.Equal(Accepted, command(id).returnCode);
            // Waits up to 60 seconds, twice WaitFor's default, for the ResponseEvent carrying the
            // id the command was sent with.
            return Events.WaitFor("ResponseEvent", id, 60);
        }

        public void Dispose()
        {
            _host.Close();
            Events.Dispose();
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit build one ShakerFixture for all tests here and hand it to each new
    /// test-class instance, so a test starts from whatever the previous one left and initializes
    /// again first.
    /// </summary>
    public class ShakerServiceTests : IClassFixture<ShakerFixture>
    {
        private readonly ShakerFixture _fixture;

        public ShakerServiceTests(ShakerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ShakesControlsTheTemperatureAndOpensTheClamp()
        {
            Assert.Equal(Finished, _fixture.Initialize(_fixture.Shaker.PortName, 500).ReturnValue.returnCode);
            Assert.Equal(EState.idle, GetState(_fixture.Client));

            DateTime start = DateTime.Now;
            Assert.Equal(Finished, _fixture.Run(id => _fixture.Client.Shake(id, null, "PT1S")).ReturnValue.returnCode);
            // PT1S is an ISO 8601 duration of one second, so the response must not arrive before a
            // second has passed.
            Assert.True(DateTime.Now - start >= TimeSpan.FromSeconds(1));
            // Shake got no speed of its own, so the target speed is the DefaultShakeSpeed sent
            // during Initialize.
            Assert.Equal("500", _fixture.Shaker.Answer("getShakeTargetSpeed"));

            Assert.Equal(Finished, _fixture.Run(id => _fixture.Client.StartTemperatureControl(id, null, 30, true)).ReturnValue.returnCode);
            // With the last argument true, the response comes once the simulator reports 30; the
            // next test passes false and sees another value.
            Assert.Equal("30", _fixture.Shaker.Answer("getTempActual"));

            Assert.Equal(Finished, _fixture.Run(id => _fixture.Client.OpenClamp(id, null)).ReturnValue.returnCode);
            Assert.Equal("3", _fixture.Shaker.Answer("getElmState"));
            Assert.Equal(Finished, _fixture.Run(id => _fixture.Client.LabwareReceived(id, null, 1)).ReturnValue.returnCode);
            Assert.Equal("1", _fixture.Shaker.Answer("getElmState"));
        }

        [Fact]
        public void TemperatureControlAnswersAtOnceWithoutWaitForCompletionAndStops()
        {
            _fixture.Initialize(_fixture.Shaker.PortName, 500);
            Assert.Equal(Finished, _fixture.Run(id => _fixture.Client.StartTemperatureControl(id, null, 60, false)).ReturnValue.returnCode);
            Assert.NotEqual("60", _fixture.Shaker.Answer("getTempActual"));
            Assert.Equal(Finished, _fixture.Run(id => _fixture.Client.StopTemperatureControl(id, null)).ReturnValue.returnCode);
        }

        [Fact]
        public void AServiceCreatedAfterAnotherDrivesTheSameShaker()
        {
            var second = new SiLAServiceRalreLio(0, 1);
            Assert.Equal(Finished, _fixture.Initialize(second, _fixture.Shaker.PortName, 500).ReturnValue.returnCode);
        }

        [Fact]
        public void ManualModeEndsShakeAndAnElmErrorEndsOpenClampWithAnError()
        {
            _fixture.Initialize(_fixture.Shaker.PortName, 500);
            try
            {
                _fixture.Shaker.ManualMode = true;
                // Shake is still accepted; the fault shows only in the ResponseEvent's code.
                Assert.Equal(ReturnCode.CmdProcessingException, _fixture.Run(id => _fixture.Client.Shake(id, null, "PT1S")).ReturnValue.returnCode);
                _fixture.Shaker.ElmError = true;
                Assert.Equal(ReturnCode.CmdProcessingException, _fixture.Run(id => _fixture.Client.OpenClamp(id, null)).ReturnValue.returnCode);
            }
            finally
            {
                // The flags live on the shared simulator, so they are cleared even when an
                // assertion fails, or later tests would inherit them.
                _fixture.Shaker.ManualMode = _fixture.Shaker.ElmError = false;
            }
        }

        [Fact]
        public void UnparsableShakeDurationIsRefused()
        {
            _fixture.Initialize(_fixture.Shaker.PortName, 500);
            // Called directly rather than through Run, because the refusal comes in the immediate
            // return value and no ResponseEvent is awaited.
            Assert.Equal(ReturnCode.InvalidCmdParam, _fixture.Client.Shake(_fixture.NextId(), null, "five seconds").returnCode);
        }

        [Fact]
        public void ConfiguredSpeedOutsideTheDevicesRangeEndsShakeWithAnError()
        {
            // Initialize still asserts that SetConfiguration finished, so 5000 is accepted as
            // configuration and rejected only when Shake applies it.
            _fixture.Initialize(_fixture.Shaker.PortName, 5000);
            SiLAReturnValue response = _fixture.Run(id => _fixture.Client.Shake(id, null, "PT1S")).ReturnValue;
            Assert.Equal(ReturnCode.CmdProcessingException, response.returnCode);
            Assert.Contains("shake speed is out of range", response.message);
        }

        [Fact]
        public void MissingPortEndsInitializeWithAnErrorAndTheDeviceStaysInStandby()
        {
            SiLAReturnValue response = _fixture.Initialize("/dev/no-such-shaker", 500).ReturnValue;
            Assert.Equal(ReturnCode.CmdProcessingException, response.returnCode);
            Assert.Contains("/dev/no-such-shaker", response.message);
            // The failed Initialize leaves the device in standby, where Reset put it.
            Assert.Equal(EState.standby, GetState(_fixture.Client));
        }
    }
}
