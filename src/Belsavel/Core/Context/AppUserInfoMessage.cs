/*
 * Protobuf bundle of a user's general info, puzzle info and level progress at tags 1, 2 and 4,
 * plus an integer counter at tag 3. The constructor creates all three nested messages, so a new
 * instance gives non-null values through the read-only properties that satisfy IUserInfoMessage,
 * IPuzzleUserInfoMessage and ILevelProgressDictionaryMessage. Each property returns the field
 * itself, so changes made through it alter this message.
 */
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using Belsavel.Puzzle;
using Belsavel.Puzzle.User;
using ProtoBuf;

namespace Belsavel.Core.Context
{
    [ProtoContract]
    public class AppUserInfoMessage : ProtobufMessage, IUserInfoMessage, IPuzzleUserInfoMessage, ILevelProgressDictionaryMessage
    {
        public AppUserInfoMessage()
        {
            userInfo = new UserInfoMessage();
            puzzleUserInfo = new PuzzleUserInfoMessage();
            levelProgress = new LevelProgressDictionaryMessage();
        }

        [ProtoMember(1)]
        public UserInfoMessage userInfo;

        [ProtoMember(2)]
        public PuzzleUserInfoMessage puzzleUserInfo;

        [ProtoMember(3)]
        public int numberOfTimesDeclinedFBConnect;

        [ProtoMember(4)]
        public LevelProgressDictionaryMessage levelProgress;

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

        public LevelProgressDictionaryMessage LevelProgressDictionary
        {
            get
            {
                return levelProgress;
            }
        }
    }
}
