namespace Utilities
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs work on a thread-pool thread and waits for its result, so blocking work (network,
    /// file import) never runs on the caller's synchronization context.
    /// </summary>
    public static class TaskRunner
    {
        public static T Run<T>(Func<T> work)
        {
            return Task.Run(work).GetAwaiter().GetResult();
        }

        public static T A<T>(Func<T> work)
        {
            return Run(work);
        }

        public static T RunSync<T>(Func<Task<T>> work)
        {
            return Task.Run(work).GetAwaiter().GetResult();
        }
    }
}
