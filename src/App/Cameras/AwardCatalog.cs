using System.Collections.Generic;
using App.Core;
using App.Widgets;
using Engine;
using Utilities;

namespace App.Cameras
{
	/// <summary>
	/// The awards: each is a counter (games, wins, streaks...) with four goals; reaching a goal
	/// raises the award's level up to gold. The counters are set by the game's update handler and
	/// kept in the player's encrypted awards file. A medal newly won is shown for a moment over
	/// the screen (drawn at the end of each frame), sized by the player's setting.
	/// </summary>
	public class AwardCatalog
	{
		public enum Level
		{
			None,
			Started,
			Bronze,
			Silver,
			Gold
		}

		public enum AwardsMode
		{
			bWm,
			bWM
		}

		public delegate void AwardsUpdateHandler(out bool changed);
		public delegate void AwardsTransferHandler();

		public class Award
		{
			private readonly ScreenId key;
			private readonly long[] goals;
			private readonly string title;
			private readonly string description;
			private readonly bool visible;
			internal long value;
			internal Level seenLevel;

			public Award(ScreenId key, long first, long second, long third, long fourth, bool visible, string title, string description)
			{
				this.key = key;
				goals = new long[] { first, second, third, fourth, fourth };
				this.title = title;
				this.description = description;
				this.visible = visible;
			}

			public ScreenId A()
			{
				return key;
			}

			public void A(uint newValue)
			{
				value = newValue;
			}

			/// <summary>
			/// The goal each level has completed, by level: none has completed none.
			/// </summary>
			public long[] D()
			{
				return new long[] { 0, goals[0], goals[1], goals[2], goals[3] };
			}

			public Level a()
			{
				Level level = value > 0 ? Level.Started : Level.None;
				for (int i = 1; i < 4; i++)
				{
					if (goals[i] > 0 && value >= goals[i])
					{
						level = (Level)(i + 1);
					}
				}
				if (level == Level.None && goals[0] > 0 && value >= goals[0])
				{
					level = Level.Started;
				}
				return level;
			}

			/// <summary>
			/// Percent of the way to the next goal; 100 at gold (its bar is drawn full).
			/// </summary>
			public int B()
			{
				Level level = a();
				if (level == Level.Gold)
				{
					return 100;
				}
				long from = level <= Level.Started ? 0 : goals[(int)level - 1];
				long to = goals[(int)level];
				if (to <= from)
				{
					return 0;
				}
				return (int)System.Math.Min(System.Math.Max((value - from) * 100 / (to - from), 0L), 99L);
			}

			/// <summary>
			/// True when the award's task is shown before it is started; a hidden one shows a
			/// pending medal instead.
			/// </summary>
			public bool d()
			{
				return visible;
			}

			public string G()
			{
				return title;
			}

			/// <summary>
			/// The task done for the current level.
			/// </summary>
			public string b()
			{
				Level level = a();
				return FormatTask(goals[level <= Level.Started ? 0 : (int)level - 1]);
			}

			/// <summary>
			/// The task for the next level.
			/// </summary>
			public string C()
			{
				return FormatTask(goals[(int)a()]);
			}

			//	"Win %1 [game|games]": the goal, and the singular or plural form for it.
			string FormatTask(long goal)
			{
				string text = (description ?? "").Replace("%1", goal.ToString());
				return System.Text.RegularExpressions.Regex.Replace(text, @"\[([^|\]]*)\|([^\]]*)\]", match => match.Groups[goal == 1 ? 1 : 2].Value);
			}
		}

		private const int DiscSize = 32;
		private const float BarAlpha = 0.3f;
		private const double NoticeSeconds = 3.0;
		private const double NoticeFadeSeconds = 0.3;

		private readonly DisplayProfile profile;
		private readonly EncryptedStore store;
		private Texture plain;
		private Texture disc;
		private readonly List<Award> awards = new List<Award>();
		private AwardsUpdateHandler updateHandler;
		private AwardsTransferHandler transferHandler;
		private SoundEngine sounds;
		private string path;
		private bool defining;
		private float noticeScale;
		private readonly Queue<Award> notices = new Queue<Award>();
		private Award notice;
		private System.DateTime noticeStart;

		public AwardCatalog(DisplayProfile profile, EncryptedStore store, object unused, bool enabled, float? scale, AwardsMode? mode)
		{
			this.profile = profile;
			this.store = store;
			noticeScale = scale ?? 0.5f;
		}

		/// <summary>
		/// Starts a new list of awards.
		/// </summary>
		public void e()
		{
			awards.Clear();
			defining = true;
		}

		public void A(ScreenId key, int first, int second, int third, int fourth, bool visible, int minValue, int maxValue, string extra, object icon, string title, object group, string description)
		{
			if (!defining || A(key, false) != null)
			{
				Log2.LogNoteD(null);
				return;
			}
			awards.Add(new Award(key, first, second, third, fourth, visible, title, description));
		}

		public void b()
		{
			defining = false;
		}

		/// <summary>
		/// The size setting (0..1) of the medal shown when one is won.
		/// </summary>
		public void A(float setting)
		{
			noticeScale = setting;
		}

		public void A(AwardsUpdateHandler handler)
		{
			updateHandler = handler;
		}

		public void A(AwardsTransferHandler handler)
		{
			transferHandler = handler;
		}

		public void A(SoundEngine engine)
		{
			sounds = engine;
		}

		/// <summary>
		/// True when awards can be transferred between apps.
		/// </summary>
		public bool A()
		{
			return transferHandler != null;
		}

		/// <summary>
		/// Starts the transfer of awards.
		/// </summary>
		public void a()
		{
			transferHandler?.Invoke();
		}

		public Award A(ScreenId key, bool log)
		{
			foreach (Award award in awards)
			{
				if (award.A() == key)
				{
					return award;
				}
			}
			if (log)
			{
				Log2.LogStep("No award " + key);
			}
			return null;
		}

		public int c()
		{
			return awards.Count;
		}

		public List<Award> D()
		{
			return new List<Award>(awards);
		}

		/// <summary>
		/// Asks the game for the current values; a medal newly won is queued to be shown. When
		/// anything changed, the file is saved.
		/// </summary>
		public bool d()
		{
			if (updateHandler == null)
			{
				return false;
			}
			bool changed;
			updateHandler(out changed);
			foreach (Award award in awards)
			{
				Level level = award.a();
				if (level > award.seenLevel)
				{
					if (level > Level.Started)
					{
						notices.Enqueue(award);
					}
					award.seenLevel = level;
					changed = true;
				}
			}
			if (changed && path != null)
			{
				F();
			}
			return true;
		}

		private class SavedAwards
		{
			public float Version;
			public Dictionary<uint, long> Values = new Dictionary<uint, long>();
			public Dictionary<uint, int> Seen = new Dictionary<uint, int>();
		}

		/// <summary>
		/// Reads the player's awards file and keeps its path for saving.
		/// </summary>
		public bool a(float version, string file, bool log)
		{
			path = file;
			byte[] data = store != null ? FileStore.LoadBytes(file) : null;
			if (data == null)
			{
				if (log)
				{
					Log2.LogStep("No awards file.");
				}
				return false;
			}
			bool ok;
			SavedAwards saved = store.DeserializeJson<SavedAwards>(data, out ok);
			if (!ok || saved == null || saved.Version > version)
			{
				return false;
			}
			lock (awards)
			{
				foreach (Award award in awards)
				{
					long value;
					int seen;
					if (saved.Values.TryGetValue((uint)award.A(), out value))
					{
						award.value = value;
					}
					if (saved.Seen.TryGetValue((uint)award.A(), out seen))
					{
						award.seenLevel = (Level)seen;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Saves the awards to the player's file and keeps its path (a new player has none yet).
		/// </summary>
		public bool A(float version, string file, bool log)
		{
			path = file;
			return F();
		}

		/// <summary>
		/// Saves the awards to the player's file.
		/// </summary>
		public bool F()
		{
			if (store == null || path == null)
			{
				return false;
			}
			SavedAwards saved = new SavedAwards { Version = 2.2f };
			foreach (Award award in awards)
			{
				saved.Values[(uint)award.A()] = award.value;
				saved.Seen[(uint)award.A()] = (int)award.seenLevel;
			}
			return store.SaveJsonFile(path, saved);
		}

		/// <summary>
		/// Clears the values, so a new player starts from nothing.
		/// </summary>
		public void f()
		{
			foreach (Award award in awards)
			{
				award.value = 0;
				award.seenLevel = Level.None;
			}
			notices.Clear();
			notice = null;
			path = null;
		}

		/// <summary>
		/// Closes the medal shown (Back); false when none was shown.
		/// </summary>
		public bool G()
		{
			bool shown = notice != null;
			notice = null;
			return shown;
		}

		/// <summary>
		/// Draws the medal newly won at the top centre of the screen, fading in and out, then the
		/// next one waiting.
		/// </summary>
		public void g()
		{
			if (notice == null)
			{
				if (notices.Count == 0)
				{
					return;
				}
				notice = notices.Dequeue();
				noticeStart = System.DateTime.UtcNow;
			}
			double time = (System.DateTime.UtcNow - noticeStart).TotalSeconds;
			if (time >= NoticeSeconds || profile == null)
			{
				notice = null;
				return;
			}
			float alpha = (float)System.Math.Min(1.0, System.Math.Min(time, NoticeSeconds - time) / NoticeFadeSeconds);
			float size = DiscSize * (1f + 2f * noticeScale);
			Dimension screen = profile.GetScreenArea();
			A(notice.a(), screen.X + screen.W / 2f, screen.Y + size, size, true, 1f, alpha);
		}

		public static ColourRGB A(Level level)
		{
			switch (level)
			{
				case Level.Gold:
					return ThemeColours.LM;
				case Level.Silver:
					return ThemeColours.LL;
				case Level.Bronze:
					return ThemeColours.Ll;
				default:
					return Colour.White1;
			}
		}

		/// <summary>
		/// Draws a progress bar, translucent behind the award name drawn in the same colour.
		/// </summary>
		public void A(in Dimension area, ColourRGBA colour)
		{
			if (plain == null)
			{
				int size = 4;
				plain = new Texture(profile);
				if (!plain.A(ref size, ref size, true, Microsoft.Xna.Framework.Color.White))
				{
					plain = null;
					return;
				}
			}
			plain.A(new ColourRGBA(colour.R, colour.G, colour.B, colour.A * BarAlpha));
			plain.A(in area, true);
		}

		/// <summary>
		/// Draws the medal of a level centred on a point.
		/// </summary>
		public void A(Level level, float x, float y, float size, bool outline, float scale, float alpha)
		{
			if (disc == null && !MakeDisc())
			{
				return;
			}
			float d = size * scale;
			if (outline)
			{
				float o = d * 1.15f;
				disc.A(new ColourRGBA(0f, 0f, 0f, alpha));
				disc.A(new Dimension(x - o / 2f, y - o / 2f, o, o), true);
			}
			ColourRGB c = A(level);
			disc.A(new ColourRGBA(c.R, c.G, c.B, alpha));
			disc.A(new Dimension(x - d / 2f, y - d / 2f, d, d), true);
		}

		/// <summary>
		/// A white disc on a transparent square, row by row.
		/// </summary>
		private bool MakeDisc()
		{
			int size = DiscSize;
			Texture t = new Texture(profile);
			if (!t.A(ref size, ref size, true, null))
			{
				return false;
			}
			float r = DiscSize / 2f;
			ColourRGBA white = new ColourRGBA(1f, 1f, 1f, 1f);
			for (int row = 0; row < DiscSize; row++)
			{
				float dy = row + 0.5f - r;
				float half = (float)System.Math.Sqrt(System.Math.Max(0f, r * r - dy * dy));
				if (half >= 0.5f && !t.A(r - half, row, half * 2f, 1f, in white))
				{
					return false;
				}
			}
			disc = t;
			return true;
		}
	}
}
