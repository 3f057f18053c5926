using App.Menus;
using App.Widgets;

namespace App.Core
{
	/// <summary>
	/// The country choice shown while a player is set up (mCTY), with a note under the list.
	/// </summary>
	public class ContentScreen : App.Boards.CountryWindow
	{
		private readonly string note;
		private readonly bool showNote;

		public ContentScreen(WindowManager windows, ScreenHost host, CountryFlagDisplay flags, string note, bool showNote) : base(windows, host)
		{
			this.note = note;
			this.showNote = showNote;
		}

		public override void OnData(object data)
		{
			base.OnData(data);
			if (NoteButton != null)
			{
				NoteButton.SetVisible(showNote && note != null);
				if (note != null)
				{
					NoteButton.SetLabel(note);
				}
			}
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if (button != null && button == ContinueButton)
			{
				screen?.Back();
				return true;
			}
			return base.OnCommand(button, snapshot);
		}
	}
}
