using App.Widgets;
using Utilities;

namespace App.Core
{
	/// <summary>
	/// Creates an offline player (uNEW): the name is checked, then the player screen loads the
	/// new player by that name.
	/// </summary>
	public class NewUserView : App.Boards.UserNewWindow
	{
		private readonly UserScreenHost userScreens;

		/// <summary>
		/// The line that shows the load progress while a player loads from this screen.
		/// </summary>
		public Button CFU => NameLabel;

		public NewUserView(WindowManager windows, ScreenHost host, UserScreenHost userScreens) : base(windows, host)
		{
			this.userScreens = userScreens;
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if (button == null)
			{
				return false;
			}
			if (button == BackButton)
			{
				screen?.Back();
				return true;
			}
			if (button == ContinueButton || button == NameInput)
			{
				string name = NameInput?.GetText()?.Trim();
				bool tooLong, tooShort;
				if (!Validation.IsValidUsername(name, out tooLong, out tooShort))
				{
					Log2.LogStep(tooLong ? "Name too long." : tooShort ? "Name too short." : "Name not allowed.");
					return true;
				}
				screen?.SwitchTo(UserScreenHost.UserSelectState, null);
				userScreens?.GetUserSelectScreen()?.SetPendingUser(name);
				return true;
			}
			return false;
		}
	}
}
