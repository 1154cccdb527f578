/*
 * Keeps the state of a burrow piece on the board and drives its visuals from that state. The
 * state, priority and recipe data live in a message object set by SetupWithMessage, which must run
 * before any accessor because they all read it. SetupGameObject loads the burrow prefab under the
 * tile. Whenever no Animator is cached, PlayAnimationForState loads a second critter prefab onto
 * the same object, fills the spread lookup and caches the Animator. A match turns a Reinforced
 * burrow into a Damaged one, and the piece becomes removable only once it reaches Destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Audio;

namespace Belsavel.Game
{
    public class TilePrimaryPropertyBurrow : ITilePrimaryProperty
    {
        public int collectionAmount = 3;
        public TilePrimaryPropertyBurrowMessage message;
        public GameObject gameObject;
        private Animator _animator;
        /// <summary>
        /// Maps child names of the critter prefab to their objects, and SetupBurrowCritter fills in
        /// the null entries. There is no "spread4" key, so an index of 4 in SpreadIndices activates
        /// nothing in ToggleSpreadObjects.
        /// </summary>
        private Dictionary<string, GameObject> _spreadObjects = new Dictionary<string, GameObject>()
        {
            {"spread0", null},
            {"spread1", null},
            {"spread2", null},
            {"spread3", null},   
            {"spread5", null},
            {"spread6", null},
            {"spread7", null},
            {"spread8", null},
        };

        /// <summary>
        /// Indices read by ToggleSpreadObjects: index n selects the child named "spread" + n, so 7
        /// selects "spread7".
        /// </summary>
        private List<int> _spreadIndices = new List<int>();

        /// <summary>
        /// The setter replaces the list without refreshing any visuals, so the change shows only at
        /// the next ToggleSpreadObjects call.
        /// </summary>
        public List<int> SpreadIndices
        {
            get {
                return _spreadIndices;
            }
            set {
                _spreadIndices = value;
            }
        }

        private MeshRenderer _renderer;

        /// <summary>
        /// Looked up lazily from the loaded prefab and then cached. Before the prefab loads it
        /// stays null. Unity's overloaded == treats a destroyed renderer as null, so after the
        /// object is rebuilt the next read searches the new hierarchy.
        /// </summary>
        public MeshRenderer Renderer
        {
            get
            {               
                if (_renderer == null && gameObject != null)
                {
                    _renderer = gameObject.GetComponentInChildren<MeshRenderer>();                    
                }

                return _renderer;
            }
        }

        /// <summary>
        /// The state is stored as an int in the message and cast to BurrowState. The setter does
        /// nothing when the value is unchanged, so assigning the current state never retriggers an
        /// animation or a sound.
        /// </summary>
        public virtual BurrowState State
        {
            get
            {
                return (BurrowState)message.state;
            }
            set
            {
                if (message.state != (int)value)
                {
                    message.state = (int)value;
                    PlayAnimationForState();
                }
            }
        }

        public const int MAX_PRIORITY = 9;

        public int Priority
        {
            get
            {
                return message.priority;
            }
            set
            {
                message.priority = value;
            }
        }

        /// <summary>
        /// Relies on the declaration order of BurrowState: any state but Damaged moves to the next
        /// enum value, while Damaged goes straight to Destroyed. Each change goes through the State
        /// setter, so the matching animation plays.
        /// </summary>
        public void AdvanceToNextState()
        {
            if (State == BurrowState.Damaged)
            {
                State = BurrowState.Destroyed;
            }
            else
            {
                State = State + 1;
            }
            
        }

        /// <summary>
        /// Available becomes Targeted, and every other state, including Damaged or Destroyed,
        /// returns to Available.
        /// </summary>
        public void ToggleState()
        {
            if (State == BurrowState.Available)
            {
                State = BurrowState.Targeted;
            }
            else
            {
                State = BurrowState.Available;
            }
        }

        /// <summary>
        /// Cycles the priority through 0 to MAX_PRIORITY: 8 becomes 9, and 9 wraps to 0.
        /// </summary>
        public void IncrementPriorityInEditor()
        {
            if (Priority == MAX_PRIORITY)
                Priority = 0;
            else
                Priority++;
        }

        /// <summary>
        /// Reverses the increment: 1 becomes 0, and 0 wraps to MAX_PRIORITY (9).
        /// </summary>
        public void DecrementPriorityInEditor()
        {
            if (Priority == 0)
                Priority = MAX_PRIORITY;
            else
                Priority--;
        }

        public static string IngredientImage()
        {
            return "burrow_ui.png";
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
            return TilePrimaryPropertyType.Burrow;
        }

        private List<ParticleDescriptor> _removalParticles;

        /// <summary>
        /// Built on first read and cached: a single descriptor for the asset registered under
        /// "BURROW_BREAK", with no special tile type.
        /// </summary>
        public List<ParticleDescriptor> RemovalParticles
        {
            get {
                if (_removalParticles == null)
                {
                    _removalParticles = new List<ParticleDescriptor>();
                    string assetKey = Core.AssetRegistry.Instance.GetAssetName("BURROW_BREAK");
                    _removalParticles.Add(new ParticleDescriptor(assetKey, SpecialTileType.None));
                }

                return _removalParticles;
            }
        }

        /// <summary>
        /// Casts to the burrow message type, so passing any other message type throws
        /// InvalidCastException. The property then holds a newly constructed message rather than
        /// the instance passed in.
        /// </summary>
        public void SetupWithMessage(Core.Protobuf.ProtobufMessage msg)
        {
            message = new TilePrimaryPropertyBurrowMessage((TilePrimaryPropertyBurrowMessage)msg);
        }

        /// <summary>
        /// Tears down any earlier object first, then creates an empty container under the tile's
        /// transform; passing false to SetParent keeps its local placement at the tile. The prefab
        /// name comes from the property-tile table, indexed by the Burrow type. The previous
        /// primary property's object is destroyed only inside the load callback, once the new
        /// prefab exists. The material is applied there too, because Renderer has nothing to find
        /// before then.
        /// </summary>
        public virtual void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);

            gameObject = new GameObject();
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);
            
            var burrowName = Singleton<AppConstants>.Instance.TilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Burrow];

            Core.PrefabLoader.InstantiateOnObject(gameObject, burrowName, loadedObject =>
            {
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);

                UpdateMaterialForState();
            });
        }
  
        /// <summary>
        /// Loads the critter prefab, whose name is the burrow prefab name plus "_critter", onto the
        /// same container. The first child of the loaded object holds the critters, and those whose
        /// names match keys in _spreadObjects are stored. The spread set is then applied, and the
        /// state animation is replayed once an Animator is found, because the call that started
        /// this load returned without animating.
        /// </summary>
        private void SetupBurrowCritter()
        {
            var burrowName = Singleton<AppConstants>.Instance.TilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Burrow];
            var burrowNameCritter = burrowName + "_critter";

            Core.PrefabLoader.InstantiateOnObject(gameObject, burrowNameCritter, loadedObject =>
            {
                var crittersContainer = loadedObject.transform.GetChild(0);
                if (crittersContainer == null)
                    return;

                for (var i = 0; i < crittersContainer.childCount; ++i)
                {
                    GameObject critter = crittersContainer.GetChild(i).gameObject;

                    if(_spreadObjects.ContainsKey(critter.name))
                    {
                        _spreadObjects[critter.name] = critter;
                    }
                }

                ToggleSpreadObjects();
                _animator = loadedObject.GetComponentInChildren<Animator>();
                if (_animator != null)
                {
                    PlayAnimationForState();
                }
            });
        }

        /// <summary>
        /// Parses the last character of the name as a number: "spread7" gives 7, and "spread12"
        /// gives 2. A null or empty name gives -1, while a last character that isn't a digit gives
        /// 0, because TryParse sets its out value to 0 on failure.
        /// </summary>
        private int GetIndexFromName(string name)
        {
            var index = -1;

            if(!string.IsNullOrEmpty(name))
            {
                var char_to_extract = name.Substring(name.Length - 1);
                int.TryParse(char_to_extract, out index);
            }

            return index;
        }

        /// <summary>
        /// Returns before scoring when there is no object, so a property that was never built
        /// awards nothing. Otherwise recipe removals use the recipe-property score and all other
        /// removals use the property-removal score.
        /// </summary>
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {            
            if (gameObject == null)
                return;

            GameObject.Destroy(gameObject);
            gameObject = null;

            if (shouldScore)
            {
                if (isRecipe)
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.RecipeProperty);
                else
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
            }
        }

        public Core.Protobuf.ProtobufMessage MessageCopy()
        {
            return new TilePrimaryPropertyBurrowMessage(message);
        }

        /// <summary>
        /// Only a Reinforced burrow reacts: it becomes Damaged, which plays the crying sound and
        /// the Leave trigger, and the method returns true. Every other state ignores the match and
        /// returns false. The tile, match and delay arguments are not read.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            if (State == BurrowState.Reinforced)
            {
                State = BurrowState.Damaged;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adjacent matches are handled exactly like direct matches, with no match data.
        /// </summary>
        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {
            UpdateWithMatch(removedTile, null, delay);    
        }

        /// <summary>
        /// Removal is allowed only once the state has reached Destroyed.
        /// </summary>
        public bool CanBeRemoved()
        {
            return State == BurrowState.Destroyed;
        }

        public bool CanFall()
        {
            return false;
        }

        public bool CanBeSwapped()
        {
            return false;
        }

        public bool CanMatchWith(Tile t)
        {
            return false;
        }

        /// <summary>
        /// Every special tile type except TypeDestroyer affects the burrow.
        /// </summary>
        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            return specialTileType != SpecialTileType.TypeDestroyer;
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {
            // The three swap types listed here leave the burrow untouched, and every other swap
            // type affects it.
            switch (specialSwapType)
            {
                case SpecialSwapType.LineBlasterPlusTypeDestroyer:
                case SpecialSwapType.CrossBlasterPlusTypeDestroyer:
                case SpecialSwapType.TypeDestroyer:
                    return false;
            }

            return true;
        }

        public bool Reshufflable()
        {
            return false;
        }

        public bool Controllable()
        {
            return false;
        }

        public bool AffectedByAdjacentMatch(TileSlot slot = null)
        {
            // A chain on the slot shields the burrow from adjacent matches. A null slot, or a slot
            // with any other properties, lets them through.
            if (slot != null && slot.properties.ContainsKey(TileSlotPropertyType.Chain))
            {
                return false;
            }

            return true;
        }

        public bool CanBeStackedWithSlotProperty(TileSlotPropertyType slotType)
        {
            return true;
        }

        public bool AffectedByPinata()
        {
            return false;
        }

        public bool AffectedByBurrow()
        {
            return false;
        }

        public bool AffectedBySplitter()
        {
            return false;
        }

        public bool AffectedBySpreadable()
        {
            return false;
        }

        /// <summary>
        /// Fireworks favour the burrow only while it is Reinforced, the only state that
        /// UpdateWithMatch changes.
        /// </summary>
        public bool PrioritizedByFirework()
        {
            return IsVulnerable();
        }

        public bool AffectUnderlyingSlotOnMatch()
        {
            return false;
        }

        /// <summary>
        /// Waits delay seconds and then refreshes the material. This class is not a MonoBehaviour,
        /// so another component has to run it as a coroutine.
        /// </summary>
        IEnumerator TriggerUpdateAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            TriggerUpdate();
        }

        void TriggerUpdate()
        {
            // handle update of burrow state here
            UpdateMaterialForState();
        }

        /// <summary>
        /// IsVulnerable and IsInvincible are exact complements, and Reinforced is the only
        /// vulnerable state.
        /// </summary>
        public bool IsVulnerable()
        {
            return State == BurrowState.Reinforced;
        }

        public bool IsInvincible()
        {
            return State != BurrowState.Reinforced;
        }

        /// <summary>
        /// Applies the same honeycomb material whatever the state. It does nothing until the prefab
        /// has loaded and a MeshRenderer exists.
        /// </summary>
        public virtual void UpdateMaterialForState()
        {
            if (Renderer == null)
            {
                return;
            }

            var matName = "honeycomb_material";
            
            Core.MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, matName, Renderer);
        }

        /// <summary>
        /// With no Animator, this starts loading the critter prefab instead of animating, and the
        /// load callback calls back here once the Animator is cached. States without a case, such
        /// as Available and Reinforced, fire no trigger. Damaged and Destroyed also play a sound.
        /// </summary>
        public void PlayAnimationForState()
        {

            if (_animator == null)
            {
                SetupBurrowCritter();
                return;
            }

            switch (State)
            {
                case BurrowState.Targeted:
                    _animator.SetTrigger("Godmode");
                    break;
                case BurrowState.Occupied:
                    _animator.SetTrigger("Spread");
                    break;
                case BurrowState.Damaged:
                    AudioController.Instance.PlaySFX("sfx_critter_crying.wav");
                    _animator.SetTrigger("Leave");
                    break;
                case BurrowState.Destroyed:
                    AudioController.Instance.PlaySFX("sfx_critter_dying.wav");
                    _animator.SetTrigger("Die");
                    break;
            }
        }

        /// <summary>
        /// Hides every stored spread object, then shows only those whose "spread" + index key
        /// exists, so indices with no key are skipped. Every dictionary value is used, so this must
        /// run after SetupBurrowCritter has filled the entries.
        /// </summary>
        public void ToggleSpreadObjects()
        {
            var enumerator = _spreadObjects.GetEnumerator();
            while(enumerator.MoveNext())
            {
                enumerator.Current.Value.SetActive(false);
            }

            for (var i = 0; i < _spreadIndices.Count; ++i)
            {
                var spreadName = "spread" + _spreadIndices[i];

                if (_spreadObjects.ContainsKey(spreadName))
                    _spreadObjects[spreadName].SetActive(true);
            }
        }

        public string PieceMaterial()
        {
            return "trapped0_material";
        }

    }
}
