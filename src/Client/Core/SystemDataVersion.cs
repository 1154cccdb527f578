/*
 * Exposes the system data version string from the game context; SDV yields an empty string instead
 * of null until a value arrives.
 */
using UnityEngine;

namespace Belsavel.Core
{
    using Belsavel.Core.GameContext;
    
    public class SystemDataVersion : Belsavel.Core.GameContextModel<string, SystemDataVersion>
    {
        public string SDV
        {
            get
            {
                if (Data != null)
                {
                    return Data;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
