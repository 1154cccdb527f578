/*
 * Pairs a tile color with an integer stage. It is not an IRecipeType, so
 * TilePrimaryPropertyMessage.RecipeAmountMessage returns null when this property is active.
 * Equality needs both fields to match.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Core.ITS;
using Belsavel.Core;
using Belsavel.Puzzle;
using Constants = Belsavel.StaticData.Constants;

namespace Belsavel.Game
{
    [ProtoContract]
    public class TilePrimaryPropertyPinataMessage : Belsavel.Core.Protobuf.ProtobufMessage
    {
        [ProtoMember(1)]
        public Tile.Color color;

        [ProtoMember(2)]
        public int stage;

        public TilePrimaryPropertyPinataMessage()
        {
        }

        public TilePrimaryPropertyPinataMessage(TilePrimaryPropertyPinataMessage other)
        {
            color = other.color;
            stage = other.stage;
        }

        /// <summary>
        /// type_ becomes color and count_ becomes stage.
        /// </summary>
        public TilePrimaryPropertyPinataMessage(Tile.Color type_, int count_)
        {
            color = type_;
            stage = count_;
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertyPinataMessage o = obj as TilePrimaryPropertyPinataMessage;
            if ((object)o == null) return false;
            
            // Both fields must match; the order of the two checks does not change the result.
            if (stage != o.stage) return false;
            if (color != o.color) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Example: stage 2 and a color that converts to 1 give 2*397 = 794, then 794 ^ 1 =
            // 795.
            hash = hash * 397 ^ stage;
            hash = hash * 397 ^ Convert.ToInt32(color);
            return hash;
        }
    }
}
