/*
 * Protobuf record of a level's high score and star count; LevelProgress returns the same instance
 * to interface callers.
 */
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Levels
{
    [ProtoContract]
    [System.Serializable]
    public class LevelProgressMessage : ProtobufMessage, ILevelProgressMessage
    {
        [ProtoMember(1)]
        public int highScore;

        [ProtoMember(2)]
        public int stars;

        public LevelProgressMessage LevelProgress { get { return this; } }
    }
}
