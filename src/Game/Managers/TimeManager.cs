using UnityEngine;

namespace Game.Managers
{
    /// <summary>
    /// Server clock: each handled response stores the server time and the local moment it came,
    /// so the server time now is the stored time plus the local time passed since.
    /// </summary>
    public static class TimeManager
    {
        public static long ServerTime { get; set; }
        public static float LastSyncTimeFromStartUp { get; set; }

        public static long SupposedTimeMs
        {
            get { return ServerTime + (long)((Time.realtimeSinceStartup - LastSyncTimeFromStartUp) * 1000f); }
        }
    }
}
