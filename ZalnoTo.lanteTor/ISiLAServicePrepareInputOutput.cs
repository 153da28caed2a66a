/*
 * Declares the WCF contract for handing labware into and out of a SiLA device at a numbered
 * position. The descriptions set the order of calls. On the input side, PrepareForInput readies a
 * position and LabwareReceived then tells the device the labware has been put there. On the output
 * side, PrepareForOutput readies the release and LabwareRemoved then reports that the labware is
 * gone. Each operation takes the requestId, the lockId and a position whose described range starts
 * at 1 with a default of 1, and returns a SiLAReturnValue with an empty response.
 * ISiLAServiceSwapper inherits this contract.
 */
using System;

namespace ZalnoTo.lanteTor {
using System.ServiceModel;

#region ISiLAServicePrepareInputOutput interface declaration

/// <summary>
/// This contract uses the same namespace as the others. Three of its four action strings equal
/// those of ISiLAServicePrepareInputOutputV03.
/// </summary>
[ServiceContract(Namespace = "http://sila-standard.org")]
public interface ISiLAServicePrepareInputOutput
{
  /// <summary>
  /// position selects the input slot when the device has more than one. Its range of 1 to
  /// 2147483647 and its default of 1 are stated only in the description, so the signature does not
  /// reject position 0 or a negative value.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/PrepareForInput",
    ReplyAction="http://sila-standard.org/PrepareForInputResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\">  <Summary>This command puts the device into a state where it is ready to accept new labware.</Summary>   <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter>  <Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter>  <Parameter name=\"position\" minValue=\"1\" maxValue=\"2147483647\" defaultValue=\"1\">This parameter indicates the input position, needed if more than one is available.</Parameter>  <Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">    <Description>Empty response</Description>  </Response></SiLACommandDescription>")]
  SiLAReturnValue PrepareForInput
    (
    Int32 requestId,
    string lockId,
    Int32 position
    );

  /// <summary>
  /// This is the output-side counterpart of PrepareForInput: position names the output slot from
  /// which the processed labware will be released.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/PrepareForOutput",
    ReplyAction="http://sila-standard.org/PrepareForOutputResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT0S\">  <Summary>This command puts the device into a state to release the processed labware.</Summary>  <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter>  <Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter>  <Parameter name=\"position\" minValue=\"1\" maxValue=\"2147483647\" defaultValue=\"1\">This parameter indicates the output position, needed if more than one is available.</Parameter>  <Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">    <Description>Empty response</Description>  </Response></SiLACommandDescription>")]
  SiLAReturnValue PrepareForOutput
    (
    Int32 requestId,
    string lockId,
    Int32 position
    );

  /// <summary>
  /// LabwareReceived is marked isCommonCommand false, unlike the two prepare commands, and is meant
  /// to follow a PrepareForInput for the same position. For example, PrepareForInput with position
  /// 2 is followed by LabwareReceived with position 2. The V03 contract calls this step
  /// LabwareDelivered and gives it its own action.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/LabwareReceived",
    ReplyAction="http://sila-standard.org/LabwareReceivedResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"false\" estimatedDuration=\"PT0S\">  <Summary>This command notifies the device that a labware has been put to it (sent after a \"PrepareForInput\" command).</Summary>   <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter>  <Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter>  <Parameter name=\"position\" minValue=\"1\" maxValue=\"2147483647\" defaultValue=\"1\">This parameter indicates the input position, needed if more than one is available.</Parameter>  <Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">    <Description>Empty response</Description>  </Response></SiLACommandDescription>")]
  SiLAReturnValue LabwareReceived
    (
    Int32 requestId,
    string lockId,
    Int32 position
    );

  /// <summary>
  /// LabwareRemoved completes the output handshake that PrepareForOutput begins. Its action string
  /// is the same as that of LabwareRemoved in ISiLAServicePrepareInputOutputV03, so both map to one
  /// SOAP action.
  /// </summary>
  [OperationContract
    (
    Action="http://sila-standard.org/LabwareRemoved",
    ReplyAction="http://sila-standard.org/LabwareRemovedResponse"
    )]
  [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"false\" estimatedDuration=\"PT0S\">  <Summary>This command notifies the device that a labware has been removed (sent after a \"PrepareForOutput\" command).</Summary>   <Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter>  <Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter>  <Parameter name=\"position\" minValue=\"1\" maxValue=\"2147483647\" defaultValue=\"1\">This parameter indicates the output position, needed if more than one is available.</Parameter>  <Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">    <Description>Empty response</Description>  </Response></SiLACommandDescription>")]
  SiLAReturnValue LabwareRemoved
    (
    Int32 requestId,
    string lockId,
    Int32 position
    );
}

#endregion
}
