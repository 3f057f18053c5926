using System.Collections.Generic;

namespace Screens
{
	/// <summary>
	/// The lines logged while the program runs, kept in memory for the log screen; the oldest go
	/// once the store is full.
	/// </summary>
	public class LogStore
	{
		public class Entry
		{
			public string Text;
		}

		private readonly int capacity;
		private readonly Queue<Entry> entries = new Queue<Entry>();

		public LogStore(int capacity)
		{
			this.capacity = capacity;
		}

		public void Add(string text)
		{
			lock (entries)
			{
				entries.Enqueue(new Entry { Text = text });
				while (entries.Count > capacity)
				{
					entries.Dequeue();
				}
			}
		}

		public int Count()
		{
			lock (entries)
			{
				return entries.Count;
			}
		}

		public Entry GetEntry(int index)
		{
			lock (entries)
			{
				if (index < 0 || index >= entries.Count)
				{
					return null;
				}
				int i = 0;
				foreach (Entry entry in entries)
				{
					if (i++ == index)
					{
						return entry;
					}
				}
				return null;
			}
		}
	}
}
