namespace Scripts.Common.TutorialSystem
{
    /// <summary>
    /// Tutorial state numbers; each is the index of its State0N in the Tutorial's states.
    /// </summary>
    public enum SetActiveStates
    {
        STEP_0_INIT = 0,
        STEP_1_INIT_MENU = 1,
        STEP_4_PRE_LEVEL = 4,
        STEP_6_END = 6
    }

    /// <summary>
    /// Tutorial milestones: from FightBegin on, the lobby may start a fight of its own.
    /// </summary>
    public enum TutorialState
    {
        FightBegin = (int)SetActiveStates.STEP_6_END
    }
}
