using App.Boards;
using App.Menus;
using App.Widgets;
using Screens;
using Utilities;

namespace App.Core
{
	/// <summary>
	/// Builds the boards (table background) screens: the boards page of the options host, the
	/// same page as a screen of its own, and the board editor.
	/// </summary>
	public class FileSystem
	{
		public static readonly ScreenId iA = new ScreenId("bSET");
		public static readonly ScreenId iB = new ScreenId("bSEo");
		public static readonly ScreenId ia = new ScreenId("bEDT");

		private readonly ScreenHost screens;
		private readonly BoardScreen boardScreen;
		private readonly BoardEditor editScreen;

		public FileSystem(LaunchManager launcher, ScreenHost screens, ActionIds actions, ContentLoader loader, bool onlineButtonVisible, bool showBoards, bool showEditor,
			EngineConstants.VisibilityCheck visibilityCheck, EngineConstants.CloseCheck closeCheck, ActionIds.BoundsHandler boundsHandler, BoardScreen.ScreenChangedAction screenChanged,
			BoardScreen.BoardSetProvider setups, BoardScreen.BoardChangedAction boardChanged)
		{
			this.screens = screens;
			Log2.LogCondition(this.screens != null, "No screens");
			if (showBoards)
			{
				boardScreen = new BoardScreen(screens, launcher, actions, this, loader, onlineButtonVisible, setups, screenChanged, boardChanged, boundsHandler, visibilityCheck, closeCheck);
			}
			if (showEditor)
			{
				editScreen = new BoardEditor(screens, setups, boundsHandler, () => { bool self; boardScreen?.ResolveVisibility(false, out self); }, closeCheck);
			}
		}

		public BoardScreen A(bool log)
		{
			if (log)
			{
				Log2.LogCondition(boardScreen != null, "");
			}
			return boardScreen;
		}

		public BoardEditor a(bool log)
		{
			if (log)
			{
				Log2.LogCondition(editScreen != null, "");
			}
			return editScreen;
		}

		/// <summary>
		/// Registers the boards screen and the editor; every registration is tried.
		/// </summary>
		public bool A()
		{
			bool s = true;
			if (boardScreen != null && !screens.AddScreen(iA, boardScreen))
			{
				s = false;
			}
			if (editScreen != null && !screens.AddScreen(ia, editScreen))
			{
				s = false;
			}
			return s;
		}

		/// <summary>
		/// Adds the boards page to the options host.
		/// </summary>
		public bool A(ActionIds.OptionsScreen options)
		{
			if (options == null || boardScreen == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			return options.A(new EngineConstants.PageDescriptor
			{
				CRg = iB,
				CRH = new EngineConstants.LocalizedText("Boards", "Options_BoardsTitleShort"),
				CRh = new EngineConstants.LocalizedText("Boards", "Options_BoardsTitle"),
				CRI = new EngineConstants.CommandHandler(boardScreen.OnCommand),
				CRi = new EngineConstants.ScreenGetter(((Control)boardScreen).BindContext),
				CRj = new EngineConstants.RefreshHandler(boardScreen.OnRedraw),
				CRK = new EngineConstants.EnabledGetter(boardScreen.OnLoad),
				CRJ = new EngineConstants.ConfirmHandler(boardScreen.ResolveVisibility)
			});
		}

		/// <summary>
		/// Closes the board editor if it is open.
		/// </summary>
		public void a()
		{
			editScreen?.b(null);
		}
	}
}
