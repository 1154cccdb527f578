/*
 * Steps through a board's slots by a flat index, first coordinate fastest, stopping only at slots
 * of type T that Accepts allows; subclasses narrow the choice by overriding Accepts.
 */
namespace Belsavel.Puzzle
{
    public class SlotEnumerator<T> where T : class, ITileSlot
    {
        protected readonly IPuzzleBoard _board;
        private int _index = -1;

        public SlotEnumerator(IPuzzleBoard board)
        {
            _board = board;
        }

        public T Current
        {
            get
            {
                if (_index < 0 || _index >= _board.Width * _board.Height)
                {
                    return null;
                }
                // Column is the remainder and row the quotient: on a width-3 board, index 4 reads
                // Slots[1,1], and a slot not of type T comes back null.
                return _board.Slots[_index % _board.Width, _index / _board.Width] as T;
            }
        }

        public bool MoveNext()
        {
            int count = _board.Width * _board.Height;
            while (++_index < count)
            {
                if (Accepts(Current))
                {
                    return true;
                }
            }
            // Pinning the index at count keeps Current null after the end.
            _index = count;
            return false;
        }

        public void Reset()
        {
            _index = -1;
        }

        protected virtual bool Accepts(T slot)
        {
            return slot != null;
        }
    }
}
