/*
 * Protobuf state of one quest: a start time, completion and expiry flags, skipped task ids and
 * per-task progress values. SetProgressForTaskIndex grows taskProgress as needed, so any
 * non-negative index can be written.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContract]
    public class QuestProgressMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public long startTime;

        [ProtoMember(2)]
        public bool isComplete;

        [ProtoMember(3)]
        public bool isExpired;

        [ProtoMember(4)]
        public List<int> skippedTaskIds;

        [ProtoMember(5)]
        public List<double> taskProgress;

        /// <summary>
        /// Negative indexes are ignored. A null list is created first, then zeros pad it up to the
        /// index: [0.5] with index 3 and progress 1 becomes [0.5, 0, 0, 1].
        /// </summary>
        public void SetProgressForTaskIndex(int taskIndex, double progress)
        {
            if (taskIndex < 0)
            {
                return;
            }
            if (taskProgress == null)
            {
                taskProgress = new List<double>();
            }
            while (taskProgress.Count <= taskIndex)
            {
                taskProgress.Add(0);
            }
            taskProgress[taskIndex] = progress;
        }
    }
}
