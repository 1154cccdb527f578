/*
 * Holds a splitter's hitpoints, which start at 3 when no value is given. As an IRecipeType it
 * supplies a descriptor tagged Splitter that carries no hitpoints. BossTossImage derives a texture
 * file name from the current hitpoints. Equality and hashing depend only on hitpoints.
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
    public class TilePrimaryPropertySplitterMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        /// <summary>
        /// MUTABLE
        /// </summary>
        [ProtoMember(1)]
        public int hitpoints;

        /// <summary>
        /// Cache that is not serialized; the copy constructor leaves it empty.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage;
        
        public TilePrimaryPropertySplitterMessage()
        {
            // Default hitpoints when the parameterless constructor is used.
            hitpoints = 3;
        }

        /// <summary>
        /// Any int is accepted, including zero or negative values.
        /// </summary>
        public TilePrimaryPropertySplitterMessage(int hp)
        {
            hitpoints = hp;
        }

        public TilePrimaryPropertySplitterMessage(TilePrimaryPropertySplitterMessage other)
        {
            hitpoints = other.hitpoints;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // Built once and reused; because it omits hitpoints, changes to hitpoints do not
                // make it stale.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Splitter;
                }

                return _recipeAmountMessage;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertySplitterMessage o = obj as TilePrimaryPropertySplitterMessage;
            if ((object)o == null) return false;
            
            // Compares hitpoints only; the cache plays no part.
            if (hitpoints != o.hitpoints) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // With the seed at 0 the hash equals hitpoints.
            hash = hash * 397 ^ hitpoints;
            return hash;
        }

        public string BossTossImage()
        {
            // Built on every call, so it follows the current hitpoints; for example 2 gives
            // "splitter_2_texture.png" and -1 gives "splitter_-1_texture.png".
            return string.Format("splitter_{0}_texture.png", hitpoints);
        }
    }
}
