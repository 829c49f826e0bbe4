namespace Scripts.Scenes.Battle.Views.ViewProcesses
{
    /// <summary>
    /// Debug trace of the view processes, written to the engine log.
    /// </summary>
    public static class Logger
    {
        public static void Debug(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
