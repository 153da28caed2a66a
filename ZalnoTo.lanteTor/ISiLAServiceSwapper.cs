/*
 * Declares the swapper contract of a SiLA device, which inherits every operation of
 * ISiLAServicePrepareInputOutput and ISiLAServiceBase and adds Swap, whose description estimates 5
 * seconds.
 */
using System;

namespace ZalnoTo.lanteTor {
  using System.ServiceModel;

  #region ISiLAServiceSwapper interface declaration

  /// <summary>
  /// A WCF service contract that derives from other service contracts includes their operations. A
  /// class implementing this interface must therefore also implement all the base and labware
  /// commands. The V03 labware contract is not among its bases.
  /// </summary>
  [ServiceContract(Namespace = "http://sila-standard.org")]
  public interface ISiLAServiceSwapper : ISiLAServicePrepareInputOutput, ISiLAServiceBase
  {
    /// <summary>
    /// Swap takes only requestId and lockId and returns an empty response. Its estimatedDuration of
    /// PT5S is the longest stated in these contracts.
    /// </summary>
    [OperationContract
      (
      Action = "http://sila-standard.org/Swap",
      ReplyAction = "http://sila-standard.org/SwapResponse"
      )]
    [WsdlDocumentation("<SiLACommandDescription  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" isCommonCommand=\"true\" estimatedDuration=\"PT5S\"><Summary>This command puts the device into a state where it is ready to accept new labware.</Summary><Parameter name=\"requestId\" minValue=\"1\" maxValue=\"2147483647\">This parameter is the unique identification of this command call.</Parameter><Parameter name=\"lockId\">This parameter is the identification of the PMS which has locked the device.</Parameter><Response xsi:type=\"standardResponse\" parameterSetCount=\"0\">   <Description>Empty response</Description></Response></SiLACommandDescription>")]
    SiLAReturnValue Swap
      (
      Int32 requestId,
      string lockId
      );
  }
  #endregion
}
