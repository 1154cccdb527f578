/*
 * Holds a drop-ingredient type, and as an IRecipeType gives a recipe descriptor tagged
 * DropIngredient that carries that type. It defines no Equals or GetHashCode of its own, so
 * comparisons use whatever ProtobufMessage provides.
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
    public class TilePrimaryPropertyDropIngredientMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        [ProtoMember(1)]
        public DropIngredientType type;

        private RecipeAmountMessage _recipeAmountMessage;

        public TilePrimaryPropertyDropIngredientMessage()
        {
        }

        /// <summary>
        /// Copies the ingredient type; the descriptor cache is left empty.
        /// </summary>
        public TilePrimaryPropertyDropIngredientMessage(TilePrimaryPropertyDropIngredientMessage other)
        {
            type = other.type;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                if (_recipeAmountMessage == null)
                {
                    // The type is captured on first read, and the cached descriptor does not
                    // follow later changes to it.
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.DropIngredient;
                    _recipeAmountMessage.dropIngredientType = type;
                }

                return _recipeAmountMessage;
            }
        }
    }
}
