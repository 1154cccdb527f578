/*
 * Protobuf dictionary that maps string keys to string values and adds no members of its own.
 */
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.GameContext
{
	[System.Serializable]
	[ProtoContractTemplate]
	public class AppStringsMessage : ProtobufDictionary<string, string>
	{
	}
}
