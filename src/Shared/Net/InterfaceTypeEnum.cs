/*
 * Three network interface kinds, with Ethernet at 0 as the default.
 */
namespace DalreLor.Shared.Net
{
    public enum InterfaceTypeEnum
    {
        Ethernet,
        Wireless,
        Modem
    }
}
