/*
 * Declares the configuration contract of a SiLA device as a WCF service with two operations, one
 * that reads the device configuration and one that writes it, each tied to a fixed SOAP action.
 * Both take the same requestId, lockId, configLevel and password. Both descriptions allow the call
 * only while the device is in the standby state. The read is declared to return one parameter set,
 * and the write returns none.
 */
using System;

namespace ZalnoTo.lanteTor {
using System.ServiceModel;

#region ISiLAServiceConfiguration interface declaration

  /// <summary>
  /// This contract shares the SiLA namespace with ISiLAServiceBase, so both contracts use the same
  /// XML namespace for their messages.
  /// </summary>
  [ServiceContract(Namespace = "http://sila-standard.org")]
  public interface ISiLAServiceConfiguration
  {
    /// <summary>
    /// GetConfiguration's response is declared with parameterSetCount 1, holding the device
    /// configuration as name and value pairs. The signature has no out parameter, so the
    /// SiLAReturnValue is the only value the reply can carry them in. The described configLevel
    /// range is 0 to 0, which makes 0 the only documented value.
    /// </summary>
    [OperationContract
      (
      Action = "http://sila-standard.org/GetConfiguration",
      ReplyAction = "http://sila-standard.org/GetConfigurationResponse"
      )]
    [WsdlDocumentation("<SiLACommandDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>The GetConfiguration command is used to retrieve the configuration of a device. It can only be invoked in the standby state.</Summary> <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the Service Consumer which has locked the device.</Parameter><Parameter name=\"configLevel\" minValue=\"0\" maxValue=\"0\">This parameter defines the access level.(NOT USED)</Parameter><Parameter name=\"password\">This parameter contains the password for the corresponding configLevel.(NOT USED)</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"1\">   <Description>Returns the configuration parameter set of the device as parameterName, value pair.</Description>   <Value name=\"XXX\" type=\"String\"/>   <Value name=\"YYY\" type=\"Int32\"/>   <Value name=\"ZZZ\" type=\"Boolean\"/></Response></SiLACommandDescription>")]
    SiLAReturnValue GetConfiguration
      (
      Int32 requestId,
      string lockId,
      Int32 configLevel,
      string password
      );

    /// <summary>
    /// SetConfiguration passes the new configuration as one XML string, configXML, laid out in the
    /// ParameterSet format according to its description. Parsing and checking that XML is left to
    /// the implementation, and the response is empty.
    /// </summary>
    [OperationContract
      (
      Action = "http://sila-standard.org/SetConfiguration",
      ReplyAction = "http://sila-standard.org/SetConfigurationResponse"
      )]
    [WsdlDocumentation("<SiLACommandDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>The SetConfiguration command is used to set the configuration of a device. This command can only be executed in the standby state.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the Service Consumer which has locked the device.</Parameter><Parameter name=\"configLevel\" minValue=\"0\" maxValue=\"0\">This parameter is defines the access level.(NOT USED)</Parameter><Parameter name=\"password\">This parameter contains the password for the corresponding configLevel.(NOT USED)</Parameter><Parameter name=\"configXML\">The XML document of configXML is formatted as stated in the ParameterSet tag.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">   <Description>Empty response</Description></Response></SiLACommandDescription>")]
    SiLAReturnValue SetConfiguration
      (
      Int32 requestId,
      string lockId,
      Int32 configLevel,
      string password,
      string configXML
      );
  }

#endregion
}
