/*
 * Trade item kinds and the four base resources, each numbered from 0.
 */
namespace DalreLor.Shared.UI
{
    public enum BaseResourceEnum
    {
        Gold,
        Food,
        Production,
        Search
    }

    public enum TradeItemEnum
    {
        BaseResource,
        LandResource
    }
}
