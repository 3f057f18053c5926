using System;
using System.Threading;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// A background thread that initialises once, then ticks at a set interval until it is shut
	/// down or a tick fails. The thread starts when the interval is first set.
	/// </summary>
	public abstract class IWorker
	{
		private readonly string name;
		private readonly sbyte logLevel;
		private readonly object sync = new object();
		private Thread thread;
		private volatile bool initialised;
		private volatile bool running;
		private volatile bool stopRequested;
		private int intervalMs;
		private string label;

		protected IWorker(string name, sbyte logLevel)
		{
			this.name = name;
			this.logLevel = logLevel;
		}

		public virtual bool Initialize()
		{
			return true;
		}

		public virtual void OnExit(bool force)
		{
		}

		public virtual bool Tick()
		{
			return true;
		}

		public void SetLabel(string text)
		{
			label = text;
		}

		/// <summary>
		/// Sets the time between ticks, and starts the thread on the first call.
		/// </summary>
		public void SetInterval(double seconds)
		{
			lock (sync)
			{
				intervalMs = Math.Max(0, (int)(seconds * 1000.0));
				if (thread != null)
				{
					return;
				}
				stopRequested = false;
				running = true;
				thread = new Thread(Run) { IsBackground = true, Name = label ?? name };
				thread.Start();
			}
		}

		private void Run()
		{
			bool force = false;
			try
			{
				initialised = Initialize();
				while (initialised && !stopRequested)
				{
					if (!Tick())
					{
						break;
					}
					Thread.Sleep(intervalMs);
				}
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				force = true;
			}
			finally
			{
				OnExit(force || stopRequested);
				initialised = false;
				running = false;
			}
		}

		/// <summary>
		/// True once shutdown has been asked for; ticks check it to stop early.
		/// </summary>
		public bool E()
		{
			return stopRequested;
		}

		public bool IsCreated()
		{
			return thread != null;
		}

		public bool IsInitialised()
		{
			return initialised;
		}

		public bool IsRunning()
		{
			return running;
		}

		/// <summary>
		/// Asks the thread to stop and waits for it to finish.
		/// </summary>
		public void Shutdown()
		{
			Thread t;
			lock (sync)
			{
				stopRequested = true;
				t = thread;
				thread = null;
			}
			if (t != null && t != Thread.CurrentThread)
			{
				t.Join();
			}
			if (logLevel > 0)
			{
				Log2.LogStep(name + " stopped.");
			}
		}
	}
}
