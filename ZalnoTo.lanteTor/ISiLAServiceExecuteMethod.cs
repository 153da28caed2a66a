/*
 * Declares a single-operation WCF contract through which a SiLA consumer asks the device to run a
 * method chosen by name; the operation is bound to a fixed SOAP action and returns a
 * SiLAReturnValue with an empty standard response.
 */
using System;

namespace ZalnoTo.lanteTor {
using System.ServiceModel;

  #region ISiLAServiceExecuteMethod interface declaration

  [ServiceContract(Namespace = "http://sila-standard.org")]
  public interface ISiLAServiceExecuteMethod
  {
    /// <summary>
    /// Per its description, a methodName that is a valid ISO 8601 duration, such as "PT10S", makes
    /// the simulated run last that long, in this case 10 seconds. Any other name selects the method
    /// to execute.
    /// </summary>
    [OperationContract
      (
      Action = "http://sila-standard.org/ExecuteMethod",
      ReplyAction = "http://sila-standard.org/ExecuteMethodResponse"
      )]
    [WsdlDocumentation( "<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>Execute the method defined by the parameter \"methodName\". If the name is a valid ISO-Duration string, the simulated time will be this duration.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockid\">This parameter is the identification of the PMS, which has locked the device.</Parameter><Parameter name=\"methodName\" minValue=\"\" maxValue=\"\" > The name of the method to execute.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">  <Description>Empty response</Description></Response></SiLACommandDescription>" )]
    SiLAReturnValue ExecuteMethod
      (
      Int32 requestId,
      string lockId,
      string methodName
      );
  } 

#endregion
}
