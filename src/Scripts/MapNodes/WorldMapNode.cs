/*
 * Tags a world-map node with level and region IDs and a node-controller link that is cleared on
 * destroy.
 */
using UnityEngine;
using Belsavel.Core;
namespace Belsavel.Game
{
    public class WorldMapNode : MonoBehaviour
    {
        [ReadOnly]
        public int levelId;
        [ReadOnly]
        public int regionId;

        public LevelNodeController nodeController;

        void OnDestroy()
        {
            nodeController = null;
        }
    }
}
