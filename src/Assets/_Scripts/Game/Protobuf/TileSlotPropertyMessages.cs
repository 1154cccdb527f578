/*
 * Three tile-slot property messages (glass, trapped, wall) that protobuf-net writes and reads
 * through their numbered members. Each also exposes, through IRecipeType, a RecipeAmountMessage
 * that is built on first use. Each class has a copy constructor that copies only the serialised
 * members. Its Equals and GetHashCode compare and mix exactly those members, so two messages built
 * or copied from the same data are equal and hash alike. The cached RecipeAmountMessage sits
 * outside the contract and takes part in neither copying nor equality; a copy builds its own on
 * first access.
 */
using System;
using System.Security.Cryptography;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    /// <summary>
    /// Glass settings for one slot. The numbered members are protobuf tags, so renumbering or
    /// reusing a tag changes how stored data is read back.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class  TileSlotPropertyGlassMessage : ProtobufMessage, IRecipeType
    {
        [ProtoBuf.ProtoMemberAttribute (1)]
        public int count;
        
        [ProtoBuf.ProtoMemberAttribute (2)]
        public int groupId;
        
        [ProtoBuf.ProtoMemberAttribute(3)]
        public GlassType glassType;
        
        [ProtoBuf.ProtoMemberAttribute(4)]
        public bool isAnchor;

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int rotation;

        [ProtoBuf.ProtoMemberAttribute(6)]
        public int width;
        
        [ProtoBuf.ProtoMemberAttribute(7)]
        public int height;

        [ProtoBuf.ProtoMemberAttribute(8)]
        public bool cantHaveCollectible;
        
        /// <summary>
        /// Cache for the RecipeAmountMessage getter. It is not a proto member, so it is never
        /// written out and starts null after deserialisation.
        /// </summary>
        private RecipeAmountMessage _recipeAmountMessage = null;
        
        public TileSlotPropertyGlassMessage()
        {
        }
        
        /// <summary>
        /// Copies the eight serialised members one by one. The cache stays null, so the copy
        /// creates its own recipe message instead of sharing the source's. A null other throws
        /// NullReferenceException at the first read.
        /// </summary>
        public TileSlotPropertyGlassMessage (TileSlotPropertyGlassMessage other)
        {        
                count = other.count;
                groupId = other.groupId;
                glassType = other.glassType;
                isAnchor = other.isAnchor;
                rotation = other.rotation;
                width = other.width;
                height = other.height;
                cantHaveCollectible = other.cantHaveCollectible;
        }

        /// <summary>
        /// Created once with type Glass, then glassType is written into it on every read, so it
        /// always mirrors the current glassType. Callers get the same instance each time, so
        /// changes they make to it persist on this message.
        /// </summary>
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tileSlotPropertyType = TileSlotPropertyType.Glass;
                }
                
                _recipeAmountMessage.glassType = glassType;
                return _recipeAmountMessage;
            }
        }

        /// <summary>
        /// Returns false for null or for a non-glass object, and stops at the first differing
        /// member. It compares the same eight members the copy constructor copies.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TileSlotPropertyGlassMessage otherObject = obj as TileSlotPropertyGlassMessage;
            if (otherObject == null)
            {
                return false;
            }

            if (count != otherObject.count)
            {
                return false;
            }

            if (groupId != otherObject.groupId)
            {
                return false;
            }

            if (glassType != otherObject.glassType)
            {
                return false;
            }

            if (isAnchor != otherObject.isAnchor)
            {
                return false;
            }

            if (rotation != otherObject.rotation)
            {
                return false;
            }

            if (width != otherObject.width)
            {
                return false;
            }

            if (height != otherObject.height)
            {
                return false;
            }

            if (cantHaveCollectible != otherObject.cantHaveCollectible)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts at 0, and for each member multiplies by 397 and XORs in the member as an int:
        /// bools become 0 or 1, the enum its numeric value. For example, count 2 and groupId 5 give
        /// 0*397^2 = 2, then 2*397 = 794 and 794^5 = 799. Under the default unchecked arithmetic,
        /// overflow wraps instead of throwing. It mixes the members Equals compares, so equal
        /// messages hash equal.
        /// </summary>
        public override int GetHashCode ()
        {
            int hash = 0;

            hash = (hash * 397) ^ count;
            hash = (hash * 397) ^ groupId;
            hash = hash * 397 ^ Convert.ToInt32(glassType);
            hash = hash * 397 ^ Convert.ToInt32(isAnchor);
            hash = hash * 397 ^ Convert.ToInt32(rotation);
            hash = hash * 397 ^ Convert.ToInt32(width);
            hash = hash * 397 ^ Convert.ToInt32(height);
            hash = hash * 397 ^ Convert.ToInt32(cantHaveCollectible);

            return hash;
        }

    }
    /// <summary>
    /// Trapped property with a single serialised member, count.
    /// </summary>
    [System.SerializableAttribute]
    [ProtoBuf.ProtoContractAttribute()]
    public class  TileSlotPropertyTrappedMessage : ProtobufMessage, IRecipeType
    {
        [ProtoBuf.ProtoMemberAttribute (1)]
        public int count;

        private RecipeAmountMessage _recipeAmountMessage = null;
        
        /// <summary>
        /// count starts at 1 for new instances, not at the int default of 0.
        /// </summary>
        public TileSlotPropertyTrappedMessage()
        {
            count = 1;
        }

        public TileSlotPropertyTrappedMessage( TileSlotPropertyTrappedMessage other )
        {
            count = other.count;
        }
        
        /// <summary>
        /// Created once with type Trapped and returned unchanged afterwards. Unlike the glass
        /// version, nothing from this message is copied into it.
        /// </summary>
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tileSlotPropertyType = TileSlotPropertyType.Trapped;
                }
                return _recipeAmountMessage;
            }
        }

        public override bool Equals (object obj) {
            if ( obj == null ) {
                return false;
            }
            
            TileSlotPropertyTrappedMessage otherObject = obj as TileSlotPropertyTrappedMessage;
            if ( otherObject == null ) {
                return false;
            }
            
            if ( count != otherObject.count ) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same multiply-and-XOR scheme as the glass message over count alone, so the hash
        /// is simply count (0*397 ^ count).
        /// </summary>
        public override int GetHashCode (  )
        {
            int hash = 0;

            hash = ( hash * 397 ) ^ count;

            return hash;
        }

        /// <summary>
        /// Returns a fixed texture file name whatever the count.
        /// </summary>
        public string BossTossImage()
        {
            return "trapped0_texture.png";
        }
    }

    /// <summary>
    /// Wall property made of a property type, a permanent flag and a count.
    /// </summary>
    [SerializableAttribute]
    [ProtoContractAttribute()]
    public class  TileSlotPropertyWallMessage : ProtobufMessage, IRecipeType
    {
        [ProtoBuf.ProtoMemberAttribute (1)]
        public TileSlotPropertyType type;
        
        [ProtoBuf.ProtoMemberAttribute (2)]
        public bool permanent;

        [ProtoBuf.ProtoMemberAttribute (3)]
        public int count;

        private RecipeAmountMessage _recipeAmountMessage = null;
        
        public TileSlotPropertyWallMessage()
        {
        }
        
        public TileSlotPropertyWallMessage (TileSlotPropertyWallMessage other)
        {        
            type = other.type;
            permanent = other.permanent;
            count = other.count;
        }
        
        /// <summary>
        /// Always tagged WallRight, whatever value the type member holds.
        /// </summary>
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tileSlotPropertyType = TileSlotPropertyType.WallRight;
                }
                return _recipeAmountMessage;
            }
        }

        /// <summary>
        /// Equal only when type, permanent and count all match.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TileSlotPropertyWallMessage otherObject = obj as TileSlotPropertyWallMessage;
            if (otherObject == null)
            {
                return false;
            }

            if (type != otherObject.type)
            {
                return false;
            }
            if (permanent != otherObject.permanent)
            {
                return false;
            }
            if (count != otherObject.count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the 397 multiply-and-XOR over type, permanent and count, the members Equals
        /// compares. For example, a type of value 0 with permanent true and count 3 gives 0, then
        /// 0*397^1 = 1, then 397^3 = 398.
        /// </summary>
        public override int GetHashCode ()
        {
            int hash = 0;

            hash = hash * 397 ^ Convert.ToInt32(type);
            hash = hash * 397 ^ Convert.ToInt32(permanent);
            hash = hash * 397 ^ Convert.ToInt32(count);

            return hash;
        }
    }
}
