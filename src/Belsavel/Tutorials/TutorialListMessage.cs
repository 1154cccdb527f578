/*
 * Serializable list of tutorial messages, built on the ProtobufList template.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [Serializable]
  [ProtoContractTemplate]
  public class TutorialListMessage : ProtobufList<TutorialMessage>
  {}
}
