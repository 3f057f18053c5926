using System;
using App.Menus;
using App.Widgets;
using Microsoft.Xna.Framework.Media;
using Utilities;

namespace Game
{
	/// <summary>
	/// The game's sounds: card sounds (deal, drop, pickup), the Hearts effects (broken hearts,
	/// black lady, bonus, moon, end of game) and the music, with the volumes of the player's
	/// sound options. All play through one sound engine made at program start.
	/// </summary>
	public class HeartsSoundManager
	{
		/// <summary>
		/// Sound ids, in the order the files are loaded: 0-4 deal, 5-9 drop, 10-14 pickup, then the
		/// Hearts effects.
		/// </summary>
		public const int FirstGameSound = 15;
		public const int MoonId = 18;

		private static readonly string[] SoundPaths =
		{
			ResourcePaths.DealSound1, ResourcePaths.DealSound2, ResourcePaths.DealSound3, ResourcePaths.DealSound4, ResourcePaths.DealSound5,
			ResourcePaths.CardDropSound1, ResourcePaths.CardDropSound2, ResourcePaths.CardDropSound3, ResourcePaths.CardDropSound4, ResourcePaths.CardDropSound5,
			ResourcePaths.CardPickupSound1, ResourcePaths.CardPickupSound2, ResourcePaths.CardPickupSound3, ResourcePaths.CardPickupSound4, ResourcePaths.CardPickupSound5,
			ResourcePaths.BrokenSound, ResourcePaths.BlackLadySound, ResourcePaths.BonusSound,
			ResourcePaths.MoonSound1, ResourcePaths.MoonSound2, ResourcePaths.MoonSound3,
			ResourcePaths.LoseGameSound, ResourcePaths.MiddleGameSound, ResourcePaths.WinGameSound
		};

		private static SoundEngine engine;

		private readonly HeartsGame game;
		private readonly Random random = new Random();
		private SoundBank bank;
		private int[] ids;
		private Song music;

		public MultiplayerSounds musicController;

		public static void Initialize(HeartsForm form)
		{
			engine = new SoundEngine();
		}

		public static SoundEngine GetEngine()
		{
			return engine;
		}

		public static void Shutdown()
		{
			Music(MediaPlayer.Stop);
			engine = null;
		}

		/// <summary>Runs a music player call; a player that fails is logged, not raised.</summary>
		private static void Music(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				Log2.LogStep("Music: " + e.Message);
			}
		}

		public HeartsSoundManager(HeartsGame game)
		{
			this.game = game;
			musicController = new MultiplayerSounds(game.GetProgram(), game.GetModules(), () => game.GetGameState(true)?.MultiplayerOptions);
		}

		public bool AreSoundsLoaded()
		{
			return bank != null;
		}

		/// <summary>
		/// Loads every sound; one that cannot be read stays silent.
		/// </summary>
		public void LoadSounds()
		{
			if (engine == null)
			{
				Log2.LogNoteR(null);
				return;
			}
			StopAllSounds(true);
			bank = new SoundBank(game.GetProgram(), engine);
			ids = new int[SoundPaths.Length];
			for (int i = 0; i < SoundPaths.Length; i++)
			{
				ids[i] = bank.Load(SoundPaths[i], i < FirstGameSound ? 4 : 1);
			}
			musicController.LoadSounds(engine, false);
			ApplyVolumes();
		}

		/// <summary>
		/// Stops what plays; with unload the sounds are also dropped.
		/// </summary>
		public void StopAllSounds(bool unload)
		{
			if (bank == null)
			{
				return;
			}
			if (unload)
			{
				musicController.UnloadSounds();
				bank.B();
				bank = null;
				ids = null;
			}
			else
			{
				bank.StopAll();
			}
		}

		public void ResetSounds()
		{
			StopAllSounds(true);
		}

		/// <summary>
		/// Sets each sound's volume from the options: card sounds, game sounds; a group that is
		/// off is silent.
		/// </summary>
		public void ApplyVolumes()
		{
			if (bank == null || game.GetGameState(false) == null)
			{
				return;
			}
			var sound = game.GetGameState(true).Sound;
			float cards = sound.CardSoundsOn ? sound.CardSoundsVolume : 0f;
			float effects = sound.GameSoundsOn ? sound.GameSoundsVolume : 0f;
			for (int i = 0; i < ids.Length; i++)
			{
				bank.SetVolume(ids[i], i < FirstGameSound ? cards : effects);
			}
		}

		/// <summary>
		/// Sets the music volume: menu music in the menus, game music at the table.
		/// </summary>
		public void ApplyMusicVolumes(bool inMenu)
		{
			var sound = game.GetGameState(true).Sound;
			Music(() => MediaPlayer.Volume = Math.Clamp(inMenu ? sound.MenuMusicVolume : sound.GameMusicVolume, 0f, 1f));
		}

		/// <summary>
		/// Applies changed volumes; with preview, a card sound plays at the new volume.
		/// </summary>
		public void Refresh(bool preview)
		{
			ApplyVolumes();
			ApplyMusicVolumes(true);
			if (preview)
			{
				Play(5 + random.Next(5));
			}
		}

		/// <summary>
		/// Makes sure the sounds are loaded and the menu music plays.
		/// </summary>
		public void Restart()
		{
			if (bank == null)
			{
				LoadSounds();
			}
			Music(() =>
			{
				if (music == null)
				{
					music = game.GetProgram().Content.Load<Song>(ResourcePaths.MenuMusicPath);
				}
				if (MediaPlayer.State != MediaState.Playing)
				{
					MediaPlayer.IsRepeating = true;
					MediaPlayer.Play(music);
				}
				ApplyMusicVolumes(true);
			});
		}

		/// <summary>
		/// Stops the previews when the sound options close.
		/// </summary>
		public void Dismiss()
		{
			bank?.StopAll();
		}

		private void Play(int index)
		{
			if (bank == null || ids == null || index < 0 || index >= ids.Length)
			{
				return;
			}
			bank.Play(ids[index], false);
		}

		/// <summary>
		/// Plays a Hearts effect by id (15 broken hearts, 16 black lady, 17 bonus...).
		/// </summary>
		public void A(int id)
		{
			Play(id);
		}

		/// <summary>
		/// Plays one of the shoot-the-moon sounds.
		/// </summary>
		public void d()
		{
			Play(MoonId + random.Next(3));
		}

		/// <summary>
		/// Card animation handler: plays the sound of the card animation that starts.
		/// </summary>
		public void StopSound(int animation)
		{
			if (animation >= 0 && animation < FirstGameSound)
			{
				Play(animation);
			}
		}
	}
}
