/*
 * Two navigation modes, with Auto at 0 as the default, then Manual.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
