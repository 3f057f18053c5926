using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Core
{
	/// <summary>
	/// Plays the splash animation (a picture-set file) in an area of the player screen. It is
	/// loaded by Open, its graphics made by Prepare, and it runs between Start and Pause/Close.
	/// </summary>
	public class OverlayManager
	{
		private readonly PictureSetManager pictures;
		private bool loaded;
		private bool prepared;
		private bool running;
		private string openedFolder;
		private string openedPath;

		public OverlayManager(DisplayProfile profile, LaunchManager launcher)
		{
			pictures = new PictureSetManager(profile);
		}

		/// <summary>
		/// Loads the animation file; false when it cannot be read.
		/// </summary>
		public bool Open(string folder, string path, object a, object b, float offsetX, float offsetY, object c, object d, object e, Control owner)
		{
			Close();
			openedFolder = folder;
			openedPath = path;
			loaded = pictures.LoadFromFile(folder, path, false, true);
			if (!loaded)
			{
				Log2.LogStep("Could not load overlay " + path);
			}
			return loaded;
		}

		/// <summary>
		/// Sets where the animation plays.
		/// </summary>
		public void SetInputBlocker(float x, float y, float w, float h, bool block)
		{
			pictures.SetDrawAreaXYWH(x, y, w, h);
		}

		/// <summary>
		/// Makes the textures of a loaded animation.
		/// </summary>
		public void Prepare()
		{
			if (loaded && !prepared)
			{
				prepared = pictures.CreateGraphics(-1);
			}
		}

		public void Start()
		{
			if (!loaded)
			{
				return;
			}
			Prepare();
			pictures.Restart();
			running = true;
		}

		public void Pause()
		{
			running = false;
		}

		/// <summary>
		/// Shows the animation again on the menus, reloading the last opened file after a Close.
		/// </summary>
		public void Show()
		{
			Reload();
			Start();
		}

		private void Reload()
		{
			if (!loaded && openedPath != null)
			{
				loaded = pictures.LoadFromFile(openedFolder, openedPath, false, true);
			}
		}

		public void Hide()
		{
			Pause();
		}

		/// <summary>
		/// The first picture of the animation, used as the game logo; null when nothing is loaded.
		/// </summary>
		public Texture GetLogo() => GetLogoTexture();

		public Texture GetLogoTexture()
		{
			Reload();
			Prepare();
			return prepared ? pictures.GetTexture(0)?.Picture : null;
		}

		public bool IsActive()
		{
			return loaded && running;
		}

		public void OnTick(int steps)
		{
			if (IsActive())
			{
				pictures.AdvanceAnimation(1f, false);
			}
		}

		/// <summary>
		/// Draws the current frame.
		/// </summary>
		public void Update()
		{
			if (loaded && prepared)
			{
				pictures.UpdateAllSets();
			}
		}

		/// <summary>
		/// Drops the textures; the animation stays loaded.
		/// </summary>
		public void Unload()
		{
			if (prepared)
			{
				pictures.ReleaseGraphics(-1);
				prepared = false;
			}
		}

		public void Close()
		{
			running = false;
			prepared = false;
			loaded = false;
			pictures.ReleaseAll();
		}
	}
}
