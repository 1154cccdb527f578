/*
 * Game-context model that wraps the vignette dictionary message; Vignettes returns that message's
 * underlying dictionary keyed by int.
 */
using System.Collections.Generic;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    public class WorldMapVignettes : GameContextModel<WorldMapVignetteDictionaryMessage, WorldMapVignettes> 
    {
        public WorldMapVignettes()
        {}

        public Dictionary<int, WorldMapVignetteMessage> Vignettes
        {
            get { return Data.data; }
        }
    }
}
