using System.Collections.Generic;
using System.IO;
using System.Linq;
using Account;
using App.Widgets;
using Utilities;

namespace App.Core
{
	/// <summary>
	/// The list of local players (uLOD): the players found in the players' folder, and the one
	/// the launcher remembers as last loaded.
	/// </summary>
	public class UserListView : Control
	{
		private const int MaxShown = 10;

		private readonly UserScreenHost userScreens;
		private readonly List<string> users = new List<string>();
		private readonly List<Button> userButtons = new List<Button>();
		private Button backButton;

		/// <summary>
		/// The status line (title, and the load progress while a player loads from here).
		/// </summary>
		public Button CFo;

		public UserListView(WindowManager windows, ScreenHost host, UserScreenHost userScreens) : base(windows, host)
		{
			this.userScreens = userScreens;
		}

		/// <summary>
		/// One window: the status line, a button per player (the first MaxShown) and Back.
		/// </summary>
		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				return false;
			}
			window = host;
			Refresh();
			WindowWorkspace collection = host.N()?.AddCollection("UserList");
			if (collection == null)
			{
				return false;
			}
			int shown = System.Math.Min(users.Count, MaxShown);
			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWQ = Window.WindowAnchor.Centre,
				BWP = 300f,
				BWp = 60f + shown * 26f + 30f,
				BWs = "MWIN_TEXBUT_NONE",
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT"
			};
			Window list = collection.AddWindow("Users", in options);
			if (list == null)
			{
				return false;
			}
			userButtons.Clear();
			CFo = list.GetBuilder().AddButton("Title", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Load Player", 10f, 10f, 280f, 30f);
			for (int i = 0; i < shown; i++)
			{
				userButtons.Add(list.GetBuilder().AddButton("User" + i, Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", users[i], 20f, 50f + i * 26f, 260f, 24f));
			}
			backButton = list.GetBuilder().AddButton("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 100f, 56f + shown * 26f, 100f, 24f);
			list.SetOwner(this);
			return true;
		}

		public override void OnLoad()
		{
			userButtons.Clear();
			backButton = null;
			CFo = null;
		}

		public override void OnData(object data)
		{
			Refresh();
		}

		public override void OnRedraw()
		{
		}

		public override void OnEvent(InputEvent e)
		{
		}

		/// <summary>
		/// A player's button goes back to the player screen and loads that player there; Back
		/// only goes back.
		/// </summary>
		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if (button == null)
			{
				return false;
			}
			int index = userButtons.IndexOf(button);
			if (index < 0 && button != backButton)
			{
				return false;
			}
			screen?.Back();
			if (index >= 0 && index < users.Count)
			{
				userScreens?.GetUserSelectScreen()?.SetPendingUser(users[index]);
			}
			return true;
		}

		public string GetUsersFolder()
		{
			return window?.B()?.a("Users", false);
		}

		/// <summary>
		/// Reads the players again from their account files.
		/// </summary>
		public void Refresh()
		{
			users.Clear();
			string folder = GetUsersFolder();
			if (StringUtil.IsEmpty(folder) || !Directory.Exists(folder))
			{
				return;
			}
			// A player moved from an older app has only its legacy account file until it is loaded.
			foreach (string file in Directory.GetFiles(folder, "*" + NetworkAccount.AccountFileSuffix).Concat(Directory.GetFiles(folder, "*" + NetworkAccount.LegacyAccountFileSuffix)))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (!users.Contains(name))
				{
					users.Add(name);
				}
			}
			users.Sort(System.StringComparer.OrdinalIgnoreCase);
		}

		public int GetUserCount()
		{
			return users.Count;
		}

		public string GetUser(int index)
		{
			return index >= 0 && index < users.Count ? users[index] : null;
		}

		/// <summary>
		/// The last loaded player when it is still in the list; autoLoad says whether it should
		/// be loaded without asking.
		/// </summary>
		public bool TryGetLastUser(out bool autoLoad, out string name)
		{
			App.Menus.WindowDefs module = userScreens?.GetSession()?.Module;
			autoLoad = module != null && module.Settings.AlwaysLoadLastUser;
			name = module?.Settings.LastUserLoaded;
			if (StringUtil.IsEmpty(name) || !users.Contains(name))
			{
				autoLoad = false;
				name = null;
				return false;
			}
			return true;
		}
	}
}
