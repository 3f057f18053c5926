using App.Core;
using App.Widgets;

namespace Screens
{
	/// <summary>
	/// Shared constants of the option pages and the descriptor an option page is registered with.
	/// </summary>
	public class EngineConstants
	{
		/// <summary>
		/// Labels of the two buttons the boards page keeps beside the board editor.
		/// </summary>
		public const string CoZ = "Edit";
		public const string Coz = "edit";

		/// <summary>
		/// Gaps kept between the board editor and the two kept buttons.
		/// </summary>
		public const float CPA = 4f;
		public const float CPa = 4f;

		public delegate bool CommandHandler(Button button, Button.ButtonSnapshot snapshot);
		public delegate void ScreenGetter(ScreenHost host);
		public delegate void RefreshHandler();
		public delegate void EnabledGetter();
		public delegate void ConfirmHandler(bool force, out bool allow);
		public delegate void CloseHandler(bool force);
		public delegate bool ApplyCallback();
		public delegate bool ConditionCallback();
		public delegate bool VisibilityCheck();
		public delegate bool CloseCheck();

		/// <summary>
		/// A text shown in the default language until the key is found in the loaded language.
		/// </summary>
		public class LocalizedText
		{
			public readonly string Text;
			public readonly string Key;

			public LocalizedText(string text, string key)
			{
				Text = text;
				Key = key;
			}

			public string Get()
			{
				return Localization.GetOrDefault(Key, Text, false)?.Value ?? Text;
			}
		}

		/// <summary>
		/// One page of the options host: its id, short (tab) and long (title) names, and the page's
		/// handlers.
		/// </summary>
		public class PageDescriptor
		{
			public ScreenId CRg;
			public LocalizedText CRH;
			public LocalizedText CRh;
			public CommandHandler CRI;
			public ScreenGetter CRi;
			public RefreshHandler CRj;
			public EnabledGetter CRK;
			public ConfirmHandler CRJ;
			public CloseHandler CRk;
		}
	}
}
