using System;
using App.Boards;
using App.Cameras;
using App.Widgets;
using Utilities;

namespace Screens
{
	/// <summary>
	/// The camera page: shows and edits the current camera preset (position, distance, height,
	/// side, field of view, aspect) and restores the presets.
	/// </summary>
	public class CameraScreen : CameraSettingsDialog
	{
		private readonly Func<CameraController2> cameraGetter;
		private readonly Action cameraReset;
		private readonly Func<CameraController2.CameraOptions> optionsGetter;
		private readonly App.Menus.ActionIds.RegionHandler regionHandler;

		public CameraScreen(ScreenHost host, Func<CameraController2> cameraGetter, Action cameraReset, Func<CameraController2.CameraOptions> optionsGetter, App.Menus.ActionIds.RegionHandler regionHandler) : base(host)
		{
			this.cameraGetter = cameraGetter;
			this.cameraReset = cameraReset;
			this.optionsGetter = optionsGetter;
			this.regionHandler = regionHandler;
		}

		/// <summary>
		/// The preview: the table through the current camera, drawn in the render panel inset by 10.
		/// </summary>
		public override void OnEvent(InputEvent notice)
		{
			// The page has no back button of its own: Escape goes back to where it was opened.
			if (notice == InputEvent.Escape)
			{
				screen?.Back();
				return;
			}
			if (notice != InputEvent.Yc || RenderPanel == null || RenderPanel.IsHidden() || regionHandler == null)
			{
				return;
			}
			Engine.Dimension bounds = RenderPanel.GetScreenBounds();
			Engine.Dimension inner = DimensionExtensions.Deflate(in bounds, 10f);
			regionHandler(in inner, true);
		}

		/// <summary>
		/// Reloads the widgets from the current camera; with apply, the camera is applied too.
		/// </summary>
		public void A(bool apply)
		{
			CameraController2 camera = cameraGetter?.Invoke();
			if (camera == null)
			{
				return;
			}
			if (camera.Options == null)
			{
				camera.Options = optionsGetter?.Invoke();
			}
			if (apply)
			{
				camera.ApplyCamera(-1, null);
			}
			CameraController2.CameraSetting setting = camera.GetCurrentCamera();
			if (setting == null)
			{
				return;
			}
			FromXField?.SetFloatValue(setting.From.X, false);
			FromYField?.SetFloatValue(setting.From.Y, false);
			FromZField?.SetFloatValue(setting.From.Z, false);
			DistanceField?.SetFloatValue(setting.Distance, false);
			HeightField?.SetFloatValue(setting.Height, false);
			SideField?.SetFloatValue(setting.Side, false);
			FovField?.SetFloatValue(setting.FOV, false);
			AspectField?.SetFloatValue(setting.Aspect, false);
			CurrentText?.SetValueWithFlag<short>(camera.Options.Current, null);
		}

		public override void OnData(object obj)
		{
			base.OnData(obj);
			// The sliders span the presets' values, so each preset can be shown and moved.
			FromXField?.SetFloatRange(-20f, 20f);
			FromYField?.SetFloatRange(-20f, 20f);
			FromZField?.SetFloatRange(-100f, 100f);
			DistanceField?.SetFloatRange(0f, 100f);
			HeightField?.SetFloatRange(0f, 250f);
			SideField?.SetFloatRange(-50f, 50f);
			FovField?.SetFloatRange(10f, 90f);
			AspectField?.SetFloatRange(0f, 2f);
			// The cameras the number keys choose (keys 1 to 9, then 0 for the tenth); the chosen one is edited.
			string[] cameras = new string[10];
			for (int i = 0; i < cameras.Length; i++)
			{
				cameras[i] = (i + 1).ToString();
			}
			CurrentText?.SetStrings(cameras.Length, cameras);
			A(false);
		}

		public override bool OnCommand(Button ctrl, Button.ButtonSnapshot e)
		{
			CameraController2 camera = cameraGetter?.Invoke();
			CameraController2.CameraSetting setting = camera?.GetCurrentCamera();
			if (ctrl == null || setting == null)
			{
				return base.OnCommand(ctrl, e);
			}
			if (ctrl == CurrentText)
			{
				camera.Options.Current = (short)CurrentText.GetSelection();
				A(true);
				return true;
			}
			if (ctrl == RestoreButton)
			{
				cameraReset?.Invoke();
				A(true);
				return true;
			}
			if (ctrl == CenterFromXButton || ctrl == CenterSideButton)
			{
				if (ctrl == CenterFromXButton)
				{
					setting.From.X = 0f;
				}
				else
				{
					setting.Side = 0f;
				}
				A(true);
				return true;
			}
			if (ctrl == FovDefaultButton)
			{
				setting.FOV = CameraController2.DefaultFov;
				A(true);
				return true;
			}
			if (ctrl == AspectDefaultButton)
			{
				setting.Aspect = 0f;
				A(true);
				return true;
			}
			if (ctrl == FromXField) { setting.From.X = FromXField.GetFloat(); }
			else if (ctrl == FromYField) { setting.From.Y = FromYField.GetFloat(); }
			else if (ctrl == FromZField) { setting.From.Z = FromZField.GetFloat(); }
			else if (ctrl == DistanceField) { setting.Distance = DistanceField.GetFloat(); }
			else if (ctrl == HeightField) { setting.Height = HeightField.GetFloat(); }
			else if (ctrl == SideField) { setting.Side = SideField.GetFloat(); }
			else if (ctrl == FovField) { setting.FOV = FovField.GetFloat(); }
			else if (ctrl == AspectField) { setting.Aspect = AspectField.GetFloat(); }
			else
			{
				return base.OnCommand(ctrl, e);
			}
			camera.ApplyCamera(-1, null);
			return true;
		}
	}
}
