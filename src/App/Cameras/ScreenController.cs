/*
 * Owns one avatar editor presenter, created once with the given providers and close callback, and
 * adds it to or removes it from the screen host under ScreenKey. TryShow and Hide can alternate
 * while the same presenter object is kept throughout.
 */
namespace App.Cameras
{
	using Utilities;
	using App.Widgets;
	using App.Core;
	using Engine;
	using Screens;

	public class ScreenController
	{
		private ScreenHost screens;
		public AvatarEditorPresenter Screen;

		public AvatarEditorPresenter GetScreen() {
			// A null presenter is logged as a failed condition but still returned.
			Log2.LogCondition(Screen != null, "");
			return Screen;
		}

		public ScreenController(
			ScreenHost screens,
			AvatarEditorPresenter.RendererProvider rendererProvider,
			AvatarEditorPresenter.ModelProvider modelProvider,
			AvatarEditorPresenter.CloseCallback closeCallback) {
			Log2.LogCondition(screens != null, "No screens");
			this.screens = screens;
			this.Screen = new AvatarEditorPresenter(
				null,
				screens,
				rendererProvider,
				modelProvider,
				closeCallback);
		}

		public bool TryShow() {
			var shown = true;
			// The result is whatever the screen host reports for showing the presenter under
			// ScreenKey.
			if(!this.screens.ShowScreen(ScreenController.ScreenKey, this.Screen))
				shown = false;
			return shown;
		}

		public void Hide() {
			// The screen host drops the screen TryShow added, and OnLoad clears the presenter's
			// controls, so a later TryShow adds and builds it afresh.
			this.screens.RemoveScreen(ScreenController.ScreenKey);
			this.Screen?.OnLoad();
		}

		public static readonly ScreenId ScreenKey = new ScreenId("avED");

		/// <summary>
		/// Always reports ready, and Reset does nothing.
		/// </summary>
		public bool IsReady() {
			return true;
		}

		public void Reset() {
		}
	}
}
