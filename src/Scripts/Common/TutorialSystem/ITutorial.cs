namespace Scripts.Common.TutorialSystem
{
    /// <summary>
    /// The tutorial flow as the preloader sees it: the saved step (-1 when finished) and resuming
    /// from it.
    /// </summary>
    public interface ITutorial
    {
        int GetActualState();
        bool RestoreState();
    }
}
