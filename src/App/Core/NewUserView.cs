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

		/// <summary>
		/// Fills the country list and selects the player's local country, as the registration form does.
		/// </summary>
		public override void OnData(object data)
		{
			App.Menus.CountryFlagDisplay overlay = userScreens?.GetSession()?.Overlay;
			if (CountryInput == null || overlay == null)
			{
				return;
			}
			CountryInput.SetListByNameProvider(App.Menus.CountryFlagDisplay.GetCountryCount(), (index, button) => App.Menus.CountryFlagDisplay.GetCountryName(index));
			CountryInput.SelectItem(overlay.FindLocalCountryIndex());
		}

		/// <summary>
		/// The code of the country chosen for the new player, or null without the list.
		/// </summary>
		public string GetCountryCode() => CountryInput != null ? App.Menus.CountryFlagDisplay.GetCountryCode(CountryInput.GetSelectedIndex2()) : null;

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
			if (button == ContinueButton || button == NameInput && snapshot?.Index > 0)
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
