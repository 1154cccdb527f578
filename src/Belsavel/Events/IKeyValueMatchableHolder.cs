/*
 * Exposes a list of KeyValueMatchable entries.
 */
using System.Collections.Generic;

namespace Belsavel.Events
{
    public interface IKeyValueMatchableHolder
    {
        List<KeyValueMatchable> Matchables { get; }
    }
}
