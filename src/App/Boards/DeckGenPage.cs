using App.Widgets;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// Base of the deck generator's page layouts: each page adds its controls to the generator's
	/// window in rows (label left, control right); its commands go to the generator.
	/// </summary>
	public abstract class DeckGenPage : Control
	{
		public DisplayProfile uiContext;

		protected DeckGenPage(WindowManager host, ScreenHost win) : base(host, win)
		{
			if (win != null)
			{
				BindContext(win);
				uiContext = window?.B();
			}
		}

		public override bool OnHostReady(WindowManager host)
		{
			return host != null;
		}

		public override void OnData(object e)
		{
		}

		public override void OnRedraw()
		{
		}

		public override void OnEvent(InputEvent e)
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot) => false;

		/// <summary>
		/// Adds the page's controls to the window. A control that cannot be made makes the result
		/// false; the others are still made.
		/// </summary>
		public bool A(Window win)
		{
			OnLoad();
			if (win == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			return AddControls(win);
		}

		protected abstract bool AddControls(Window win);
	}
}
