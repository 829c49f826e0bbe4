namespace Scripts.Scenes.Battle.States
{
    /// <summary>
    /// Battle state numbers for SetState: each is the index of its state in the BattleController's
    /// states, in GameStates order (InitState, BattleState, ShowResultsState).
    /// </summary>
    public static class GeneralStates
    {
        public const int PlayingBattle = (int)GameStates.Game;
        public const int ShowResults = (int)GameStates.ShowResults;
    }
}
