/*
 * Holds a layer number for a spreadable-plus tile. As an IRecipeType it gives a descriptor tagged
 * SpreadablePlus that carries no layer, and BossTossImage derives a texture file name from the
 * layer. Equality and hashing depend only on layer.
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
    [ProtoContract]
    public class TilePrimaryPropertySpreadablePlusMessage : Belsavel.Core.Protobuf.ProtobufMessage, IRecipeType
    {
        [ProtoMember(1)]
        public int layer;

        /// <summary>
        /// Cache that is not serialized and not copied; it is rebuilt on demand.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage;

        public TilePrimaryPropertySpreadablePlusMessage()
        {
        }

        public TilePrimaryPropertySpreadablePlusMessage(TilePrimaryPropertySpreadablePlusMessage other)
        {
            layer = other.layer;
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // Built once; it stays valid when layer changes because it does not record the
                // layer.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.SpreadablePlus;
                }

                return _recipeAmountMessage;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertySpreadablePlusMessage o = obj as TilePrimaryPropertySpreadablePlusMessage;
            if ((object)o == null) return false;
            
            // Equality follows layer alone; the cache is ignored.
            if (layer != o.layer) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // With the seed at 0 the hash is exactly layer.
            hash = hash * 397 ^ layer;
            return hash;
        }

        public string BossTossImage()
        {
            // Computed each call; layer 3 gives "spreadable_plus3_texture.png", with no separator
            // between "plus" and the number.
            string layerImageName = string.Format("spreadable_plus{0}_texture.png", layer);
            return layerImageName;
        }
    }
}
