using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Xml;
using ZalnoTo.lanteTor.TypeManager;
using WcfWebserviceClient;

namespace ZalnoTo.lanteTor
{
	public class SiLADevice
	{
		#region proterties

		private bool _sendAsynchAnswers = true;
		private bool _doWork = true;
		private DateTime _lastStateChange = DateTime.Now;
		private string _deviceId = "n/a";

		private string _lockId = "";

		private string _pmsId = "";
		private string _eventReceiverURI = "128.0.0.0";
		private readonly string _machine = "";
		private readonly string _user = "";
		private readonly Counter _currentCounter = new Counter();
		private ParameterSet _currentParameters = new ParameterSet();
		private ParameterSet _currentConfiguration = new ParameterSet();

		#endregion

		public SiLADevice()
		{
			DeviceIdentification = new SiLADeviceIdentification();
			ErrorHandlingTimeout = new TimeSpan(0);
			_commandQueue = new CommandQueue(this, 1, 0);
			EQLog.LoggingFailed += OnLoggingFailed;
		}

		/// <summary>
		/// Instantiates a new SiLA device
		/// </summary>
		/// <param name="machine">Name of the device</param>
		/// <param name="user">User of the device</param>
		/// <param name="parallelCommands">Number of command that can be executed in parallel</param>
		/// <param name="commandQueueLenght">Maximum number of queued commands (0 = count queued by time)</param>
		public SiLADevice(string machine, string user, int parallelCommands, int commandQueueLenght)
		{
			DeviceIdentification = new SiLADeviceIdentification();
			ErrorHandlingTimeout = new TimeSpan(0);
			_machine = machine;
			_user = user;
			_commandQueue = new CommandQueue(this, parallelCommands, commandQueueLenght);
			EQLog.LoggingFailed += OnLoggingFailed;
		}

		/// <summary>
		/// Destroys the current SiLA device
		/// </summary>
		~SiLADevice()
		{
			EQLog.LoggingFailed -= OnLoggingFailed;
			try
			{
				EQLog.Close();
				if (_commandQueue != null) _commandQueue.Clear(false);
				_commandQueue = null;
			}
			catch (Exception caught)
			{
				Console.WriteLine("~SiLADevice -failed- detail: {0}, {1}", caught.Message, caught.InnerException);
			}
		}

		/// <summary>
		/// Handles the LoggingFailed event of the EQLog control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ZalnoTo.lanteTor.EQLog.LogEventArgs"/> instance containing the event data.</param>
		void OnLoggingFailed(object sender, EQLog.LogEventArgs e)
		{
			SendStatusEvent("Logging is disabled due to writing a log entry has failed (" + e.Message + ")");
		}

		/// <summary>
		/// The timeout needs to be MaximumInteger in order it does not get triggered while awaiting
		/// the response event very long (e.g. because of using simulation mode in the file repeater which sends a file approximately once an hour)
		/// </summary>
		private TimeSpan GetTimeOut { get { return TimeSpan.MaxValue; } }


		#region event handling

		/// <summary>
		/// Represents a SiLA command event args handler.
		/// </summary>
		public class SiLACommandEventArgs : EventArgs
		{
			public CommandState State { get; set; }

			public string CommandName { get; set; }

			public SiLACommandEventArgs()
			{
				CommandName = string.Empty;
				State = CommandState.undefined;
			}

			public SiLACommandEventArgs(string name, CommandState currentState)
			{
				CommandName = name;
				State = currentState;
			}
		}

		/// <summary>
		/// Represents a SiLA command event handler.
		/// </summary>
		public delegate void SiLACommandEventHandler(object sender, SiLACommandEventArgs eva);

		public event SiLACommandEventHandler SiLACommandEvent;

		/// <summary>
		/// Represents a SiLA state change event args handler.
		/// </summary>
		public class SiLAStateChangedEventArgs : EventArgs
		{
			public EState OldState { get; set; }

			public EState NewState { get; set; }

			public SiLAStateChangedEventArgs()
			{
				OldState = EState.startup;
				NewState = EState.startup;
			}

			public SiLAStateChangedEventArgs(EState oldState, EState newState)
			{
				OldState = oldState;
				NewState = newState;
			}
		}

		/// <summary>
		/// Represents a SiLA state change event handler.
		/// </summary>
		public delegate void SiLAStateChangedEventHandler(object sender, SiLAStateChangedEventArgs eva);

		public event SiLAStateChangedEventHandler SiLAStateChangedEvent;

		#endregion

		#region Properties

		public EState State
		{
			get
			{
				return _state;
			}
			set
			{
				if (_state == EState.inError && value != EState.resetting) return;
				if (((_state == EState.initializing) || (_state == EState.standby)) && (value == EState.idle)) Initialized = true;
				else if (((_state == EState.busy) || (_state == EState.idle)) && (value == EState.standby)) Initialized = false;

				EState oldState = _state;
				_state = value;
				_lastStateChange = DateTime.Now;

				if (SiLAStateChangedEvent != null) SiLAStateChangedEvent(this, new SiLAStateChangedEventArgs(oldState, _state));
			}
		}


		public bool Initialized { get; private set; }


		/// <summary>
		/// The last error message.
		/// </summary>
		public string LastErrorMessage { get; private set; }

		public string LockId { get { return _lockId; } set { _lockId = value; } }

		public bool IsLocked { get { return (!string.IsNullOrEmpty(_lockId)); } }

		/// <summary>
		/// Id of an optional PMS (LIS) instance that controls the device.
		/// </summary>
		public string PMSId { get { return _pmsId; } set { _pmsId = value; } }

		/// <summary>
		/// Device-ID that uniquely identifies the current device instance.
		/// </summary>
		public string DeviceId { get { return _deviceId; } set { _deviceId = value; } }

		/// <summary>
		/// Endpoint of the SiLA event receiver.
		/// </summary>
		public string EventReceiverURI { get { return _eventReceiverURI; } set { _eventReceiverURI = value; } }

		/// <summary>
		/// Represents the error handling timeout. Every state transition will be timed-out afterwards.
		/// </summary>
		public TimeSpan ErrorHandlingTimeout { private get; set; }

		private EState _state;
		private CommandQueue _commandQueue;
		private bool _disposing;

		/// <summary>
		/// Represents the thread abort timeout. This is the period to wait before the receive event and threads are aborted after an emergency stop is executed.
		/// </summary>
		public static TimeSpan ThreadAbortTimeout { private get; set; }

		private bool _suppressRunnerEvents;

		/// <summary>
		/// Gets or sets a value indicating whether the runner events (e.g. writing logs) should be suppressed.
		/// </summary>
		/// <value><c>true</c> if suppress runner events;
		/// otherwise, <c>false</c>.</value>
		public bool SuppressRunnerEvents
		{
			private get { return _suppressRunnerEvents; }
			set { _suppressRunnerEvents = value; EQLog.SuppressLogEvent = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [simulation mode].
		/// </summary>
		/// <value><c>true</c> if [simulation mode]; otherwise, <c>false</c>.</value>
		public bool SimulationMode { get; set; }

		/// <summary>
		/// Device class information to identify device class.
		/// </summary>
		public SiLADeviceIdentification DeviceIdentification { get; set; }

		public CommandQueue Commands { get { return _commandQueue; } }

		public ParameterSet CurrentParameters { get { return _currentParameters; } set { _currentParameters = value; } }


		/// <summary>
		/// Defines whether the device needs a dedicated configuration parameter set class
		/// </summary>
		public bool AllowsUserDefinedConfigurationParameters { get; set; }

		/// <summary>
		/// Defines whether the device needs a dedicated device parameter set class
		/// </summary>
		public bool AllowsUserDefinedDeviceParameters { get; set; }

		public ParameterSet CurrentConfiguration { get { return _currentConfiguration; } set { _currentConfiguration = value; } }

		/// <summary>
		/// Optional name of the machine (used for logs).
		/// </summary>
		public string Machine
		{
			get { return _machine; }
		}

		/// <summary>
		/// Optional name of the user (user of SiLA-Device)
		/// </summary>
		public string User
		{
			get { return _user; }
		}

		/// <summary>
		/// Returns the current command processing counter bank.
		/// </summary>
		public Counter CurrentCounter
		{
			get { return _currentCounter; }
		}

		#endregion Properties

		#region methods

		/// <summary>
		/// checks the validation of the request id
		/// </summary>
		/// <param name="reqId"></param>
		/// <returns></returns>
		public static bool CheckRequestId(int reqId)
		{
			return (reqId > 0);
		}

		public void InitializeLog(string sFilePath)
		{
			EQLog.Initialize(sFilePath);
		}

		/// <summary>
		/// dummy function (called by derived block "SimulateLongTermAction") to for simulating long running commands
		/// </summary>
		public void SimulateAction(TimeSpan delayTime)
		{
			var step = new TimeSpan(0, 0, 0, 0, 100);
			var elapsed = new TimeSpan(0);
			while (_doWork && !_disposing && delayTime > elapsed)
			{
				Thread.Sleep(step);
				elapsed += step;
			}
		}

		/// <summary>
		/// Does the work for a command using the provided ProcessingRoutine with which the command queue was initialized
		/// </summary>
		/// <param name="oCommand"></param>
		public void DoWork(object oCommand)
		{
			var requestId = -1;
			CommandQueue.Command command;
			WcfWebServiceClient<ISiLAEventReceiver> eventReceiver;

			Action<CustomBinding, HttpTransportBindingElement, System.ServiceModel.EndpointAddress, System.ServiceModel.ChannelFactory> customReceiveTimeout = null;     //To create a closure 

			try
			{
				_doWork = true;
				_sendAsynchAnswers = true;
				if (oCommand == null)
				{
					throw new ArgumentNullException("oCommand");
				}
				if (!(oCommand is CommandQueue.Command))
				{
					throw new ArgumentException("Parameter is not of type \"CommandQueue.Command\"");
				}
				command = (oCommand as CommandQueue.Command);
				command.StartTime = DateTime.Now;
				requestId = command.RequestId;
				EQLog.Write(DeviceId, "asynchronous command started" + GetCmdLogStringWithEstDur(command));
				UpdateProcessingCounter(true);
				DoCommandEvent(command.Name, CommandState.processing);

				string endpointAddress = EventReceiverURI;

				if (customReceiveTimeout == null)
					customReceiveTimeout = (binding, transport, address, channel) => { binding.ReceiveTimeout = GetTimeOut; binding.SendTimeout = GetTimeOut; };

				eventReceiver = new WcfWebServiceClient<ISiLAEventReceiver>(endpointAddress, customReceiveTimeout);

				if (command.ProcessingRoutine == null)
				{
					EQLog.Write(DeviceId, "No processing routine found for command. Command ignored." + GetCmdLogString(command));
					UpdateProcessingCounter(false);
					DoCommandEvent(command.Name, CommandState.ignored);
				}
				else
				{
					command.HasError = false;
					while (_doWork && !_disposing && command.IsRunning)
					{
						try
						{
							TimeSpan estimatedDuration = default(TimeSpan);
							try
							{
								EQLog.Write(DeviceId, "asynchronous command action started" + GetCmdLogStringWithEstDur(command));
								estimatedDuration = command.ProcessingRoutine(command);
								EQLog.Write(DeviceId, "asynchronous command action finished" + GetCmdLogStringWithEstDur(command));
							}
							catch (ThreadAbortException)
							{
								if (command.Name == "Abort")
								{
									Thread.ResetAbort();
								}
								else
								{
									if (_sendAsynchAnswers)
									{
										var abortResponse = new SiLAReturnValue(ReturnCode.CommandAborted, DeviceIdentification.SiLADeviceClass, ReturnCode.CommandAbortedMsg, DateTime.Now - command.StartTime);
										eventReceiver.Channel.ResponseEvent(requestId, abortResponse, command.ResponseData);
										EQLog.Write(DeviceId, "asynchronous command sent response" + GetCmdLogString(command) + GetResponseLogString(abortResponse));
									}
									return;
								}
							}
							catch (Exception processingException)
							{
								command.HasError = true;
								command.CurrentSiLAReturnValue = new SiLAReturnValue(ReturnCode.CmdProcessingException, DeviceIdentification.SiLADeviceClass, ReturnCode.CmdProcessingExceptionMsg(GetExceptionLogString(processingException)), DateTime.Now - command.StartTime);
							}

							if (!command.HasError)
							{
								if (State == EState.errorHandling) State = EState.busy;
								UpdateProcessingCounter(false);
								DoCommandEvent(command.Name, CommandState.finished);
								if (_sendAsynchAnswers)
								{
									var response = new SiLAReturnValue(ReturnCode.AsyncCmdFinished, DeviceIdentification.SiLADeviceClass, command.ResponseMessage, estimatedDuration);
									EQLog.Write(DeviceId, "asynchronous command sent response" + GetCmdLogString(command) + GetResponseLogString(response));
									Commands.RemoveByRequestId(requestId);
									try
									{
										var rvres = eventReceiver.Channel.ResponseEvent(requestId, response, command.ResponseData);
										if (rvres.returnCode != ReturnCode.Success)
										{
											EQLog.Write(DeviceId, "response event has been answered with an error" + GetCmdLogString(command) + GetResponseLogString(rvres));
											SetErrorState("response event returned error");
										}
									}
									catch (Exception caught)
									{
										if (caught.Message.IndexOf("text/xml", StringComparison.InvariantCulture) < 0)
										{
											EQLog.Write(DeviceId,
												string.Format("Exception occurred on response event: '{0}' {1}", caught.Message,
													caught.InnerException == null ? string.Empty : caught.InnerException.Message));

											throw;
										}
										//	Exception contains text/xml which is error message from answer interpreting error on sending end, because of some Microsoft any-state bindings
										//	We can just ignore this in this environment because we do not need any-state bindings except from the emergency stop.
									}
								}
							}
							else if (string.IsNullOrEmpty(command.ContinuationTask))
							{
								if (_sendAsynchAnswers)
								{
									LastErrorMessage = "not recoverable error " + command.CurrentSiLAReturnValue.returnCode + ": " + command.CurrentSiLAReturnValue.message;
									_doWork = false;
									UpdateProcessingCounter(false);
									EQLog.Write(DeviceId, "asynchronous command sent response with error" + GetCmdLogString(command) + GetResponseLogString(command.CurrentSiLAReturnValue));
									if (State == EState.initializing) State = EState.standby;
									Commands.RemoveByRequestId(requestId);
									var rvres = eventReceiver.Channel.ResponseEvent(command.RequestId, command.CurrentSiLAReturnValue, command.ResponseData);
									if (rvres.returnCode != ReturnCode.Success)
									{
										EQLog.Write(DeviceId, "response event has been answered with an error" + GetCmdLogString(command) + GetResponseLogString(rvres));
										SetErrorState("response event returned error");
									}
								}
							}
							else if (_sendAsynchAnswers)
							{
								State = EState.errorHandling;
								EQLog.Write(DeviceId, "asynchronous command sent error event" + GetCmdLogString(command) + GetResponseLogString(command.CurrentSiLAReturnValue));
								var continuationTask = command.ContinuationTask;
								//start timer and send error event
								try
								{
									if (ErrorHandlingTimeout > new TimeSpan(0)) command.StartErrorHandlingTimeoutTimer(ErrorHandlingTimeoutCallback, ErrorHandlingTimeout);
									var rvres = eventReceiver.Channel.ErrorEvent(requestId, command.CurrentSiLAReturnValue, ref continuationTask);
									command.StopErrorHandlingTimeoutTimer();
									//if error event has been answered with an error
									if (rvres.returnCode != ReturnCode.Success)
									{
										EQLog.Write(DeviceId, "error event has been answered with an error" + GetCmdLogString(command) + GetResponseLogString(rvres));
										SetErrorState("error event returned error");
										break;
									}
									command.ContinuationTask = continuationTask;
								}
								catch (Exception caught)
								{
									command.StopErrorHandlingTimeoutTimer();
									SetErrorState(caught is TimeoutException ? "error event timeout expired" : "error event failed: " + caught.Message);
									throw;
								}

								// error event has been answered in time
								ZalnoTo.SiLA.ContinuationTask task = ZalnoTo.SiLA.ContinuationTask.FromXml(continuationTask);
								if ((task == null) || (task.SelectedTask == null) || string.IsNullOrEmpty(task.SelectedTask.TaskType))
								{
									EQLog.Write(DeviceId, "error event has been answered with an invalid continuation task" + GetCmdLogString(command) + "\tSelectedTask element is missing");
									SetErrorState("Invalid continuation task (SelectedTask element is missing)");
								}
								else
								{
									EQLog.Write(DeviceId, "error event has been answered" + GetCmdLogString(command) + string.Format("\tcontinuation task:\t{0}", task.SelectedTask.TaskType));
								}
							}
						}
						catch (ApplicationException aex)
						{
							var response = new SiLAReturnValue(ReturnCode.InternalError, DeviceIdentification.SiLADeviceClass, command.Name + " failed. Details: " + aex.Message, DateTime.Now - command.StartTime);
							eventReceiver.Channel.ResponseEvent(command.RequestId, response, command.ResponseData);
							break;
						}
					}
				}
			}
			catch (Exception caught)
			{
				var cmd = (oCommand as CommandQueue.Command);
				EQLog.Write(DeviceId, string.Format("asynchronous command internal exception\t'{0}\trequest-id:\t{1}\texception:\t'{2}'", (cmd != null ? cmd.Name : "~?~"), (cmd != null ? cmd.RequestId : -1), caught.Message));
			}
			finally
			{
				Commands.RemoveByRequestId(requestId);
			}
		}

		void ErrorHandlingTimeoutCallback(object state)
		{
			var command = state as CommandQueue.Command;
			if (command == null) return;
			EQLog.Write(DeviceId, "error handling timeout expired" + GetCmdLogString(command));
			try
			{
				Monitor.Enter(this);
				_commandQueue.RemovedQueuedCommands();
				SetErrorState("error handling timeout expired");
				command.StopErrorHandlingTimeoutTimer();
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		private void SetErrorState(string errorMessage)
		{
			LastErrorMessage = errorMessage;
			State = EState.inError;
			_doWork = false;
			UpdateProcessingCounter(false);
			SendStatusEvent(ReturnCode.DeviceInErrorMsg(errorMessage), ReturnCode.DeviceInError);
		}


		private void DoCommandEvent(string commandName, CommandState state)
		{
			if ((SiLACommandEvent != null) && (!SuppressRunnerEvents)) SiLACommandEvent(this, new SiLACommandEventArgs(commandName, state));
		}

		#region send events
		public void SendStatusEvent(string message)
		{
			SendStatusEvent(message, ReturnCode.Success, EventReceiverURI);
		}

		public void SendStatusEvent(string message, int returnCode)
		{
			SendStatusEvent(message, returnCode, EventReceiverURI);
		}

		public void SendStatusEvent(string message, int returnCode, string eventReceiverURI)
		{
			var eventDescription = new ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent
				{
					DeviceId = DeviceId,
					DeviceURI = eventReceiverURI,
					DeviceState = ConvertDeviceState(State),
					StateChangeTime = _lastStateChange,
					StatusMessage = message
				};
			SendStatusEvent(eventDescription, returnCode, eventReceiverURI);
		}

		public void SendStatusEvent(ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent eventDescription)
		{
			SendStatusEvent(eventDescription, ReturnCode.Success, EventReceiverURI);
		}

		public void SendStatusEvent(ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent eventDescription, int returnCode)
		{
			SendStatusEvent(eventDescription, returnCode, EventReceiverURI);
		}

		public void SendStatusEvent(ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent eventDescription, int returnCode, string eventReceiverURI)
		{
			string secondaryError;
			string serializedEventDescription = ZalnoTo.SiLA.SilaTypeFactory.SerializeObject(eventDescription, out secondaryError);

			if (!string.IsNullOrEmpty(secondaryError)) throw new ApplicationException("Error in Serialization of eventDescription: " + secondaryError);

			EQLog.Write(DeviceId, string.Format("device sent status event\tDeviceState:\t{0}\tStateChangeTime:\t{1}\tStatusMessage:\t{2}", eventDescription.DeviceState, eventDescription.StateChangeTime, eventDescription.StatusMessage));

			var eventReceiver = new WcfWebServiceClient<ISiLAEventReceiver>(eventReceiverURI,
																		  (binding, transport, address, channel) => { binding.ReceiveTimeout = GetTimeOut; binding.SendTimeout = GetTimeOut; }
				);

			var result = eventReceiver.Channel.StatusEvent(DeviceId,
				new SiLAReturnValue(returnCode, DeviceIdentification.SiLADeviceClass, eventDescription.StatusMessage, new TimeSpan(0)), serializedEventDescription);


			if (result.returnCode != ReturnCode.Success)
			{
				LastErrorMessage = "status event returned error";
				EQLog.Write(DeviceId, "status event has been answered with an error" + GetResponseLogString(result));
			}
		}

		public void SendDataEvent(string eventReceiverURI, int requestID, string data, bool errorState = true)
		{
			EQLog.Write(DeviceId, string.Format("device sent data event\trequest ID:\t{0}", requestID));

			try
			{
				var eventReceiver = new WcfWebServiceClient<ISiLAEventReceiver>(eventReceiverURI, (binding, transport, address, channel) => { binding.ReceiveTimeout = GetTimeOut; binding.SendTimeout = GetTimeOut; });
				var result = eventReceiver.Channel.DataEvent(requestID, data);
				if (result.returnCode != ReturnCode.Success)
				{
					if (errorState) State = EState.inError;
					LastErrorMessage = "data event returned error";
					EQLog.Write(DeviceId, "request-id:\t" + requestID, "data event has been answered with an error" + GetResponseLogString(result));
				}
			}
			catch (System.ServiceModel.EndpointNotFoundException) //this could happen when the recipient on the other side is "gone", e.g. PMS application gone away
			{
				EQLog.Write(DeviceId, "request-id:\t" + requestID, "data event could not be sent because no web service endpoint had been found on URI " + eventReceiverURI);
			}
		}
		#endregion

		private void UpdateProcessingCounter(bool commandStarted)
		{
			lock (_currentCounter)
			{
				if (commandStarted)
					_currentCounter.CommandsProcessing++;
				else
				{
					_currentCounter.CommandsProcessing--;
					_currentCounter.CommandsProcessed++;
				}
			}
		}

		private static ZalnoTo.SiLA.InterfaceVersion1_3.Status ConvertDeviceState(EState state)
		{
			switch (state)
			{
				case EState.startup:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.startup;
				case EState.standby:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.standby;
				case EState.initializing:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.initializing;
				case EState.idle:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.idle;
				case EState.busy:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.busy;
				case EState.paused:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.paused;
				case EState.errorHandling:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.errorHandling;
				case EState.inError:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.inError;
				case EState.resetting:
					return ZalnoTo.SiLA.InterfaceVersion1_3.Status.resetting;
				default:
					throw new ApplicationException("unknown device state: " + state);
			}
		}

		/// <summary>
		/// Gets a command log string for the given command "{command-name}[{request-ID}]"
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		public string GetCmdLogString(CommandQueue.Command cmd)
		{
			return string.Format("\t'{0}'\trequest-id:\t{1}", cmd.Name, cmd.RequestId);
		}

		/// <summary>
		/// Gets a command log string for the given command "{command-name}[{request-ID}]"
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		public string GetCmdLogStringWithEstDur(CommandQueue.Command cmd)
		{
			return GetCmdLogString(cmd) + string.Format("\test. duration:\t{0}", cmd.EstimatedDuration);
		}

		public static string GetResponseLogString(SiLAReturnValue response)
		{
			return string.Format("\treturn code:\t{0}\tduration:\t{1}\tmessage:\t'{2}'", response.returnCode, response.duration, (response.message == null ? "-" : response.message.Replace("\n", "")));
		}

		private static string GetExceptionLogString(Exception exception)
		{
			string ret = exception.Message;
			while (exception.InnerException != null)
			{
				ret += " : " + exception.InnerException.Message;
				exception = exception.InnerException;
			}
			return ret;
		}

		/// <summary>
		/// stops the working threads with the next convenient opportunity
		/// </summary>
		public void StopExecutingCommands()
		{
			_doWork = false;
		}

		/// <summary>
		/// stops the sending of the asynchronous answers
		/// </summary>
		public void StopAsyncAnswers()
		{
			_sendAsynchAnswers = false;
		}

		/// <summary>
		/// aborts all commands in the list and empties it
		/// </summary>
		public void EmptyCommandList(bool forceAbort)
		{
			lock (_commandQueue)
			{
				_commandQueue.RemovedQueuedCommands();
				foreach (CommandQueue.Command cmd in _commandQueue.GetRunningCommands())
				{
					cmd.StopErrorHandlingTimeoutTimer();
					cmd.ThreadAbortRequested = true;
				}
				if (!forceAbort)
				{
					var started = DateTime.Now;
					while ((_commandQueue.GetRunningCommands().Count > 0) && ((DateTime.Now - started) < ThreadAbortTimeout))
					{
						Thread.Sleep(200);
					}
				}
				foreach (CommandQueue.Command cmd in _commandQueue.GetRunningCommands())
				{
					cmd.Thread.Abort();
					cmd.Thread.Join(1000);
					if (!cmd.Thread.IsAlive)
						DoCommandEvent(cmd.Name, CommandState.finished);
					UpdateProcessingCounter(false);
				}
				_commandQueue.Clear(true);
			}
		}

		public void Dispose()
		{
			_disposing = true;
			EQLog.LoggingFailed -= OnLoggingFailed;
		}

		public void AddCommand(int requestId, string commandName, string calledEndpoint, bool highPriority, TimeSpan estimatedDuration, string responseMessage, CommandQueue.Command.CommandProcessingRoutine processingRoutine, CommandQueue.ParameterList parameters)
		{
			var command = new CommandQueue.Command
				{
					RequestId = requestId,
					CalledEndpoint = calledEndpoint,
					Name = commandName,
					EstimatedDuration = estimatedDuration,
					ResponseMessage = responseMessage,
					ProcessingRoutine = processingRoutine,
					Parameters = parameters
				};
			EQLog.Write(DeviceId, "add new command to queue" + GetCmdLogStringWithEstDur(command));
			if (highPriority)
				Commands.AddHighPriorityCommand(command);
			else
				Commands.Add(command);
		}

		/// <summary>
		/// Serializes the current device members to xml.
		/// </summary>
		/// <returns>xml string of the device members state</returns>
		public string ToXml()
		{
			string result = "";
			result += string.Format("<DeviceClass>{0}</DeviceClass>", DeviceIdentification.SiLADeviceClass);
			result += string.Format("<DeviceId>{0}</DeviceId>", DeviceId);
			result += string.Format("<LockId>{0}</LockId>", LockId);
			result += string.Format("<PMSID>{0}</PMSID>", _pmsId);
			result += string.Format("<State>{0}</State>", State);
			result += string.Format("<User>{0}</User>", _user);
			return result;
		}

		/// <summary>
		/// Represents a counter of the device class.
		/// </summary>
		public class Counter
		{
			/// <summary>
			/// Returns or sets the number of commands currently pending.
			/// </summary>
			public int CommandsProcessing { get; set; }

			/// <summary>
			/// Returns or sets the number of processed commands.
			/// </summary>
			public int CommandsProcessed { get; set; }

			/// <summary>
			/// Instantiates a new counter.
			/// </summary>
			public Counter()
			{
				CommandsProcessing = 0;
				CommandsProcessed = 0;
			}
		}

		public class Parameter
		{
			public object ParameterValue { get; set; }
			public string ParameterValueAsXmlString { get { return ParameterValue is bool ? XmlConvert.ToString((bool)ParameterValue) : ParameterValue.ToString(); } }

			public string ParameterType { get; set; }
			public Parameter(string paramType, object paramValue)
			{
				ParameterType = paramType;
				ParameterValue = paramValue;
			}
		}


		public class ParameterSet : Dictionary<string, Parameter>
		{
			public override string ToString()
			{
				StringBuilder result = new StringBuilder();
				result.AppendLine("  <ParameterSet>");
				foreach (KeyValuePair<string, Parameter> kvp in this)
				{
					result.AppendLine(string.Format("    <Parameter parameterType=\"{0}\" name=\"{1}\">", kvp.Value.ParameterType, kvp.Key));
					result.AppendLine(string.Format("      <{0}>{1}</{0}>", kvp.Value.ParameterType, System.Security.SecurityElement.Escape(kvp.Value.ParameterValueAsXmlString)));
					result.AppendLine("    </Parameter>");
				}
				result.AppendLine("  </ParameterSet>");
				return result.ToString();
			}

			public string Serialize()
			{
				var result = new StringBuilder();
				result.AppendLine("<ResponseData xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"ResponseType.xsd\">");
				result.Append(this);
				result.AppendLine("</ResponseData>");
				return result.ToString();
			}

			public void Deserialize(string input)
			{
				Clear();
				var encodedText = Encoding.GetEncoding("utf-8").GetBytes(input);
				var stream = new System.IO.MemoryStream(encodedText);
				var xmlReader = XmlReader.Create(stream);
				xmlReader.ReadStartElement("ParameterSet");
				while (!xmlReader.EOF)
				{
					while ((xmlReader.NodeType == XmlNodeType.Whitespace)
						   || (xmlReader.NodeType == XmlNodeType.EndElement)
						   || (xmlReader.NodeType == XmlNodeType.Comment)) xmlReader.Read();

					if (xmlReader.Name == "Parameter")
					{
						int numberOfAttributes = xmlReader.AttributeCount;
						if (numberOfAttributes != 2)
							throw new ApplicationException("Error while converting parameter set from xml. Missing attribute(s)");

						xmlReader.MoveToAttribute("parameterType");
						string parameterType = xmlReader.Value;
						xmlReader.MoveToAttribute("name");
						string name = xmlReader.Value;
						xmlReader.Read();
						while ((xmlReader.NodeType == XmlNodeType.Whitespace)
							   || (xmlReader.NodeType == XmlNodeType.Comment)) xmlReader.Read();
						Type type = SiLATypeMap.GetType(parameterType);
						if (type == null)
						{
							throw new ApplicationException("Error while converting parameter set from xml. Invalid parameter type '" + parameterType + "'.");
						}
						var value = xmlReader.ReadElementContentAs(type, null, parameterType, "");
						var parameter = new Parameter(parameterType, value);
						Add(name, parameter);
					}
					else
						xmlReader.Skip();
				}
			}
		}

		public class EQAttribute : Attribute
		{
			public string Name { get; set; }
			public EQAttribute(string name)
			{
				Name = name;
			}
		}


		public enum CommandState
		{
			undefined = 0,

			received = 1,

			processing = 2,

			finished = 3,

			ignored = 4,
		}
		#endregion
	}
}
