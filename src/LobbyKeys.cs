namespace Model
{
    /// <summary>
    /// Keys of the data a lobby and its players carry. MultiplayerScreen reads the same names.
    /// </summary>
    public static class LobbyKeys
    {
        // Lobby data
        public const string Scenario = "Scenario";
        public const string OrderMode = "OrderMode";
        // Join code of the host's relay, empty until the game starts
        public const string RelayCode = "RelayCode";

        // Player data
        public const string PlayerName = "PlayerName";
        public const string Score = "Score";
    }
}
