namespace Screens
{
	/// <summary>
	/// Kinds of the entries recorded when the keyboard focus moves between controls.
	/// </summary>
	public class FocusHistory
	{
		public enum EntryKind
		{
			Table
		}
	}
}
