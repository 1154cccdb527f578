/*
 * Holds a tile's charge as a protobuf message and, through IRecipeType, supplies a recipe
 * descriptor tagged Chargeable that carries no charge value. Equality and hashing look only at
 * charge.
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
    public class TilePrimaryPropertyChargeableMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        [ProtoMember(1)]
        public int charge;

        /// <summary>
        /// Not serialized because it has no ProtoMember; it is built on first read and reused
        /// afterwards.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage;

        public TilePrimaryPropertyChargeableMessage()
        {
        }

        /// <summary>
        /// Copies only charge; the copy builds its own descriptor when first asked.
        /// </summary>
        public TilePrimaryPropertyChargeableMessage(TilePrimaryPropertyChargeableMessage other)
        {
            charge = other.charge;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // The descriptor is created once, so every later read returns that same instance
                // and any change a caller makes to it persists.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Chargeable;
                }

                return _recipeAmountMessage;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertyChargeableMessage o = obj as TilePrimaryPropertyChargeableMessage;
            if ((object)o == null) return false;
            
            if (charge != o.charge) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Starting from 0 the result is 0*397 ^ charge, which is just charge; a charge of 4
            // hashes to 4.
            hash = hash * 397 ^ charge;
            return hash;
        }
    }
}
