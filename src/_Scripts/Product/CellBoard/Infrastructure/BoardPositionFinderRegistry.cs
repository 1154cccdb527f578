/*
 * Keeps one shared position-finder instance per type and creates it on first request through its
 * parameterless constructor.
 */
using System;
using Belsavel.CellBoard.PositionFinders;
using System.Collections.Generic;

namespace Belsavel.CellBoard {
    public static class BoardPositionFinderRegistry
    {
        static Dictionary<Type, IBoardPositionFinder> _finders;

        static BoardPositionFinderRegistry()
        {
            _finders = new Dictionary<Type, IBoardPositionFinder>();
        }

        public static IBoardPositionFinder GetFinder<T>()
        {
            return GetFinder(typeof(T));
        }

        /// <summary>
        /// The first request for a type creates its finder; later requests return the same cached
        /// instance.
        /// </summary>
        public static IBoardPositionFinder GetFinder(Type type)
        {
            if (!_finders.ContainsKey(type)) {
                _finders[type] = MakeFinder(type);
            }
            return _finders[type];
        }

        public static IBoardPositionFinder GetNullFinder()
        {
            return GetFinder(typeof(NullBoardPositionFinder));
        }

        /// <summary>
        /// If construction or the cast throws, a NullBoardPositionFinder is returned and cached
        /// under the requested type.
        /// </summary>
        private static IBoardPositionFinder MakeFinder(Type type)
        {
            IBoardPositionFinder finder = new NullBoardPositionFinder();
            try {
                finder = (IBoardPositionFinder)Activator.CreateInstance(type);
            } catch (Exception) { 
                // do nothing
            }
            return finder;
        }
    }
}
