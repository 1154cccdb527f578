using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using Belsavel.Puzzle.User;
using ProtoBuf;

namespace Belsavel.Core.Context
{
    [ProtoContract]
    public class AppUserInfoMessage : ProtobufMessage, IUserInfoMessage, IPuzzleUserInfoMessage
    {
        public AppUserInfoMessage()
        {
            userInfo = new UserInfoMessage();
            puzzleUserInfo = new PuzzleUserInfoMessage();
        }

        [ProtoMember(1)]
        public UserInfoMessage userInfo;

        [ProtoMember(2)]
        public PuzzleUserInfoMessage puzzleUserInfo;

        [ProtoMember(3)]
        public int numberOfTimesDeclinedFBConnect;

        public UserInfoMessage UserInfo
        {
            get
            {
                return userInfo;
            }
        }

        public PuzzleUserInfoMessage PuzzleUserInfo
        {
            get
            {
                return puzzleUserInfo;
            }
        }
    }
}
