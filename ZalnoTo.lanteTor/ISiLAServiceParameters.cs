/*
 * Declares the WCF contract for reading and writing a SiLA device's parameter values.
 * GetParameters returns the current set, and SetParameters sends new values as a single XML
 * string. Both operations are bound to fixed SOAP actions, take a requestId and the lockId of the
 * locking consumer, and return a SiLAReturnValue.
 */
using System;

namespace ZalnoTo.lanteTor {
using System.ServiceModel;

  #region ISiLAServiceParameters interface declaration

  /// <summary>
  /// This contract uses the same SiLA namespace as the others, so parameter messages share their
  /// XML namespace.
  /// </summary>
  [ServiceContract(Namespace = "http://sila-standard.org")]
  public interface ISiLAServiceParameters
  {
    /// <summary>
    /// The response is declared with one parameter set of name and value pairs. The signature has
    /// no out parameter, so the SiLAReturnValue is the only value the reply carries.
    /// </summary>
    [OperationContract
      (
      Action = "http://sila-standard.org/GetParameters",
      ReplyAction = "http://sila-standard.org/GetParametersResponse"
      )]
    [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command is used to retrieve the available parameter values of the device.</Summary> <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockid\">This parameter is the identification of the Service Consumer which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"1\">  <Description>Returns the parameter set of the device as parameterName, value pair.</Description>  <Value name=\"xxxxx\" type=\"yyyyyy\"/></Response></SiLACommandDescription>")]
    SiLAReturnValue GetParameters
      (
      Int32 requestId,
      string lockId
      );

    /// <summary>
    /// paramsXML is a ParameterSet document. Each of its Parameter elements carries a parameterType
    /// and a name attribute and holds its value in a child element named after that type. The
    /// description gives paramsXML an empty default, and the call returns an empty response.
    /// </summary>
    [OperationContract
      (
      Action = "http://sila-standard.org/SetParameters",
      ReplyAction = "http://sila-standard.org/SetParametersResponse"
      )]
    [WsdlDocumentation("<SiLACommandDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\"><Summary>This command is used to send new parameter values to the device.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the Service Consumer which has locked the device.</Parameter><Parameter name=\"paramsXML\" defaultValue=\"\">   <Description>      The XML document of paramsXML is formatted as stated in the ParameterSet tag.      <ParameterSet>         <Parameter parameterType=\"xxxxxx\" name=\"yyyyyy\">            <xxxxxx>zzzzzz</xxxxxx>         </Parameter>         ...      </ParameterSet>   </Description></Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">   <Description>Empty response</Description></Response></SiLACommandDescription>")]
    SiLAReturnValue SetParameters
      (
      Int32 requestId,
      string lockId,
      string paramsXML
      );
  } 

#endregion
}
