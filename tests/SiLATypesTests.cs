/*
 * Tests the SiLA data types without any host. SilaTypeFactory creates and reads types by interface
 * version and type name, SiLADevice.ParameterSet reads typed values, and ContinuationTask converts
 * to and from XML. Each test serializes, reads back and compares values. Bad input must yield null
 * with an error text, or an ApplicationException.
 */
using System;
using Xunit;
using ZalnoTo.lanteTor;
using ZalnoTo.SiLA;

namespace ZalnoTo.Tests
{
    /// <summary>
    /// The SiLA data types: the factory, parameter sets and continuation tasks.
    /// </summary>
    public class SiLATypesTests
    {
        [Fact]
        public void FactorySerializesAndDeserializesStatusEventsOfBothVersions()
        {
            string error;
            // CreateInstance returns a plain object chosen by version "1.3" and type name, so it
            // is cast to the 1.3 StatusEvent.
            var status13 = (ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent)SilaTypeFactory.CreateInstance("1.3", "StatusEventDescription", out error);
            status13.DeviceId = "shaker";
            status13.DeviceState = ZalnoTo.SiLA.InterfaceVersion1_3.Status.errorHandling;
            status13.StatusMessage = "lid open";
            // error is overwritten by each call and not checked here; the read-back values show
            // success.
            var read13 = (ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent)SilaTypeFactory.DeSerialize("1.3", "StatusEventDescription",
                SilaTypeFactory.SerializeObject(status13, out error), out error);
            Assert.Equal(ZalnoTo.SiLA.InterfaceVersion1_3.Status.errorHandling, read13.DeviceState);
            Assert.Equal("lid open", read13.StatusMessage);

            // The 1.2 event is built directly. Only reading it goes through the factory, under the
            // same type name as 1.3.
            var status12 = new ZalnoTo.SiLA.InterfaceVersion1_2.StatusEvent { DeviceId = "reader", DeviceState = ZalnoTo.SiLA.InterfaceVersion1_2.Status.Busy };
            var read12 = (ZalnoTo.SiLA.InterfaceVersion1_2.StatusEvent)SilaTypeFactory.DeSerialize("1.2", "StatusEventDescription",
                SilaTypeFactory.SerializeObject(status12, out error), out error);
            Assert.Equal("reader", read12.DeviceId);
            Assert.Equal(ZalnoTo.SiLA.InterfaceVersion1_2.Status.Busy, read12.DeviceState);
        }

        [Fact]
        public void FactoryRefusesUnknownVersionsTypesAndIncompatibleXml()
        {
            string error;
            // Failures return null and describe the cause in error: an unknown version, an unknown
            // type name, and XML whose root belongs to another type.
            Assert.Null(SilaTypeFactory.CreateInstance("1.1", "StatusEventDescription", out error));
            Assert.Contains("Unknown version", error);
            Assert.Null(SilaTypeFactory.DeSerialize("1.3", "Unknown", "<x/>", out error));
            Assert.Contains("not supported", error);
            Assert.Null(SilaTypeFactory.DeSerialize("1.3", "ContinuationTask", "<ResponseData/>", out error));
            Assert.Contains("Incompatibel", error);
        }

        [Fact]
        public void ResponseDataWithParametersRoundTrips()
        {
            var data = (ResponseData)SilaTypeFactory.CreateInstance("1.3", "ResponseData", out _);
            data.Items = new object[]
                {
                    new ParameterSet
                        {
                            // ItemElementName picks which typed element is written and Item holds
                            // its value. So Speed is written as <Int32>500</Int32> and Time as a
                            // Duration element.
                            Parameter = new[]
                                {
                                    new Parameter { name = "Speed", parameterType = AllowedType.Int32, ItemElementName = ItemChoiceType.Int32, Item = 500 },
                                    new Parameter { name = "Time", parameterType = AllowedType.Duration, ItemElementName = ItemChoiceType.Duration, Item = "PT5S" }
                                }
                        }
                };
            string xml = data.ToXml();
            Assert.Contains("<Int32>500</Int32>", xml);

            var read = (ResponseData)SilaTypeFactory.DeSerialize("1.3", "ResponseData", xml, out string error);
            Parameter[] parameters = ((ParameterSet)read.Items[0]).Parameter;
            // Item reads back as the integer 500, while the duration stays the string PT5S.
            Assert.Equal(500, parameters[0].Item);
            Assert.Equal(ItemChoiceType.Duration, parameters[1].ItemElementName);
            Assert.Equal("PT5S", parameters[1].Item);
        }

        [Fact]
        public void DeviceParameterSetReadsTypedValuesAndRefusesUnknownTypes()
        {
            // The device's own ParameterSet, not the generated one above. Its indexer returns
            // ParameterValue converted by type, so PT1M becomes a one-minute TimeSpan.
            var set = new SiLADevice.ParameterSet();
            set.Deserialize("<ParameterSet>" +
                            "<Parameter parameterType=\"Int32\" name=\"Speed\"><Int32>300</Int32></Parameter>" +
                            "<Parameter parameterType=\"Boolean\" name=\"Heat\"><Boolean>true</Boolean></Parameter>" +
                            "<Parameter parameterType=\"Duration\" name=\"Time\"><Duration>PT1M</Duration></Parameter>" +
                            "</ParameterSet>");
            Assert.Equal(300, set["Speed"].ParameterValue);
            Assert.Equal(true, set["Heat"].ParameterValue);
            Assert.Equal(TimeSpan.FromMinutes(1), set["Time"].ParameterValue);
            Assert.Contains("<Int32>300</Int32>", set.Serialize());

            // An unsupported parameterType throws ApplicationException naming the type.
            var error = Assert.Throws<ApplicationException>(() => set.Deserialize(
                "<ParameterSet><Parameter parameterType=\"Complex\" name=\"x\"><Complex>1</Complex></Parameter></ParameterSet>"));
            Assert.Contains("Invalid parameter type 'Complex'", error.Message);
        }

        [Fact]
        public void ContinuationTaskRoundTripsAndRefusesBrokenXml()
        {
            var task = new ContinuationTask { ErrorMessage = "plate missing" };
            task.DefaultTask.TaskType = ContinuationTask.TaskTypeRepeat;
            task.DefaultTask.UserInteractionTimeout = TimeSpan.FromSeconds(30);
            task.Tasks.Add(new ContinuationTask.Task { TaskType = ContinuationTask.TaskTypeAbort, TaskText = "Abort" });

            ContinuationTask read = ContinuationTask.FromXml(task.ToXml());
            Assert.Equal("plate missing", read.ErrorMessage);
            Assert.Equal(TimeSpan.FromSeconds(30), read.DefaultTask.UserInteractionTimeout);
            // Abort, which was added, is found; Ignore, added nowhere, is not.
            Assert.True(read.ContainsTask(ContinuationTask.TaskTypeAbort));
            Assert.False(read.ContainsTask(ContinuationTask.TaskTypeIgnore));

            // Unclosed XML makes FromXml throw ApplicationException.
            Assert.Throws<ApplicationException>(() => ContinuationTask.FromXml("<ContinuationTask>"));
        }
    }
}
