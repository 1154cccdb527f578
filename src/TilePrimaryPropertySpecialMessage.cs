/*
 * Describes a special tile by its color and special kind. Its recipe descriptor is tagged Colored
 * and carries the tile color, so for recipe purposes it reports the same shape as a plain colored
 * tile, and the special kind is left out. Equality and hashing use both fields.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Core.ITS;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    [Serializable]
    [ProtoContract]
    public class TilePrimaryPropertySpecialMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        [ProtoMember(1)]
        public Tile.Color tileColor;

        [ProtoMember(2)]
        public SpecialTileType specialType;

        /// <summary>
        /// Lazy cache, not serialized; it can stay null for good, as explained below.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage;
        
        public TilePrimaryPropertySpecialMessage()
        {
        }

        public TilePrimaryPropertySpecialMessage(TilePrimaryPropertySpecialMessage other)
        {
            tileColor   = other.tileColor;
            specialType = other.specialType;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // With a color of None nothing is cached and every read returns null until a real
                // color is set. Once the descriptor is built, later color changes are not
                // reflected.
                if (_recipeAmountMessage == null && tileColor != Tile.Color.None)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Colored;
                    _recipeAmountMessage.tileColor = tileColor;
                }

                return _recipeAmountMessage;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertySpecialMessage o = obj as TilePrimaryPropertySpecialMessage;
            if ((object)o == null) return false;
            
            // specialType is compared as well, so two tiles of one color but different special
            // kinds are unequal.
            if (tileColor != o.tileColor) return false;
            if (specialType != o.specialType) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Mixes color first and then the special kind, so swapping the two values generally
            // changes the hash.
            hash = hash * 397 ^ Convert.ToInt32(tileColor);
            hash = hash * 397 ^ Convert.ToInt32(specialType);
            return hash;
        }
    }
}
