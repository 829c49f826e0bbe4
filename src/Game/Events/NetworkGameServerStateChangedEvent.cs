namespace Game.Events
{
    public enum NetworkState
    {
        Closed,
        Connected
    }

    /// <summary>
    /// Sent by a game server connection when its socket opens or closes.
    /// </summary>
    public class NetworkGameServerStateChangedEvent
    {
        public NetworkState State;
    }
}
