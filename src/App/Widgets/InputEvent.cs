namespace App.Widgets
{
	/// <summary>
	/// Events a WindowManager hands to the screens' controls through Control.OnEvent.
	/// </summary>
	public enum InputEvent
	{
		None,
		Tick,
		Draw,
		PostDraw,
		Escape,
		Refresh,
		Resize,
		Yc,
		YC,
		YD
	}
}
