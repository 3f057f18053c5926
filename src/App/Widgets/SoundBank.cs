using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Utilities;

namespace App.Widgets
{
	/// <summary>
	/// WAV sounds loaded from files, each with an id, a volume and its playing instances.
	/// </summary>
	public class SoundBank
	{
		class Sound
		{
			public SoundEffect Effect;
			public float Volume = 1f;
			public List <SoundEffectInstance> Instances = new List <SoundEffectInstance> ();
			public int MaxInstances;
		}

		readonly DisplayProfile display;
		readonly SoundEngine engine;
		readonly List <Sound> sounds = new List <Sound> ();

		public SoundBank (
			DisplayProfile display,
			SoundEngine engine)
		{
			this.display = display;
			this.engine = engine;
		}

		/// <summary>
		/// Loads a WAV file; instances is how many copies may play at once. Returns the sound's
		/// id, or -1 when the file cannot be read.
		/// </summary>
		public int Load (
			string path,
			int instances)
		{
			try
			{
				using (FileStream stream = File.OpenRead (path))
				{
					this.sounds.Add (new Sound { Effect = SoundEffect.FromStream (stream), MaxInstances = Math.Max (instances, 1) });
				}
			}
			catch (Exception exception)
			{
				Log2.LogStep ("Could not load sound " + path + ": " + exception.Message);
				return -1;
			}
			return this.sounds.Count - 1;
		}
		public int A (string path, int instances) { return this.Load (path, instances); }

		public bool Play (
			int id,
			bool loop)
		{
			if (id < 0 || id >= this.sounds.Count || this.sounds [id] == null)
			{
				Log2.LogStep ("No sound " + id);
				return false;
			}
			Sound sound = this.sounds [id];
			sound.Instances.RemoveAll (instance => instance.State == SoundState.Stopped && DisposeInstance (instance));
			if (sound.Instances.Count >= sound.MaxInstances)
			{
				sound.Instances [0].Stop ();
				sound.Instances [0].Dispose ();
				sound.Instances.RemoveAt (0);
			}
			try
			{
				SoundEffectInstance instance = sound.Effect.CreateInstance ();
				instance.Volume = sound.Volume;
				instance.IsLooped = loop;
				instance.Play ();
				sound.Instances.Add (instance);
			}
			catch (Exception exception)
			{
				Log2.LogStep ("Could not play sound " + id + ": " + exception.Message);
				return false;
			}
			return true;
		}
		public bool A (int id, bool loop) { return this.Play (id, loop); }
		static bool DisposeInstance (
			SoundEffectInstance instance)
		{
			instance.Dispose ();
			return true;
		}

		public void SetVolume (
			int id,
			float volume)
		{
			if (id < 0 || id >= this.sounds.Count)
			{
				return;
			}
			this.sounds [id].Volume = Math.Clamp (volume, 0f, 1f);
			foreach (SoundEffectInstance instance in this.sounds [id].Instances)
			{
				instance.Volume = this.sounds [id].Volume;
			}
		}
		public void A (int id, float volume) { this.SetVolume (id, volume); }

		public void StopAll ()
		{
			foreach (Sound sound in this.sounds)
			{
				foreach (SoundEffectInstance instance in sound.Instances)
				{
					instance.Stop ();
					instance.Dispose ();
				}
				sound.Instances.Clear ();
			}
		}

		/// <summary>
		/// Stops everything and forgets the sounds.
		/// </summary>
		public void B ()
		{
			this.StopAll ();
			foreach (Sound sound in this.sounds)
			{
				sound.Effect.Dispose ();
			}
			this.sounds.Clear ();
		}
	}
}
