/*
 * Models a switch piece whose state, kept in its message, is -1 when disabled, 0 when off and
 * maxState when on. Matches turn it on, with an optional delayed update that runs as a coroutine
 * on the tile's MonoBehaviour. The Animator on the loaded prefab then receives a TurnOn or TurnOff
 * trigger to match. The piece never falls, swaps, matches or gets removed, and SetupWithMessage
 * must run first because every state method reads the message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Audio;

namespace Belsavel.Game
{
    public class TilePrimaryPropertyControl : ITilePrimaryProperty
    {
        /// <summary>
        /// Highest state, and any state at or above it counts as on.
        /// </summary>
        public int maxState = 1;
        public TilePrimaryPropertyControlMessage message;
        public GameObject gameObject;

        private ParticleSystem[] _particleSystems;
        private Animator _animator;

        /// <summary>
        /// Found lazily on the loaded prefab and cached. It stays null until that prefab exists,
        /// and Unity's == treats a destroyed Animator as null.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (_animator == null && gameObject != null)
                {
                    _animator = gameObject.GetComponentInChildren<Animator>();
                }

                return _animator;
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
            return TilePrimaryPropertyType.Control;
        }

        /// <summary>
        /// Supplies no removal particles, since CanBeRemoved never allows removal.
        /// </summary>
        public List<ParticleDescriptor> RemovalParticles
        {
            get {
                return null;
            }
        }

        public void SetupWithMessage(Core.Protobuf.ProtobufMessage msg)
        {
            message = new TilePrimaryPropertyControlMessage((TilePrimaryPropertyControlMessage)msg);
        }

        /// <summary>
        /// After the prefab loads, the previous property's object is removed. Only a piece that is
        /// on gets a trigger, so off and disabled pieces start without one.
        /// </summary>
        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);

            gameObject = new GameObject();
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            TileToPrefabMapMessage tilePrefabs = Singleton<AppConstants>.Instance.TilePrefabs;
            string controlName = tilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Control];
            Core.PrefabLoader.InstantiateOnObject(gameObject, controlName, loadedObject =>
            {
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
                if(IsOn())
                {
                    UpdateAnimationForState();    
                }
            });
        }

        /// <summary>
        /// Destroys the container without scoring; both flags are ignored.
        /// </summary>
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
                return;

            GameObject.Destroy(gameObject);
            gameObject = null;
        }

        public Core.Protobuf.ProtobufMessage MessageCopy()
        {
            return new TilePrimaryPropertyControlMessage(message);
        }

        /// <summary>
        /// Once the piece is on, further matches do nothing and the method returns false. From off,
        /// NextState moves the state from 0 to 1 and the method returns true.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            if (message.state == maxState)
                return false;

            NextState(t.tileBehaviour, delay);

            return true;
        }

        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {
            UpdateWithMatch(removedTile, null, delay);
        }

        public bool CanBeRemoved()
        {
            return false;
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

        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            return true;
        }


        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {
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
            return true;
        }

        public bool CanBeStackedWithSlotProperty(TileSlotPropertyType slotType)
        {
            return false;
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
        /// Fireworks favour the piece only while it is off, not while it is on or disabled.
        /// </summary>
        public bool PrioritizedByFirework()
        {
            return (message.state == 0);
        }

        public bool AffectUnderlyingSlotOnMatch()
        { 
            return true;
        }

        /// <summary>
        /// Steps forward and wraps past maxState to 0: with maxState 1, 0 goes to 1 and 1 goes to
        /// 0. A disabled piece is left alone. The animation update is delayed on the caller only
        /// when both a caller and a positive delay are given.
        /// </summary>
        public void NextState(MonoBehaviour caller = null, float delay = 0)
        {
            if (message.state < 0)
                return;

            message.state++;

            if (message.state > maxState)
                message.state = 0;

            if (caller != null && delay > 0)
                caller.StartCoroutine(TriggerUpdateAfterDelay(delay));
            else
                TriggerUpdate();
        }

        IEnumerator TriggerUpdateAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            TriggerUpdate();
        }

        /// <summary>
        /// Plays the same activation sound as chargeable pieces, then fires the trigger for the new
        /// state.
        /// </summary>
        void TriggerUpdate()
        {
            // handle update of control state here
            AudioController.Instance.PlaySFXNoOverlap("sfx_chargeable_activate.wav", 10);
            UpdateAnimationForState();
        }


        /// <summary>
        /// Steps back and wraps below 0 to maxState, so 1 goes to 0 and 0 goes to 1. Unlike
        /// NextState, it updates the animation at once and plays no sound.
        /// </summary>
        public void PreviousState()
        {
            if (message.state < 0)
                return;

            message.state--;

            if (message.state < 0)
                message.state = maxState;

            UpdateAnimationForState();
        }

        /// <summary>
        /// Forces the piece off, which also re-enables a disabled piece.
        /// </summary>
        public void ResetState()
        {
            message.state = 0;
            UpdateAnimationForState();
        }

        /// <summary>
        /// A state of -1 disables the piece, so NextState and PreviousState ignore it, and it fires
        /// the TurnOff trigger.
        /// </summary>
        public void DisableState()
        {
            message.state = -1;
            UpdateAnimationForState();
        }

        public bool IsOn()
        {
            return message.state >= maxState;
        }
       
        /// <summary>
        /// The disabled and off states both fire TurnOff, state 1 fires TurnOn, and any other state
        /// fires nothing. The method returns without effect while the message or the Animator is
        /// missing.
        /// </summary>
        public void UpdateAnimationForState()
        {
            if (message == null)
            {
                return;
            }

            if (Animator == null)
            {
                return;
            }

            switch (message.state)
            {
                case -1:
                    Animator.SetTrigger("TurnOff");
                    break;
                case 0:
                    Animator.SetTrigger("TurnOff");
                    break;
                case 1:
                    Animator.SetTrigger("TurnOn");
                    break;
            }
        }
    };
}
