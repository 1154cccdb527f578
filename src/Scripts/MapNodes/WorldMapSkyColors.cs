/*
 * Holds two inspector-set colors, one for the sky top and one for the ground bottom.
 */
using UnityEngine;
namespace Belsavel.Game
{
    public class WorldMapSkyColors : MonoBehaviour
    {
        public Color topSkyColor;
        public Color bottomGroundColor;
    }
}
