/*
 * A mutable pair of integer coordinates, set by the constructor.
 */
namespace DalreLor.Shared.Hex
{
    public class iVector2D
    {
        public int x;
        public int y;

        public iVector2D(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
