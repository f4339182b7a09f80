namespace DalreLor.Shared.Hex
{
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
