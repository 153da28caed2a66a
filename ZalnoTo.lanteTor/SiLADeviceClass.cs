using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;
using System.ServiceModel.Security;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security.Tokens;
using System.Web.Services;


namespace ZalnoTo.lanteTor
{
    #region SiLADeviceClass

    /// <summary>
    /// class to hold DeviceClass info id,name and description
    /// </summary>
    public class SiLADeviceClass
    {
        #region public enum Id

        /// <summary>
        /// SiLADeviceClass parameter Category,
        /// Category defined as enum - here an one to one enum mapping from device category in the configuration, convnentient for switching on
        /// </summary>
        public enum Id
        {
            Dispenser = 1,
            Pipettor = 2,
            Washer = 3,
            ReaderImager = 4,
            Shaker = 5,
            Stacker = 6,
            Hotel = 7,
            Incubator = 8,
            LidHandler = 9,
            Sealer = 10,
            Peeler = 11,
            Piercer = 12,
            CapperDecapper = 13,
            CodeReader = 14,
            CodeLabeler = 15,
            RFIDReaderWriter = 16,
            Centrifuge = 17,
            ConveyorBelt = 18,
            Robot = 19,
            HeatingCoolingUnit = 20,
            AnalyticalInstrument = 21,
            SyringePump = 22,
            Valve = 23,
            Evaporator = 24,
            Balance = 25,
            LiquidPump = 26,
            VacuumPump = 27,
            AcousticDispenser = 28,
            TubePicherPuncher = 29,
            PCRCycler = 30,
            Camera = 31,
            DigitalIO = 901,
            AnalogIO = 902,
            MotorController = 903,
            Other = 1000
        }; 
        #endregion

        #region deviceClasses

        /// <summary>
        /// list holding all device classes described in the sila standard, extend here if new classes are added or you introduce new ones
        /// </summary>
        private static readonly SortedList<int, string> deviceClasses = new SortedList<int, string>()
        { 
            {1,"Dispenser"},
            {2,"Pipettor"},
            {3,"Washer"},
            {4,"Reader/Imager"},
            {5,"Shaker"},
            {6,"Stacker"},
            {7,"Hotel"},
            {8,"Incubator"},
            {9,"Lid Handler"},
            {10,"Sealer"},
            {11,"Peeler"},
            {12,"Piercer"},
            {13,"Capper/Decapper"},
            {14,"Code Reader"},
            {15,"Code Labeler"},
            {16,"RFID Reader/Writer (Transponder)"},
            {17,"Centrifuge"},
            {18,"Conveyor Belt Transfer"},
            {19,"Robot (1-6 Axis)"},
            {20,"Heating/Cooling Unit (Thermostat)"},
            {21,"Analytical Instrument"},
            {22,"Syringe Pump"},
            {23,"Valve"},
            {24,"Evaporator"},
            {25,"Balance"},
            {26,"Pump (liquid)"},
            {27,"Vacuum Pump"},
            {28,"Acoustic Dispenser"},
            {29,"Tube Picher/Puncher"},
            {30,"PCR Cycler"},
            {31,"Camera"},
            {901,"Digital I/O"},
            {902,"Analog I/O"},
            {903,"Motor Controller"},
            {1000,"Custom Device Class"}
        }; 
        #endregion

        #region GetName

        /// <summary>
        /// returns device class name from list
        /// </summary>
        /// <param name="currentId"></param>
        /// <returns></returns>
        public static string GetName(int currentId)
        {
            string retVal = "unknown DeviceClass";
            if (deviceClasses.ContainsKey(currentId))
            {
                retVal = deviceClasses[currentId];
            }
            return retVal;
        } 
        #endregion

        #region GetId

        /// <summary>
        /// gets deviceclass id for given name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetId(string name)
        {
            int retVal = 0;
            if (deviceClasses.ContainsValue(name))
            {
                retVal = deviceClasses.Keys[deviceClasses.IndexOfValue(name)];
            }
            return retVal;
        } 
        #endregion

        #region class DeviceClass

        /// <summary>
        /// very simple class to hold id,name and description
        /// </summary>
        public class DeviceClass
        {
            #region properties

            /// <summary>
            /// gets or sets id
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// gets or sets name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// gets or sets description
            /// </summary>
            public string Description { get; set; } 
            #endregion

            #region DeviceClass

            /// <summary>
            /// constructor
            /// </summary>
            public DeviceClass()
            {
                Id = 0;
                Name = "";
                Description = "";
            } 
            #endregion
        } 
        #endregion
    } 
    #endregion
}
