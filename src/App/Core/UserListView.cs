using System.Collections.Generic;
using System.IO;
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
		private readonly UserScreenHost userScreens;
		private readonly List<string> users = new List<string>();

		public UserListView(WindowManager windows, ScreenHost host, UserScreenHost userScreens) : base(windows, host)
		{
			this.userScreens = userScreens;
		}

		public override bool OnHostReady(WindowManager host)
		{
			return host != null;
		}

		public override void OnLoad()
		{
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

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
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
			foreach (string file in Directory.GetFiles(folder, "*" + NetworkAccount.AccountFileSuffix))
			{
				users.Add(Path.GetFileNameWithoutExtension(file));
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
