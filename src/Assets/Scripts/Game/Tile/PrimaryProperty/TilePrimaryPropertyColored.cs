/*
 * Represents an ordinary coloured piece that matches tiles of the same colour, can fall, swap and
 * be reshuffled, and is removed by any match. SetupGameObject picks the prefab from the
 * normal-tile table by the parent tile's colour and keeps the loaded instance. DestroyGameObject
 * then hands that instance back to the object pool under the same file name. Removal scores as a
 * normal removal or a recipe removal rather than as a property removal.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belsavel.Game
{
    public class TilePrimaryPropertyColored : ITilePrimaryProperty
    {
        private const string GAMEOBJECT_NAME = "Tile Primary Property Colored";
        public TilePrimaryPropertyColoredMessage message;
        private GameObject gameObject;
        /// <summary>
        /// The loaded prefab instance, kept separate from the container so it can be pooled instead
        /// of destroyed.
        /// </summary>
        private GameObject _tileGameObject;
        /// <summary>
        /// Prefab name, used both to load the instance and as the name given to the pool when the
        /// instance is returned.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Maps the six colours to their UI images, and any other value gives null.
        /// </summary>
        public static string IngredientImage(Tile.Color tileColor)
        {
            switch (tileColor)
            {
                case Tile.Color.Color1:
                    return "type1_ui.png";
                case Tile.Color.Color2:
                    return "type2_ui.png";
                case Tile.Color.Color3:
                    return "type3_ui.png";
                case Tile.Color.Color4:
                    return "type4_ui.png";
                case Tile.Color.Color5:
                    return "type5_ui.png";
                case Tile.Color.Color6:
                    return "type6_ui.png";
                default:
                    return null;
            }
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                return message.RecipeAmountMessage;
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.Colored;
        }

        private List<ParticleDescriptor> _removalParticles;

        /// <summary>
        /// Built once from the colour on first read: a colour whose int value is 2 uses
        /// "PIECE_MATCH_2". The cached list is not rebuilt if the colour changes later.
        /// </summary>
        public List<ParticleDescriptor> RemovalParticles
        {
            get {
                if (_removalParticles == null)
                {
                    _removalParticles = new List<ParticleDescriptor>();
                    string assetKey = Core.AssetRegistry.Instance.GetAssetName("PIECE_MATCH_" + (int)message.color);
                    _removalParticles.Add(new ParticleDescriptor(assetKey, SpecialTileType.None));
                }

                return _removalParticles;
            }
        }

        public void SetupWithMessage(Core.Protobuf.ProtobufMessage msg)
        {
            message = new TilePrimaryPropertyColoredMessage((TilePrimaryPropertyColoredMessage)msg);
        }

        /// <summary>
        /// Destroys any earlier object, then looks up the prefab for the parent tile's colour. When
        /// that colour has no prefab, it returns without creating a container and without touching
        /// the previous property's object. Otherwise the previous object is removed only once the
        /// new prefab has loaded.
        /// </summary>
        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);
            _fileName = FileNameForDescriptor (parent.TileColor);
            if (_fileName == null)
            {
                return;
            }
            gameObject = new GameObject(GAMEOBJECT_NAME);
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            Core.PrefabLoader.InstantiateOnObject(gameObject, _fileName, loadedObject =>
            {
                _tileGameObject = loadedObject;
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
            });
        }

        /// <summary>
        /// TryGetValue leaves prefabName null when the colour has no entry, and SetupGameObject
        /// treats null as no prefab.
        /// </summary>
        private string FileNameForDescriptor(Tile.Color type)
        {
            TileToPrefabMapMessage tilePrefabs = Singleton<AppConstants>.Instance.TilePrefabs;
            string prefabName = null;
            tilePrefabs.normalTiles.data.TryGetValue((int)type, out prefabName);
            return prefabName;
        }

        /// <summary>
        /// The prefab instance goes back to the pool when a pool exists and is destroyed otherwise,
        /// and the container is destroyed separately afterwards. Scoring uses the recipe or the
        /// normal-removal score type.
        /// </summary>
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
                return;

            if (Singleton<Core.ObjectPool>.Instance != null)
            {
                Singleton<Core.ObjectPool>.Instance.AddObject(_tileGameObject, _fileName);
            }
            else
            {
                GameObject.Destroy(_tileGameObject);
            }

            _tileGameObject = null;

            GameObject.Destroy(gameObject);
            gameObject = null;

            if (shouldScore)
            {
                if (isRecipe)
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.Recipe);
                else
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.NormalRemoval);
            }
        }

        public Core.Protobuf.ProtobufMessage MessageCopy()
        {
            return new TilePrimaryPropertyColoredMessage(message);
        }

        /// <summary>
        /// Any match removes the piece, so this always reports a change.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            return true;
        }

        /// <summary>
        /// Adjacent matches have no effect, matching AffectedByAdjacentMatch returning false.
        /// </summary>
        public void UpdateWithAdjacentMatch(Tile t, float delay) {}

        public bool CanBeRemoved()
        {
            return true;
        }

        public bool CanFall()
        {
            return true;
        }

        public bool CanBeSwapped()
        {
            return true;
        }

        /// <summary>
        /// Compares the stored colour with the other tile's colour, and only equal colours match.
        /// </summary>
        public bool CanMatchWith(Tile t)
        {
            if (message.color != t.TileColor)
                return false;

            return true;
        }

        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            return true;
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType swapType)
        {
            return true;
        }

        public bool Reshufflable()
        {
            return true;
        }

        public bool Controllable()
        {
            return false;
        }

        public bool AffectedByAdjacentMatch(TileSlot slot = null)
        {
            return false;
        }

        public bool CanBeStackedWithSlotProperty(TileSlotPropertyType slotType)
        {
            return true;
        }

        public bool AffectedByPinata()
        {
            return true;
        }

        public bool AffectedByBurrow()
        {
            return true;
        }

        public bool AffectedBySplitter()
        {
            return true;
        }

        public bool AffectedBySpreadable()
        {
            return true;
        }

        public bool PrioritizedByFirework()
        {
            return false;
        }

        public bool AffectUnderlyingSlotOnMatch()
        { 
            return true;
        }
    };
}
