/*
 * Enumerations for game location, party mode, party status and world size.
 */
namespace DalreLor.Shared.Net
{
    public enum NetGameLocationEnum
    {
        Standalone,
        Lan,
        Wan
    }

    public enum PartyMode
    {
        Created,
        Joined
    }

    public enum PartyStatusEnum
    {
        WaitingOnPlayers,
        Initializing,
        Playing,
        Paused
    }

    /// <summary>
    /// Numbered from Large at 0 down to Small at 2.
    /// </summary>
    public enum WorldSizeEnum
    {
        Large,
        Medium,
        Small
    }
}
