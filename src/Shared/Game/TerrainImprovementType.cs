namespace DalreLor.Shared.Game
{
    /// <summary>
    /// What an improvement adds to its hex's yields; resource is None for its plain form.
    /// </summary>
    public class TerrainImprovementType
    {
        public TerrainImprovementTypeEnum type;
        public ResourceTypeEnum resource;
        public int food;
        public int production;
        public int gold;
    }
}
