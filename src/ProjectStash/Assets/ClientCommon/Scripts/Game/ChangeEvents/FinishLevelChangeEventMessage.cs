/*
 * Protobuf change event summarising a finished level: score, stars, moves, reshuffles, items used,
 * goal state, whether the player left early, attempts, seed and starting moves. Field 1 is the
 * required shared envelope, created in the constructor. The two item lists stay null until the
 * caller assigns them.
 */
namespace Belsavel.Game.ChangeEvents {
	using System.Collections.Generic;
	using ProtoBuf;
	using Belsavel.Core.ChangeEvents;
	using Belsavel.Core.Protobuf;
	using Belsavel.Core;
	
	[ProtoContract()]
	public class FinishLevelChangeEventMessage : ProtobufMessage, IChangeEvent{
		[ProtoMember(1, IsRequired = true, Name = @"changeEventMessage")]
		public ChangeEventMessage ChangeEventMessage { get; private set; }
		
		/// <summary>
		/// The numbers in ProtoMember are wire tags, not positions. Renumbering or reusing one
		/// would misread data already encoded with this contract.
		/// </summary>
		[ProtoMember(2)]
		public int levelNumber = default(int);
		
		[ProtoMember(3)]
		public int score = default(int);
		
		[ProtoMember(4)]
		public int stars = default(int);
		
		[ProtoMember(5)]
		public int movesMade = default(int);
		
		[ProtoMember(6)]
		public int timesReshuffled = default(int);
		
		[ProtoMember(7)]
		public int resourcesAtEndOfGame = default(int);
		
		[ProtoMember(8)]
		public List<int> allItemsUsed;
		
		[ProtoMember(9)]
		public List<int> allPaidItemsUsed;

		[ProtoMember(10)]
		public int revision = default(int);

		[ProtoMember(11)]
		public int winConditionRemaining = default(int);

		[ProtoMember(12)]
		public bool leftGameEarly = default(bool);

		[ProtoMember(13)]
		public int attempts = default(int);

		[ProtoMember(14)]
		public int seed = default(int);

		[ProtoMember(15)]
		public int goalType = default(int);

		[ProtoMember(16)]
		public int startingMoves = default(int);

		[ProtoMember(17)]
		public string goalProgress = default(string);
		
		public FinishLevelChangeEventMessage() {
			this.ChangeEventMessage = new ChangeEventMessage();
		}
	}
}
