/*
 * Protobuf dictionary of level progress values keyed by integer, with a property that hands back
 * the instance itself.
 */
namespace Belsavel.Levels
{
		[Belsavel.Core.Protobuf.ProtoContractTemplate(true)]
    public class LevelProgressDictionaryMessage : Belsavel.Core.Protobuf.ProtobufDictionary<int, object>, ILevelProgressDictionaryMessage
    {
        public LevelProgressDictionaryMessage LevelProgressDictionary { get { return this; } }
    }
}
