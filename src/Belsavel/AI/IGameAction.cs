namespace Belsavel.AI
{
    public interface IGameAction
    {
        void Execute();

        void Stop();

        void Undo();
    }
}
