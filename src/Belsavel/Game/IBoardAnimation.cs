/*
 * A board animation that is started once, polled with ShouldDestroy, and then destroyed.
 */
namespace Belsavel.Game
{
    public interface IBoardAnimation
    {
        void StartAnimation();
        bool ShouldDestroy();
        void Destroy();
    }
}
