/*
 * Serializable record of one expansion's progress: an id, a time at which it matures and a
 * completion flag. The state is worked out on each read by comparing matureTime with
 * TimeUtils.Now. An entry therefore moves from expanding to mature with no write, and Fertilize
 * brings maturity forward to the current moment.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class UserExpansionMessage : ProtobufMessage
	{
		/// <summary>
		/// Aliases for ExpansionState values. The ExpansionState property below never returns
		/// NotStarted.
		/// </summary>
		public static class State
		{
			public const ExpansionState NotStarted = ExpansionState.NOT_STARTED;
			public const ExpansionState Expanding = ExpansionState.EXPANDING;
			public const ExpansionState Mature = ExpansionState.MATURE;
			public const ExpansionState Complete = ExpansionState.COMPLETED;
		}

		[ProtoMember(1)]
		public int expansionId = 0;

		[ProtoMember(2)]
		public long matureTime = 0;

		[ProtoMember(3)]
		public bool completed = false;

		public UserExpansionMessage()
		{
		}

		public UserExpansionMessage(int expansionId, long matureTime)
		{
			this.expansionId = expansionId;
			this.matureTime = matureTime;
		}

		public bool IsComplete
		{
			get { return completed; }
			set { completed = value; }
		}

		public bool IsMature
		{
			// The comparison is inclusive, so a matureTime equal to Now already counts as mature.
			get { return matureTime <= TimeUtils.Now; }
		}

		public bool CanFertilize
		{
			get { return !IsComplete && !IsMature; }
		}

		public void Fertilize()
		{
			matureTime = TimeUtils.Now;
		}

		public ExpansionState ExpansionState
		{
			get
			{
				// Completion takes precedence over maturity: a completed entry reports COMPLETED
				// even when matureTime has passed.
				if (IsComplete)
				{
					return ExpansionState.COMPLETED;
				}
				if (IsMature)
				{
					return ExpansionState.MATURE;
				}
				return ExpansionState.EXPANDING;
			}
		}
	}
}
