/*
 * Protobuf error description that holds a code, a text message and an ErrorType, with flags for
 * the connection and maintenance kinds. The chained constructors set message and code first and
 * then the type. Without an explicit type, errorType stays CallResultError, the enum's zero value.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class ErrorMessage : ProtobufMessage
    {
        public enum ErrorType
        {
            CallResultError = 0,
            ConnectionError = 1,
            MaintenanceError = 2
        }

        public ErrorMessage()
        {
        }

        public ErrorMessage(string message, int code) : this()
        {
            this.message = message;
            this.code = code;
        }

        public ErrorMessage(string message, int code, ErrorType errorType) : this(message, code)
        {
            this.errorType = errorType;
        }

        [ProtoMember(1)]
        public int code;

        [ProtoMember(2)]
        public string message;

        [ProtoMember(3)]
        public ErrorType errorType;

        public bool IsConnectionError
        {
            get
            {
                return errorType == ErrorType.ConnectionError;
            }
        }

        public bool IsMaintenanceError
        {
            get
            {
                return errorType == ErrorType.MaintenanceError;
            }
        }
    }
}
