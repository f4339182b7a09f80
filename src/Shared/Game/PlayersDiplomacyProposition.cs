namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A proposition between two players: player1 is what the proposing player offers, player2
    /// what it asks of the other.
    /// </summary>
    public class PlayersDiplomacyProposition
    {
        public DiplomacyOffer player1 = new DiplomacyOffer();
        public DiplomacyOffer player2 = new DiplomacyOffer();
    }
}
