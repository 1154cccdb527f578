/*
 * Protobuf message that carries a text string as field 1 and an image string as field 2.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

//Mission Reward Details View
[System.Serializable]
[ProtoBuf.ProtoContract]
public class DetailsViewMessage : global::Belsavel.Core.Protobuf.ProtobufMessage
{
    [ProtoBuf.ProtoMember(1)]
	public string text;

	[ProtoBuf.ProtoMember(2)]
	public string image;
}
