/*
 * Plays a single tick effect through a lazily created sound bank held in static state. Initialize
 * must run first with a display and a sound engine, and the first Play then creates the bank and
 * loads the sound with the requested instance count. Stop halts everything in the bank and forgets
 * the sound id, so the next Play loads the sound again.
 */
namespace App.Cameras
{
	using App.Widgets;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Media;

	public static class TickSound
	{
		public static bool Initialize(Utilities.DisplayProfile display, SoundEngine engine) {
			if(display == null || engine == null) {
				Utilities.Log2.LogNoteE(null);
				return false;
			}
			TickSound.display = display;
			TickSound.soundEngine = engine;
			return true;
		}

		private static bool EnsureSoundBank() {
			if(TickSound.soundBank != null)
				return true;
			if(TickSound.display == null || TickSound.soundEngine == null) {
				Utilities.Log2.LogNoteR(null);
				return false;
			}
			TickSound.soundBank = new SoundBank(TickSound.display, TickSound.soundEngine);
			return true;
		}

		public static bool Play(
			float volume = 1.0f, 
			int instances = 1) {
			if(!EnsureSoundBank())
				return false;
			// instances only matters when the sound is loaded, on the first Play or the first
			// after Stop; a negative id from Load makes Play return false and retry the load on
			// the next call.
			if(TickSound.soundId < 0) {
				TickSound.soundId = LoadSound(TickSound.SoundPath, instances);
				if(TickSound.soundId < 0)
					return false;
			}
			TickSound.soundBank.SetVolume(TickSound.soundId, volume);
			return TickSound.soundBank.Play(TickSound.soundId, false);
		}

		private static int LoadSound(
			string path, 
			int instances) {
			if(TickSound.soundBank == null) {
				Utilities.Log2.LogNoteR(null);
				return -1;
			}
			return TickSound.soundBank.Load(path, instances);
		}

		public static void Stop() {
			if(TickSound.soundBank == null)
				return;
			TickSound.soundBank.StopAll();
			TickSound.soundId = -1;
		}

		private const string SoundPath = "Content/Common/Sounds/Effects/Tick.wav";
		private static Utilities.DisplayProfile display = null;
		private static SoundEngine soundEngine = null;
		private static SoundBank soundBank = null;
		private static int soundId = -1;
	}
}
