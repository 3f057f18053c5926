namespace Game
{
    public partial class GameOptions
    {
        /// <summary>
        /// The rules new games use: the player's saved rules, or, for tournaments and where no
        /// player is loaded (a server game), this object's own set, which starts at the defaults.
        /// An online table, from its pre-game on, plays the rules its host shares (the pre-game's game vars).
        /// </summary>
        public ref GameData.CellGrid GetRules(bool tournament)
        {
            Screens.PreMpGameController.ServerState online = heartsGame?.GetStateMachine()?.GetPreMpGameController()?.GetServerState();
            if (!tournament && online?.GameVars != null)
            {
                return ref online.GameVars.Grid;
            }
            if (tournament || heartsGame?.GetGameState(false) == null)
            {
                return ref options;
            }
            return ref heartsGame.GetDisplayOptionsRef();
        }

        public GameData.CellGrid GetCurrentRules(bool tournament)
        {
            return GetRules(tournament);
        }

        public GameData.CellGrid A(bool tournament)
        {
            return GetCurrentRules(tournament);
        }
    }
}
