using Engine;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace Utilities
{
	/// <summary>
	/// Random picks (through RandomHelper's shared generator), phase timers for pulsing effects,
	/// waits, and version/size/date formatting.
	/// </summary>
	public static partial class TimeUtil
	{
		/// <summary>Where ReadLine has got to in a block of text.</summary>
		public struct ChatTextReaderState
		{
			public string Text;
			public int Position;
		}

		private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.CultureInvariant);

		/// <summary>A random float in [0, limit).</summary>
		public static float A(float limit)
		{
			return RandomHelper.NextFloat(limit);
		}

		/// <summary>True with odds/(odds+1) chance.</summary>
		public static bool A(int odds)
		{
			return RandomHelper.NextChance(odds);
		}

		/// <summary>Waits the given number of seconds.</summary>
		public static void A(double seconds)
		{
			Sleep(seconds);
		}

		public static void Sleep(double seconds)
		{
			Thread.Sleep(TimeSpan.FromSeconds(seconds));
		}

		/// <summary>True when the two file or protocol versions are the same.</summary>
		public static bool A(float version, float expected)
		{
			return Math.Abs(version - expected) < 0.0001f;
		}

		/// <summary>A random int in [0, count).</summary>
		public static int A(int count, bool randomSign)
		{
			return RandomHelper.NextIntInRange(0, count, randomSign);
		}

		public static int A(int min, int max, bool randomSign)
		{
			return RandomHelper.NextIntInRange(min, max, randomSign);
		}

		public static float A(float min, float max, bool randomSign)
		{
			return RandomHelper.NextFloatInRange(min, max, randomSign);
		}

		public static float RandomRange(float min, float max, bool randomSign)
		{
			return RandomHelper.NextFloatInRange(min, max, randomSign);
		}

		public static int RandomIndex(int count, bool randomSign)
		{
			return RandomHelper.NextIntInRange(0, count, randomSign);
		}

		public static int Random(int count, bool randomSign)
		{
			return RandomHelper.NextIntInRange(0, count, randomSign);
		}

		public static float Random(float limit, bool randomSign)
		{
			return RandomHelper.NextFloat(limit, randomSign);
		}

		public static float Random(float min, float max, bool randomSign)
		{
			return RandomHelper.NextFloatInRange(min, max, randomSign);
		}

		/// <summary>True with a 1 in n chance.</summary>
		public static bool OneIn(int n)
		{
			return RandomHelper.NextIntBelow(n) == 0;
		}

		public static bool RandomBool()
		{
			return RandomHelper.NextCoinFlip();
		}

		/// <summary>-1 or +1.</summary>
		public static sbyte RandomDirection()
		{
			return RandomHelper.NextSign();
		}

		public static ColourRGB RandomColour()
		{
			return new ColourRGB(RandomHelper.NextFloat(1f), RandomHelper.NextFloat(1f), RandomHelper.NextFloat(1f));
		}

		/// <summary>Clamps the value to [min, max].</summary>
		public static void a(ref float value, float min, float max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
		}

		/// <summary>
		/// Advances the phase (0 to 1, wrapping) by step and returns a smooth pulse in 0 to 1:
		/// 0 at phase 0, 1 at phase 0.5.
		/// </summary>
		public static float Pulse(ref float phase, float step)
		{
			phase = (phase + step) % 1f;
			return 0.5f - 0.5f * (float)Math.Cos(phase * 2.0 * Math.PI);
		}

		public static float A(ref float phase, float step)
		{
			return Pulse(ref phase, step);
		}

		/// <summary>
		/// Moves progress toward 1 by step and returns it eased (smoothstep); done is true once
		/// progress has reached 1.
		/// </summary>
		public static float B(ref float progress, float step, out bool done)
		{
			progress = Math.Min(1f, progress + step);
			done = progress >= 1f;
			return progress * progress * (3f - 2f * progress);
		}

		public static void ResetThrob(out float phase)
		{
			phase = 0f;
		}

		/// <summary>
		/// Advances the throb phase (one throb per 1000 units, e.g. milliseconds times speed) and
		/// returns the level: 1 at the start of a throb, 0 half way, 1 again at its end; wrapped
		/// is true when a throb completes.
		/// </summary>
		public static float AdvanceThrob(ref float phase, float amount, out bool wrapped)
		{
			return 0.5f + 0.5f * (float)Math.Cos(AdvanceCycle(ref phase, amount, out wrapped) * 2.0 * Math.PI);
		}

		public static void ResetCycle(out float accumulator)
		{
			accumulator = 0f;
		}

		/// <summary>
		/// Advances a linear cycle (one cycle per 1000 units) and returns its progress in 0 to 1;
		/// wrapped is true when a cycle completes.
		/// </summary>
		public static float AdvanceCycle(ref float accumulator, float amount, out bool wrapped)
		{
			accumulator += amount / 1000f;
			wrapped = accumulator >= 1f;
			if (wrapped)
			{
				accumulator %= 1f;
			}
			return accumulator;
		}

		/// <summary>Next line of the text (\n, \r\n or \r ends a line), or null at the end.</summary>
		public static string ReadLine(ref ChatTextReaderState reader)
		{
			string text = reader.Text;
			if (text == null || reader.Position >= text.Length)
			{
				return null;
			}
			int start = reader.Position;
			int end = text.IndexOfAny(new[] { '\r', '\n' }, start);
			if (end < 0)
			{
				reader.Position = text.Length;
				return text.Substring(start);
			}
			reader.Position = end + (text[end] == '\r' && end + 1 < text.Length && text[end + 1] == '\n' ? 2 : 1);
			return text.Substring(start, end - start);
		}

		/// <summary>A version number with two to three decimals: 2.2 gives "2.20", 2.845 "2.845".</summary>
		public static string FormatVersion(float version)
		{
			return version.ToString("0.00#", CultureInfo.InvariantCulture);
		}

		/// <summary>A byte count in B, KB, MB or GB (1024 steps) with the given decimals.</summary>
		public static string FormatSize(long bytes, int decimals)
		{
			string[] units = { "B", "KB", "MB", "GB", "TB" };
			double size = bytes;
			int unit = 0;
			while (size >= 1024 && unit < units.Length - 1)
			{
				size /= 1024;
				unit++;
			}
			return (unit == 0 ? bytes.ToString(CultureInfo.InvariantCulture) : size.ToString("F" + decimals, CultureInfo.InvariantCulture)) + " " + units[unit];
		}

		/// <summary>yyyy-MM-dd HH:mm:ss.</summary>
		public static string FormatDateTime(in DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static DateTime FromSecondsUtc(long seconds)
		{
			return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
		}

		public static DateTime FromSecondsLocal(long seconds)
		{
			return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
		}

		/// <summary>A plausible e-mail address; maxLength below 0 sets no length limit.</summary>
		public static bool IsValidEmail(string text, int maxLength)
		{
			if (string.IsNullOrEmpty(text) || (maxLength >= 0 && text.Length > maxLength))
			{
				return false;
			}
			return EmailPattern.IsMatch(text);
		}

		public static bool A(string text, int maxLength)
		{
			return IsValidEmail(text, maxLength);
		}

		public static bool IsEmailAddress(string text, int maxLength)
		{
			return IsValidEmail(text, maxLength);
		}
	}
}
