namespace Scripts.Common.TutorialSystem
{
    /// <summary>
    /// Records the tutorial steps a player reaches and reports them to the analytics API.
    /// </summary>
    public interface IMeTutorialAnalytics
    {
        void InitAndStart(string _platform, string _buildVersion, string _lang);
        void AddTutorialStep(int step);
        void TutorialComplete();
    }
}
