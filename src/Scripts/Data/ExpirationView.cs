/*
 * Protobuf message with image and text strings plus two boolean flags, skipReward and
 * showExpirationView, as fields 1 to 4.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

//Mission Reward Expiration View
[System.Serializable]
[ProtoBuf.ProtoContract]
public class ExpirationViewMessage : global::Belsavel.Core.Protobuf.ProtobufMessage
{
    [ProtoBuf.ProtoMember(1)]
	public string image;

	[ProtoBuf.ProtoMember(2)]
	public string text;

	[ProtoBuf.ProtoMember(3)]
	public bool skipReward;

	[ProtoBuf.ProtoMember(4)]
	public bool showExpirationView;
}
