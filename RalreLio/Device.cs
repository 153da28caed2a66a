using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using ZalnoTo.ComPort;

namespace RalreLio
{
    /// <summary>
    /// Class for interfacing with JalriVio shakers.
    /// </summary>
    public class Device
    {
        private Configuration _configuration;

        private static bool _instanceRunning;

        private static readonly object LockPort = new object();

        private readonly LoggingFunction _logger;

        private readonly SerPort _serialPort = new SerPort();

        private readonly PortParams _portParameters = new PortParams();

        /// <summary>
        /// Gets or sets the device id. This id will be used for logging.
        /// </summary>
        public string DeviceId { private get; set; }

        /// <summary>
        /// Gets the device model.
        /// </summary>
        public String DeviceModel { get; private set; }

        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        public String SerialNumber { get; private set; }

        /// <summary>
        /// Gets the device fimrware version.
        /// </summary>
        public Version FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        public Configuration Configuration
        {
            get
            {
                return _configuration;
            }

            set
            {
                _configuration = value;
                TargetShakeSpeed = _configuration.DefaultShakeSpeed;
            }
        }

        /// <summary>
        /// Gets whether the shaking feature is available.
        /// </summary>
        public bool ShakingAvailable { get; private set; }

        /// <summary>
        /// Gets whether the temperature control feature is available.
        /// </summary>
        public bool TemperatureControlAvailable { get; private set; }

        /// <summary>
        /// Gets whether the enhanced lock mechanism is available.
        /// </summary>
        public bool ElmAvailable { get; private set; }

        /// <summary>
        /// Gets whether the temperature control is running.
        /// </summary>
        public bool IsTemperatureControlRunning { get; private set; }

        /// <summary>
        /// Gets or sets the target shake speed.
        /// </summary>
        public int TargetShakeSpeed { get; set; }

        /// <summary>
        /// Gets the current shake speed.
        /// </summary>
        public double CurrentShakeSpeed
        {
            get { return ExecuteDoubleQueryCommand(0, "getShakeActualSpeed") ?? 0; }
        }

        /// <summary>
        /// Gets the minimum shake speed (in rpm).
        /// </summary>
        public double MinimumShakeSpeed { get; private set; }

        /// <summary>
        /// Gets the maximum shake speed (in rpm).
        /// </summary>
        public double MaximumShakeSpeed { get; private set; }

        /// <summary>
        /// Gets the current temperature (in °C).
        /// </summary>
        public double CurrentTemperature
        {
            get { return ExecuteDoubleQueryCommand(0, "getTempActual") ?? 0; }
        }

        /// <summary>
        /// Gets the minimum temperature (in °C).
        /// </summary>
        public double MinimumTemperature { get; private set; }

        /// <summary>
        /// Gets the maximum temperature (in °C).
        /// </summary>
        public double MaximumTemperature { get; private set; }

        /// <summary>Delegate type of function used for logging.</summary>
        /// <param name="deviceId">Device identifier.</param>
        /// <param name="headMessage">Text used at first line for logged entry in logfile.</param>
        /// <param name="methodName">The name of the method in which the log was issued.</param>
        /// <param name="requestId">User-defined request identifier.</param>
        /// <param name="entry">Entry text for logging.</param>
        public delegate void LoggingFunction(
            string deviceId,
            string headMessage,
            string methodName,
            int requestId,
            string entry);

        /// <summary>Creates a new Device instance.</summary>
        /// <param name="loggerFunction">Function that will be used for logging.</param>
        public Device(LoggingFunction loggerFunction)
        {
            if (_instanceRunning)
            {
                throw new ApplicationException(string.Format("Another instance of {0} is already running.", this));
            }

            _instanceRunning = true;
            _logger = loggerFunction;
            Configuration = new Configuration();
            TargetShakeSpeed = Configuration.DefaultShakeSpeed;
            _serialPort.Options.AppendToSend = Options.AppendType.AppendCRLF;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Device"/> class,
        /// typically called during garbage collection.
        /// </summary>
        ~Device()
        {
            _serialPort.Close();
            _instanceRunning = false;
        }

        /// <summary>
        /// Sets Device object to initial state.
        /// </summary>
        public void Reset(int requestId)
        {
            LogMethodEnterExit(true, requestId);
            Stop(requestId);
            _serialPort.Close();
            Configuration = new Configuration();
            ShakingAvailable = false;
            TemperatureControlAvailable = false;
            ElmAvailable = false;
            MinimumShakeSpeed = MaximumShakeSpeed = MinimumTemperature = MaximumTemperature = 0;
            LogMethodEnterExit(false, requestId);
        }

        /// <summary>
        /// Initializes the shaker.
        /// </summary>
        /// <returns>Returns a <see cref="DeviceReturnValue"/> object,
        /// that is has <c>ErrorCode</c> <see cref="DeviceReturnValue.Error.NoError"/> in case of success
        /// or has <c>ErrorCode</c> <em>!=</em> <see cref="DeviceReturnValue.Error.NoError"/> in case of error.</returns>
        public DeviceReturnValue Initialize(int requestId)
        {
            LogMethodEnterExit(true, requestId);
            var methodName = new StackTrace().GetFrame(0).GetMethod().Name;

            if (_serialPort.IsOpen)
            {
                _serialPort.Close();
            }

            // Open COM port.
            _portParameters.PortName = Configuration.PortName;
            _serialPort.Params = _portParameters;
            if (_serialPort.Open() != ComPortError.NoError)
            {
                return SetError(methodName, requestId, DeviceReturnValue.Error.ComPortOpenError);
            }

            // Check connection by reading device model.
            string answer;
            var returnValue = SendCommand(requestId, "getDescription", out answer);

            // wait for shaker device
            int retry = 3;
            while (retry-- > 0 && returnValue.HasError)
            {
                Thread.Sleep(500);
                returnValue = SendCommand(requestId, "getDescription", out answer);
            }

            if (!returnValue.HasError)
            {
                DeviceModel = answer;
                Log(methodName, requestId, string.Format("Read device model: {0} ", DeviceModel));

                // Read serial number.
                returnValue = SendCommand(requestId, "getSerial", out answer);
            }

            if (!returnValue.HasError)
            {
                int serialNumberInt;
                SerialNumber = int.TryParse(answer, out serialNumberInt)
                                   ? serialNumberInt.ToString(CultureInfo.InvariantCulture)
                                   : answer;

                Log(methodName, requestId, string.Format("Read serial number: {0} ", SerialNumber));

                // Read firmware version.
                returnValue = SendCommand(requestId, "getVersion", out answer);
            }

            if (!returnValue.HasError)
            {
                FirmwareVersion = new Version(answer.Replace(",", "."));
                Log(methodName, requestId, string.Format("Read firmware version: {0} ", FirmwareVersion));

                // Check shaking feature.
                if (ExecuteDoubleQueryCommand(requestId, "getShakeActualSpeed") != null)
                {
                    MinimumShakeSpeed = ExecuteDoubleQueryCommand(requestId, "getShakeMinRpm") ?? 0d;
                    MaximumShakeSpeed = ExecuteDoubleQueryCommand(requestId, "getShakeMaxRpm") ?? 0d;
                    ShakingAvailable = true;
                    Log(
                        methodName,
                        requestId,
                        string.Format("Read shaking ranges: min={0} max={1}", MinimumShakeSpeed, MaximumShakeSpeed));
                }

                // Check temperature control feature.
                if (ExecuteDoubleQueryCommand(requestId, "getTempActual") != null)
                {
                    MinimumTemperature = ExecuteDoubleQueryCommand(requestId, "getTempMin") ?? 0d;
                    MaximumTemperature = ExecuteDoubleQueryCommand(requestId, "getTempMax") ?? 0d;
                    TemperatureControlAvailable = true;
                    Log(
                        methodName,
                        requestId,
                        string.Format("Read temperature ranges: min={0} max={1}", MinimumTemperature, MaximumTemperature));
                }

                // Check ELM feature.
                if (ExecuteDoubleQueryCommand(requestId, "getElmState") != null)
                {
                    ElmAvailable = true;
                    Log(methodName, requestId, "ELM feature found");
                }

                returnValue = Stop(requestId);
                if (ShakingAvailable)
                {
                    if (!returnValue.HasError)
                    {
                        returnValue = ExecuteCommand(requestId, "shakeGoHome");
                    }

                    if (!returnValue.HasError)
                    {
                        returnValue = WaitForShakeState(requestId, ShakeState.ArrivedInHomePosition);
                    }
                }
            }

            LogMethodEnterExit(false, requestId);
            return returnValue;
        }

        /// <summary>
        /// Stops all running features.
        /// </summary>
        /// <returns>Returns a <see cref="DeviceReturnValue"/> object,
        /// that is has <c>ErrorCode</c> <see cref="DeviceReturnValue.Error.NoError"/> in case of success
        /// or has <c>ErrorCode</c> <em>!=</em> <see cref="DeviceReturnValue.Error.NoError"/> in case of error.</returns>
        public DeviceReturnValue Stop(int requestId)
        {
            var returnValue = new DeviceReturnValue();

            if (ShakingAvailable)
            {
                returnValue = ExecuteCommand(requestId, "shakeOff", true);
                if (returnValue.HasError)
                {
                    return returnValue;
                }

                returnValue = WaitForShakeState(requestId, ShakeState.ArrivedInHomePosition);
                if (returnValue.HasError)
                {
                    return returnValue;
                }
            }

            if (TemperatureControlAvailable)
            {
                returnValue = ExecuteCommand(requestId, "tempOff", true);
                if (returnValue.HasError)
                {
                    return returnValue;
                }

                IsTemperatureControlRunning = false;
            }

            if (ElmAvailable)
            {
                returnValue = ExecuteCommand(requestId, "setElmLockPos", true);
                if (returnValue.HasError)
                {
                    return returnValue;
                }

                returnValue = WaitForElmState(requestId, ElmState.ElmLocked);
                if (returnValue.HasError)
                {
                    return returnValue;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Starts shaking for the given duration and waits for completion.
        /// </summary>
        /// <param name="duration">Duration of shaking.</param>
        /// <returns>Returns a <see cref="DeviceReturnValue"/> object,
        /// that is has <c>ErrorCode</c> <see cref="DeviceReturnValue.Error.NoError"/> in case of success
        /// or has <c>ErrorCode</c> <em>!=</em> <see cref="DeviceReturnValue.Error.NoError"/> in case of error.</returns>
        public DeviceReturnValue Shake(int requestId, TimeSpan duration)
        {
            LogMethodEnterExit(true, requestId);
            var methodName = new StackTrace().GetFrame(0).GetMethod().Name;

            // Set target shake speed.
            if (TargetShakeSpeed < MinimumShakeSpeed || TargetShakeSpeed > MaximumShakeSpeed)
            {
                return SetError(methodName, requestId, DeviceReturnValue.Error.ShakeSpeedOutOfRange);
            }

            var returnValue = ExecuteCommand(requestId, "setShakeTargetSpeed" + TargetShakeSpeed);
            if (returnValue.HasError)
            {
                return returnValue;
            }

            var readTargetShakeSpeed = ExecuteDoubleQueryCommand(requestId, "getShakeTargetSpeed");
            if (!readTargetShakeSpeed.HasValue || TargetShakeSpeed != (int)readTargetShakeSpeed.Value)
            {
                return SetError(methodName, requestId, DeviceReturnValue.Error.SetShakeSpeedFailed);
            }

            Log(methodName, requestId, string.Format("Target shake speed set to {0} rpm", TargetShakeSpeed));

            // Start shaking.
            returnValue = ExecuteCommand(requestId, "shakeOnWithRuntime" + Math.Round(duration.TotalSeconds).ToString(CultureInfo.InvariantCulture));
            if (!returnValue.HasError)
            {
                Log(methodName, requestId, string.Format("Started shaking for {0} s", duration.TotalSeconds));
                returnValue = WaitForShakeState(requestId, ShakeState.ArrivedInHomePosition);
                Log(methodName, requestId, "Finished shaking");
            }

            LogMethodEnterExit(false, requestId);
            return returnValue;
        }

        /// <summary>
        /// Starts temperature control at the given temperature.
        /// </summary>
        public DeviceReturnValue StartTemperatureControl(int requestId, double targetTemperature)
        {
            LogMethodEnterExit(true, requestId);
            var methodName = new StackTrace().GetFrame(0).GetMethod().Name;

            // Set target temperature.
            if (targetTemperature < MinimumTemperature || targetTemperature > MaximumTemperature)
            {
                return SetError(methodName, requestId, DeviceReturnValue.Error.TemperatureOutOfRange);
            }

            var returnValue = ExecuteCommand(requestId, "setTempTarget" + (int)Math.Round(targetTemperature * 10));
            if (returnValue.HasError)
            {
                return returnValue;
            }

            var readTargetTemperature = ExecuteDoubleQueryCommand(requestId, "getTempTarget");
            if (!readTargetTemperature.HasValue
                || readTargetTemperature.Value != Math.Round(targetTemperature, 1))
            {
                return SetError(methodName, requestId, DeviceReturnValue.Error.SetTemperatureFailed);
            }

            Log(methodName, requestId, string.Format("Target temperature set to {0} °C", targetTemperature));

            // Start temperature control.
            returnValue = ExecuteCommand(requestId, "tempOn");
            IsTemperatureControlRunning = !returnValue.HasError;

            if (IsTemperatureControlRunning)
            {
                Log(methodName, requestId, "Started temperature control");
            }

            LogMethodEnterExit(false, requestId);
            return returnValue;
        }

        /// <summary>
        /// Stops temperature control.
        /// </summary>
        public DeviceReturnValue StopTemperatureControl(int requestId)
        {
            LogMethodEnterExit(true, requestId);
            var methodName = new StackTrace().GetFrame(0).GetMethod().Name;

            var returnValue = ExecuteCommand(requestId, "tempOff");
            IsTemperatureControlRunning = returnValue.HasError;

            if (!IsTemperatureControlRunning)
            {
                Log(methodName, requestId, "Stopped temperature control");
            }

            LogMethodEnterExit(false, requestId);
            return returnValue;
        }

        /// <summary>
        /// Locks or unlocks the ELM.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="lockElm">Set to <c>true</c> to lock the ELM, <c>false</c> to unlock the ELM.</param>
        public DeviceReturnValue SetElm(int requestId, bool lockElm)
        {
            LogMethodEnterExit(true, requestId);
            var methodName = new StackTrace().GetFrame(0).GetMethod().Name;

            var returnValue = ExecuteCommand(requestId, lockElm ? "setElmLockPos" : "setElmUnlockPos");
            if (!returnValue.HasError)
            {
                returnValue = WaitForElmState(requestId, lockElm ? ElmState.ElmLocked : ElmState.ElmUnlocked);
                Log(methodName, requestId, "ELM set to " + (lockElm ? "locked" : "unlocked"));
            }

            LogMethodEnterExit(false, requestId);
            return returnValue;
        }

        private DeviceReturnValue ExecuteCommand(int requestId, string command)
        {
            return ExecuteCommand(requestId, command, false);
        }

        private DeviceReturnValue ExecuteCommand(int requestId, string command, bool ignoreDeviceError)
        {
            string answer;
            var returnValue = SendCommand(requestId, command, out answer, ignoreDeviceError);

            // Getting the error list is done here outside of SendCommand to avoid blocking of port,
            // that occurs because getErrorList command has to be wrapped by SendCommand calls.
            // In case this happens at wrong time, reading will fail.
            if (returnValue.ErrorCode == DeviceReturnValue.Error.DeviceError)
            {
                string errorList;
                SendCommand(requestId, "getErrorList", out errorList);
                returnValue.ErrorMessage += " Command: \"" + command + "\" ErrorList:  " + errorList;
            }

            return returnValue.HasError ? returnValue : new DeviceReturnValue();
        }

        private double? ExecuteDoubleQueryCommand(int requestId, string command)
        {
            lock (LockPort)
            {
                _serialPort.Clear();
            }
            string answer;
            var returnValue = SendCommand(requestId, command, out answer);
            if (returnValue.HasError)
            {
                return null;
            }

            double result;
            if (!double.TryParse(
                answer,
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out result))
            {
                return null;
            }

            return result;
        }

        private ShakeState? GetShakeState(int requestId, int timeout)
        {
            string answer;
            if (SendCommand(requestId, "getShakeState", out answer, timeout)
                .HasError)
            {
                return null;
            }

            try
            {
                return (ShakeState)Enum.Parse(typeof(ShakeState), answer);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private ElmState? GetElmState(int requestId, int timeout)
        {
            string answer;
            if (SendCommand(requestId, "getElmState", out answer, timeout)
                .HasError)
            {
                return null;
            }

            try
            {
                return (ElmState)Enum.Parse(typeof(ElmState), answer);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private DeviceReturnValue WaitForShakeState(int requestId, ShakeState targetState)
        {
            var actualState = GetShakeState(requestId, 10000);
            while (actualState != targetState)
            {
                // an unreadable state or the manual mode switch ends the wait with an error
                if (actualState == null || actualState == ShakeState.ManualMode)
                {
                    return SetError("WaitForShakeState", requestId, DeviceReturnValue.Error.DeviceError);
                }

                Thread.Sleep(250);
                actualState = GetShakeState(requestId, 10000);
            }

            return new DeviceReturnValue();
        }

        private DeviceReturnValue WaitForElmState(int requestId, ElmState targetState)
        {
            var actualState = GetElmState(requestId, 10000);
            while (actualState != targetState)
            {
                // an unreadable state or the ELM's error state ends the wait with an error
                if (actualState == null || actualState == ElmState.Error)
                {
                    return SetError("WaitForElmState", requestId, DeviceReturnValue.Error.DeviceError);
                }

                Thread.Sleep(250);
                actualState = GetElmState(requestId, 10000);
            }

            return new DeviceReturnValue();
        }

        private DeviceReturnValue SendCommand(int requestId, string command, out string answer)
        {
            return SendCommand(requestId, command, out answer, 30000);
        }

        private DeviceReturnValue SendCommand(int requestId, string command, out string answer, bool ignoreDeviceError)
        {
            return SendCommand(requestId, command, out answer, 30000, ignoreDeviceError);
        }

        private DeviceReturnValue SendCommand(int requestId, string command, out string answer, int timeout)
        {
            return SendCommand(requestId, command, out answer, timeout, false);
        }

        private DeviceReturnValue SendCommand(int requestId, string command, out string answer, int timeout,
                                              bool ignoreDeviceError)
        {
            answer = string.Empty;

            lock (LockPort)
            {
                _serialPort.Clear();
                if (_serialPort.Send(command) != ComPortError.NoError)
                {
                    return SetError("SendCommand", requestId, DeviceReturnValue.Error.ComPortSendError);
                }
                if (_logger != null)
                {
                    _logger(
                        DeviceId,
                        "communication on " + _serialPort.Params.PortName,
                        "SendCommand",
                        requestId,
                        string.Format("sent:\t'{0}'", command));
                }

                try
                {
                    if (_serialPort.Read_EZ('\n', timeout) != ComPortError.NoError)
                    {
                        return SetError("SendCommand", requestId, DeviceReturnValue.Error.ReadTimeout);
                    }

                    answer = _serialPort.Empfang;
                    if (answer[answer.Length - 2] != SerPort.WR || answer[answer.Length - 1] != SerPort.ZV)
                    {
                        return SetError("SendCommand", requestId, DeviceReturnValue.Error.IncompleteAnswer);
                    }

                    // Trim answer to remove CR/LF
                    answer = answer.Trim();

                    if (_logger != null)
                    {
                        _logger(
                            DeviceId,
                            "communication on " + _serialPort.Params.PortName,
                            "SendCommand",
                            requestId,
                            string.Format("received:\t'{0}'", answer));
                    }

                    if (string.IsNullOrEmpty(answer))
                    {
                        return SetError("SendCommand", requestId, DeviceReturnValue.Error.NoAnswerFromDevice);
                    }

                    if (answer[0] == 'e' && !ignoreDeviceError)
                    {
                        return SetError("SendCommand", requestId, DeviceReturnValue.Error.DeviceError);
                    }

                    if (answer[0] == 'u')
                    {
                        return SetError("SendCommand", requestId, DeviceReturnValue.Error.UnknownCommand);
                    }
                }
                catch (Exception)
                {
                    return SetError("SendCommand", requestId, DeviceReturnValue.Error.ComPortReadError);
                }
            }

            return new DeviceReturnValue();
        }

        private DeviceReturnValue SetError(string methodName, int requestId, DeviceReturnValue.Error errorCode)
        {
            if (errorCode != DeviceReturnValue.Error.NoError)
            {
                string errorMessage = (errorCode == DeviceReturnValue.Error.ComPortOpenError
                                       || errorCode == DeviceReturnValue.Error.ComPortSendError
                                       || errorCode == DeviceReturnValue.Error.ComPortReadError)
                                          ? string.Format("COM {0}: {1}", _serialPort.LastErrorCode,
                                                          _serialPort.LastErrorMessage)
                                          : DeviceReturnValue.GetErrorMessage(errorCode);

                if (_logger != null)
                {
                    _logger(DeviceId, "error in method", methodName, requestId,
                            string.Format("{0}\t{1}", errorCode, errorMessage));
                }

                return new DeviceReturnValue(errorCode, errorMessage);
            }

            return new DeviceReturnValue();
        }

        private void LogMethodEnterExit(bool enter, int requestId)
        {
            if (_logger != null)
            {
                _logger(
                    DeviceId,
                    "method " + (enter ? "entered" : "left"),
                    new StackTrace().GetFrame(1).GetMethod().Name,
                    requestId,
                    string.Empty);
            }
        }

        private void Log(string methodName, int requestId, string message)
        {
            if (_logger != null)
            {
                _logger(
                    DeviceId,
                    "method ",
                    methodName,
                    requestId,
                    message);
            }
        }

        enum ElmState
        {
            ElmLocked = 1,
            ElmUnlocked = 3,
            Error = 9,
        }

        enum ShakeState
        {
            ShakingActive = 0, // Shaking is performend
            StopCommandDetected = 1, // software stop was requested
            BrakingMode = 2, // breaking already active decelerating to home pos
            ArrivedInHomePosition = 3, // idle, no software stop was requested
            ManualMode = 4, // manual mode switch is on
            Acceleration = 5, // start up, accelerating  to target speed
            Deceleration = 6, // breaking after software disabled shaking with stop request was halted after some time
            DecelerationWithStopping = 7, //breaking after software disabled shaking with stop request
            EcoMode = 90, // device in ECO mode (only valid for Titron HT 21 which is not supported by this device class)
            BootProcessRunning = 99, // device initialization
        }
    }
}
