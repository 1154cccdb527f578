/*
 * Wraps a single tile color, and as an IRecipeType gives a recipe descriptor tagged Colored that
 * carries that color. Equality and hashing depend only on color.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Core.ITS;
using Belsavel.Puzzle;
using Constants = Belsavel.StaticData.Constants;

namespace Belsavel.Game
{
    [Serializable]
    [ProtoContract]
    public class TilePrimaryPropertyColoredMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        [ProtoMember(1)]
        public Tile.Color color;

        /// <summary>
        /// Lazy cache, not serialized and not copied by the copy constructor.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage;
        
        public TilePrimaryPropertyColoredMessage()
        {
        }

        public TilePrimaryPropertyColoredMessage(TilePrimaryPropertyColoredMessage other)
        {
            color = other.color;
        }

        /// <summary>
        /// Builds the message directly from a color.
        /// </summary>
        public TilePrimaryPropertyColoredMessage(Tile.Color type_)
        {
            color   = type_;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // The color is captured when the descriptor is first built; a color set after that
                // first read is not reflected, because the cached descriptor is never rebuilt.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Colored;
                    _recipeAmountMessage.tileColor = color;
                }

                return _recipeAmountMessage;
            }
        }
        
        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertyColoredMessage o = obj as TilePrimaryPropertyColoredMessage;
            if ((object)o == null) return false;
            
            if (color != o.color) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Convert.ToInt32 turns the enum into its underlying number, so the hash equals that
            // number.
            hash = hash * 397 ^ Convert.ToInt32(color);
            return hash;
        }
    }
}
