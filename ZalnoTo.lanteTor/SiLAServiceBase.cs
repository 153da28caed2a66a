/*
 * Hosts one shared SiLADevice behind a WCF service and turns each device command into a queued
 * asynchronous command on it. Each public command method checks its own arguments, lists the
 * device states in which it may start, and passes a processing routine to
 * StartAsynchronousCommand. That method logs the call, re-arms any lock timeout timer, runs
 * CheckRequest and IsCommandValid, queues the command, and answers at once with an "accepted"
 * return value. When the queue later runs a routine such as DelayAsynch or ResetAsynch, the
 * routine changes the device state and returns the duration the command took.
 * GetDeviceIdentification and GetStatus answer directly without queuing. Lock expiry uses
 * _lockTimeout and _lockTimeoutTimer, which are shared by LockDeviceAsynch, UnlockDeviceAsynch,
 * LockTimeoutCallback and StartAsynchronousCommand.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Configuration;
using System.IO;
using System.Net;
using System.Xml;
using System.Reflection;
using System.Globalization;
using System.Text;
using ZalnoTo.SiLA;

namespace ZalnoTo.lanteTor
{
    /// <summary>
    /// A single instance with multiple concurrency means one object serves every client call in
    /// parallel, so fields such as _lockTimeoutTimer and the shared device are read and written
    /// from several threads at once. IncludeExceptionDetailInFaults sends exception details back to
    /// clients in faults.
    /// </summary>
    [ServiceBehavior(
        IncludeExceptionDetailInFaults = true,
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        Namespace="http://sila-standard.org")]
    public class SiLAServiceBase : ISiLAServiceBase
    {
        // parameter names
        protected const string ParamSimulationMode = "_simulation_mode";
        /// <summary>
        /// These are the keys under which the command methods store arguments in a ParameterList so
        /// their Asynch routine can read them back from cmd.Parameters. The key used when adding
        /// and the key used when reading must be the same string, or the cast on read fails.
        /// </summary>
        protected const string ParamParameters = "_parameters";
        protected const string ParamLockId = "_lock_id";
        protected const string ParamTimeOut = "_timeout";
        protected const string ParamEventReceiver = "_event_receiver";
        protected const string ParamPMSId = "_pms_id";

        // base uri
        public Uri BaseUri
        {
            // BaseUri must be set before commands arrive through a service endpoint, because
            // StartAsynchronousCommand and LockTimeoutCallback remove BaseUri.ToString() from the
            // called address.
            get { return _baseUri; }
            set
            {
                // Setting the base address also updates the WSDL address that the device
                // identification reports, by appending "?wsdl" to the original string. Assigning
                // null throws here when OriginalString is read.
                _baseUri = value;
                _device.DeviceIdentification.Wsdl = _baseUri.OriginalString + "?wsdl";
            }
        }

        /// <summary>
        /// This is a bare file name; the constructor joins it to the current directory when that
        /// directory can be read.
        /// </summary>
        private const string LogFilePath = "SiLADevice.log";
        /// <summary>
        /// Every service call and every queued routine works on this one device object, which is
        /// created once in the constructor and never replaced.
        /// </summary>
        private readonly SiLADevice _device;
        private Uri _baseUri;
        /// <summary>
        /// Holds the last positive timeout accepted by LockDeviceAsynch. StartAsynchronousCommand
        /// reuses it to restart the countdown on each call made by the lock holder.
        /// </summary>
        private TimeSpan _lockTimeout;
        /// <summary>
        /// This one-shot timer fires LockTimeoutCallback. It is null when no lock timeout is
        /// running, and StopLockTimeoutTimer swaps it out atomically, so readers must copy it to a
        /// local before use.
        /// </summary>
        private Timer _lockTimeoutTimer;

        // COTS parameters _////////////////////////////////////////////////
        public int CommandQueueLength { get; private set; }
        /// <summary>
        /// Besides being handed to the device, this count is used by Delay: a value above 1 lets
        /// Delay start while the device is already busy.
        /// </summary>
        public int ParallelCommands { get; private set; }
        //_///////////////////////////////////////////////////////////////////

        protected virtual string WebServiceName
        {
            // Any read of this base version throws, so a derived service must override it before
            // anything reads it.
            get { throw new Exception("base WebServiceName called"); }  // needs to be overridden
        }

        /// <summary>
        /// Stores the queue sizes, creates the device with the machine and user name, and opens the
        /// device log before any command can arrive.
        /// </summary>
        public SiLAServiceBase(int commandQueueLength, int parallelCommands)
        {
            // initialize COTS parameters        
            CommandQueueLength = commandQueueLength;
            ParallelCommands = parallelCommands;

            // initialize device class
            _device = new SiLADevice(Environment.MachineName, Environment.UserName, ParallelCommands, CommandQueueLength);
            // The bare name is the fallback when the current directory cannot be read.
            string logFileNamePath = LogFilePath;
            // A failure to read the current directory is only written to the console; construction
            // continues with the bare file name.
            try
            {
                var currentDirectory = Environment.CurrentDirectory;
                logFileNamePath = Path.Combine(currentDirectory, LogFilePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Create Log file path -failed-   for: '{0}' error: {1}", LogFilePath, ex.Message);
            }
            // InitializeLog receives either the full path or, after a failure, the bare name.
            _device.InitializeLog(logFileNamePath);
        }

        /// <summary>
        /// Returns the same device instance on every call; all methods go through this property
        /// rather than the field.
        /// </summary>
        public SiLADevice GetDevice { get { return _device; } }

        #region global service functions

        /// <summary>
        /// When the device is unlocked or the caller holds the lock, and the device is busy,
        /// running commands are stopped here on the calling thread before the Abort command itself
        /// is queued. The queued AbortAsynch then empties the list and returns the device to idle.
        /// Abort is queued as high priority.
        /// </summary>
        public virtual SiLAReturnValue Abort(int requestId, string lockId)
        {
            // Abort is accepted only while busy. The same list serves both the immediate stop
            // above and the state check in CheckRequest.
            List<EState> allowedStates = new List<EState> { EState.busy };

            var sd = GetDevice;
            // This repeats the lock rule of CheckRequest, so a caller with the wrong lock id stops
            // nothing and later gets an InvalidLockId answer.
            if (!sd.IsLocked || sd.LockId == lockId)
            {
                if (allowedStates.Contains(sd.State))
                {
                    sd.StopExecutingCommands();
                }
            }

            // The estimated duration comes from the overridable GetDurationForAbort, which is 2
            // seconds by default.
            return StartAsynchronousCommand(
                requestId,
                lockId,
                true,
                GetDurationForAbort(),
                allowedStates,
                AbortAsynch,
                null);
        }

        /// <summary>
        /// Default estimate for Abort. Derived devices override it to report a realistic duration
        /// in the accepted answer.
        /// </summary>
        protected virtual TimeSpan GetDurationForAbort()
        {
            return new TimeSpan(0, 0, 0, 2);
        }

        /// <summary>
        /// In simulation the duration is the estimate taken through CommonAsych. Otherwise the
        /// finally block replaces it with the real elapsed time since the command started.
        /// </summary>
        protected virtual TimeSpan AbortAsynch(CommandQueue.Command cmd)
        {
            TimeSpan duration;
            // Outside simulation, CommonAsych is skipped here so no simulated wait runs; the real
            // duration is measured at the end.
            if (!GetDevice.SimulationMode)
            {
                duration = new TimeSpan();
            }
            else
            {
                duration = CommonAsych(cmd);
            }

            try
            {
                // The inner try keeps an abort from EmptyCommandList inside this method's flow.
                // Whatever EmptyCommandList throws, the outer finally still sets the device to
                // idle, which is what releases it for new commands.
                try
                {
                    GetDevice.EmptyCommandList(false);
                }
                catch (ThreadAbortException)  // thread can be aborted if there are paused commands
                {
                    // ignore
                }
            }
            finally
            {
                // regardless if it worked or not, go back to idle in order to unlock the device!
                GetDevice.State = EState.idle;

                // For example, a start time of 10:00:00.0 and a finish of 10:00:01.5 give a
                // returned duration of 1.5 seconds.
                if (!GetDevice.SimulationMode)
                {
                    duration = (DateTime.Now - cmd.StartTime);
                }
            }

            return duration;
        }

        /// <summary>
        /// Delay validates both times as XML Schema durations before anything is queued. For
        /// example, delayTime "PT5S" with createErrorTime "PT2S" is accepted, "PT5S" with "PT6S" is
        /// rejected, and "PT5S" with "PT0S" queues a plain 5 second delay with no error.
        /// </summary>
        public SiLAReturnValue Delay(
            int requestId,
            string lockId,
            string delayTime,
            bool waitOnSimulation,
            string createErrorTime,
            string continuationTask)
        {
            SiLAReturnValue siLAAnswer;
            CommandQueue.ParameterList parameters = new CommandQueue.ParameterList
                                                        {
                                                            {"delayTime", delayTime},
                                                            {"waitOnSimulation", waitOnSimulation},
                                                            {"createErrorTime", createErrorTime},
                                                            {"continuationTask", continuationTask}
                                                        };

            // check delay time values
            TimeSpan timeSpanDelay = new TimeSpan(0);
            TimeSpan timeSpanError = new TimeSpan(0);
            string errorMessage = string.Empty;
            // A delayTime that cannot be parsed sets the message and skips every later check, so
            // only the first bad parameter is reported.
            try
            {
                timeSpanDelay = XmlConvert.ToTimeSpan(delayTime);
            }
            catch
            {
                errorMessage = @"""delayTime"". Used value: " + delayTime;
            }
            // createErrorTime is checked only after delayTime parsed. If it cannot be parsed,
            // timeSpanError stays zero, the size check below passes, and the parse message is
            // kept.
            if (string.IsNullOrEmpty(errorMessage))
            {
                try
                {
                    timeSpanError = XmlConvert.ToTimeSpan(createErrorTime);
                }
                catch
                {
                    errorMessage = @"""createErrorTime"". Used value: " + createErrorTime;
                }

                // An error time equal to the delay passes this check. DelayAsynch then takes its
                // no-error branch for that case.
                if (timeSpanError > timeSpanDelay)
                {
                    errorMessage = @"""createErrorTime"" too large. It must be less or equal than ""delayTime"". Used value: " + createErrorTime;
                }
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                // parameters ok
                List<EState> allowedStates = new List<EState> { EState.idle };
                // With more than one parallel command slot, a Delay may also start while another
                // command keeps the device busy.
                if (ParallelCommands > 1) allowedStates.Add(EState.busy);
                // The parsed delay becomes the estimated duration that is sent back in the
                // accepted answer and later read as cmd.EstimatedDuration.
                siLAAnswer = StartAsynchronousCommand(
                    requestId,
                    lockId,
                    false,
                    timeSpanDelay,
                    allowedStates,
                    DelayAsynch,
                    parameters);
            }
            else
            {
                // invalid parameters
                siLAAnswer = CreateSiLAAnswer(
                        GetCurrentMethodName(0),
                        requestId,
                        ReturnCode.InvalidCmdParam,
                        GetDevice.DeviceIdentification.SiLADeviceClass,
                        ReturnCode.InvalidCmdParamMsg(errorMessage),
                        new TimeSpan(0));
            }

            return siLAAnswer;
        }

        /// <summary>
        /// Runs the queued Delay. It waits in 100 ms steps until the delay has passed or an abort
        /// is requested, or it stops early to raise a requested error. It then returns the duration
        /// and sets idle only when no other command is still processing.
        /// </summary>
        private TimeSpan DelayAsynch(CommandQueue.Command cmd)
        {
            GetDevice.State = EState.busy;

            // These keys must match the ones Delay put into its ParameterList; a missing key or a
            // different type makes these casts throw.
            string delayTime = (string)cmd.Parameters["delayTime"];
            bool waitOnSimulation = (bool)cmd.Parameters["waitOnSimulation"];
            string createErrorTime = (string)cmd.Parameters["createErrorTime"];
            string continuationTask = (string)cmd.Parameters["continuationTask"];

            // Check if command execution has been resumed due to an error. In that case,
            // reset the error since the user decided to continue command execution.
            // The exception are when the continuation task is "TaskRepeat", which means the command will repeat
            // until it succeeds.
            if (cmd.HasError)
            {
                // The stored continuation task is parsed from its XML to tell whether the user
                // chose to repeat the command.
                bool repeat = (ContinuationTask.TaskTypeRepeat == ContinuationTask.FromXml(cmd.ContinuationTask).SelectedTask.TaskType);

                // The error is cleared in every resumed case, so a repeated run starts without the
                // previous error state.
                ResetError(cmd);

                // When resumed with anything other than repeat, the command finishes at once and
                // reports the time since it first started.
                if (!repeat)
                    return (DateTime.Now - cmd.StartTime);
            }

            TimeSpan duration;

            // parse delay time
            TimeSpan delayTimeSpan = XmlConvert.ToTimeSpan(delayTime);

            // sleep time should be a multiple of the polling time
            TimeSpan pollingTime = new TimeSpan(0, 0, 0, 0, 100);

            // sleep until delay time passed or creation of error
            TimeSpan actualDuration = new TimeSpan(0);
            // The error time was already validated by Delay, so this parse is expected to succeed
            // for queued commands.
            TimeSpan errorTimeSpan = XmlConvert.ToTimeSpan(createErrorTime);

            // no error creation
            if (errorTimeSpan == new TimeSpan(0))
            {
                // Because each step adds a full 100 ms, the wait rounds up to the next multiple.
                // For example, a delay of PT0.35S sleeps four times, reaching 400 ms, before 400
                // is no longer below 350.
                while (actualDuration < delayTimeSpan && !cmd.ThreadAbortRequested)
                {
                    // In simulation without waitOnSimulation no sleeping happens, and the reported
                    // duration is the estimate, which Delay set to the full delay time.
                    if (GetDevice.SimulationMode && !waitOnSimulation)
                        break;

                    Thread.Sleep(pollingTime);
                    actualDuration += pollingTime;
                }

                // calculate duration
                if (GetDevice.SimulationMode && !waitOnSimulation)
                    duration = cmd.EstimatedDuration;
                else
                    duration = (DateTime.Now - cmd.StartTime);

                cmd.HasError = false;
            }
            else // error creation needed
            {
                // actualDuration is still zero here, so this compares the error time with the
                // delay. Equal values, such as PT5S and PT5S, fall through to the else branch and
                // raise no error.
                if (actualDuration + errorTimeSpan < delayTimeSpan)
                {
                    // Adding the zero elapsed time leaves the error time unchanged; it becomes the
                    // target of the wait loop below.
                    errorTimeSpan += actualDuration;

                    // do the sleep until creation of error
                    while (actualDuration < errorTimeSpan && !cmd.ThreadAbortRequested)
                    {
                        if (GetDevice.SimulationMode && !waitOnSimulation)
                            break;

                        Thread.Sleep(pollingTime);
                        actualDuration += pollingTime;
                    }

                    // calculate duration
                    if (GetDevice.SimulationMode && !waitOnSimulation)
                        duration = errorTimeSpan;
                    else
                        duration = (DateTime.Now - cmd.StartTime);

                    // create the error
                    if (!cmd.ThreadAbortRequested)
                    {
                        // Error code 99 is raised with the caller's continuation task. HasError
                        // then makes a resumed run of this command take the reset path at the top
                        // of the method.
                        cmd.ResponseMessage = "Delay creates the requested error.";
                        cmd.CurrentSiLAReturnValue = CreateSiLAAnswer(
                            cmd.Name,
                            cmd.RequestId,
                            99,
                            GetDevice.DeviceIdentification.SiLADeviceClass,
                            "Delay creates the requested error.",
                            duration);
                        cmd.ContinuationTask = continuationTask;
                        // The error is raised only when no abort was requested during the wait; an
                        // aborted wait returns with HasError left as it was on entry.
                        cmd.HasError = true;
                    }
                }
                else // no error creation because sleep time has expired first
                {
                    // This branch returns immediately with the full delay as its duration and
                    // performs no sleep.
                    duration = delayTimeSpan;
                    cmd.HasError = false;
                }
            }

            // The duration is stored on the command as well as returned, so both carry the same
            // value.
            cmd.DurationProcessed = duration;

            // with other commands still running in parallel, the queue keeps the device busy
            if (GetDevice.Commands.CommandsProcessing <= 1)
                GetDevice.State = EState.idle;

            return duration;
        }

        /// <summary>
        /// DoContinue is queued as high priority and accepted while paused, busy or initializing.
        /// CheckRequest lets it through even when paused commands would block other commands in the
        /// busy state.
        /// </summary>
        public SiLAReturnValue DoContinue(int requestId, string lockId)
        {
            bool isHighPriority = true;
            TimeSpan duration = new TimeSpan(0, 0, 0, 2);
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.paused);
            allowedStates.Add(EState.busy);
            allowedStates.Add(EState.initializing);
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                DoContinueAsynch, null);
        }

        /// <summary>
        /// Takes the same lock on the command queue that PauseAsynch holds while it waits. A
        /// continue therefore runs only after a pending pause has finished its wait loop.
        /// </summary>
        public virtual TimeSpan DoContinueAsynch(CommandQueue.Command cmd)
        {
            // SET STATE BUSY OR INITIALIZING
            lock (GetDevice.Commands)
            {
                // Commands that are paused or still waiting to pause are moved back to processing;
                // other commands keep their sub-state.
                List<CommandQueue.Command> runningCmds = GetDevice.Commands.GetRunningCommands();

                foreach (CommandQueue.Command c in
                    runningCmds.Where(
                        c => c.State == ESubState.asynchPaused || c.State == ESubState.pauseRequested))
                {
                    c.State = ESubState.processing;
                }

                // For example, two running commands give busy, while an empty running list gives
                // initializing.
                GetDevice.State = (runningCmds.Count > 0) ? EState.busy : EState.initializing;
            }

            return (DateTime.Now - cmd.StartTime);
        }

        /// <summary>
        /// Answers synchronously without queuing and without any state or lock check, reporting a
        /// fixed duration of 1 second on success.
        /// </summary>
        public SiLAReturnValue GetDeviceIdentification(
            int requestId,
            string lockId,
            out SiLADeviceIdentification deviceDescription)
        {
            // The out value is assigned first so the caller gets an object even on the error path.
            deviceDescription = new SiLADeviceIdentification();

            SiLADevice sd = GetDevice;
            LogFunctionCall(GetCurrentMethodName(0), sd, requestId, lockId, null);
            if (sd == null)
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InternalError,
                    0,
                    "Device is invalid.",
                    new TimeSpan(0));
            }

            deviceDescription = sd.DeviceIdentification;

            return CreateSiLAAnswer(
                GetCurrentMethodName(0),
                requestId,
                ReturnCode.Success,
                sd.DeviceIdentification.SiLADeviceClass,
                ReturnCode.SuccessMsg,
                new TimeSpan(0, 0, 1));
        }

        /// <summary>
        /// Like GetDeviceIdentification, this answers synchronously with no lock or state check and
        /// takes no lock id.
        /// </summary>
        public SiLAReturnValue GetStatus(int requestId, out string deviceId, out EState state,
            out CommandDescription[] subStates, out bool locked, out string PMSId, out DateTime currentTime)
        {
            // These defaults are what the caller receives when the device is missing: unknown id,
            // inError, no sub-states, unlocked.
            deviceId = "unknown";
            state = EState.inError;
            subStates = null;
            locked = false;
            PMSId = string.Empty;
            currentTime = DateTime.Now;
            SiLADevice sd = GetDevice;
            LogFunctionCall(GetCurrentMethodName(0), sd, requestId, string.Empty, null);
            if (sd == null)
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InternalError,
                    0,
                    "Device is invalid.",
                    new TimeSpan(0));
            }
            else
            {
                deviceId = sd.DeviceId;
                state = sd.State;
                // Command descriptions are collected only outside startup, standby and idle. In
                // those three states subStates stays null rather than becoming an empty array.
                if (sd.State != EState.startup && sd.State != EState.standby && sd.State != EState.idle)
                {
                    subStates = sd.Commands.GetDescriptions().ToArray();
                }
                locked = sd.IsLocked;
                PMSId = sd.PMSId;
                currentTime = DateTime.Now;
            }

            return CreateSiLAAnswer(
                GetCurrentMethodName(0),
                requestId,
                ReturnCode.Success,
                sd.DeviceIdentification.SiLADeviceClass,
                ReturnCode.SuccessMsg,
                new TimeSpan(0, 0, 1));
        }

        /// <summary>
        /// Initialize is accepted only from standby, with a normal-priority queue slot and an
        /// estimate from the overridable GetDurationForInitialize.
        /// </summary>
        public virtual SiLAReturnValue Initialize(int requestId, string lockId)
        {
            bool isHighPriority = false;
            TimeSpan duration = GetDurationForInitialize();
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.standby);
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                InitializeAsynch, null);
        }

        protected virtual TimeSpan GetDurationForInitialize()
        {
            return new TimeSpan(0, 0, 0, 2);
        }

        /// <summary>
        /// The device shows initializing while CommonAsych waits or simulates, then becomes idle,
        /// which opens the states that Delay and GetParameters require.
        /// </summary>
        public virtual TimeSpan InitializeAsynch(CommandQueue.Command cmd)
        {
            GetDevice.State = EState.initializing;

            TimeSpan dur = CommonAsych(cmd);

            GetDevice.State = EState.idle;

            return dur;
        }

        /// <summary>
        /// LockDevice parses the timeout before queuing, and the lock id itself is applied only
        /// when LockDeviceAsynch runs. Because the new lock id is also passed as the request's lock
        /// id, a device already locked under a different id is rejected by CheckRequest.
        /// </summary>
        public virtual SiLAReturnValue LockDevice(int requestId, string lockId, string lockTimeout, string eventReceiverURI, string PMSId)
        {
            TimeSpan timeOut = new TimeSpan(0);
            try 
            {
                // An empty or null timeout stays zero, which means the lock never expires. For
                // example, "PT10M" gives a 10 minute timeout.
                if (!string.IsNullOrEmpty(lockTimeout))
                    timeOut = XmlConvert.ToTimeSpan(lockTimeout);
            }
            catch
            {
                // time span in invalid format
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InvalidCmdParam,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    @"Invalid command parameter: ""lockTimeout"". Used value: " + lockTimeout,
                    new TimeSpan(0));
            }

            // Locking is a normal-priority command accepted only in standby or errorHandling.
            bool isHighPriority = false;
            TimeSpan duration = new TimeSpan(0, 0, 0, 2);
            List<EState> allowedStates = new List<EState>();
            // A time span object, not the original string, is stored under ParamTimeOut, and
            // LockDeviceAsynch casts it back to TimeSpan.
            allowedStates.Add(EState.standby);
            allowedStates.Add(EState.errorHandling);

            var parameters = new CommandQueue.ParameterList();
            parameters.Add(ParamLockId, lockId);
            parameters.Add(ParamTimeOut, timeOut);
            parameters.Add(ParamEventReceiver, eventReceiverURI);
            parameters.Add(ParamPMSId, PMSId);

            // Any parse failure above has already returned an InvalidCmdParam answer, so only
            // valid timeouts reach the queue.
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                LockDeviceAsynch, parameters);
        }

        /// <summary>
        /// Applies the lock to the device, storing the lock id, event receiver and PMS id, and arms
        /// the expiry timer when a positive timeout was given.
        /// </summary>
        protected virtual TimeSpan LockDeviceAsynch(CommandQueue.Command cmd)
        {
            TimeSpan dur = CommonAsych(cmd);

            SiLADevice sd = GetDevice;
            sd.LockId = (string)cmd.Parameters[ParamLockId];
            sd.EventReceiverURI = (string)cmd.Parameters[ParamEventReceiver];
            // A null PMS id is stored as an empty string.
            sd.PMSId = (string)cmd.Parameters[ParamPMSId]??string.Empty;
            TimeSpan timeout = (TimeSpan)cmd.Parameters[ParamTimeOut];
            // A zero timeout leaves any earlier timer and _lockTimeout untouched.
            if (timeout > new TimeSpan(0))
            {
                _lockTimeout = timeout;
                // The earlier timer is disposed before the new one is assigned, so at most one
                // expiry timer exists.
                StopLockTimeoutTimer();
                // The period is minus one tick, which the timer reads as zero whole milliseconds.
                // That disables repetition, so the timer fires once after _lockTimeout unless
                // Change or a stop intervenes.
                _lockTimeoutTimer = new Timer(LockTimeoutCallback, null, _lockTimeout, new TimeSpan(-1));
            }

            GetDevice.State = EState.standby;

            return dur;
        }

        /// <summary>
        /// Runs on a timer thread when the lock timeout expires. Holding the device monitor, it
        /// stops and clears all commands, then calls ResetAsynch and UnlockDeviceAsynch directly in
        /// that order, without the queue, so the device ends in standby and unlocked.
        /// </summary>
        private void LockTimeoutCallback(object state)
        {
            var sd = GetDevice;
            EQLog.Write(sd.DeviceId, "lock timeout expired. device will be reset and unlocked");
            try
            {
                // Entering the device monitor serializes this cleanup with any other code that
                // locks the same device object.
                Monitor.Enter(sd);
                sd.StopExecutingCommands();
                sd.StopAsyncAnswers();
                sd.EmptyCommandList(true);
                
                string calledEndpoint = String.Empty;
                // Outside a service call, such as on this timer thread, OperationContext.Current
                // is null and calledEndpoint stays empty.
                var oc = OperationContext.Current;
                if (oc != null)
                {
                    // The endpoint name is the called address with the base address text and every
                    // slash removed. For example, a base of "B/" and an address of "B/Dev1" give
                    // "Dev1".
                    calledEndpoint = oc.EndpointDispatcher.EndpointAddress.Uri.ToString().Replace(BaseUri.ToString(), String.Empty).Replace("/",String.Empty);
                }

                // These commands are created here only to carry a name and endpoint into the two
                // routines; they are not added to the queue.
                ResetAsynch(new CommandQueue.Command{RequestId = 0, Name = "Reset", CalledEndpoint = calledEndpoint});
                UnlockDeviceAsynch(new CommandQueue.Command{RequestId = 0, Name = "UnlockDevice", CalledEndpoint = calledEndpoint});

                // UnlockDeviceAsynch has already stopped the timer, so this call finds null and
                // does nothing.
                StopLockTimeoutTimer();
            }
            finally
            {
                Monitor.Exit(sd);
            }
        }

        /// <summary>
        /// Disposes the lock timeout timer, if one runs, so it neither fires nor is re-armed.
        /// </summary>
        private void StopLockTimeoutTimer()
        {
            // Exchange hands the timer to exactly one caller when two threads stop it at the same
            // moment, so it is disposed only once.
            Timer timer = Interlocked.Exchange(ref _lockTimeoutTimer, null);
            if (timer != null)
                timer.Dispose();
        }

        /// <summary>
        /// Pause is queued as high priority and accepted while idle, busy or initializing.
        /// </summary>
        public SiLAReturnValue Pause(int requestId, string lockId)
        {
            bool isHighPriority = true;
            TimeSpan duration = GetDurationForPause();
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.idle);
            allowedStates.Add(EState.busy);
            allowedStates.Add(EState.initializing);
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                PauseAsynch, null);
        }

        protected virtual TimeSpan GetDurationForPause()
        {
            return new TimeSpan(0, 0, 0, 2);
        }

        /// <summary>
        /// First marks every running command as pause-requested. It then polls every 300 ms,
        /// holding the queue lock, until all running commands report asynchPaused or the device
        /// enters errorHandling, and finally moves an idle device to paused.
        /// </summary>
        public virtual TimeSpan PauseAsynch(CommandQueue.Command cmd)
        {
            // PAUSE ALL RUNNING COMMANDS
            lock (GetDevice.Commands)
            {
                // The lock keeps the running list from changing while sub-states are set;
                // DoContinueAsynch uses the same lock.
                List<CommandQueue.Command> runningCmds = GetDevice.Commands.GetRunningCommands();

                foreach (CommandQueue.Command c in runningCmds)
                {
                    c.State = ESubState.pauseRequested;
                }
            }

            //need to complete also if device is in ErrorHandling state
            if (GetDevice.State == EState.errorHandling)
            {
                cmd.CurrentSiLAReturnValue = CreateSiLAAnswer(
                    cmd.Name,
                    cmd.RequestId,
                    ReturnCode.Success,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    cmd.Name + " successful (device is in ErrorHandling state).",
                    new TimeSpan(0, 0, 0, 0));

                return new TimeSpan(0);
            }

            // WAIT UNTIL ALL RUNNING COMMANDS ARE PAUSED        
            lock (GetDevice.Commands)
            {
                // The queue lock is held during the whole wait, including the sleeps, so
                // DoContinueAsynch and any other code locking the queue block until this loop
                // ends.
                while (true)
                {
                    //need to complete also if device is in ErrorHandling state
                    if (GetDevice.State == EState.errorHandling)
                    {
                        cmd.CurrentSiLAReturnValue = CreateSiLAAnswer(
                            cmd.Name,
                            cmd.RequestId,
                            ReturnCode.Success,
                            GetDevice.DeviceIdentification.SiLADeviceClass,
                            cmd.Name + " successful (device is in ErrorHandling state).",
                            new TimeSpan(0, 0, 0, 0));

                        return new TimeSpan(0);
                    }

                    // With no running commands, All returns true on the empty list and the loop
                    // ends at once.
                    if (GetDevice.Commands.GetRunningCommands().All(command => command.State == ESubState.asynchPaused))
                        break;

                    // Running commands move themselves to asynchPaused; this sleep only sets the
                    // polling interval.
                    Thread.Sleep(300);
                }
            }

            // GO BACK TO PAUSED OR KEEP INITIALIZING
            if (GetDevice.State == EState.idle)
                GetDevice.State = EState.paused;

            return (DateTime.Now - cmd.StartTime);
        }

        /// <summary>
        /// Reset checks for a running reset, the device id, optionally the event receiver URI, and
        /// the error handling timeout. If the caller may, it then clears the device and applies the
        /// new settings immediately on this thread. After that it queues ResetAsynch, which sets
        /// standby.
        /// </summary>
        public virtual SiLAReturnValue Reset(int requestId, string lockId, string deviceId, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode)
        {
            #region _/// prevent multiple resets
            // Only the current high-priority command is inspected, so a second Reset is refused
            // only while the first one is that command.
            CommandQueue.Command cmd = GetDevice.Commands.GetHighPriorityCommand;
            if (cmd != null && cmd.Name == "Reset")
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.CmdNotAllowed,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    "Another 'Reset' command is already running",
                    new TimeSpan(0));
            }
            #endregion

            #region _/// check device id
            // A null or empty device id is rejected before anything on the device changes.
            if (string.IsNullOrEmpty(deviceId))
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InvalidCmdParam,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    @"Invalid command parameter: ""deviceId"". The parameter must not be null or empty.",
                    new TimeSpan(0));
            }
            #endregion

            #region _/// check event receiver uri
            // The reachability check runs only when the app setting "CheckEventReceiverUri" parses
            // as true. A missing or unparsable setting skips it.
            string checkEventUri = ConfigurationManager.AppSettings["CheckEventReceiverUri"];
            bool checkUri;
            if (!string.IsNullOrEmpty(checkEventUri) && bool.TryParse(checkEventUri, out checkUri))
                if (checkUri)
                    try
                    {
                        // The EndpointAddress constructor throws on a null or malformed URI, and
                        // that exception lands in the catch below as an invalid parameter.
                        EndpointAddress checkEndpoint = new EndpointAddress(eventReceiverURI);

                        // try to contact address
                        HttpWebRequest sprReq = (HttpWebRequest)WebRequest.Create(eventReceiverURI);
                        sprReq.ReadWriteTimeout = 3000;  // timeout in ms => 3 seconds
                        sprReq.Timeout = 3000;
                        // Both timeouts are 3 seconds. A timeout, a connection failure or an HTTP
                        // error status, for which GetResponse throws WebException, rejects the
                        // Reset; any response is enough to pass.
                        using (HttpWebResponse sprResp = (HttpWebResponse)sprReq.GetResponse())
                        {
                            var status = sprResp.StatusCode;
                        }
                    }
                    catch (Exception ex)
                    {
                        return CreateSiLAAnswer(
                            GetCurrentMethodName(0),
                            requestId,
                            ReturnCode.InvalidCmdParam,
                            GetDevice.DeviceIdentification.SiLADeviceClass,
                            $"The specified event receiver URI ({eventReceiverURI}) is unreachable: {ex.Message}",
                            new TimeSpan(0));
                    }
            #endregion

            #region _/// check error handling timeout
            // An empty timeout leaves zero in the device's ErrorHandlingTimeout.
            TimeSpan errorTimeout = new TimeSpan(0);
            if (!string.IsNullOrEmpty(errorHandlingTimeout))
            {
                try
                {
                    errorTimeout = XmlConvert.ToTimeSpan(errorHandlingTimeout);
                }
                catch
                {
                    // time span in invalid format
                    return CreateSiLAAnswer(
                        GetCurrentMethodName(0),
                        requestId,
                        ReturnCode.InvalidCmdParam,
                        GetDevice.DeviceIdentification.SiLADeviceClass,
                        @"Invalid command parameter: ""errorHandlingTimeout"". Used value: " + errorHandlingTimeout,
                        new TimeSpan(0));
                }
            }
            #endregion

            SiLADevice sd = GetDevice;
            // Without the lock, nothing in this block runs, and CheckRequest later answers
            // InvalidLockId. With it, commands are stopped and cleared and the new id, receiver,
            // PMS id, timeout and simulation mode are applied before the command is even queued.
            if (!sd.IsLocked || sd.LockId == lockId)
            {
                sd.StopExecutingCommands();
                sd.StopAsyncAnswers();

                // RESET THE DEVICE
                sd.State = EState.resetting;
                // Runner events are suppressed only while the command list is emptied, so clearing
                // commands raises no events.
                sd.SuppressRunnerEvents = true;

                // EMPTY ASYNC COMMAND LIST
                sd.EmptyCommandList(true);
                sd.SuppressRunnerEvents = false;

                // SET NEW DEVICE ID
                sd.DeviceId = deviceId;

                // SET NEW EVENT RECEIVER URI
                sd.EventReceiverURI = eventReceiverURI;

                // SET NEW PREVIOUS MACHINE SERVER ID
                sd.PMSId = PMSId;

                // SET ERROR HANDLING TIMEOUT
                sd.ErrorHandlingTimeout = errorTimeout;

                // SET SIMULATION MODE
                sd.SimulationMode = simulationMode;
            }

            // Nine states are allowed, including resetting, which this method just set, so the
            // queued Reset passes CheckRequest after the synchronous part above.
            bool isHighPriority = true;
            TimeSpan duration = GetDurationForReset();
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.startup);
            allowedStates.Add(EState.resetting);
            allowedStates.Add(EState.standby);
            allowedStates.Add(EState.initializing);
            allowedStates.Add(EState.busy);
            allowedStates.Add(EState.idle);
            allowedStates.Add(EState.errorHandling);
            allowedStates.Add(EState.inError);
            allowedStates.Add(EState.paused);

            // ResetAsynch in this class reads none of these values; they are stored with the
            // command and written into the call log.
            var parameters = new CommandQueue.ParameterList
                                 {
                                     {"_eventReceiverURI", eventReceiverURI},
                                     {"_PMSId", PMSId},
                                     {"errorHandlingTimeout", errorHandlingTimeout},
                                     {ParamSimulationMode, simulationMode}
                                 };

            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                ResetAsynch, parameters);
        }

        protected virtual TimeSpan GetDurationForReset()
        {
            return new TimeSpan(0, 0, 0, 2);
        }

        /// <summary>
        /// By the time this runs the device has already been cleared in Reset, so it only sets
        /// standby and reports the elapsed time.
        /// </summary>
        public virtual TimeSpan ResetAsynch(CommandQueue.Command cmd)
        {
            GetDevice.State = EState.standby;
            return (DateTime.Now - cmd.StartTime);
        }

        /// <summary>
        /// Unlocking is accepted in standby or errorHandling, and CheckRequest requires the
        /// matching lock id when the device is locked.
        /// </summary>
        public virtual SiLAReturnValue UnlockDevice(int requestId, string lockId)
        {
            bool isHighPriority = false;
            TimeSpan duration = new TimeSpan(0, 0, 0, 2);
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.standby);
            allowedStates.Add(EState.errorHandling);
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                UnlockDeviceAsynch, null);
        }

        /// <summary>
        /// Clears the lock id and stops the expiry timer, leaving the device in standby. The event
        /// receiver and PMS id stay as LockDeviceAsynch set them.
        /// </summary>
        protected virtual TimeSpan UnlockDeviceAsynch(CommandQueue.Command cmd)
        {
            TimeSpan dur = CommonAsych(cmd);

            SiLADevice sd = GetDevice;
            sd.LockId = string.Empty;
            StopLockTimeoutTimer();
            sd.State = EState.standby;

            return dur;
        }

        #endregion global service functions

        #region configuration and parameter functions

        /// <summary>
        /// Reading the configuration is a normal-priority command accepted only in standby. The
        /// result arrives later as the command's response data.
        /// </summary>
        public SiLAReturnValue GetConfiguration(int requestId, string lockId, int configLevel, string password)
        {
            bool isHighPriority = false;
            TimeSpan duration = new TimeSpan(0, 0, 2);
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.standby);
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                GetConfigurationAsynch, null);
        }

        /// <summary>
        /// The device shows busy while the current configuration is serialized into
        /// cmd.ResponseData, then returns to standby.
        /// </summary>
        public virtual TimeSpan GetConfigurationAsynch(CommandQueue.Command cmd)
        {
            GetDevice.State = EState.busy;

            cmd.ResponseData = GetDevice.CurrentConfiguration.Serialize();

            GetDevice.State = EState.standby;

            return (DateTime.Now - cmd.StartTime);
        }

        /// <summary>
        /// SetConfiguration deserializes the XML before queuing, so malformed input is answered
        /// synchronously with InvalidCmdParam and never reaches the queue.
        /// </summary>
        public SiLAReturnValue SetConfiguration(int requestId, string lockId, int configLevel, string password,
            string configXML)
        {
            SiLADevice.ParameterSet configSet = new SiLADevice.ParameterSet();
            try
            {
                // Deserialize fills configSet in place; the filled set, not the XML, is queued
                // under ParamParameters.
                configSet.Deserialize(configXML);
            }
            catch (Exception ex)
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InvalidCmdParam,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    @"Invalid command parameter: ""configXML"" (" + ex.Message + ")",
                    new TimeSpan(0));
            }

            // Unlike GetConfiguration, this is queued as high priority.
            bool isHighPriority = true;
            TimeSpan duration = new TimeSpan(0, 0, 2);
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.standby);

            var parameters = new CommandQueue.ParameterList();
            parameters.Add(ParamParameters, configSet);

            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                SetConfigurationAsynch, parameters);
        }

        /// <summary>
        /// Copies each received entry into the current configuration. When user-defined entries are
        /// not allowed, an unknown key or a type mismatch stops the loop with InvalidConfiguration;
        /// entries handled before the failing one stay applied.
        /// </summary>
        public virtual TimeSpan SetConfigurationAsynch(CommandQueue.Command cmd)
        {
            GetDevice.State = EState.busy;

            SiLADevice.ParameterSet configSet = (SiLADevice.ParameterSet)cmd.Parameters[ParamParameters];

            int returnCode = ReturnCode.Success;
            string message = string.Empty;

            foreach (KeyValuePair<string, SiLADevice.Parameter> kvp in configSet)
            {
                // When user-defined entries are allowed, no key or type check happens, and unknown
                // keys are added below with their received type.
                if (!GetDevice.AllowsUserDefinedConfigurationParameters)
                {
                    if (!GetDevice.CurrentConfiguration.ContainsKey(kvp.Key))
                    {
                        returnCode = ReturnCode.InvalidConfiguration;
                        message = @"Unknown configuration parameter: """ + kvp.Key + @"""";
                        break;
                    }

                    if (GetDevice.CurrentConfiguration[kvp.Key].ParameterType != kvp.Value.ParameterType)
                    {
                        returnCode = ReturnCode.InvalidConfiguration;
                        message = string.Format("Wrong configuration parameter type of parameter \"{0}\". Expected type: \"{1}\". Received type: \"{2}\"",
                            kvp.Key,
                            GetDevice.CurrentConfiguration[kvp.Key].ParameterType, 
                            kvp.Value.ParameterType);
                        break;
                    }
                }

                // An existing entry keeps its own type and receives only the new value; a new
                // entry copies both type and value.
                if (GetDevice.CurrentConfiguration.ContainsKey(kvp.Key))
                {
                    GetDevice.CurrentConfiguration[kvp.Key].ParameterValue = kvp.Value.ParameterValue;
                }
                else
                {
                    GetDevice.CurrentConfiguration.Add(kvp.Key,
                                                       new SiLADevice.Parameter(kvp.Value.ParameterType,
                                                                                kvp.Value.ParameterValue));
                }
            }

            // SetError marks the command as failed with no continuation task, and the device still
            // returns to standby.
            if (returnCode != ReturnCode.Success)
                SetError(cmd, returnCode, message, null);

            GetDevice.State = EState.standby;

            return (DateTime.Now - cmd.StartTime);
        }

        /// <summary>
        /// Reading parameters is accepted only while idle and carries a 3 second estimate.
        /// </summary>
        public SiLAReturnValue GetParameters(int requestId, string lockId)
        {
            bool isHighPriority = false;
            TimeSpan duration = new TimeSpan(0, 0, 3);
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.idle);
            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                GetParametersAsynch, null);
        }

        /// <summary>
        /// Unlike the configuration routines, this leaves the device state unchanged.
        /// </summary>
        public virtual TimeSpan GetParametersAsynch(CommandQueue.Command cmd)
        {
            cmd.ResponseData = GetDevice.CurrentParameters.Serialize();

            return (DateTime.Now - cmd.StartTime);
        }

        /// <summary>
        /// As with SetConfiguration, bad XML is rejected synchronously. Here the command is normal
        /// priority and needs the idle state.
        /// </summary>
        public SiLAReturnValue SetParameters(int requestId, string lockId, string paramsXML)
        {
            SiLADevice.ParameterSet paramSet = new SiLADevice.ParameterSet();
            try
            {
                paramSet.Deserialize(paramsXML);
            }
            catch (Exception ex)
            {
                return CreateSiLAAnswer(
                    GetCurrentMethodName(0),
                    requestId,
                    ReturnCode.InvalidCmdParam,
                    GetDevice.DeviceIdentification.SiLADeviceClass,
                    @"Invalid command parameter: ""paramsXML"" (" + ex.Message + ")",
                    new TimeSpan(0));
            }

            bool isHighPriority = false;
            TimeSpan duration = new TimeSpan(0, 0, 3);
            List<EState> allowedStates = new List<EState>();
            allowedStates.Add(EState.idle);

            var parameters = new CommandQueue.ParameterList();
            parameters.Add(ParamParameters, paramSet);

            return StartAsynchronousCommand(requestId, lockId, isHighPriority, duration, allowedStates,
                SetParametersAsynch, parameters);
        }

        /// <summary>
        /// Follows the same rules as SetConfigurationAsynch but works on the current parameters and
        /// reports InvalidParameterSet. It leaves the device state as it is.
        /// </summary>
        public virtual TimeSpan SetParametersAsynch(CommandQueue.Command cmd)
        {
            SiLADevice.ParameterSet paramSet = (SiLADevice.ParameterSet)cmd.Parameters[ParamParameters];

            int returnCode = ReturnCode.Success;
            string message = string.Empty;

            foreach (KeyValuePair<string, SiLADevice.Parameter> kvp in paramSet)
            {
                if (!GetDevice.AllowsUserDefinedDeviceParameters)
                {
                    if (!GetDevice.CurrentParameters.ContainsKey(kvp.Key))
                    {
                        returnCode = ReturnCode.InvalidParameterSet;
                        message = @"Unknown parameter: """ + kvp.Key + @"""";
                        break;
                    }

                    if (GetDevice.CurrentParameters[kvp.Key].ParameterType != kvp.Value.ParameterType)
                    {
                        returnCode = ReturnCode.InvalidParameterSet;
                        message = string.Format("Wrong parameter type of parameter \"{0}\". Expected type: \"{1}\". " +
                                                "Received type: \"{2}\"", kvp.Key,
                                                GetDevice.CurrentParameters[kvp.Key].ParameterType, 
                                                kvp.Value.ParameterType);
                        break;
                    }
                }

                if (GetDevice.CurrentParameters.ContainsKey(kvp.Key))
                {
                    GetDevice.CurrentParameters[kvp.Key].ParameterValue = kvp.Value.ParameterValue;
                }
                else
                {
                    GetDevice.CurrentParameters.Add(kvp.Key,
                                                     new SiLADevice.Parameter(kvp.Value.ParameterType,
                                                                              kvp.Value.ParameterValue));
                }
            }

            if (returnCode != ReturnCode.Success)
                SetError(cmd, returnCode, message, null);

            return (DateTime.Now - cmd.StartTime);
        }

        #endregion configuration and parameter functions

        #region helper methods

        #region create SiLA return value

        /// <summary>
        /// Every answer built here is written to the device log with name, request id, code, class,
        /// message and duration before it is returned.
        /// </summary>
        protected SiLAReturnValue CreateSiLAAnswer(
            string commandName,
            int reqId,
            int returnCode,
            int deviceClass,
            string message,
            TimeSpan duration)
        {
            EQLog.Write(GetDevice.DeviceId, string.Format(
                "answer to function call\t'{0}'\t" +
                "request-id:\t{1}\t" +
                "return code:\t{2}\t" +
                "device class:\t{3}\t" +
                "message:\t'{4}'\t" +
                "duration:\t{5}",
                commandName,
                reqId,
                returnCode,
                deviceClass,
                message,
                duration));

            return new SiLAReturnValue(
                returnCode,
                deviceClass,
                message,
                duration);
        }

        /// <summary>
        /// Fills the command's reply fields for a failure. The fixed ResponseMessage is generic,
        /// while the specific message and code go into CurrentSiLAReturnValue.
        /// </summary>
        protected void SetError(
            CommandQueue.Command cmd,
            int errorCode,
            string errorMessage,
            ContinuationTask continuationTask)
        {
            // The generic text is the same for every error; callers must read the return value for
            // details.
            cmd.ResponseMessage = "An error occurred during the execution of the command.";
            cmd.CurrentSiLAReturnValue = CreateSiLAAnswer(
                cmd.Name,
                cmd.RequestId,
                errorCode,
                GetDevice.DeviceIdentification.SiLADeviceClass,
                errorMessage,
                new TimeSpan(0));

            cmd.HasError = true;
            // A null continuation task is stored as an empty string.
            cmd.ContinuationTask = (continuationTask != null) ? continuationTask.ToXml() : string.Empty;
        }

        /// <summary>
        /// Undoes SetError, restoring the "&lt;name&gt; successful." message and dropping the
        /// stored return value and continuation task.
        /// </summary>
        protected void ResetError(CommandQueue.Command cmd)
        {
            cmd.HasError = false;
            cmd.ContinuationTask = string.Empty;
            cmd.ResponseMessage = cmd.Name + " successful.";
            cmd.CurrentSiLAReturnValue = null;
        }

        #endregion

        #region legging

        /// <summary>
        /// Writes one tab-separated log line per incoming call, containing the name, request id,
        /// device class, current lock id and each parameter as key='value'.
        /// </summary>
        protected void LogFunctionCall(string commandName, SiLADevice sd, int requestId, string lockId, CommandQueue.ParameterList parameters)
        {
            var lockIdx = "";
            var device = "";
            // A null device gives empty lock id and class fields instead of throwing while they
            // are read.
            if (sd != null)
            {
                lockIdx = sd.LockId;
                device = sd.DeviceIdentification.SiLADeviceClass.ToString(CultureInfo.InvariantCulture);
            }

            var parms = new StringBuilder();

            if (parameters != null && parameters.Count > 0)
            {
                foreach (var kvp in parameters)
                {
                    parms.Append($"{kvp.Key}='{kvp.Value}'\t");
                }
                // Removes the tab after the last parameter. For example, parameters a=1 and b=x
                // give "a='1'\tb='x'".
                parms.Remove(parms.Length - 1, 1);
            }
            else
            {
                parms.Append("<none>");
            }

            var message =
                $"function called\t'{commandName}'\t" +
                $"request-id:\t{requestId}\t" +
                $"device class:\t{device}\t" +
                $"lock-id:\t{lockIdx}\t" +
                $"parameters:\t{parms}";

            // The device id is read through GetDevice, not through sd.
            EQLog.Write(GetDevice.DeviceId, message);
        }

        /// <summary>
        /// Prefixes the message with the device's log string for the command, for per-command log
        /// entries.
        /// </summary>
        protected void Log(CommandQueue.Command cmd, string message)
        {
            EQLog.Write(GetDevice.DeviceId, "command" + GetDevice.GetCmdLogString(cmd) + "\t" + message);
        }

        #endregion

        /// <summary>
        /// Shared by the default routines to wait out or skip a command's estimated duration.
        /// </summary>
        protected TimeSpan CommonAsych(CommandQueue.Command cmd)
        {
            TimeSpan duration;

            SiLADevice sd = GetDevice;
            EQLog.Write(
                sd.DeviceId,
                "common asynchronous action started" +
                sd.GetCmdLogString(cmd));

            // In simulation the estimate is returned at once with no wait. Otherwise
            // SimulateAction runs for the estimate and the real elapsed time is returned; for
            // example, a 2 second estimate that actually takes 2.05 seconds returns 2.05 seconds.
            if (sd.SimulationMode)
            {
                duration = cmd.EstimatedDuration;
            }
            else
            {
                sd.SimulateAction(cmd.EstimatedDuration);
                duration = (DateTime.Now - cmd.StartTime);
            }

            return duration;
        }

        /// <summary>
        /// The command name is taken from the stack frame of the direct caller, such as "Delay". It
        /// must therefore be called straight from the public command method, because that name is
        /// logged, queued, and compared in CheckRequest ("DoContinue") and in Reset ("Reset").
        /// </summary>
        protected SiLAReturnValue StartAsynchronousCommand(
            int requestId,
            string lockId,
            bool highPriority,
            TimeSpan duration,
            List<EState> allowedStates,
            CommandQueue.Command.CommandProcessingRoutine processingRoutine,
            CommandQueue.ParameterList parameters)
        {
            // get command name
            var cmdName = GetCurrentMethodName(1);

            // Get details
            var sd = GetDevice;

            //device level logging
            LogFunctionCall(cmdName, sd, requestId, lockId, parameters);

            var startTime = DateTime.Now;

            // The field is copied first because another thread may stop the timer and set the
            // field to null between the null check and Change.
            Timer lockTimeoutTimer = _lockTimeoutTimer;
            if (lockTimeoutTimer != null)
            {
                // Only calls from the lock holder, or calls on an unlocked device, restart the
                // countdown. This happens before CheckRequest, so even a rejected call from the
                // holder pushes the expiry out. For example, with a 10 minute timeout, a call at
                // minute 8 moves the expiry to minute 18.
                if (!sd.IsLocked || sd.LockId == lockId)
                {
                    try
                    {
                        // The timer may have been disposed by an unlock or by its own expiry after
                        // the copy, which is why ObjectDisposedException is caught.
                        lockTimeoutTimer.Change(_lockTimeout, new TimeSpan(-1));
                    }
                    catch (ObjectDisposedException)
                    {
                        // stopped meanwhile by an unlock or by its own timeout
                    }
                }
            }

            string calledEndpoint = String.Empty;
            OperationContext oc = OperationContext.Current;
            if (oc != null)
            {
                // The endpoint name is derived as in LockTimeoutCallback, by removing the base
                // address and all slashes.
                calledEndpoint = oc.EndpointDispatcher.EndpointAddress.Uri.ToString().Replace(BaseUri.ToString(), String.Empty).Replace("/", String.Empty);
            }

            // check general stuff
            var erg = CheckRequest(cmdName, sd, requestId, lockId, allowedStates, startTime);

            // Command-specific validation runs only after the general checks pass, and it receives
            // a temporary command object, not the one that gets queued.
            if (erg == null)
            {
                // check command specific
                var err = IsCommandValid(new CommandQueue.Command { RequestId = requestId, Name = cmdName, CalledEndpoint = calledEndpoint, EstimatedDuration = duration, Parameters = parameters});
                // Any non-empty string from IsCommandValid rejects the call with CmdNotAllowed and
                // includes that string in the message.
                if (!String.IsNullOrEmpty(err))
                {
                    erg = CreateSiLAAnswer(cmdName, requestId, ReturnCode.CmdNotAllowed,
                           sd.DeviceIdentification.SiLADeviceClass, cmdName + " failed. Details: " + err,
                           DateTime.Now - startTime);
                }
                else
                {
                    try
                    {
                        // Exceptions from AddCommand, such as a full queue, are turned into an
                        // ErrorInCmdQueue answer instead of a fault.
                        sd.AddCommand(
                            requestId,
                            cmdName,
                            calledEndpoint,
                            highPriority,
                            duration,
                            cmdName + " successful.",
                            processingRoutine,
                            parameters);
                    }
                    catch (Exception ex)
                    {
                        erg = CreateSiLAAnswer(
                            cmdName,
                            requestId,
                            ReturnCode.ErrorInCmdQueue,
                            sd.DeviceIdentification.SiLADeviceClass,
                            cmdName + " failed. Details: " + ex.Message,
                            DateTime.Now - startTime);
                    }

                    //return command accepted, if no error in command queue occurred
                    if (erg == null)
                    {
                        // The accepted answer reports the estimated duration, not the time spent
                        // in this method.
                        erg = CreateSiLAAnswer(
                            cmdName,
                            requestId,
                            ReturnCode.AsyncCmdAccpeted,
                            sd.DeviceIdentification.SiLADeviceClass,
                            ReturnCode.AsyncCmdAcceptedMsg(cmdName),
                            duration);
                    }
                }
            }

            return erg;
        }

        /// <summary>
        /// Checks run in a fixed order: missing device, request id, allowed state, paused commands
        /// while busy, and finally the lock. The first failure decides the answer, so a locked
        /// device in a wrong state reports the state rather than the lock.
        /// </summary>
        protected SiLAReturnValue CheckRequest(
            string fuName,
            SiLADevice sd,
            int requestId,
            string lockId,
            List<EState> allowedStates,
            DateTime startTime)
        {
            if (sd == null)
            {
                return CreateSiLAAnswer(
                    fuName,
                    requestId,
                    ReturnCode.InternalError,
                    0,
                    "Device is invalid.",
                    (DateTime.Now - startTime));
            }

            if (!SiLADevice.CheckRequestId(requestId))
            {
                return CreateSiLAAnswer(
                        fuName,
                        requestId,
                        ReturnCode.InvalidReqId,
                        sd.DeviceIdentification.SiLADeviceClass,
                        ReturnCode.InvalidReqIdMsg(requestId.ToString(CultureInfo.InvariantCulture)),
                        (DateTime.Now - startTime));
            }

            // In inError the message carries the device's last error message instead of the state
            // name.
            if (!allowedStates.Contains(sd.State))
            {
                return CreateSiLAAnswer(fuName, requestId, ReturnCode.CmdNotAllowed,
                    sd.DeviceIdentification.SiLADeviceClass,
                    sd.State == EState.inError
                        ? ReturnCode.CmdNotAllowedInErrorMsg(sd.LastErrorMessage)
                        : ReturnCode.CmdNotAllowedMsg(sd.State),
                    (DateTime.Now - startTime));
            }

            // While busy with any command paused or waiting to pause, only DoContinue passes;
            // every other command is refused.
            if ((sd.State == EState.busy) && (fuName != "DoContinue"))
            {
                if (sd.Commands.GetCommands().Any(c => (c.State == ESubState.pauseRequested) || (c.State == ESubState.asynchPaused)))
                {
                    return CreateSiLAAnswer(
                        fuName,
                        requestId,
                        ReturnCode.CmdNotAllowed,
                        sd.DeviceIdentification.SiLADeviceClass,
                        ReturnCode.CmdNotAllowedMsg(sd.State) + ": there are paused commands",
                        (DateTime.Now - startTime));
                }
            }

            // An unlocked device accepts any lock id. A locked device requires an exact match, and
            // the answer names the PMS id that holds the lock.
            if (sd.IsLocked && (sd.LockId != lockId))
            {
                return CreateSiLAAnswer(
                    fuName,
                    requestId,
                    ReturnCode.InvalidLockId,
                    sd.DeviceIdentification.SiLADeviceClass,
                    ReturnCode.IvalidLockIdMsg(sd.PMSId),
                    (DateTime.Now - startTime));
            }

            return null;
        }

        /// <summary>
        /// Hook for derived services: return null or an empty string to accept the command, or a
        /// text that explains the rejection.
        /// </summary>
        protected virtual string IsCommandValid(CommandQueue.Command command)
        {
            return null;
        }

        /// <summary>
        /// With skip 0 this returns the caller's own name; with skip 1 it returns the name of the
        /// caller's caller.
        /// </summary>
        protected static string GetCurrentMethodName(int skip)
        {
            // One frame is added so that this helper's own frame is skipped.
            var stackFrame = new StackFrame(skip + 1);
            var methodBase = stackFrame.GetMethod();
            return methodBase.Name;
        }

        #endregion helper methods
    }
}
