namespace Game
{
	/// <summary>
	/// Time.
	/// </summary>
	public class GameTimer
	{
		private Utilities.DisplayProfile displayProfile;
		private HeartsGame game;
		private bool started;
		private bool paused;
		private bool firstTick;
		private double startTime;
		private double pauseTime;
		private bool finished;
		private double finishTime;
		private Utilities.LocalizedText displayText;
		private double lastElapsed;
		
		/// <summary>
		/// The timer runs on the profile clock, and elapsed seconds are stored in the game state so
		/// a later Restart can resume from them.
		/// </summary>
		internal GameTimer(HeartsGame game)
		{
			Utilities.Log2.LogCondition(game != null, "No game");
			this.game = game;
			displayProfile = this.game.GetProgram();
			started = false;
			paused = false;
			firstTick = false;
			startTime = 0.0;
			pauseTime = 0.0;
			finished = false;
			finishTime = 0.0;
			displayText = new Utilities.LocalizedText("0:00");
			lastElapsed = 0.0;
		}
		
		/// <summary>
		/// Starts the time.
		/// </summary>
		public void Start()
		{
			// Start clears the stored seconds, while Restart keeps them and moves the start back
			// by that amount. For example, a clock at 500 with 90 stored seconds gives a start of
			// 410.
			game.GetGameState(true).bQp = 0;
			startTime = displayProfile.Time;
			paused = false;
			displayText.SetValue("");
			started = true;
			firstTick = true;
			finished = false;
		}
		
		/// <summary>
		/// Continues the time.
		/// </summary>
		public void Restart()
		{
			displayText.SetValue("");
			started = true;
			firstTick = false;
			paused = false;
			finished = false;
			startTime = displayProfile.Time - game.GetGameState(true).bQp;
		}
		
		/// <summary>
		/// Pauses the time.
		/// </summary>
		public void Pause()
		{
			// The display is refreshed even when the pause itself is refused.
			UpdateDisplay(true);
			
			if (finished) { return; }
			if (!started) { return; }
			if (paused) { return; }
			
			pauseTime = displayProfile.Time;
			paused = true;
		}
		
		/// <summary>
		/// Resumes the time.
		/// </summary>
		public void Resume()
		{
			if (finished) { return; }
			if (!started) { return; }
			if (!paused) { return; }
			
			double pausedFor = displayProfile.Time - pauseTime;
			// Moving the start forward by the paused span keeps that span out of the elapsed time.
			// For example, a pause from 100 to 130 adds 30 to the start.
			startTime += pausedFor;
			paused = false;
		}
		
		/// <summary>
		/// Ends the time.
		/// </summary>
		public void Finish()
		{
			finishTime = displayProfile.Time;
			finished = true;
			UpdateDisplay(true);
		}
		
		public void A() => Finish();
		public bool A(bool force) => UpdateDisplay(force);
		public Utilities.LocalizedText c() => GetDisplayText();
		public void Show() => Restart();
		public void Close() => Start();
		public void Stop() => Pause();
		public bool Reset(bool force) => UpdateDisplay(force);

		/// <summary>
		/// Gets the string representation of the time.
		/// Updates.
		/// </summary>
		/// <returns></returns>
		public Utilities.LocalizedText GetDisplayText()
		{
			if (!started) { return displayText; } // don't do anything until we've started
			if (paused) { return displayText; } // don't do anything while paused

			if (firstTick)
			{

				// The start is held at the current time until the card animation stops, so no
				// seconds count during the opening deal.
				startTime = displayProfile.Time; // so that the time doesn't forward for the first tick

				if (game.GetCards().h()) { return displayText; } // card moving
				firstTick = false;
			}

			UpdateDisplay(false);
			return displayText;
		}
		
		/// <summary>
		/// Updates the elapsed time and its display text.
		/// </summary>
		/// <param name="force"></param>
		public bool UpdateDisplay(bool force)
		{
			if (!started && !force) { return false; } // time not started, no point in update

			double elapsed = 0.0;
			if (finished)
			{
				elapsed = finishTime - startTime;
			}
			else
			{
				elapsed = displayProfile.Time - startTime;
			}
			
			// Unchanged time skips the formatting unless forced. The elapsed value is cut to whole
			// seconds when stored.
			if (!force && elapsed == lastElapsed) { return false; }

			game.GetGameState(true).bQp = (uint)elapsed;
			FormatTime(game.GetGameState(true).bQp);

			lastElapsed = elapsed;
			return true;
		}
		
		/// <summary>
		/// Sets the display text from the specified seconds.
		/// </summary>
		/// <param name="seconds"></param>
		private Utilities.LocalizedText FormatTime(uint seconds)
		{
			// For example, 3725 seconds splits into 1 hour, 2 minutes and 5 seconds, shown as
			// 1:02:05, or as 1:02 when the setting drops the seconds.
			uint hours = seconds / 3600;
			if (hours != 0) { seconds -= hours * 3600; }
			uint minutes = seconds / 60;
			if (minutes != 0) { seconds -= minutes * 60; }
			uint secs = seconds;

			if (game.GetGameState(true).Gameplay.bph) { displayText.SetValue(string.Format("{0}:{1:D2}", hours, minutes)); }
			else if (hours > 0) { displayText.SetValue(string.Format("{0}:{1:D2}:{2:D2}", hours, minutes, secs)); }
			else { displayText.SetValue(string.Format("{0}:{1:D2}", minutes, secs)); }
			return displayText;
		}
	}
}
