/*
 * Defines the numeric return codes a device reports and their message texts, some fixed and some
 * built from a caller's value with String.Format.
 */
using System;

namespace ZalnoTo.lanteTor
{
    public class ReturnCode
    {
        /// <summary>
        /// Codes 1 to 13 report call outcomes and request checks. Codes from 100 up report failures
        /// in command processing, configuration, parameters, the error state and aborts, and -1
        /// marks an internal error.
        /// </summary>
        public static int InternalError = -1;
        public static int Success = 1;
        public static int AsyncCmdAccpeted = 2;
        public static int AsyncCmdFinished = 3;
        public static int Busy = 4;
        public static int InvalidLockId = 5;
        public static int InvalidReqId = 6;
        public static int InvalidDeviceId = 7;
        public static int InvalidCertificat = 8;
        public static int CmdNotAllowed = 9;
        public static int InvalidData2Send = 10;
        public static int InvalidCmdParam = 11;
        public static int FinishedWithWarning = 12;
        public static int ErrorInCmdQueue = 13;
        public static int CmdProcessingException = 100;
        public static int InvalidConfiguration = 101;
        public static int InvalidParameterSet = 102;
        public static int DeviceInError = 103;
        public static int CommandAborted = 104; // cmd with requestId is Aborted due to an Abort command

        public static string SuccessMsg = "Success";

        /// <summary>
        /// Example: AsyncCmdAcceptedMsg("Reset") returns "Asynchronous command 'Reset' accepted".
        /// </summary>
        public static string AsyncCmdAcceptedMsg(string cmd)
        {
            return String.Format("Asynchronous command '{0}' accepted", cmd);
        }

        public static string AsyncCmdFinishedMsg = "Asynchronous command has finished";
        public static string BusyMsg = "Device is busy due to other command execution";

        public static string IvalidLockIdMsg(string pmsId)
        {
            return String.Format("Device is locked by another PMS ({0})", pmsId);
        }

        public static string InvalidReqIdMsg(string reqId)
        {
            return String.Format("Invalid request id '{0}'", reqId);
        }

        public static string InvalidDeviceIdMsg(string deviceId)
        {
            return String.Format("Invalid device id '{0}'", deviceId);
        }

        public static string InvalidCertificatMsg = "Error on certificate check";

        /// <summary>
        /// The state is written by its enum name, so EState.busy gives "Command not allowed in
        /// state 'busy'".
        /// </summary>
        public static string CmdNotAllowedMsg(EState state)
        {
            return String.Format("Command not allowed in state '{0}'", state);
        }

        /// <summary>
        /// Variant for the inError state that appends the given reason in parentheses.
        /// </summary>
        public static string CmdNotAllowedInErrorMsg(string reason)
        {
            return String.Format("Command not allowed in state inError (error reason: {0})", reason);
        }

        public static string InvalidData2SendMsg = "Error in Data sent to Event Receiver";

        public static string InvalidCmdParamMsg(string param)
        {
            return String.Format("Invalid command parameter {0}", param);
        }

        public static string FinishedWithWarningMsg = "Finished with warning";
        /// <summary>
        /// Text paired with ErrorInCmdQueue, for a waiting command dropped after an earlier command
        /// failed.
        /// </summary>
        public static string ErrorInCmdQueueMsg = "Command unexecuted dequeued due to error in previous command execution";

        public static string CmdProcessingExceptionMsg(string message)
        {
            return String.Format("Exception in command processing routine: {0}", message);
        }

        /// <summary>
        /// Text paired with DeviceInError; the given message is placed in parentheses.
        /// </summary>
        public static string DeviceInErrorMsg(string message)
        {
            return String.Format("Device changed its state to inError ({0})", message);
        }

        public static string CommandAbortedMsg = "The command thread has been aborted due to an Abort command";

    }
}
