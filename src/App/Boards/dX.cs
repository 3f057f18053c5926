using App.Widgets;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// The board editor. It runs as a screen of its own, or inside the boards page, where its
	/// widgets are added to the page's window.
	/// </summary>
	public class dX : EditBoardScreen
	{
		/// <summary>
		/// The window the editor's widgets were added to while it is open inside another page.
		/// </summary>
		public Window CeV;

		public dX(ScreenHost host) : base(host)
		{
		}

		/// <summary>
		/// The editor's background panel; its edges place the buttons kept beside the editor.
		/// </summary>
		public Button CeU
		{
			get { return BackgroundPanel; }
		}

		/// <summary>
		/// The editor's preview of the board being edited.
		/// </summary>
		public Button CFI
		{
			get { return RenderBackground; }
		}

		/// <summary>
		/// Adds the editor's widgets to the given window and keeps it as the open window.
		/// </summary>
		public void A(Window parent)
		{
			if (parent == null)
			{
				Log2.LogNoteD(null);
				return;
			}
			CeV = parent;
			ApplyLayout(DisplayProfile.Layout.Unset, parent);
		}

		/// <summary>
		/// Closes the editor opened inside another page: its widgets are dropped from that window.
		/// </summary>
		public void b(Button.ButtonSnapshot snapshot)
		{
			if (CeV == null)
			{
				return;
			}
			CeV = null;
			OnLoad();
		}
	}
}
