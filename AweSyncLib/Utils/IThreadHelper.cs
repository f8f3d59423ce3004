using System.Threading;

namespace AweSyncLib.Utils
{
    /// <summary>
    /// Keeps track of the threads that work for a window, so they can be aborted together.
    /// </summary>
    public interface IThreadHelper
    {
        void AppendCurrentThread(Thread thread);
        void RemoveCurrentThread(Thread thread);
        void AbortCurrentThreads();
    }
}
