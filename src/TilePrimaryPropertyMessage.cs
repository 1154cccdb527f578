/*
 * A tagged union of a tile's primary property: type picks which of the nullable sub-message fields
 * is active. Property() reads the active field, SetProperty writes it along with type, and
 * RecipeAmountMessage forwards to the active field when that class implements IRecipeType. The
 * copy constructor clones every non-null field, active or not. Equals compares only the active
 * sub-messages, while GetHashCode mixes in type as well.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Core;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Core.ITS;

namespace Belsavel.Game
{
    [Serializable]
    [ProtoContract]
    public class TilePrimaryPropertyMessage : Belsavel.Core.Protobuf.ProtobufMessage
    {
        /// <summary>
        /// Selects the field that Property() returns; the other fields may still hold data and are
        /// serialized with it.
        /// </summary>
        [ProtoMember(1)]
        public TilePrimaryPropertyType type;

        [ProtoMember(2)]
        public TilePrimaryPropertyColoredMessage colored;

        [ProtoMember(3)]
        public TilePrimaryPropertySpecialMessage special;

        [ProtoMember(4)]
        public TilePrimaryPropertyDropIngredientMessage dropIngredient;

        [ProtoMember(5)]
        public TilePrimaryPropertyBreakableMessage breakable;

        [ProtoMember(6)]
        public TilePrimaryPropertyChargeableMessage chargeable;

        [ProtoMember(7)]
        public TilePrimaryPropertyPinataMessage pinata;

        [ProtoMember(8)]
        public TilePrimaryPropertySplitterMessage splitter;

        [ProtoMember(9)]
        public TilePrimaryPropertySpreadableMessage spreadable;

        [ProtoMember(10)]
        public TilePrimaryPropertyControlMessage control;

        /// <summary>
        /// Tag numbers are the fields' identity on the wire; renumbering any of them stops
        /// previously encoded data from decoding into the same fields.
        /// </summary>
        [ProtoMember(12)]
        public TilePrimaryPropertyBurrowMessage burrow;

        [ProtoMember(13)]
        public TilePrimaryPropertySpreadablePlusMessage spreadablePlus;


        public TilePrimaryPropertyMessage()
        {
        }

        /// <summary>
        /// Every non-null field is rebuilt through its own copy constructor, whatever type is, so
        /// inactive data survives the copy; null fields stay null.
        /// </summary>
        public TilePrimaryPropertyMessage(TilePrimaryPropertyMessage other)
        {
            type = other.type;

            if (other.colored != null)
            {
                colored = new TilePrimaryPropertyColoredMessage(other.colored);
            }

            if (other.special != null)
            {
                special = new TilePrimaryPropertySpecialMessage(other.special);
            }

            if (other.dropIngredient != null)
            {
                dropIngredient = new TilePrimaryPropertyDropIngredientMessage(other.dropIngredient);
            }

            if (other.breakable != null)
            {
                breakable = new TilePrimaryPropertyBreakableMessage(other.breakable);
            }

            if (other.chargeable != null)
            {
                chargeable = new TilePrimaryPropertyChargeableMessage(other.chargeable);
            }

            if (other.pinata != null)
            {
                pinata = new TilePrimaryPropertyPinataMessage(other.pinata);
            }

            if (other.splitter != null)
            {
                splitter = new TilePrimaryPropertySplitterMessage(other.splitter);
            }

            if (other.spreadable != null)
            {
                spreadable = new TilePrimaryPropertySpreadableMessage(other.spreadable);
            }

            if (other.control != null)
            {
                control = new TilePrimaryPropertyControlMessage(other.control);
            }

            if (other.burrow != null)
            {
                burrow = new TilePrimaryPropertyBurrowMessage(other.burrow);
            }

            if (other.spreadablePlus != null)
            {
                spreadablePlus = new TilePrimaryPropertySpreadablePlusMessage(other.spreadablePlus);
            }
        }

        /// <summary>
        /// Yields null when the active field is null or its class is not an IRecipeType, for
        /// example when Pinata is active.
        /// </summary>
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                IRecipeType recipeType = Property() as IRecipeType;
                return recipeType != null ? recipeType.RecipeAmountMessage : null;
            }
        }

        /// <summary>
        /// Returns null for a type value that has no case and for an active field that was never
        /// set.
        /// </summary>
        public ProtobufMessage Property()
        {
            switch (type)
            {
                case TilePrimaryPropertyType.Colored:
                    return colored;
                case TilePrimaryPropertyType.Special:
                    return special;
                case TilePrimaryPropertyType.DropIngredient:
                    return dropIngredient;
                case TilePrimaryPropertyType.Breakable:
                    return breakable;
                case TilePrimaryPropertyType.Chargeable:
                    return chargeable;
                case TilePrimaryPropertyType.Pinata:
                    return pinata;
                case TilePrimaryPropertyType.Splitter:
                    return splitter;
                case TilePrimaryPropertyType.Spreadable:
                    return spreadable;
                case TilePrimaryPropertyType.Control:
                    return control;
                case TilePrimaryPropertyType.Burrow:
                    return burrow;
                case TilePrimaryPropertyType.SpreadablePlus:
                    return spreadablePlus;
            }
            return null;
        }

        /// <summary>
        /// Sets type before storing the message; the as-cast means a message whose class does not
        /// match the type leaves that field null rather than throwing. Example:
        /// SetProperty(Colored, a pinata message) sets type to Colored and colored to null, so
        /// Property() then returns null. Fields for the other types are left untouched.
        /// </summary>
        public void SetProperty(TilePrimaryPropertyType propertyType, ProtobufMessage message)
        {
            type = propertyType;

            switch (type)
            {
                case TilePrimaryPropertyType.Colored:
                    colored = message as TilePrimaryPropertyColoredMessage;
                    break;
                case TilePrimaryPropertyType.Special:
                    special = message as TilePrimaryPropertySpecialMessage;
                    break;
                case TilePrimaryPropertyType.DropIngredient:
                    dropIngredient = message as TilePrimaryPropertyDropIngredientMessage;
                    break;
                case TilePrimaryPropertyType.Breakable:
                    breakable = message as TilePrimaryPropertyBreakableMessage;
                    break;
                case TilePrimaryPropertyType.Chargeable:
                    chargeable = message as TilePrimaryPropertyChargeableMessage;
                    break;
                case TilePrimaryPropertyType.Pinata:
                    pinata = message as TilePrimaryPropertyPinataMessage;
                    break;
                case TilePrimaryPropertyType.Splitter:
                    splitter = message as TilePrimaryPropertySplitterMessage;
                    break;
                case TilePrimaryPropertyType.Spreadable:
                    spreadable = message as TilePrimaryPropertySpreadableMessage;
                    break;
                case TilePrimaryPropertyType.Control:
                    control = message as TilePrimaryPropertyControlMessage;
                    break;
                case TilePrimaryPropertyType.Burrow:
                    burrow = message as TilePrimaryPropertyBurrowMessage;
                    break;
                case TilePrimaryPropertyType.SpreadablePlus:
                    spreadablePlus = message as TilePrimaryPropertySpreadablePlusMessage;
                    break;
            }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TilePrimaryPropertyMessage o = obj as TilePrimaryPropertyMessage;
            if ((object)o == null) return false;
            
            ProtobufMessage self = Property();
            ProtobufMessage other = o.Property();
            
            // Fails when only one side has an active sub-message; when both are null the two count
            // as equal.
            if ((self != null) != (other != null)) return false;
            
            // Each sub-message's Equals rejects other classes, so a Colored and a Special property
            // never compare equal here.
            if (self != null && !self.Equals(other)) return false;
            
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Example: a type that converts to 1 and a property hash of 3 give 0*397 ^ 1 = 1, then
            // 1*397 ^ 3 = 398; a missing property leaves only the type's contribution.
            hash = hash * 397 ^ Convert.ToInt32(type);
            ProtobufMessage property = Property();
            if (property != null)
            {
                hash = hash * 397 ^ property.GetHashCode();
            }
            return hash;
        }
    }
}
