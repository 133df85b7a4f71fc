using System;

namespace ValroLio
{
    /// <summary>
    /// The one exception type of the SDK: every driver and the manager throw it with an ERROR_CODE.
    /// </summary>
    public class ExceptionZALRAVEXDotNET : Exception
    {
        public ERROR_CODE ErrorCode { get; private set; }

        public ExceptionZALRAVEXDotNET(ERROR_CODE errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ExceptionZALRAVEXDotNET(ERROR_CODE errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
