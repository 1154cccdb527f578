/*
 * Marker attribute with no members; only its presence carries meaning.
 */
using System;

namespace Belsavel.Core
{
    public class DisableInspectorOnPlayAttribute : Attribute
    {
    }
}
