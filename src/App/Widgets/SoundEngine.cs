namespace App.Widgets
{
	/// <summary>
	/// The audio device the sound banks play through: MonoGame's one SoundEffect device, so the
	/// callers only hand it on.
	/// </summary>
	public class SoundEngine
	{
	}
}
