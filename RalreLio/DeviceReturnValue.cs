namespace RalreLio
{
    /// <summary>
    /// Class used for return value of shaker device functions.
    /// </summary>
    public class DeviceReturnValue
    {
        /// <summary>
        /// Gets whether the return value has an error.
        /// </summary>
        public bool HasError
        {
            get
            {
                return ErrorCode != Error.NoError;
            }
        }

        /// <summary>
        /// Error codes.
        /// </summary>
        public enum Error
        {
            NoError = 0x0000,
            InitializationFailed = 0x0001,
            NotInitialized = 0x0002,
            UnknownCommand = 0x0003,
            ParameterOutOfRange = 0x0004,
            NoAnswerFromDevice = 32,
            IncompleteAnswer = 33,
            ReadTimeout = 34,
            ShakeSpeedOutOfRange = 35, 
            SetShakeSpeedFailed = 36,
            TemperatureOutOfRange = 37,
            SetTemperatureFailed = 38,
            DeviceError = 0x002F,
            ComPortOpenError = 0xD0,
            ComPortSendError = 0xE0,
            ComPortReadError = 0xF0,
        }

        /// <summary>
        /// Gets or sets the error codes.
        /// </summary>
        /// <value>The error code.</value>
        public Error ErrorCode { get; private set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Constructs a new <see cref="DeviceReturnValue"/> instance with NoError states.
        /// </summary>
        public DeviceReturnValue()
        {
            ErrorCode = Error.NoError;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Constructs a new <see cref="DeviceReturnValue"/> instance with the given error code and message.
        /// </summary>
        /// <param name="code">The return code.</param>
        /// <param name="message">the error message.</param>
        public DeviceReturnValue(Error code, string message)
        {
            ErrorCode = code;
            ErrorMessage = message;
        }

        /// <summary>
        /// Gets the error message associate with the given error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>A user friendly error message.</returns>
        public static string GetErrorMessage(Error errorCode)
        {
            switch (errorCode)
            {
                case Error.NoError:
                    return "No error.";
                case Error.InitializationFailed:
                    return "Initialization error. The shaker failed to initialize.";
                case Error.NotInitialized:
                    return "The shaker is not initialized.";
                case Error.UnknownCommand:
                    return "The command received was not recognized as a valid command.";
                case Error.ParameterOutOfRange:
                    return "Parameter out of range. The parameter specified for a command was not in the range of values acceptable for that command.";
                case Error.NoAnswerFromDevice:
                    return "Received answer was unexpectedly empty.";
                case Error.IncompleteAnswer:
                    return "Received answer was not terminated by 0x0D, 0x0A as expected.";
                case Error.ReadTimeout:
                    return "Timeout while reading from COM port.";
                case Error.ShakeSpeedOutOfRange:
                    return "The set shake speed is out of range.";
                case Error.SetShakeSpeedFailed:
                    return "The shake speed could not be set to the given value.";
                case Error.TemperatureOutOfRange:
                    return "The given temperature is out of range.";
                case Error.SetTemperatureFailed:
                    return "The temperature could not be set to the given value.";
                case Error.DeviceError:
                    return "Error from shaker device.";
                default:
                    return "Unknown shaker error.";
            }
        }
    }
}
