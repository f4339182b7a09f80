namespace DalreLor.Shared.Game
{
    public class TerrainImprovementType
    {
        public TerrainImprovementTypeEnum type;
    }
}
