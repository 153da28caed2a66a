/*
 * Stand-in for the serial shaker (not the shaker's own firmware): a simulated shaker on a
 * pseudo-terminal. It answers the line protocol that RalreLio.Device speaks: each command and each
 * answer ends in CR LF, an answer starting with 'e' is a device error and one starting with 'u'
 * an unknown command. Run alone, it prints the pty's path (the PortName to configure) and serves
 * until it is stopped; Mono's SerialPort opens the pty only with the modem-line shim
 * (LD_PRELOAD=stubs/ShakerSimulator/bin/libmodemlines.so).
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ShakerSimulator
{
    public class SimulatedShaker
    {
        private const int ORdWr = 2, ONoCtty = 0x100;
        private const double MinRpm = 200, MaxRpm = 3000, MinTemp = 0, MaxTemp = 99;
        private static readonly TimeSpan TempRampTime = TimeSpan.FromSeconds(3);

        private readonly object _sync = new object();
        private int _master;
        private double _targetSpeed = MinRpm;
        private DateTime _shakeEnd = DateTime.MinValue;
        private double _targetTemp = 25, _rampStartTemp = 25;
        private DateTime _rampStart = DateTime.MinValue;
        private bool _tempOn;
        private bool _elmLocked = true;
        private string _lastError = "none";

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        /// <summary>The manual mode switch: the shaker reports manual mode instead of its shake state.</summary>
        public bool ManualMode { get; set; }

        /// <summary>The ELM reports its error state.</summary>
        public bool ElmError { get; set; }

        /// <summary>Path of the pty's serial side, to be used as PortName.</summary>
        public string PortName { get; private set; }

        /// <summary>Opens the pty and answers commands on a background thread.</summary>
        public string Start()
        {
            _master = posix_openpt(ORdWr | ONoCtty);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new InvalidOperationException("no pseudo-terminal: " + Marshal.GetLastWin32Error());
            PortName = Marshal.PtrToStringAnsi(ptsname(_master));
            // keeping the serial side open lets the master read even while no client has it open
            open(PortName, ORdWr | ONoCtty);
            new Thread(Serve) { IsBackground = true, Name = "SimulatedShaker" }.Start();
            return PortName;
        }

        private void Serve()
        {
            var buffer = new byte[256];
            var line = new StringBuilder();
            while (true)
            {
                int count = (int)read(_master, buffer, (IntPtr)buffer.Length);
                if (count <= 0)
                {
                    Thread.Sleep(50);
                    continue;
                }
                foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
                {
                    if (c != '\r' && c != '\n')
                    {
                        line.Append(c);
                        continue;
                    }
                    if (line.Length == 0) continue;
                    byte[] answer = Encoding.ASCII.GetBytes(Answer(line.ToString()) + "\r\n");
                    write(_master, answer, (IntPtr)answer.Length);
                    line.Clear();
                }
            }
        }

        /// <summary>The shaker's answer to one command line.</summary>
        public string Answer(string command)
        {
            lock (_sync)
            {
                switch (command)
                {
                    case "getDescription": return "Simulated shaker";
                    case "getSerial": return "4711";
                    case "getVersion": return "1.0";
                    case "getShakeActualSpeed": return Format(IsShaking ? _targetSpeed : 0);
                    case "getShakeMinRpm": return Format(MinRpm);
                    case "getShakeMaxRpm": return Format(MaxRpm);
                    case "getShakeTargetSpeed": return Format(_targetSpeed);
                    case "getShakeState": return ManualMode ? "4" : IsShaking ? "0" : "3";
                    case "shakeOff":
                    case "shakeGoHome":
                        _shakeEnd = DateTime.MinValue;
                        return "ok";
                    case "getTempActual": return Format(CurrentTemperature);
                    case "getTempMin": return Format(MinTemp);
                    case "getTempMax": return Format(MaxTemp);
                    case "getTempTarget": return Format(_targetTemp);
                    case "tempOn":
                        _rampStartTemp = CurrentTemperature;
                        _rampStart = DateTime.Now;
                        _tempOn = true;
                        return "ok";
                    case "tempOff":
                        _rampStartTemp = CurrentTemperature;
                        _tempOn = false;
                        return "ok";
                    case "getElmState": return ElmError ? "9" : _elmLocked ? "1" : "3";
                    case "setElmLockPos":
                    case "setElmUnlockPos":
                        _elmLocked = command == "setElmLockPos";
                        return "ok";
                    case "getErrorList": return _lastError;
                }

                double value;
                if (TryValue(command, "setShakeTargetSpeed", out value))
                    return Set(value >= MinRpm && value <= MaxRpm, () => _targetSpeed = value, "shake speed out of range");
                if (TryValue(command, "shakeOnWithRuntime", out value))
                    return Set(value > 0, () => _shakeEnd = DateTime.Now.AddSeconds(value), "invalid runtime");
                if (TryValue(command, "setTempTarget", out value))
                    return Set(value / 10 >= MinTemp && value / 10 <= MaxTemp, () => _targetTemp = value / 10, "temperature out of range");
                return "u";
            }
        }

        private bool IsShaking
        {
            get { return DateTime.Now < _shakeEnd; }
        }

        /// <summary>While temperature control is on, the temperature moves linearly to the target within TempRampTime.</summary>
        private double CurrentTemperature
        {
            get
            {
                if (!_tempOn) return _rampStartTemp;
                double part = Math.Min(1, (DateTime.Now - _rampStart).TotalMilliseconds / TempRampTime.TotalMilliseconds);
                return Math.Round(_rampStartTemp + (_targetTemp - _rampStartTemp) * part, 1);
            }
        }

        private string Set(bool valid, Action apply, string error)
        {
            if (!valid)
            {
                _lastError = error;
                return "e";
            }
            apply();
            return "ok";
        }

        private static bool TryValue(string command, string name, out double value)
        {
            value = 0;
            return command.StartsWith(name, StringComparison.Ordinal)
                   && double.TryParse(command.Substring(name.Length).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static string Format(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static void Main()
        {
            Console.WriteLine(new SimulatedShaker().Start());
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
