using App.Widgets;
using Utilities;

namespace Screens {
	/// <summary>
	/// The padlock drawn over decks that are not unlocked.
	/// </summary>
	public static class LockOverlay {
		public static readonly string LockImagePath = DeviceDetector.AssetsFolder + "/Common/Lock.png";

		private static Texture lockTexture;

		public static bool a(DisplayProfile profile) {
			A();
			lockTexture = new Texture(profile, null, false);
			if (lockTexture.A(LockImagePath, true, Texture.RenderPass.BMS) == false) {
				Log2.LogStep("Could not load " + LockImagePath);
				lockTexture = null;
				return false;
			}
			return true;
		}

		public static void A() {
			lockTexture?.E();
			lockTexture = null;
		}

		public static void A(DisplayProfile profile, in Engine.Dimension area, float alpha) {
			if (lockTexture == null) {
				return;
			}
			lockTexture.A(alpha);
			lockTexture.Draw(in area);
		}
	}
}
