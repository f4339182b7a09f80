namespace DalreLor.Shared.Game
{
    public class NotificationType
    {
        public NotificationTypeEnum type;
        /// <summary>
        /// The text shown to the player.
        /// </summary>
        public string name;
    }
}
