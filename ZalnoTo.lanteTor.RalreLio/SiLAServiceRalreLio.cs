/*
 * The shaker's SiLA service. Each command is queued by SiLAServiceBase and its ...Asynch routine
 * drives the shaker through RalreLio.Device over the serial port; in simulation mode the routines
 * only wait as CommonAsych does and leave the device alone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using RalreLio;

namespace ZalnoTo.lanteTor
{
    /// <summary>
    /// Each public command packs its arguments into a CommandQueue.ParameterList under one of the
    /// names below and queues a ...Asynch routine through StartAsynchronousCommand. The routine
    /// later reads the same names back from cmd.Parameters, so both sides must use the same
    /// constant.
    /// </summary>
    public class SiLAServiceRalreLio : SiLAServiceBase, ISiLAServiceRalreLio
    {
        // parameter names
        private const string ParamPortName = "PortName";
        /// <summary>
        /// These two keys name entries of GetDevice.CurrentConfiguration. The constructor fills
        /// them and InitializeAsynch reads them back.
        /// </summary>
        private const string ParamDefaultShakeSpeed = "DefaultShakeSpeed";
        /// <summary>
        /// These four name entries of a command's parameter list. The routine casts
        /// cmd.Parameters[name] back to the stored type (TimeSpan, double or bool), so the stored
        /// value must keep that type.
        /// </summary>
        private const string ParamShakeDuration = "shakeDuration";
        private const string ParamTemperature = "temperature";
        private const string ParamWaitForCompletion = "waitForCompletion";
        private const string ParamLockElm = "lockElm";

        /// <summary>
        /// The shaker driver allows one instance in a process, so the services created one after
        /// the other (Create, Dispose, Create) share it.
        /// </summary>
        private static readonly Device Shaker = new Device(LogShaker);

        /// <summary>
        /// Sets the device class to shaker. It also seeds the current configuration with the port
        /// name and default speed of a new Configuration, so InitializeAsynch finds both keys
        /// before any client changes them.
        /// </summary>
        public SiLAServiceRalreLio(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Shaker;

            var configuration = new Configuration();
            // The values are stored as "String" and "Int32" parameters. InitializeAsynch casts
            // ParameterValue to string and int, so a replaced value must keep those types.
            GetDevice.CurrentConfiguration.Add(ParamPortName, new SiLADevice.Parameter("String", configuration.PortName));
            GetDevice.CurrentConfiguration.Add(ParamDefaultShakeSpeed, new SiLADevice.Parameter("Int32", configuration.DefaultShakeSpeed));
        }

        /// <summary>
        /// This is the Device's log callback. It labels the request id with "request-id:" and a tab
        /// before passing the entry to EQLog.Write.
        /// </summary>
        private static void LogShaker(string deviceId, string headMessage, string methodName, int requestId, string entry)
        {
            EQLog.Write(deviceId, headMessage, methodName, "request-id:\t" + requestId, entry);
        }

        #region common commands

        /// <summary>
        /// Copies this service's device id onto the shared driver before anything else, so its log
        /// lines carry the current id. In simulation mode only the id is set and the base reset
        /// runs.
        /// </summary>
        public override TimeSpan ResetAsynch(CommandQueue.Command cmd)
        {
            Shaker.DeviceId = GetDevice.DeviceId;
            if (!GetDevice.SimulationMode)
                Shaker.Reset(cmd.RequestId);
            return base.ResetAsynch(cmd);
        }

        /// <summary>
        /// In simulation the base class does all the work. Otherwise the driver gets a fresh
        /// Configuration built from the current configuration values. The state moves from
        /// initializing to idle only when Initialize reports no error; on error this method leaves
        /// it at initializing and Finish records the error.
        /// </summary>
        public override TimeSpan InitializeAsynch(CommandQueue.Command cmd)
        {
            if (GetDevice.SimulationMode)
                return base.InitializeAsynch(cmd);

            GetDevice.State = EState.initializing;
            Shaker.Configuration = new Configuration
                {
                    PortName = (string)GetDevice.CurrentConfiguration[ParamPortName].ParameterValue,
                    DefaultShakeSpeed = (int)GetDevice.CurrentConfiguration[ParamDefaultShakeSpeed].ParameterValue
                };
            DeviceReturnValue result = Shaker.Initialize(cmd.RequestId);
            if (!result.HasError)
                GetDevice.State = EState.idle;
            return Finish(cmd, result);
        }

        /// <summary>
        /// Stops the real device first and then lets the base class abort the command. In
        /// simulation the driver call is skipped.
        /// </summary>
        protected override TimeSpan AbortAsynch(CommandQueue.Command cmd)
        {
            if (!GetDevice.SimulationMode)
                Shaker.Stop(cmd.RequestId);
            return base.AbortAsynch(cmd);
        }

        #endregion common commands

        #region shaker commands

        /// <summary>
        /// The duration is an XML Schema duration parsed by XmlConvert before queuing. A bad value
        /// is answered at once with InvalidCmdParam and zero time rather than failing later in the
        /// command thread. Example: "PT1M30S" gives 90 seconds.
        /// </summary>
        public SiLAReturnValue Shake(int requestId, string lockId, string shakeDuration)
        {
            TimeSpan duration;
            try
            {
                duration = XmlConvert.ToTimeSpan(shakeDuration);
            }
            catch
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InvalidCmdParam,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    ReturnCode.InvalidCmdParamMsg(@"""shakeDuration"". Used value: " + shakeDuration),
                    new TimeSpan(0));
            }

            // The parsed duration serves twice: as the expected run time given to
            // StartAsynchronousCommand, and as the parameter ShakeAsynch passes to the driver.
            return StartAsynchronousCommand(requestId, lockId, false, duration, GetAllowedStates(), ShakeAsynch,
                new CommandQueue.ParameterList { { ParamShakeDuration, duration } });
        }

        /// <summary>
        /// In simulation, CommonAsych runs in place of the driver. Otherwise Finish returns the
        /// time elapsed since the command started.
        /// </summary>
        private TimeSpan ShakeAsynch(CommandQueue.Command cmd)
        {
            if (GetDevice.SimulationMode)
                return CommonAsych(cmd);
            return Finish(cmd, Shaker.Shake(cmd.RequestId, (TimeSpan)cmd.Parameters[ParamShakeDuration]));
        }

        /// <summary>
        /// Queued with an estimate of one second. Any wait for the target temperature happens
        /// inside the routine, when waitForCompletion is set.
        /// </summary>
        public SiLAReturnValue StartTemperatureControl(int requestId, string lockId, double temperature, bool waitForCompletion)
        {
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 1), GetAllowedStates(), StartTemperatureControlAsynch,
                new CommandQueue.ParameterList { { ParamTemperature, temperature }, { ParamWaitForCompletion, waitForCompletion } });
        }

        private TimeSpan StartTemperatureControlAsynch(CommandQueue.Command cmd)
        {
            if (GetDevice.SimulationMode)
                return CommonAsych(cmd);

            var temperature = (double)cmd.Parameters[ParamTemperature];
            DeviceReturnValue result = Shaker.StartTemperatureControl(cmd.RequestId, temperature);

            // the response event waits until the target temperature (to a tenth of a degree) is reached
            if (!result.HasError && (bool)cmd.Parameters[ParamWaitForCompletion])
            {
                // Polls every 500 ms until the reading is within 0.1 degrees of the target or an
                // abort is requested. Example: target 37.0 with a reading of 36.85 keeps waiting
                // (difference 0.15); a reading of 36.95 ends the loop.
                while (!cmd.ThreadAbortRequested && Math.Abs(Shaker.CurrentTemperature - temperature) > 0.1)
                    Thread.Sleep(500);
            }
            return Finish(cmd, result);
        }

        public SiLAReturnValue StopTemperatureControl(int requestId, string lockId)
        {
            // This command has no parameters and passes null as the list, so
            // StopTemperatureControlAsynch reads none.
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 1), GetAllowedStates(), StopTemperatureControlAsynch, null);
        }

        private TimeSpan StopTemperatureControlAsynch(CommandQueue.Command cmd)
        {
            if (GetDevice.SimulationMode)
                return CommonAsych(cmd);
            return Finish(cmd, Shaker.StopTemperatureControl(cmd.RequestId));
        }

        /// <summary>
        /// OpenClamp and CloseClamp share SetElmAsynch and differ only in lockElm: OpenClamp passes
        /// false and CloseClamp passes true. Each is estimated at three seconds.
        /// </summary>
        public SiLAReturnValue OpenClamp(int requestId, string lockId)
        {
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 3), GetAllowedStates(), SetElmAsynch,
                new CommandQueue.ParameterList { { ParamLockElm, false } });
        }

        public SiLAReturnValue CloseClamp(int requestId, string lockId)
        {
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 3), GetAllowedStates(), SetElmAsynch,
                new CommandQueue.ParameterList { { ParamLockElm, true } });
        }

        /// <summary>
        /// The boolean from the parameter list goes straight to Shaker.SetElm, and Finish turns a
        /// driver error into the command's error.
        /// </summary>
        private TimeSpan SetElmAsynch(CommandQueue.Command cmd)
        {
            if (GetDevice.SimulationMode)
                return CommonAsych(cmd);
            return Finish(cmd, Shaker.SetElm(cmd.RequestId, (bool)cmd.Parameters[ParamLockElm]));
        }

        #endregion shaker commands

        #region prepare input / output

        // the clamp opens so that labware can be put in or taken out, and closes again on it; each
        // command calls StartAsynchronousCommand itself, which names the command after its caller

        public SiLAReturnValue PrepareForInput(int requestId, string lockId, int position)
        {
            // PrepareForInput and PrepareForOutput pass false, as OpenClamp does. LabwareReceived
            // and LabwareRemoved pass true, as CloseClamp does.
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 3), GetAllowedStates(), SetElmAsynch,
                new CommandQueue.ParameterList { { ParamLockElm, false } });
        }

        public SiLAReturnValue PrepareForOutput(int requestId, string lockId, int position)
        {
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 3), GetAllowedStates(), SetElmAsynch,
                new CommandQueue.ParameterList { { ParamLockElm, false } });
        }

        public SiLAReturnValue LabwareReceived(int requestId, string lockId, int position)
        {
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 3), GetAllowedStates(), SetElmAsynch,
                new CommandQueue.ParameterList { { ParamLockElm, true } });
        }

        public SiLAReturnValue LabwareRemoved(int requestId, string lockId, int position)
        {
            return StartAsynchronousCommand(requestId, lockId, false, new TimeSpan(0, 0, 3), GetAllowedStates(), SetElmAsynch,
                new CommandQueue.ParameterList { { ParamLockElm, true } });
        }

        #endregion prepare input / output

        #region helper methods

        /// <summary>
        /// Device commands run in idle, and also while busy when commands may run in parallel.
        /// </summary>
        private List<EState> GetAllowedStates()
        {
            // Example: with ParallelCommands 1 the list is {idle}; with 2 or more it is {idle,
            // busy}.
            var allowedStates = new List<EState> { EState.idle };
            if (ParallelCommands > 1) allowedStates.Add(EState.busy);
            return allowedStates;
        }

        /// <summary>
        /// Ends the command with an error response carrying the device's message when the device
        /// reported an error.
        /// </summary>
        private TimeSpan Finish(CommandQueue.Command cmd, DeviceReturnValue result)
        {
            // On a device error, SetError gets the device's message under CmdProcessingException.
            // Either way the result is the time since cmd.StartTime; a command started 7 seconds
            // ago returns 7 seconds.
            if (result.HasError)
                SetError(cmd, ReturnCode.CmdProcessingException, result.ErrorMessage, null);
            return DateTime.Now - cmd.StartTime;
        }

        #endregion helper methods
    }
}
