/*
 * Maps swap types to their effect objects and works out which swap effect a pair of swapped tiles
 * produces. The tile-level method reads each tile's special type, using None for non-special
 * tiles, and passes the pair to the type-level method. That method drops the Nones, sorts what
 * remains and looks it up in a nested switch. MakeSpecialSwap then builds the matching
 * ISpecialSwap.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;


namespace Belsavel.Game
{    
    public class SpecialSwapFactory
    {
        public SpecialSwapFactory()
        {
        }

        /// <summary>
        /// Returns a new instance on each call, and null for None or any type without a case, so
        /// callers must check for null.
        /// </summary>
        public static ISpecialSwap MakeSpecialSwap(SpecialSwapType type)
        {
            switch (type)
            {
            case SpecialSwapType.TwoLineBlasters:
                return new SpecialSwapTwoLineBlasters();

            case SpecialSwapType.RowBlasterPlusCrossBlaster:
                return new SpecialSwapRowBlasterPlusCrossBlaster();

            case SpecialSwapType.ColumnBlasterPlusCrossBlaster:
                return new SpecialSwapColumnBlasterPlusCrossBlaster();

            case SpecialSwapType.LineBlasterPlusTypeDestroyer:
                return new SpecialSwapLineBlasterPlusTypeDestroyer();

            case SpecialSwapType.TwoCrossBlasters:
                return new SpecialSwapTwoCrossBlasters();

            case SpecialSwapType.CrossBlasterPlusTypeDestroyer:
                return new SpecialSwapCrossBlasterPlusTypeDestroyer();
                    
            case SpecialSwapType.TypeDestroyer:
                return new SpecialSwapTypeDestroyer();
                    
            case SpecialSwapType.TwoTypeDestroyers:
                return new SpecialSwapTwoTypeDestroyers();
                    
            default:
                return null;
            }
        }

        /// <summary>
        /// The order of the two tiles does not matter, since the type-level method sorts.
        /// </summary>
        public static SpecialSwapType SwapSpecialEffectForTiles(Tile specialTile1, Tile specialTile2)
        {
            SpecialTileType type1 = SpecialTileType.None;
            SpecialTileType type2 = SpecialTileType.None;
            if (specialTile1.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
            {
                TilePrimaryPropertySpecial propSpecial = specialTile1.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
                type1 = propSpecial.specialTile.Type;
            }
            if (specialTile2.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special)
            {
                TilePrimaryPropertySpecial propSpecial = specialTile2.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
                type2 = propSpecial.specialTile.Type;
            }
            return SwapSpecialEffectForSpecialTileType(type1, type2);
        }

        /// <summary>
        /// For example, one row blaster swapped with a plain tile leaves just RowBlaster, which has
        /// no single-type case, so the result is None.
        /// </summary>
        public static SpecialSwapType SwapSpecialEffectForSpecialTileType(SpecialTileType type1, SpecialTileType type2)
        {
            var types = new List<SpecialTileType>();
            if (type1 != SpecialTileType.None)
            {
                types.Add(type1);
            }
            if (type2 != SpecialTileType.None)
            {
                types.Add(type2);
            }
            // Sorts by the enums' numeric values. The switch below pairs each first type only with
            // itself or with types after it in the order row, column, cross, type destroyer. It
            // therefore relies on the enum values rising in that order; a pair sorted the other
            // way finds no case and returns None.
            types.Sort();

            int types_count = types.Count;
            switch (types_count)
            {
            case 0:
                return SpecialSwapType.None;

            // Only a lone type destroyer produces an effect; any other single special returns
            // None.
            case 1:
                switch (types[0])
                {
                case SpecialTileType.TypeDestroyer:
                    return SpecialSwapType.TypeDestroyer;
                }
                break;

            case 2:
                switch (types[0])
                {
                case SpecialTileType.RowBlaster:
                    switch (types[1])
                    {
                    // Two row blasters, or a row blaster with a column blaster, both give
                    // TwoLineBlasters; two column blasters reach the same result below.
                    case SpecialTileType.RowBlaster:
                    case SpecialTileType.ColumnBlaster:
                        return SpecialSwapType.TwoLineBlasters;
                
                    case SpecialTileType.CrossBlaster:
                        return SpecialSwapType.RowBlasterPlusCrossBlaster;
                
                    case SpecialTileType.TypeDestroyer:
                        return SpecialSwapType.LineBlasterPlusTypeDestroyer;
                    }
                    break;

                case SpecialTileType.ColumnBlaster:
                    switch (types[1])
                    {
                    case SpecialTileType.ColumnBlaster:
                        return SpecialSwapType.TwoLineBlasters;

                    case SpecialTileType.CrossBlaster:
                        return SpecialSwapType.ColumnBlasterPlusCrossBlaster;

                    // Row and column blasters both map to LineBlasterPlusTypeDestroyer when paired
                    // with a type destroyer.
                    case SpecialTileType.TypeDestroyer:
                        return SpecialSwapType.LineBlasterPlusTypeDestroyer;
                    }
                    break;

                case SpecialTileType.CrossBlaster:
                    switch (types[1])
                    {                
                    case SpecialTileType.CrossBlaster:
                        return SpecialSwapType.TwoCrossBlasters;

                    case SpecialTileType.TypeDestroyer:
                        return SpecialSwapType.CrossBlasterPlusTypeDestroyer;
                    }
                    break;

                case SpecialTileType.TypeDestroyer:
                    switch (types[1])
                    {
                    case SpecialTileType.TypeDestroyer:
                        return SpecialSwapType.TwoTypeDestroyers;
                    }
                    break;                
                }
                // Combinations with no case fall out of the switches to the final None.
                break;
            }
            return SpecialSwapType.None;
        }
    }
}
