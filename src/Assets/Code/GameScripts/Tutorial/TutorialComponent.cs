using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    // TutorialComponent is the base component that can be tied to a tutorial
    // Components within this class require the following functions
    // TutorialComponentType: classifies which component type they are
    // ConvertToMessage: converts concrete class to message for serialization
    // SetupWithMessage: loads the specified message to it's known instance
    // Specific ways to make a component:
    // Refer to the example TutorialComponentDialog for an example of how to implement the features above
    // Look at TutorialComponentDialog.prefab for ways to setup how to use components
    // See TutorialStep.prefab for the tutorial components that exist in game
    public abstract class TutorialComponent : MonoBehaviour
    {
        /// <summary>
        /// ConvertToMessage must produce the message type that the same subclass's SetupWithMessage
        /// casts to. Otherwise loading throws on the cast.
        /// </summary>
        public abstract TutorialComponentType ComponentType();
        public abstract ProtobufMessage ConvertToMessage();
        public abstract void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_);
    }
}
