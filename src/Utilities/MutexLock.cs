namespace Utilities
{
    using System.Threading;
    using System;
    using App.Core;

    /// <summary>
    /// Wraps an unnamed System.Threading.Mutex with a configurable wait timeout. Most failures are
    /// logged and return false rather than throwing.
    /// </summary>
    public class MutexLock
    {
        private const int DefaultTimeoutMs = 1000;
        private Mutex mutex;
        private bool isSetup;
        private int waitTimeoutMs;
        private string name;

        /// <summary>
        /// A positive maxWaitSeconds sets the mutex up right away. Zero or a negative value leaves
        /// it unset until Setup or EnsureSetup is called.
        /// </summary>
        public MutexLock(double maxWaitSeconds, string mutexName = null)
        {
            waitTimeoutMs = MutexLock.DefaultTimeoutMs;
            // Only stored here; the Mutex is created without a name, so it is not shared across
            // processes by name.
            name = mutexName;//Mutex friendly name.
            if (maxWaitSeconds > 0.0d)
            {
                Setup(maxWaitSeconds);
            }
        }

        /// <summary>
        /// Can succeed only once per instance; a second call logs and returns false even though the
        /// mutex is usable. A timeout of zero or less keeps the current timeout instead of
        /// resetting it.
        /// </summary>
        public bool Setup(double maxWaitSeconds = 0d)
        {
            if (isSetup)
            {
                Log2.LogBanner("Already setup.");
                return false;
            }
            if (maxWaitSeconds > 0.0d)
            {
                SetTimeout(maxWaitSeconds);
            }
            try
            {
                mutex = new Mutex(false);
                if (mutex == null)
                {
                    Log2.LogStep("Could not create mutex");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log2.LogException (ex, null);
                return false;
            }
            isSetup = true;
            return true;
        }

        public bool IsSetup()
        {
            return isSetup;
        }

        //Setup assures that the mutex is setup.
        public bool EnsureSetup()
        {
            if (isSetup)
            {
                return true;
            }
            return Setup(0d);
        }
            
        //Setup assures that the mutex is setup and has a max wait time of maxWaitSeconds. Pass in zero or negative value for the default wait time.
        public bool EnsureSetup(double maxWaitSeconds)
        {
            if (isSetup)
            {
                return true;
            }
            return Setup(maxWaitSeconds);
        }
            

        //Pass in zero or negative value for the default wait time.
        public void SetTimeout(double maxWaitSeconds)
        {
            if (maxWaitSeconds <= 0.0d)
            {
                waitTimeoutMs = 1000;
                return;
            }
            // Seconds become milliseconds and the fraction is cut off, so 1.5 becomes 1500 ms and
            // 0.0004 becomes 0 ms, which means the lock attempt does not wait at all.
            waitTimeoutMs = (int)(maxWaitSeconds * 1000.0d);
        }

        //Waits until the maximum time passes to wait, and if it returns false, could not lock mutex in that amount of time.
        public bool TryLock()
        {
            if (this == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (isSetup == false)
            {
                Log2.LogBanner("Mutex not setup.");
                return false;
            }
            if (mutex == null)
            {
                Log2.LogBanner("No mutex.");
                return false;
            }
            try
            {
                // Returns false after a timeout. An abandoned mutex makes WaitOne throw
                // AbandonedMutexException, which the catch logs and turns into true, since this thread then owns it.
                if (mutex.WaitOne(waitTimeoutMs))
                {
                    return true;
                }
                Log2.LogBanner("Could not lock mutex.");
                // Runs after a timed-out wait, when this thread does not own the mutex.
                // ReleaseMutex then throws, and Unlock catches that exception and logs it.
                Unlock();
                return false;
            }
            catch (AbandonedMutexException ex)
            {
                // The previous owner exited without releasing; this thread now owns the mutex.
                Log2.LogException (ex, null);
                return true;
            }
            catch (Exception ex)
            {
                Log2.LogException (ex, null);
                return false;
            }
        }

        /// <summary>
        /// Sets the mutex up if needed, then waits until the maximum wait time to lock it.
        /// </summary>
        /// <returns><c>true</c>, if we got it, <c>false</c> if error or timeout.</returns>
		public bool SetupAndLock(double maxWaitSeconds)
        {
            // Always false inside an instance method called through a reference, so this branch
            // never runs.
            if (this == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (isSetup == false)
            {
                // maxWaitSeconds only applies when this call performs the setup. On an instance
                // that is already set up, the existing timeout is used.
                if (!Setup(maxWaitSeconds) || !isSetup)
                {
                    Log2.LogBanner("Mutex not setup.");
                    return false;
                }
            }
            return TryLock();
        }

        public bool LockLogged(string className, string methodName)
        {
            if (methodName != null)
            {
                if (className != null)
                {
                    Log2.LogWarn(className + ": " + methodName + "(): Locking mutex.");
                }
                else
                {
                    Log2.LogWarn(methodName + "(): Locking mutex.");
                }
            }
            return TryLock();
        }

        public bool UnlockLogged(string className, string methodName)
        {
            if (methodName != null)
            {
                if (className != null)
                {
                    Log2.LogWarn(className + ": " + methodName + "(): Unlocking mutex.");
                }
                else
                {
                    Log2.LogWarn(methodName + "(): Unlocking mutex.");
                }
            }
            return Unlock();
        }

        /// <summary>
        /// Waits until we can lock it, will wait infinitely.
        /// </summary>
        /// <returns><c>true</c>, if we got it, <c>false</c> if error.</returns>
        public bool LockForever()
        {
            if (this == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (isSetup == false)
            {
                Log2.LogBanner("Mutex not setup (forever).");
                return false;
            }
            if (mutex == null)
            {
                Log2.LogBanner("No mutex.");
                return false;
            }
            try
            {
                // -1 is Timeout.Infinite, so the wait blocks until the mutex is acquired or an
                // exception is thrown.
                if (mutex.WaitOne (-1))
                {
                    return true;
                }
                else
                {
                    Log2.LogBanner("Could not lock mutex.");
                    return false;
                }
            }
            catch (AbandonedMutexException ex)
            {
                // The previous owner exited without releasing; this thread now owns the mutex.
                Log2.LogException (ex, null);
                return true;
            }
            catch (Exception ex)
            {
                Log2.LogException (ex, null);
                return false;
            }
        }

        /// <summary>
        /// A Mutex must be released by the thread that acquired it. Calling this from another
        /// thread, or without owning the lock, makes ReleaseMutex throw, and this returns false
        /// after logging.
        /// </summary>
        public bool Unlock()
        {
            if (this == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            if (isSetup == false)
            {
                return false; //Nothing to release, it's not setup.
            }
            if (mutex == null)
            {
                Log2.LogBanner("No mutex.");
                return false;
            }
            try
            {
                mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                Log2.LogException (ex, null);
                return false;
            }
            return true;
        }
    }
}
