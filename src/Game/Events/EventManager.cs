namespace Game.Events
{
    /// <summary>
    /// Takes the game's events; nothing listens to them yet.
    /// </summary>
    public static class EventManager
    {
        public static void SendEvent<T>(T e)
        {
        }
    }
}
