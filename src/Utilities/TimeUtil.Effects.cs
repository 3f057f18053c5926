using System;
using System.Diagnostics;

namespace Utilities
{
	public static partial class TimeUtil
	{
		/// <summary>
		/// True once the display's clock has reached nextTime, which then moves interval seconds
		/// on; paces work that runs from the frame loop.
		/// </summary>
		public static bool A(DisplayProfile display, ref double nextTime, double interval)
		{
			double now = display.Time;
			if (now < nextTime)
			{
				return false;
			}
			nextTime = now + interval;
			return true;
		}

		/// <summary>
		/// A level that rises at BHl per second to the peak BHL, holds for BHN seconds (when BHp),
		/// then falls at BHM per second to 0 (when BHP); B() steps it by the frame time and is
		/// true once it is done, A() starts the fall at once. BHQ is the current level.
		/// Duration, FadeFraction, Alpha and IsFinished give a fade in and out over Duration
		/// seconds of clock time instead.
		/// </summary>
		public class Timer2
		{
			private enum Phase
			{
				Rise,
				Hold,
				Fall,
				Done
			}

			private readonly DisplayProfile display;
			private readonly Stopwatch clock = Stopwatch.StartNew();
			private Phase phase = Phase.Rise;
			private double held;

			public float BHl = 1f;
			public float BHM = 1f;
			public double BHN;
			public float BHL = 1f;
			public bool BHp = true;
			public bool BHP = true;
			public float BHQ;

			public float Duration;
			public float FadeFraction;

			public Timer2(DisplayProfile display)
			{
				this.display = display;
			}

			public void A()
			{
				phase = Phase.Fall;
			}

			public bool B()
			{
				float delta = (float)display.DeltaSeconds;
				switch (phase)
				{
					case Phase.Rise:
						BHQ += BHl * delta;
						if (BHQ >= BHL)
						{
							BHQ = BHL;
							phase = BHp ? Phase.Hold : BHP ? Phase.Fall : Phase.Done;
						}
						break;
					case Phase.Hold:
						held += delta;
						if (held >= BHN)
						{
							phase = BHP ? Phase.Fall : Phase.Done;
						}
						break;
					case Phase.Fall:
						BHQ -= BHM * delta;
						if (BHQ <= 0f)
						{
							BHQ = 0f;
							phase = Phase.Done;
						}
						break;
				}
				return phase == Phase.Done;
			}

			private float Elapsed
			{
				get { return (float)clock.Elapsed.TotalSeconds; }
			}

			public bool IsFinished()
			{
				return Elapsed >= Duration;
			}

			/// <summary>0 to 1 over the first FadeFraction of Duration, 1 to 0 over the last.</summary>
			public float Alpha
			{
				get
				{
					float fade = FadeFraction * Duration;
					if (fade <= 0f)
					{
						return IsFinished() ? 0f : 1f;
					}
					float t = Elapsed;
					return Math.Clamp(Math.Min(t, Duration - t) / fade, 0f, 1f);
				}
			}
		}

		/// <summary>
		/// A value swinging smoothly between two levels; A() steps the phase by speed radians per
		/// second of frame time and returns the value.
		/// </summary>
		public class GlowEffect
		{
			private readonly DisplayProfile display;
			private readonly float speed;
			private readonly float from;
			private readonly float to;
			private float phase;

			public GlowEffect(DisplayProfile display, float speed, float from, float to, float phase)
			{
				this.display = display;
				this.speed = speed;
				this.from = from;
				this.to = to;
				this.phase = phase;
			}

			/// <summary>A glow between full and half strength; bright starts at full.</summary>
			public GlowEffect(DisplayProfile display, bool bright) : this(display, 4f, 1f, 0.5f, bright ? 0f : (float)Math.PI)
			{
			}

			public float A()
			{
				phase += speed * (float)display.DeltaSeconds;
				return from + (to - from) * (0.5f - 0.5f * (float)Math.Cos(phase));
			}
		}

		/// <summary>
		/// A 0 to 1 value driven by a phase that advances speed cycles per second of frame time;
		/// BHh holds the last value.
		/// </summary>
		public class ProgressGradient
		{
			public enum GradientKind
			{
				ChU
			}

			private readonly DisplayProfile display;
			private readonly GradientKind kind;
			private readonly float speed;
			private float phase;

			public float BHh;

			public ProgressGradient(DisplayProfile display, GradientKind kind, float speed)
			{
				this.display = display;
				this.kind = kind;
				this.speed = speed;
			}

			/// <summary>Steps the phase; ChU rises and falls smoothly once per cycle.</summary>
			public float A(out bool wrapped)
			{
				phase += speed * (float)display.DeltaSeconds;
				wrapped = phase >= 1f;
				if (wrapped)
				{
					phase %= 1f;
				}
				BHh = 0.5f - 0.5f * (float)Math.Cos(phase * 2.0 * Math.PI);
				return BHh;
			}
		}
	}
}
