/*
 * The simulated service types of demo mode: SiLA services that answer the common commands
 * through SiLAServiceBase and differ only by their device class.
 */
using System.ServiceModel;

namespace ZalnoTo.lanteTor
{
    /// <summary>
    /// Each of the seven contracts here declares no operation of its own. Each combines the base,
    /// configuration and parameter contracts under the same namespace, so all simulated types
    /// expose the same operations under different contract names.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServiceDispenser : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated dispenser.
    /// </summary>
    public class SiLAServiceDispenser : SiLAServiceBase, ISiLAServiceDispenser
    {
        /// <summary>
        /// The queue length and parallel count go to SiLAServiceBase unchanged. The constructor's
        /// only own step is setting the device class that clients read from the device
        /// identification.
        /// </summary>
        public SiLAServiceDispenser(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // Reported as a dispenser.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Dispenser;
        }
    }

    /// <summary>
    /// Same combined contract as the others, under its own name.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServiceGeneric : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated device of no particular class.
    /// </summary>
    public class SiLAServiceGeneric : SiLAServiceBase, ISiLAServiceGeneric
    {
        /// <summary>
        /// Built the same way as the dispenser.
        /// </summary>
        public SiLAServiceGeneric(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // A device of no specific class reports Other.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Other;
        }
    }

    /// <summary>
    /// Same combined contract, named for the incubator.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServiceIncubator : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated incubator.
    /// </summary>
    public class SiLAServiceIncubator : SiLAServiceBase, ISiLAServiceIncubator
    {
        public SiLAServiceIncubator(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // Reported as an incubator.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Incubator;
        }
    }

    /// <summary>
    /// Same combined contract, named for the pipettor.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServicePipettor : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated pipettor.
    /// </summary>
    public class SiLAServicePipettor : SiLAServiceBase, ISiLAServicePipettor
    {
        public SiLAServicePipettor(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // Reported as a pipettor.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Pipettor;
        }
    }

    /// <summary>
    /// Same combined contract, named for the reader.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServiceReader : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated reader.
    /// </summary>
    public class SiLAServiceReader : SiLAServiceBase, ISiLAServiceReader
    {
        public SiLAServiceReader(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // The reader reports the ReaderImager class.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.ReaderImager;
        }
    }

    /// <summary>
    /// Same combined contract, named for the robot.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServiceRobot : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated robot.
    /// </summary>
    public class SiLAServiceRobot : SiLAServiceBase, ISiLAServiceRobot
    {
        public SiLAServiceRobot(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // Reported as a robot.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Robot;
        }
    }

    /// <summary>
    /// Same combined contract, named for desktop storage.
    /// </summary>
    [ServiceContract(Namespace = "http://sila-standard.org")]
    public interface ISiLAServiceDesktopStorage : ISiLAServiceBase, ISiLAServiceConfiguration, ISiLAServiceParameters
    {
    }

    /// <summary>
    /// Simulated desktop storage.
    /// </summary>
    public class SiLAServiceDesktopStorage : SiLAServiceBase, ISiLAServiceDesktopStorage
    {
        public SiLAServiceDesktopStorage(int commandQueueLength, int parallelCommands)
            : base(commandQueueLength, parallelCommands)
        {
            // Desktop storage reports the Hotel class, not a class of its own name.
            GetDevice.DeviceIdentification.SiLADeviceClass = (int)SiLADeviceClass.Id.Hotel;
        }
    }
}
