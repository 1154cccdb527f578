/*
 * Holds an integer state for a tile, and as an IRecipeType gives a recipe descriptor tagged
 * Control that does not carry the state. Equality and hashing use state alone.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Core.ITS;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    [ProtoContract]
    public class TilePrimaryPropertyControlMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        [ProtoMember(1)]
        public int state;

        /// <summary>
        /// Cached descriptor; not serialized, so every decoded or copied instance builds its own on
        /// first read.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage;

        public TilePrimaryPropertyControlMessage()
        {
        }

        /// <summary>
        /// Copies state only; the cache stays empty until it is needed.
        /// </summary>
        public TilePrimaryPropertyControlMessage(TilePrimaryPropertyControlMessage other)
        {
            state = other.state;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // Built once; later reads return the same object even if state changes, which is
                // harmless because the descriptor does not record state.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Control;
                }

                return _recipeAmountMessage;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertyControlMessage o = obj as TilePrimaryPropertyControlMessage;
            if ((object)o == null) return false;
            
            if (state != o.state) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // With the seed at 0 the hash is exactly state.
            hash = hash * 397 ^ state;
            return hash;
        }
    }
}
