using System;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// Helpers shared by the hex maps.
    /// </summary>
    public static class Hex
    {
        /// <summary>
        /// The number of points (cells) an island of the given size is generated with.
        /// </summary>
        public static int GetNumPointsFromHexMapSize(HexMapSizeEnum mapSize)
        {
            throw new NotImplementedException("#6");
        }
    }

    public enum HexMapBrushEnum
    {
        SmallRect,
        MediumRect,
        BigRect
    }

    public enum HexMapShapeEnum
    {
        Square,
        Perlin,
        Radial,
        Round
    }

    public enum HexMapSizeEnum
    {
        /// <summary>
        /// Nothing is 0, so an unset size reads as Nothing rather than Small.
        /// </summary>
        Nothing = 0,
        Small,
        Medium,
        Large,
        ExtraLarge
    }

    
    public enum HexTypeEnum
    {
        SixVertices,
        SevenVertices
    }

    public enum HexVisibility
    {
        Hidden,
        Visible,
        FogOfWar
    }

    
}
