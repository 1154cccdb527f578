/*
 * Models initialised with the controller; GameContextComponentLoader calls InitGameContextModel on
 * each one it finds.
 */
using Belsavel.Core.GameContext;

namespace Belsavel.Core
{
    public interface IGameContextModel
    {
        void InitGameContextModel(GameContextController gcController);
    }
}
