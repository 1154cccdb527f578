/*
 * A property with no data fields: every instance equals every other, the hash is always 0, and the
 * recipe descriptor is tagged Spreadable.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Core.ITS;

namespace Belsavel.Game
{
    [ProtoContract]
    public class TilePrimaryPropertySpreadableMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        private RecipeAmountMessage _recipeAmountMessage;
        
        public TilePrimaryPropertySpreadableMessage()
        {
        }

        /// <summary>
        /// Nothing to copy; the constructor lets TilePrimaryPropertyMessage clone every property
        /// kind the same way.
        /// </summary>
        public TilePrimaryPropertySpreadableMessage(TilePrimaryPropertySpreadableMessage other)
        {
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // Built once on first read and shared by all later reads of this instance.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Spreadable;
                }

                return _recipeAmountMessage;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertySpreadableMessage o = obj as TilePrimaryPropertySpreadableMessage;
            if ((object)o == null) return false;

            // Any two instances are equal because there is no state to compare.
            return true;
        }

        public override int GetHashCode()
        {
            // A constant hash that matches the all-equal rule above.
            int hash = 0;
            return hash;
        }
    }
}
