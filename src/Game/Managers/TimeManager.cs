using UnityEngine;

namespace Game.Managers
{
    /// <summary>
    /// Server clock: each handled response stores the server time and the local moment it came,
    /// so the server time now is the stored time plus the local time passed since. Like the server's,
    /// it counts epoch milliseconds; before the first sync the local clock stands in for the server's.
    /// </summary>
    public static class TimeManager
    {
        public static long ServerTime { get; set; } = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static float LastSyncTimeFromStartUp { get; set; } = Time.realtimeSinceStartup;

        public static long SupposedTimeMs
        {
            get { return ServerTime + (long)((Time.realtimeSinceStartup - LastSyncTimeFromStartUp) * 1000f); }
        }
    }
}
