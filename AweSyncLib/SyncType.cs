namespace AweSyncLib
{
    public static class SyncType
    {
        /// <summary>
        /// What a piece of work syncs; AwesyncDebugger names it in the error log.
        /// </summary>
        public enum Types
        {
            PocketBrain,
        }
    }
}
