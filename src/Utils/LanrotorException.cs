/*
 * An application exception type that carries only a message. The fixed message texts passed to it
 * are kept as constants on the type.
 */
using System;
using System.Linq;

namespace XT3000PrinterLibrary.Utils
{/**
     * Exception raised when using sdk and libraries
     */

    public class LanrotorException : ApplicationException
    {
        public const string OVERFLOW_MAX_FEED_LENGTH = "Over flow max feed paper length";
        public const string INVALID_COMMAND_NAME = "Invalid command name";
        public const string COMMAND_TIMEOUT = "Command timeout";
        public const string COMPRESS_DATA_SOURCE_FORMAT_ERROR = "Data error, not permit values except 0 and 1";
        public const string RESPONSE_BYTES_LENGTH_ERROR = "Response byte length returned from printer error";
        public const string OVERFLOW_MAX_TIME = "Over flow max time";

        public const string REQUEST_FAILED = "Request update failed";

        public const string INVALID_COPY = "Invalid Copy number";

        /// <summary>
        /// The message refers to heights that are not multiples of 8: 100 leaves 4 over, while 96
        /// leaves none.
        /// </summary>
        public const string INVALID_BITMAP = "Invalid bitmap as height is not divisible by 8";

        /// <summary>
        /// Only a message is stored; this constructor offers no way to attach an inner exception.
        /// </summary>
        public LanrotorException(string message) : base(message)
        {
        }
    }
}
