/*
 * Declares the common command set of a SiLA device as a WCF service contract. Each operation is
 * bound to a fixed SOAP Action and ReplyAction, and each carries an XML command description giving
 * its summary, parameter ranges and estimated duration. Every command takes a requestId and
 * returns a SiLAReturnValue, and every one except GetStatus also takes a lockId. Extra results
 * come back through out parameters. The descriptions set an order of use: a consumer locks the
 * device with LockDevice, sends later commands with that same lockId, and releases it with
 * UnlockDevice.
 */
using System;

namespace ZalnoTo.lanteTor {
using System.ServiceModel;

#region ISiLAServiceBase interface declaration

/// <summary>
/// ServiceContract puts this interface in the same SiLA namespace as the other contracts in this
/// namespace, so their messages share one XML namespace. ISiLAServiceSwapper inherits this
/// interface, so these operations also appear on that contract.
/// </summary>
[ServiceContract(Namespace = "http://sila-standard.org")]
public interface ISiLAServiceBase
{
  /// <summary>
  /// Abort takes only the call id and the lock id. Its description says it stops every running and
  /// pending asynchronous command, and its standard response has zero parameter sets. The requestId
  /// range of 1 to 2147483647 (Int32.MaxValue) appears only in the description text, so the
  /// signature accepts zero or negative ids and any check falls to the implementation.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/Abort",
    ReplyAction="http://sila-standard.org/AbortResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command aborts all running and pending asynchronous commands of the device.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">   <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue Abort
    (
    Int32 requestId,
    string lockId
    );

  /// <summary>
  /// Delay receives both durations as strings in ISO 8601 notation rather than as TimeSpan, so
  /// parsing is left to the implementation. Per its description, a delayTime of "PT5S" makes the
  /// call wait 5 seconds, and a createErrorTime of "PT2S" asks for an error 2 seconds after start.
  /// The default "PT0S" for createErrorTime means no error. Setting waitOnSimulation to true keeps
  /// the wait even in simulation mode. continuationTask is an XML string that describes that error
  /// and how it may be continued.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/Delay",
    ReplyAction="http://sila-standard.org/DelayResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command returns after the specified value. If desired it creates after the specified time an error.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the Service Consumer which has locked the device.</Parameter><Parameter name=\"delayTime\" xsi:type=\"Duration\" defaultValue=\"PT0S\">This parameter represent the duration the command has to wait. Notation is ISO 8601, e.g. PT5S means 5 seconds.</Parameter><Parameter name=\"waitOnSimulation\" defaultValue=\"false\">If this parameter is set to true, the device waits also in simulation mode till the delay time has been elapsed.</Parameter><Parameter name=\"createErrorTime\" xsi:type=\"Duration\" defaultValue=\"PT0S\">The duration after command start the command has to create an error. Notation is ISO 8601. If it is \"PT0S\" no error has to be created.</Parameter><Parameter name=\"continuationTask\">An XML string that describes the error and its continuation possibilities.</Parameter></SiLACommandDescription>")]
  SiLAReturnValue Delay
    (
    Int32 requestId,
    string lockId,
    string delayTime,
    bool waitOnSimulation,
    string createErrorTime,
    string continuationTask
    );

  /// <summary>
  /// DoContinue resumes commands or processes that were paused, so it is the counterpart of Pause
  /// below. Like Pause, it returns an empty standard response.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/DoContinue",
    ReplyAction="http://sila-standard.org/DoContinueResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command enables continuation of paused commands, processes.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">   <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue DoContinue
    (
    Int32 requestId,
    string lockId
    );

  /// <summary>
  /// GetDeviceIdentification returns its payload through the out parameter, which WCF serializes
  /// into the reply message alongside the SiLAReturnValue. The description calls
  /// SiLADeviceIdentification a SOAP complex type, so the shape of that type defines this part of
  /// the reply.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/GetDeviceIdentification",
    ReplyAction="http://sila-standard.org/GetDeviceIdentificationResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"  isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command reports on details of the device.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Parameter name=\"deviceDescription\">The Device Identification. It is a SOAP complex type.</Parameter></SiLACommandDescription>")]
  SiLAReturnValue GetDeviceIdentification
    (
    Int32 requestId,
    string lockId,
    out SiLADeviceIdentification deviceDescription
    );

  /// <summary>
  /// GetStatus is the only command here without a lockId, so the signature lets a consumer poll it
  /// whether or not it holds the lock. All its results come back as out parameters in the reply:
  /// the device id, an EState, an array of CommandDescription entries for sub states, whether the
  /// device is locked, the PMSId of the lock holder, and the time of reporting.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/GetStatus",
    ReplyAction="http://sila-standard.org/GetStatusResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command reports the status of the device.</Summary> <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"deviceId\">The identification the device returns to identify itself at the PMS.</Parameter><Parameter name=\"state\">Status of the device.</Parameter><Parameter name=\"subStates\">Sub state of the above state.</Parameter><Parameter name=\"locked\">Lock state of the device.</Parameter><Parameter name=\"PMSId\">Identification of the PMS that locked the device.</Parameter><Parameter name=\"currentTime\">Time of reporting status information.</Parameter></SiLACommandDescription>")]
  SiLAReturnValue GetStatus
    (
    Int32 requestId,
    out string deviceId,
    out EState state,
    out CommandDescription[] subStates,
    out bool locked,
    out string PMSId,
    out DateTime currentTime
    );

  /// <summary>
  /// Initialize is the only command in this contract whose description estimates a non-zero
  /// duration, PT3S (3 seconds); every other command here states PT0S.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/Initialize",
    ReplyAction="http://sila-standard.org/InitializeResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT3S\"><Summary>This command initializes the device.</Summary> <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">  <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue Initialize
    (
    Int32 requestId,
    string lockId
    );

  /// <summary>
  /// LockDevice hands the consumer's lockId to the device, and per its description the device then
  /// accepts further commands only when they carry that same lockId. lockTimeout is an ISO 8601
  /// duration string: if it is omitted, no timeout is set; otherwise the device unlocks itself
  /// after that long without receiving a command. eventReceiverURI tells the device where the
  /// consumer receives events. PMSId identifies the locker, and GetStatus reports it back.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/LockDevice",
    ReplyAction="http://sila-standard.org/LockDeviceResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command locks the device for exclusive use.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter hands over the lock identification of the PMS to the device. The device will only accept further commands, if they use the same lockId.</Parameter><Parameter name=\"lockTimeout\" xsi:type=\"Duration\">If this parameter is omitted, no timeout will be set. Otherwise the device will unlock itself if it does not receive any commands within the timeout period.</Parameter><Parameter name=\"eventReceiverURI\">Service URI of the Service Consumers event Receiver.</Parameter><Parameter name=\"PMSId\">Id of the PMS in order to identify the PMS that locked a device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">  <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue LockDevice
    (
    Int32 requestId,
    string lockId,
    string lockTimeout,
    string eventReceiverURI,
    string PMSId
    );

  /// <summary>
  /// Pause halts the running process so that a user can intervene, and DoContinue resumes it. Both
  /// take the lockId that LockDevice established.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/Pause",
    ReplyAction="http://sila-standard.org/PauseResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command pauses the process/workflow in order to enable user intervention.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">  <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue Pause
    (
    Int32 requestId,
    string lockId
    );

  /// <summary>
  /// Per its description, Reset may be sent from any state. In one call it supplies the deviceId
  /// the device reports to identify itself, the event receiver, the PMSId, and whether to run in
  /// simulation mode. It also sets errorHandlingTimeout, an ISO 8601 duration after which an
  /// error-handling state becomes an error state.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/Reset",
    ReplyAction="http://sila-standard.org/ResetResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command is used to reset the Service Provider at any time from any state.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Parameter name=\"deviceId\">The identification the device returns to identify itself at the PMS.</Parameter><Parameter name=\"eventReceiverURI\">Connection information of the Service Consumers event Receiver.</Parameter><Parameter name=\"PMSId\">Id of the PMS in order to identify the PMS that locked a device.</Parameter><Parameter name=\"errorHandlingTimeout\" xsi:type=\"Duration\">Timeout until an error handling state is changed into an error state.</Parameter><Parameter name=\"simulationMode\">Selects simulation mode.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">  <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue Reset
    (
    Int32 requestId,
    string lockId,
    string deviceId,
    string eventReceiverURI,
    string PMSId,
    string errorHandlingTimeout,
    bool simulationMode
    );

  /// <summary>
  /// UnlockDevice releases the lock set by LockDevice; the lockId passed here is the one given to
  /// LockDevice.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/UnlockDevice",
    ReplyAction="http://sila-standard.org/UnlockDeviceResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command unlocks the device.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">  <Description>Empty response</Description></Response></SiLACommandDescription>")]
  SiLAReturnValue UnlockDevice
    (
    Int32 requestId,
    string lockId
    );
}

#endregion
}
