/*
 * Initialization contract with a separate pre-login step, reporting success, failure and an error
 * message.
 */
namespace Belsavel.Core.Initialization
{
    public interface IInitializable
    {
        void Initialize();

        void InitializeBeforeLogin();

        bool IsInitialized { get; }

        bool InitializedFailed { get; }

        string InitializeErrorMessage { get; }
    }
}
