using Microsoft.Xna.Framework.Audio;

namespace App.Widgets
{
	/// <summary>
	/// The audio device the sound banks play through (MonoGame's SoundEffect master volume).
	/// </summary>
	public class SoundEngine
	{
		public float MasterVolume
		{
			get { return SoundEffect.MasterVolume; }
			set { SoundEffect.MasterVolume = value; }
		}
	}
}
