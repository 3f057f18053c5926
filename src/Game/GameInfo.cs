/*
 * Returns a fixed game title and two fixed version numbers.
 */
namespace Game {
	public class GameInfo {

		public static string GetTitle() {
			return "TelriLia' Hearts 3";
		}

		public static float GetVersionMajor() {
			return 3.22f;
		}

		public static float GetVersionMinor() {
			return 2.84f;
		}
	}
}
