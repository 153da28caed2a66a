/*
 * Declares the service contract an event receiver implements to get data, error, response and
 * status events from a device. It also declares the device states and command sub-states that are
 * exchanged with it as data contracts.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace ZalnoTo.lanteTor
{
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAEventReceiver
    {

        [OperationContract(Action = "http://sila-standard.org/DataEvent")]
        SiLAReturnValue DataEvent(int requestId, string dataValue);

        /// <summary>
        /// The receiver may change continuationTask, and the changed value travels back to the
        /// device with the reply.
        /// </summary>
        [OperationContract(Action = "http://sila-standard.org/ErrorEvent")]
        SiLAReturnValue ErrorEvent(int requestId, SiLAReturnValue returnValue, ref string continuationTask);

        [OperationContract(Action = "http://sila-standard.org/ResponseEvent")]
        SiLAReturnValue ResponseEvent(int requestId, SiLAReturnValue returnValue, string responseData);

        [OperationContract(Action = "http://sila-standard.org/StatusEvent")]
        SiLAReturnValue StatusEvent(string deviceId, SiLAReturnValue returnValue, string eventDescription);


    }

    /// <summary>
    /// CommandQueue.Trigger switches the device between idle and busy only outside paused,
    /// errorHandling and resetting.
    /// </summary>
    [DataContract(Name = "State", Namespace = "http://sila-standard.org")]
    public enum EState
    {
        [EnumMember] startup = 0,
        [EnumMember] standby = 1,
        [EnumMember] initializing = 2,
        [EnumMember] idle = 3,
        [EnumMember] busy = 4,
        [EnumMember] paused = 5,
        [EnumMember] errorHandling = 6,
        [EnumMember] inError = 7,
        [EnumMember] resetting = 8
    }
    /// <summary>
    /// CommandQueue.RunCommand sets processing, and RemoveByRequestId checks pauseRequested to
    /// decide whether the device pauses.
    /// </summary>
    [DataContract(Name = "SubState", Namespace = "http://sila-standard.org")]
    public enum ESubState
    {
        [EnumMember] None = 0,
        [EnumMember] asynchPaused = 1,
        [EnumMember] dataWaiting = 2,
        [EnumMember] pauseRequested = 3,
        [EnumMember] processing = 4,
        [EnumMember] responseWaiting = 5
    };
 }
