using System;

namespace Belsavel.Core
{
    /// <summary>
    /// Marker attribute with no data; its presence alone matters.
    /// </summary>
    public class ReadOnlyAttribute : Attribute
    {
    }
}
