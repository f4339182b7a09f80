namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// Helpers shared by the hex maps.
    /// </summary>
    public static class Hex
    {
        /// <summary>
        /// The number of points (cells) an island of the given size is generated with: a square of
        /// 12, 16, 24 or 32 tiles a side (each divides a 96-tile world); none for Nothing.
        /// </summary>
        public static int GetNumPointsFromHexMapSize(HexMapSizeEnum mapSize)
        {
            switch (mapSize)
            {
                case HexMapSizeEnum.Small:
                    return 144;
                case HexMapSizeEnum.Medium:
                    return 256;
                case HexMapSizeEnum.Large:
                    return 576;
                case HexMapSizeEnum.ExtraLarge:
                    return 1024;
                default:
                    return 0;
            }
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
