using System;
using Engine;
using Utilities;

namespace App.Widgets
{
	/// <summary>
	/// A full-screen overlay texture that fades in and out over the screens.
	/// </summary>
	public class Transition
	{
		public delegate void FadedOutHandler (double? delay);

		readonly DisplayProfile display;
		string textureName;
		Texture texture;
		bool loaded;
		float alpha;
		float targetAlpha = 1f;
		float current;
		float fadeTime = 0.1f;
		double delay;
		bool running;
		bool fadingOut;
		FadedOutHandler onFadedOut;

		//	sound: CI.SetupFade (never called in src) passes it; no caller shows a transition playing one.
		public Transition (
			DisplayProfile display,
			SoundEngine sound,
			string textureName)
		{
			this.display = display;
			this.textureName = textureName;
			// Drawn (and advanced) with the profile's frames.
			display?.AddHandler (new DisplayProfile.DrawHandler (this.Draw));
		}

		//	Loaded?
		public bool A ()
		{
			return this.loaded;
		}
		//	Loads the overlay texture (null keeps the one given at construction).
		public void A (
			string name,
			float? alpha)
		{
			if (name != null)
			{
				this.textureName = name;
			}
			if (StringUtil.HasText (this.textureName) && this.display != null)
			{
				this.texture = new Texture (this.display, null, false);
				if (this.texture.Load (this.textureName, true, Texture.RenderPass.Default) == false)
				{
					this.texture = null;
				}
			}
			if (alpha.HasValue)
			{
				this.targetAlpha = alpha.Value;
			}
			this.loaded = true;
		}
		//	Sets the full alpha now.
		public void A (
			float alpha)
		{
			this.targetAlpha = alpha;
			this.current = alpha * this.alpha;
		}
		//	Sets the full alpha the fade goes to.
		public void a (
			float alpha)
		{
			this.targetAlpha = alpha;
		}
		//	Fading in or shown?
		public bool B ()
		{
			return this.running;
		}
		//	Starts the fade in after a delay.
		public void A (
			bool fadeIn,
			bool restart,
			double? delay,
			float time)
		{
			if (restart == true)
			{
				this.alpha = 0f;
			}
			this.running = fadeIn;
			this.fadingOut = false;
			this.delay = delay ?? 0.0;
			this.fadeTime = time;
		}
		public void C (
			float time)
		{
			this.fadeTime = time;
		}
		//	Fades out over time (immediately when now); done gets the delay left for the next fade in.
		public void A (
			float time,
			bool fadeOut,
			FadedOutHandler done,
			bool now)
		{
			this.fadingOut = fadeOut;
			this.onFadedOut = done;
			this.fadeTime = time;
			if (now == true)
			{
				this.alpha = 0f;
				this.FinishFadeOut ();
			}
		}
		void FinishFadeOut ()
		{
			this.running = false;
			this.fadingOut = false;
			FadedOutHandler done = this.onFadedOut;
			this.onFadedOut = null;
			done?.Invoke (this.delay > 0.0 ? this.delay : (double?) null);
		}

		//	Advances the fade by seconds; returns the alpha to draw the overlay with.
		public float Update (
			float seconds)
		{
			if (this.running == true && this.fadingOut == false)
			{
				if (this.delay > 0.0)
				{
					this.delay -= seconds;
				}
				else
				{
					this.alpha = Math.Min (1f, this.alpha + (this.fadeTime > 0f ? seconds / this.fadeTime : 1f));
				}
			}
			else if (this.fadingOut == true)
			{
				this.alpha = Math.Max (0f, this.alpha - (this.fadeTime > 0f ? seconds / this.fadeTime : 1f));
				if (this.alpha <= 0f)
				{
					this.FinishFadeOut ();
				}
			}
			this.current = this.alpha * this.targetAlpha;
			return this.current;
		}
		public void Draw ()
		{
			this.Update (this.display.FrameTime);
			if (this.current <= 0f || this.texture == null || this.texture.IsLoaded () == false)
			{
				return;
			}
			this.texture.SetOpacity (this.current);
			this.texture.Draw (this.display.ScreenArea);
		}
	}
}
