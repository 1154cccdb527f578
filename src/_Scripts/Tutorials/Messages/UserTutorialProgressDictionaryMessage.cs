/*
 * Serializable protobuf map from tutorial id to the user's progress record for that tutorial.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Tutorials
{
  [Serializable]
  [ProtoContractTemplate]
  public class UserTutorialProgressDictionaryMessage : ProtobufDictionary<int, UserTutorialProgressMessage>
  {}
}
