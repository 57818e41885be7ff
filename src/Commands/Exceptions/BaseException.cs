/*
 * Exception that carries a message and a string code. The getters and setters work on private
 * fields, so setMessage changes what getMessage returns but not the base Exception.Message given
 * at construction.
 */
using System;

namespace XT3000PrinterLibrary.Commands.Exceptions
{
    public class BaseException : Exception
    {
        private String message;
        private String code;

        public BaseException(String message, String code) : base(message)
        {
            this.message = message;
            this.code = code;
        }

        public String getMessage()
        {
            return message;
        }
        public void setMessage(String message)
        {
            this.message = message;
        }
        public String getCode()
        {
            return code;
        }
        public void setCode(String code)
        {
            this.code = code;
        }
    }
}
