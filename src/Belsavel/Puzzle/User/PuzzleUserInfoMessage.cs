/*
 * Protobuf contract for per-user puzzle settings under tags 1 to 4; the constructor sets up an
 * empty inventory, so a newly built message starts with one rather than null.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Puzzle.User
{
    [ProtoContract]
    public class PuzzleUserInfoMessage : ProtobufMessage
    {
        public PuzzleUserInfoMessage()
        {
            inventory = new IntToIntDictionaryMessage();
        }

        [ProtoMember(1)]
        public bool isHintsEnabled;

        [ProtoMember(2)]
        public int timeForInfiniteEnergy;

        [ProtoMember(3)]
        public int infiniteEnergyLastCheckPoint;

        [ProtoMember(4)]
        public IntToIntDictionaryMessage inventory;
    }
}
