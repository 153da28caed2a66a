/*
 * Each fact builds its own SerPort, Device_Timer or EQFlm; only the log test touches static state,
 * EQLog's, and it expects a later Initialize with another path to be ignored.
 */
using System;
using System.IO;
using System.Threading;
using EQFlex;
using Xunit;
using ZalnoTo.ComPort;
using ZalnoTo.DeviceTimer;
using ZalnoTo.lanteTor;

namespace ZalnoTo.Tests
{
    /// <summary>
    /// The serial port's reads and timeouts (in simulation mode), the timer stack, the device log
    /// and the licence wrapper against the licence stand-in.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void SerialPortReadsALineOrTimesOut()
        {
            var port = new SerPort { Simulation = true };
            Assert.Equal(ComPortError.NoError, port.Open());
            // The leading CR LF gives no empty line: the first line returned is 4711, and 'rest'
            // has no line end.
            port.EmpfangSim = "\r\n4711\r\nrest";
            string line = "";
            Assert.Equal(ComPortError.NoError, port.ReadLine(ref line, true, 1000));
            Assert.Equal("4711", line);

            // the LF of a CRLF whose CR came with the line before ends no line of its own
            port.Clear();
            port.EmpfangSim = "4712\r";
            Assert.Equal(ComPortError.NoError, port.ReadLine(ref line, true, 1000));
            port.EmpfangSim = "\n";
            Assert.Equal(ComPortError.TimeoutError, port.ReadLine(ref line, true, 200));

            port.Clear();
            // After Clear nothing is buffered, so reading up to LF times out at 200 ms, and
            // LastErrorCode keeps that same code.
            Assert.Equal(ComPortError.TimeoutError, port.Read_EZ('\n', 200));
            Assert.Equal(ComPortError.TimeoutError, port.LastErrorCode);
        }

        [Fact]
        public void SerialPortRefusesToSendWhenClosed()
        {
            var port = new SerPort();
            // The port was never opened, so Send returns NotOpenError instead of writing.
            Assert.Equal(ComPortError.NotOpenError, port.Send("getSerial"));
        }

        [Fact]
        public void TimerStackReportsATimeoutUntilTheLastTimerEnds()
        {
            var timer = new Device_Timer();
            Assert.False(timer.BeendeTimer());
            timer.StarteTimer(10000, "outer");
            timer.StarteTimer(50, "inner");
            Thread.Sleep(300);
            // At 300 ms only the 50 ms inner timer has run out, not the 10 s outer one, and that
            // already counts as a timeout.
            Assert.True(timer.TimeoutOccured());
            Assert.False(timer.FirstTimeout);

            // The timeout stays reported after the inner timer is ended and clears only once the
            // second BeendeTimer empties the stack.
            Assert.True(timer.BeendeTimer());
            Assert.True(timer.TimeoutOccured());
            Assert.True(timer.BeendeTimer());
            Assert.False(timer.TimeoutOccured());

            timer.StarteTimer(50, "before reset");
            // Reset drops the 50 ms timer before it runs out, so no timeout is seen 300 ms later.
            timer.Reset();
            Thread.Sleep(300);
            Assert.False(timer.TimeoutOccured());
        }

        [Fact]
        public void DeviceLogKeepsTheFirstPathAndRaisesEachLine()
        {
            string path = Path.Combine(Path.GetTempPath(), "EQLogTest.log");
            EQLog.Initialize(path);
            EQLog.Initialize(path + ".other");
            string raised = null;
            EventHandler<EQLog.LogEventArgs> handler = (sender, e) => raised = e.Message;
            EQLog.LogEvent += handler;
            EQLog.Write("dev1", "first", "second");
            EQLog.LogEvent -= handler;

            // The device id and the texts come tab-separated at the end; whatever the line starts
            // with is not checked.
            Assert.EndsWith("\tdev1\tfirst\tsecond", raised);
            Assert.False(File.Exists(path + ".other"));
        }

        [Fact]
        public void LicenceIsRefusedAndCheckoutNeedsInit()
        {
            var flm = new EQFlm();
            Assert.False(flm.EQCheckout("feature", -1));
            Assert.Equal("EQFlex is not initalized", flm.ErrorStr);

            Assert.False(flm.EQInit("/tmp/license.lic"));
            Assert.NotEqual(0, flm.ErrorCode);
            Assert.Contains("refused", flm.ErrorStr);
            Assert.False(flm.EQCheckout("feature", -1));
        }

        [Fact]
        public void LicenceServerPathIsKeptInTheRegistry()
        {
            var flm = new EQFlm();
            Assert.True(flm.SetLicenseServer("27000@127.0.0.1"));
            Assert.Equal("27000@127.0.0.1", flm.GetLicenseServer());
        }
    }
}
