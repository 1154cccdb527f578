/*
 * Protobuf message for a friend who plays the game, exposed read-only through the IFBUserProfile
 * properties, plus a dictionary of these messages keyed by string.
 */
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.GameContext
{
	[System.Serializable]
	[ProtoBuf.ProtoContract]
	public class FacebookFriendPlayingGameMessage : ProtobufMessage, Belsavel.Social.IFBUserProfile
	{
		[ProtoBuf.ProtoMember(1)]
		public string fbuid;

		[ProtoBuf.ProtoMember(2)]
		public string fbName;

		[ProtoBuf.ProtoMember(3)]
		public int level;

		[ProtoBuf.ProtoMember(4)]
		public string profileId;

		/// <summary>
		/// Both send flags start as false when a message is constructed.
		/// </summary>
		[ProtoBuf.ProtoMember(5)]
		public bool cantSendRequest = false;

		[ProtoBuf.ProtoMember(6)]
		public bool cantSendGift = false;

		public string Fbuid
		{
			get { return fbuid; }
		}

		public string Fullname
		{
			get { return fbName; }
		}

		public string PictureLink
		{
			// Builds the square picture URL from fbuid on every read by calling the FacebookHelper
			// singleton; the URL itself is not stored.
			get { return Belsavel.Social.FacebookHelper.Instance.GraphProfilePictureUrlForFbuid(Fbuid, "square"); }
		}

		public int Level
		{
			get { return level; }
		}
	}
	
	[System.Serializable]
	[ProtoContractTemplate]
	public class FacebookFriendPlayingGameDictionaryMessage : ProtobufDictionary<string, FacebookFriendPlayingGameMessage>
	{
	}
}
