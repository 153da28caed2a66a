/*
 * Holds device commands in a list and starts each one on its own background thread that runs the
 * device's DoWork, keeping at most ParallelCommands running and at most CommandQueueLength
 * waiting. Add, AddHighPriorityCommand and the removal methods change the list under a lock on the
 * list itself and then call Trigger. Trigger starts waiting commands into free slots and sets the
 * device state to busy or idle. A single high-priority command is held apart from the list and is
 * started ahead of everything else on the next Trigger. Each Command carries its request data,
 * progress flags and an optional error-handling timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZalnoTo.lanteTor
{
    public class CommandQueue
    {
        /// <summary>
        /// A queued request with its state, progress, results and the thread it runs on; IsRunning
        /// is what the queue uses to tell running entries from waiting ones.
        /// </summary>
        public class Command
        {
            public delegate TimeSpan CommandProcessingRoutine(Command cmd);

            private Timer _errorHandlingTimeoutTimer;

            /// <summary>
            /// RequestId starts at -1 and callers must replace it, since Add and
            /// AddHighPriorityCommand reject any id that SiLADevice.CheckRequestId refuses. A zero
            /// EstimatedDuration counts as unknown when waiting times are estimated.
            /// </summary>
            public Command()
            {
                State = ESubState.None;
                RequestId = -1;
                CalledEndpoint = String.Empty;
                Name = "";
                EstimatedDuration = new TimeSpan();
                DurationProcessed = new TimeSpan();
                ResponseMessage = String.Empty;
                ErrorMessage = String.Empty;
                ContinuationTask = String.Empty;
                ResponseData =
                    @"<ResponseData xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:noNamespaceSchemaLocation=""ResponseData.xsd""></ResponseData>";
                StartTime = DateTime.MinValue;
                Parameters = new ParameterList();
                DataWaiting = null;
                IsRunning = false;
                HasError = false;
                PreventInErrorState = false;
            }

            public ESubState State { get; set; }
            public int RequestId { get; set; }
            public string Name { get; set; }
            public string CalledEndpoint { get; set; }
            public Thread Thread { get; set; }
            public string CurrentSubCommand { get; set; }
            public SiLAReturnValue CurrentSiLAReturnValue { get; set; }
            public TimeSpan EstimatedDuration { get; set; }
            public TimeSpan DurationProcessed { get; set; }
            public string ResponseMessage { get; set; }
            public string ErrorMessage { get; set; }
            public string ContinuationTask { get; set; }
            public string ResponseData { get; set; }
            public CommandProcessingRoutine ProcessingRoutine { get; set; }
            public DateTime StartTime { get; set; }
            public ParameterList Parameters { get; set; }
            public int? DataWaiting { get; set; }

            public bool IsRunning { get; set; }
            public bool HasError { get; set; }
            public int LastError { get; set; }
            public bool PreventInErrorState { get; set; }
            public bool ThreadAbortRequested { get; set; }

            /// <summary>
            /// The timer callback receives this command as its state object.
            /// </summary>
            public void StartErrorHandlingTimeoutTimer(TimerCallback callback, TimeSpan timeout)
            {
                _errorHandlingTimeoutTimer = new Timer(callback, this, timeout, new TimeSpan(-1));
            }

            /// <summary>
            /// Does nothing when no timer is running, so it can be called more than once.
            /// </summary>
            public void StopErrorHandlingTimeoutTimer()
            {
                if (_errorHandlingTimeoutTimer != null)
                {
                    _errorHandlingTimeoutTimer.Dispose();
                    _errorHandlingTimeoutTimer = null;
                }
            }
        }

        /// <summary>
        /// Parameter values keyed by name and kept sorted by key.
        /// </summary>
        public class ParameterList : SortedList<String, Object>
        {
            public ParameterList() {}
        }

        #region Constructors and members

        private readonly SiLADevice _silaDevice;
        /// <summary>
        /// Shared by all threads; every change is made while holding the monitor on this list, and
        /// the same lock guards _highPriorityCommand.
        /// </summary>
        private readonly List<Command> _queue = new List<Command>();
        /// <summary>
        /// Kept out of _queue, so it is never counted in CommandsProcessing or against
        /// ParallelCommands.
        /// </summary>
        private Command _highPriorityCommand;
        public int ParallelCommands { get; private set; }
        public int CommandQueueLength { get; private set; }

        /// <summary>
        /// Counts only entries in _queue; the high-priority command is not included.
        /// </summary>
        public int CommandsProcessing
        {
            get { lock (_queue) return _queue.Count(command => command.IsRunning); }
        }

        public int CommandsQueued
        {
            get { lock (_queue) return _queue.Count - CommandsProcessing; }
        }

        public CommandQueue.Command GetFirst
        {
            get { return _queue.Count >= 1 ? _queue[0] : null; }
        }

        public Command GetHighPriorityCommand
        {
            get { return _highPriorityCommand; }
        }


        public CommandQueue(SiLADevice silaDevice, int parallelCommands, int commandQueueLength)
        {
            _silaDevice = silaDevice;
            ParallelCommands = parallelCommands;
            CommandQueueLength = commandQueueLength;
        }

        #endregion

        /// <summary>
        /// Returns a new list, so callers can enumerate or change it without affecting the queue.
        /// </summary>
        public List<Command> GetCommands()
        {
            lock (_queue)
                return new List<Command>(_queue);
        }

        public List<Command> GetRunningCommands()
        {
            return GetCommands().Where(command => command.IsRunning == true).ToList();
        }

        public List<Command> GetQueuedCommands()
        {
            return GetCommands().Where(command => command.IsRunning == false).ToList();
        }

        public List<CommandDescription> GetDescriptions()
        {
            return GetCommands().Select(command => new CommandDescription(command)).ToList();
        }

        /// <summary>
        /// Only one high-priority command may exist, and a second call throws until the first is
        /// removed. It stays set until RemoveByRequestId with its id or Clear(false) removes it.
        /// The Trigger call made here starts it.
        /// </summary>
        public void AddHighPriorityCommand(Command command)
        {
            if (!SiLADevice.CheckRequestId(command.RequestId))
                throw new ArgumentException("command.RequestId");

            lock (_queue)
            {
                if (_highPriorityCommand != null)
                    throw new Exception("Another high priority command is currently being processed.");

                command.IsRunning = false;
                _highPriorityCommand = command;
                Trigger();
            }
        }

        public void Add(Command command)
        {
            if (!SiLADevice.CheckRequestId(command.RequestId))
                throw new ArgumentException("command.RequestId");

            // Refused only when every parallel slot is taken and the waiting list is also full.
            // Example: with ParallelCommands 1 and CommandQueueLength 2, one running and two
            // waiting gives 1 >= 1 and 2 >= 2, so the next command throws; with only one waiting
            // it is accepted.
            Monitor.Enter(_queue);
            try
            {
                if (CommandsProcessing >= ParallelCommands && CommandsQueued >= CommandQueueLength)
                {
                    throw new Exception("The command stack has reached its maximum capacity.");
                }

                // IsRunning is cleared before the estimate, so the new entry counts as waiting and
                // the estimate sees the slots as they were before it starts.
                command.IsRunning = false;
                _queue.Add(command);
                UpdateEstimatedDuration(command);
                Trigger();
            }
            finally
            {
                Monitor.Exit(_queue);
            }
        }

        /// <summary>
        /// Adds the expected waiting time to the command's own EstimatedDuration. If a slot is free
        /// the command starts at once and keeps its own estimate.
        /// </summary>
        private void UpdateEstimatedDuration(Command command)
        {
            if (CommandsProcessing < ParallelCommands)
                return;

            // A zero estimate on any earlier entry makes the wait unknown, so the new command's
            // estimate is set to zero as well.
            if (GetCommands().TakeWhile(cmd => cmd != command).Any(cmd => cmd.EstimatedDuration == new TimeSpan()))
            {
                command.EstimatedDuration = new TimeSpan();
                return;
            }

            // The wait starts from the shortest estimate among running commands, taken as the
            // first slot to free. A waiting command ahead already carries its own wait in its
            // estimate, so the last one ahead gives the wait. Example: running 10 s and 4 s, one
            // waiting 3 s ahead (estimate 4 + 3 = 7 s) and an own estimate of 5 s give 7 + 5 = 12 s.
            TimeSpan estimatedDurationPreCommands = new TimeSpan(0);
            var runningCommands = GetRunningCommands();
            foreach (Command runningCommand in runningCommands)
            {
                if (estimatedDurationPreCommands == new TimeSpan(0) ||
                    runningCommand.EstimatedDuration < estimatedDurationPreCommands)
                {
                    estimatedDurationPreCommands = runningCommand.EstimatedDuration;
                }
            }

            Command lastQueuedAhead = GetQueuedCommands().TakeWhile(cmd => cmd != command).LastOrDefault();
            if (lastQueuedAhead != null)
                estimatedDurationPreCommands = lastQueuedAhead.EstimatedDuration;
            command.EstimatedDuration += estimatedDurationPreCommands;
        }

        /// <summary>
        /// Removes only commands that have not started, leaving running ones and their threads
        /// alone. Walks backwards so RemoveAt does not shift entries still to be visited. Does not
        /// call Trigger.
        /// </summary>
        public void RemovedQueuedCommands()
        {
            Monitor.Enter(_queue);
            try
            {
                for (int i = _queue.Count - 1; i >= 0; i--)
                {
                    if (_queue[i].IsRunning == false)
                    {
                        _queue.RemoveAt(i);
                    }
                }
            }
            finally
            {
                Monitor.Exit(_queue);
            }
        }

        /// <summary>
        /// Empties the list without stopping the threads of running entries. Unless
        /// leaveHighPriorityCommand is true, the high-priority command's thread is aborted and
        /// waited on for up to 5 seconds before the field is cleared.
        /// </summary>
        public void Clear(bool leaveHighPriorityCommand)
        {
            Monitor.Enter(_queue);
            try
            {
                _queue.Clear();

                if (_highPriorityCommand != null && !leaveHighPriorityCommand)
                {
                    _highPriorityCommand.Thread.Abort();
                    _highPriorityCommand.Thread.Join(5000);
                    _highPriorityCommand = null;
                }
            }
            finally
            {
                Monitor.Exit(_queue);
            }
        }

        /// <summary>
        /// Drops the entry at the head of the list and calls Trigger so the freed slot can be
        /// filled.
        /// </summary>
        public void RemoveFirst()
        {
            try
            {
                Monitor.Enter(_queue);
                if (_queue.Count > 0)
                {
                    Command command = _queue[0];
                    command.IsRunning = false;
                    _queue.Remove(command);
                    Trigger();
                }
            }
            finally
            {
                Monitor.Exit(_queue);
            }
        }

        /// <summary>
        /// Removes the first match found from the end of the list and refills slots. The
        /// high-priority command is checked only when no list entry matched.
        /// </summary>
        public void RemoveByRequestId(int reqId)
        {
            if (!SiLADevice.CheckRequestId(reqId))
                throw new ArgumentException("reqId");

            try
            {
                Monitor.Enter(_queue);

                for (int i = _queue.Count - 1; i >= 0; i--)
                {
                    if (_queue[i].RequestId == reqId)
                    {
                        Command command = _queue[i];
                        command.IsRunning = false;
                        _queue.Remove(command);
                        Trigger();

                        // When the removed command had a pause requested and no remaining entry is
                        // processing, the device becomes paused. Trigger has already run, so
                        // commands it just started count as processing and keep the device from
                        // pausing.
                        if (command.State == ESubState.pauseRequested)
                        {
                            int pending = _queue.Count(c => c.State == ESubState.processing);
                            if (pending == 0)
                                _silaDevice.State = EState.paused;
                        }

                        return;
                    }
                }

                if (_highPriorityCommand != null && _highPriorityCommand.RequestId == reqId)
                {
                    _highPriorityCommand.IsRunning = false;
                    _highPriorityCommand = null;
                }
            }
            finally
            {
                Monitor.Exit(_queue);
            }
        }

        /// <summary>
        /// Usually called while the caller already holds the lock; Monitor is reentrant, so the
        /// nested Enter succeeds on the same thread.
        /// </summary>
        private void Trigger()
        {
            try
            {
                Monitor.Enter(_queue);

                // A waiting high-priority command is started alone and the method returns, so list
                // commands and the device state wait for the next call.
                if (_highPriorityCommand != null && _highPriorityCommand.IsRunning == false)
                {
                    RunCommand(_highPriorityCommand);
                    return;
                }

                // Counts running entries, then starts waiting ones until ParallelCommands are
                // running or none are left.
                int running = 0;
                for (int i = _queue.Count - 1; i >= 0; i--)
                {
                    if (_queue[i].IsRunning)
                        running++;
                }

                for (int i = 0; i < _queue.Count && running < ParallelCommands; i++)
                {
                    if (!_queue[i].IsRunning)
                    {
                        RunCommand(_queue[i]);
                        running++;
                    }
                }

                // The device state is left untouched while paused, handling an error, resetting or
                // not yet initialized. Otherwise it becomes busy if any list entry runs and idle
                // if none does.
                if (_silaDevice.State != EState.paused &&
                    _silaDevice.State != EState.errorHandling &&
                    _silaDevice.State != EState.resetting &&
                    _silaDevice.Initialized)
                {
                    _silaDevice.State = running > 0 ? EState.busy : EState.idle;
                }
            }
            finally
            {
                Monitor.Exit(_queue);
            }
        }

        /// <summary>
        /// Marks the command running before its thread starts, so a later Trigger does not start it
        /// twice. The thread is named "Name-RequestId" and runs the device's DoWork with the
        /// command as argument. It is a background thread, so it does not keep the process alive.
        /// </summary>
        private void RunCommand(Command cmd)
        {
            if (cmd == null)
                return;

            cmd.IsRunning = true;
            cmd.State = ESubState.processing;
            cmd.DataWaiting = 0;

            var thread = new Thread(_silaDevice.DoWork)
                             {
                                 Name = string.Format("{0}-{1}", cmd.Name, cmd.RequestId),
                                 IsBackground = true
                             };
            cmd.Thread = thread;
            thread.Start(cmd);
        }
    }
}
