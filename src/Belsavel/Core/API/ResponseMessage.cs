/*
 * Protobuf response from the API server. It carries a call result, an optional error, game-context
 * bytes, and arrays of model keys and values plus their patched counterparts. The timing fields
 * and deserializedModelMessages are not serialized; StormAPI fills them after parsing. A response
 * counts as an error exactly when ErrorMessage is non-null, and callResult is made non-null both
 * on construction and after deserialization.
 */
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class ResponseMessage : ProtobufMessage
    {
        public ResponseMessage()
        {
            callResult = new CallResultMessage();
        }

        [ProtoMember(1)]
        public CallResultMessage callResult;

        [ProtoMember(2, Name = "errorMessage")]
        public ErrorMessage ErrorMessage { get; set; }

        [ProtoMember(3)]
        public byte[] gameContext;

        [ProtoMember(4)]
        public byte[] patchGameContext;

        [ProtoMember(5, OverwriteList = true)]
        public string[] modelKeys;

        [ProtoMember(6, OverwriteList = true)]
        public byte[][] modelValues;

        [ProtoMember(7, OverwriteList = true)]
        public string[] patchedModelKeys;

        [ProtoMember(8, OverwriteList = true)]
        public byte[][] patchedModelValues;

        /// <summary>
        /// Unix times that StormAPI records when the request was sent and when the response was
        /// handled. They are not part of the wire format.
        /// </summary>
        public long startTime;

        public long endTime;

        public Dictionary<string, ProtobufMessage> deserializedModelMessages;

        public bool IsError
        {
            get
            {
                return ErrorMessage != null;
            }
        }

        public bool IsConnectionError
        {
            get
            {
                return ErrorMessage != null && ErrorMessage.IsConnectionError;
            }
        }

        public bool IsMaintenanceError
        {
            get
            {
                return ErrorMessage != null && ErrorMessage.IsMaintenanceError;
            }
        }

        [ProtoAfterDeserialization]
        private void AfterDeserialization()
        {
            // Restores a non-null callResult if deserialization left it null, so callers can read
            // callResult without a check.
            if (callResult == null)
            {
                callResult = new CallResultMessage();
            }
        }
    }
}
