/*
 * Shows a lighting-options panel whose sliders and selectors are bound to a
 * LightingSettings.Options object that a caller-supplied provider returns each time OnData runs.
 * Each control gets a change handler that writes its value into that options object and then calls
 * UpdateControls. UpdateControls enables or disables the point-light controls to match the
 * selected system, then raises the changed callback so the owner can react. The handlers and
 * OnSystemChanged read or write the options field that OnData sets, so OnData must run first. The
 * condition, region and apply callbacks decide whether the render-preview area stays visible,
 * which screen region input reports, and whether exiting closes the dialog.
 */
using Utilities;
using App.Menus;
using App.Core;
using App.Widgets;
using Engine;


namespace Screens
{
	public class LightsPanel : App.Boards.LightsPanel
	{
		/// <summary>
		/// OnData calls this provider once per run; a null provider or a null result stops setup
		/// before any control is bound.
		/// </summary>
		public delegate LightingSettings.Options OptionsProvider();
		private OptionsProvider optionsProvider;
		public delegate void ChangedHandler();
		private ChangedHandler changedHandler;
		private LaunchManager launchManager;
		/// <summary>
		/// Every value handler assigns its field on this reference, so edits land in the object the
		/// provider returned.
		/// </summary>
		private LightingSettings.Options options;
		#region Construction and Destruction and Initialisation.
		public LightsPanel(WindowManager windowManager, ScreenHost host, LaunchManager launchManager, LightsPanel.OptionsProvider optionsProvider, LightsPanel.ChangedHandler changedHandler, ActionIds.RegionHandler regionHandler, EngineConstants.ConditionCallback conditionCallback, EngineConstants.ApplyCallback applyCallback): base( windowManager, host)
		{
			this.launchManager = launchManager;
			this.optionsProvider = optionsProvider;
			this.changedHandler = changedHandler;
			this.regionHandler = regionHandler;
			this.conditionCallback = conditionCallback;
			this.applyCallback = applyCallback;
		}

		/// <summary>
		/// These three callbacks may be null; each use below checks for null first and falls back
		/// to a fixed behaviour.
		/// </summary>
		ActionIds.RegionHandler regionHandler;
		EngineConstants.ConditionCallback conditionCallback;
		EngineConstants.ApplyCallback applyCallback;
		#endregion
		public override void OnData (object data)
		{
			if (this.optionsProvider == null) {
				Log2.LogNoteR (null);
				return;
			}
			this.options  =  this.optionsProvider ();
			if (this.options == null) {
				Log2.LogStep ("No light options.");
				return;
			}
			// The ambient slider's window serves as the panel's main window; without one nothing
			// can be laid out or shown, so setup stops.
			this.MainWindow  =  this.AmbientLevelValue.GetWindow ();
			if (this.MainWindow == null) {
				Log2.LogNoteH (null);
				return;
			}
			this.AmbientLevelValue.SetFloatRange (0f, 1f, 0f, 0f);
			// The ambient slider shows one of two stored levels, depending on the system; the
			// matching handler is attached so edits go back to the same field.
			if (this.options.System == LightingSettings.System.Directional) {
				this.AmbientLevelValue.SetValueWithHandler <float> (this.options.DirectionalAmbientLevel, new SliderControl.ValueChangedHandler (this.OnDirectionalAmbientChanged), false);
			} else {
				this.AmbientLevelValue.SetValueWithHandler <float> (this.options.PointAmbientLevel, new SliderControl.ValueChangedHandler (this.OnPointAmbientChanged), false);
			}
			// The selection index is the System enum value cast to sbyte, so the enum's numbers
			// must match the list order in GetSystemName (0 Directional, 1 Point).
			this.SystemValue.SetStringProvider (2, new WindowManager.DialogSelectHandler (this.GetSystemName));
			this.SystemValue.SetValueWithFlag<sbyte> ((sbyte)this.options.System, new Button.ButtonCallback (this.OnSystemSelected), false);
			this.IntensityValue.SetFloatRange (0.1f, 2f, -1, -1);
			this.IntensityValue.SetValueWithHandler <float> (this.options.PointIntensity, new SliderControl.ValueChangedHandler (this.OnIntensityChanged), false);
			// The range is set as integers from -50 to 50, but the value is still passed and read
			// as a float.
			this.YPosValue.SetIntRange (-50, 50, -1, -1);
			this.YPosValue.SetValueWithHandler <float> (this.options.PointYPos, new SliderControl.ValueChangedHandler (this.OnYPosChanged), false);
			this.HeightValue.SetFloatRange (5f, 50f, 0f, 0f);
			this.HeightValue.SetValueWithHandler <float> (this.options.PointHeight, new SliderControl.ValueChangedHandler (this.OnHeightChanged), false);
			this.ColourSetValue.SetSegmentsEnabled (true);
			// Five entries; index 4 is Custom, which ResetColourSet selects when a colour is
			// picked by hand.
			this.ColourSetValue.SetStringProvider (5, new WindowManager.DialogSelectHandler (this.GetColourName));
			this.ColourSetValue.SetValueWithFlag<sbyte> ((sbyte)this.options.ColourSet, new Button.ButtonCallback (this.OnColourSetSelected), false);
			this.CustomColour.SetValueWithHandler <ColourRGB> (this.options.MainColour, new ColourPicker.ColourChangedHandler (this.OnColourPicked));
			// With no condition callback, or one not returning true, the render background is
			// sized to the plain background and hidden; OnEvent then ignores input.
			if (this.conditionCallback == null || this.conditionCallback () != true) {
				Dimension bounds  =  this.Background.GetBounds ();
				this.RenderBackground.SetBounds (in bounds );
				this.RenderBackground.Hide ();
			}
			this.MainWindow.PerformLayout ();
			this.MainWindow.CentreOnScreen ();
			// Quick transitions apply only when the launch manager, its State and the flag are all
			// present and true; any null falls back to the normal transition.
			this.MainWindow.Show (this.launchManager  !=  null  &&  ( this.launchManager.State?.UseQuickTransitions  ??  false)  ==  true, 0.1d, false, 1f, false);
			this.UpdateControls (false);
		}
		#region Sub-Methods Used By OnData().
		/// <summary>
		/// Both names are localized, with an English fallback; any other index yields a
		/// placeholder.
		/// </summary>
		public string GetSystemName (int index, Button button)
		{
			if (index == 0) {
				return Localization.Get ("Lights_SystemList", 0, "Directional", false).Text;
			}
			if (index == 1) {
				return Localization.Get ("Lights_SystemList", 1, "Point", false).Text;
			}
			return "XXX";
		}
		public string GetColourName (int index, Button button)
		{
			if (index == 0) {
				return Localization.Get ("Lights_ColList", 0, "White", false).Text;
			}
			if (index == 1) {
				return Localization.Get ("Lights_ColList", 1, "Yellow", false).Text;
			}
			if (index == 2) {
				return Localization.Get ("Lights_ColList", 2, "Blue", false).Text;
			}
			if (index == 3) {
				return Localization.Get ("Lights_ColList", 3, "Red", false).Text;
			}
			if (index == 4) {
				return Localization.Get ("Lights_ColList", 4, "Custom", false).Text;
			}
			return "XXX";
		}
		public string GetChannelLetter (int index, Button button)
		{
			return ((char)(65 + index)).ToString ();
		}
		/// <summary>
		/// When applyColourSet is true, the preset for the current colour-set selection is written
		/// into MainColour through the ref and pushed to the picker before the enabled states are
		/// set. Selection 0 (Directional) disables the intensity, Y-position and height controls,
		/// and any other selection enables them. The changed callback is raised at the end of every
		/// call, so each value edit notifies the owner.
		/// </summary>
		void UpdateControls (bool applyColourSet  =  false)
		{
			if (applyColourSet) {
				LightingSettings.ApplyColourSet (( LightingSettings.ColourSet )this.ColourSetValue.GetSelection (), ref this.options.MainColour);
				this.CustomColour.SetColour (in this.options.MainColour, false);
			}
			bool enabled;
			if (this.SystemValue.GetSelection () == 0) {
				enabled = false;
			} else {
				enabled = true;
			}
			this.IntensityLabel.SetEnabled (enabled);
			this.IntensityValue.SetEnabled (enabled);
			this.YPosLabel.SetEnabled (enabled);
			this.YPosValue.SetEnabled (enabled);
			this.HeightLabel.SetEnabled (enabled);
			this.HeightValue.SetEnabled (enabled);
			this.RaiseChanged ();
		}
		public void RaiseChanged ()
		{
			if (this.changedHandler != null) {
				this.changedHandler ();
			}
		}
		#endregion

		public override void OnRedraw ()
		{
		}

		/// <summary>
		/// Acts only on the Yc event, and only when the render background exists and is visible,
		/// the condition callback (if set) returns true, and a region handler is present. It
		/// reports the background's screen bounds deflated by 10.
		/// </summary>
		public override void OnEvent (InputEvent inputEvent)
		{
			if (inputEvent != InputEvent.Yc) {
				return;
			}
			if (this.RenderBackground == null || this.RenderBackground.IsHidden ()) {
				return;
			}
			if (this.conditionCallback != null && this.conditionCallback () != true) {
				return;
			}
			if (this.regionHandler == null) {
				return;
			}
			Dimension bounds  =  this.RenderBackground.GetScreenBounds ();
			Dimension inner  =  DimensionExtensions.Deflate (in bounds, 10f);
			this.regionHandler (in inner, true);
		}
		#region OnCommand().
		/// <summary>
		/// Returns true when the button is one this panel handles, including the window's close
		/// button; any other button returns false so it can be handled elsewhere.
		/// </summary>
		public override bool OnCommand (Button button, Button.ButtonSnapshot snapshot)
		{
			if (button == this.SystemValue) {
				this.OnSystemChanged ();
			} else if (button == this.ColourSetValue) {
				this.UpdateControls (true);
			} else if (button == this.IntensityValue) {
				this.UpdateControls (false);
			} else if (button == this.YPosValue) {
				this.UpdateControls (false);
			} else if (button == this.AmbientLevelValue) {
				this.HandleCancel ();
			} else if (button == this.CustomColour) {
				this.ResetColourSet ();
			} else if (button == this.HeightValue) {
				this.HandleClose ();
			} else if (button != null && button.GetWindow () != null && button.GetWindow ().IsCloseButton (button) == true) {
				this.HandleExit ();
			} else {
				return false;
			}
			return true;
		}
		#region OnCommand()'s Sub-Methods.
		/// <summary>
		/// The old ambient handler is cleared before rebinding, so only one handler writes the
		/// ambient level; the choice follows options.System as currently stored.
		/// </summary>
		void OnSystemChanged ()
		{
			this.AmbientLevelValue.ClearChangedHandler ();
			if (this.options.System == LightingSettings.System.Directional) {
				this.AmbientLevelValue.SetValueWithHandler <float> (this.options.DirectionalAmbientLevel, new SliderControl.ValueChangedHandler (this.OnDirectionalAmbientUpdated), false);
			} else {
				this.AmbientLevelValue.SetValueWithHandler <float> (this.options.PointAmbientLevel, new SliderControl.ValueChangedHandler (this.OnPointAmbientUpdated), false);
			}
			this.UpdateControls (false);
		}
		public void HandleCancel ()
		{
			this.RaiseChanged ();
			this.UpdateControls (false);
		}
		/// <summary>
		/// Index 4 is Custom in GetColourName; the sbyte 0 is passed as the second argument.
		/// </summary>
		public void ResetColourSet ()
		{
			this.ColourSetValue.SetSelection (4, ( sbyte )0);
			this.RaiseChanged ();
			this.UpdateControls (false);
		}
		public void HandleClose ()
		{
			this.RaiseChanged ();
			this.UpdateControls (false);
		}
		
		public void TryAccept (bool confirm, out bool accepted)
		{
			accepted = true;
		}
		/// <summary>
		/// The dialog closes only when there is no apply callback or it returns something other
		/// than true; a true result keeps the panel open.
		/// </summary>
		public void HandleExit ()
		{
			if (this.applyCallback == null  ||  this.applyCallback () != true) {
				Dialogs.CloseCurrent ();
			}
		}
		#endregion
		#endregion
		#region Value change handlers.
		/// <summary>
		/// Each value handler copies the control's value into its own options field, then refreshes
		/// the enabled states and raises the changed callback.
		/// </summary>
		void OnDirectionalAmbientChanged (SliderControl slider)
		{
			this.options.DirectionalAmbientLevel  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		void OnPointAmbientChanged (SliderControl slider)
		{
			this.options.PointAmbientLevel  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		void OnSystemSelected (Button button)
		{
			this.options.System  =  ( LightingSettings.System )button.GetSelection ();
			this.UpdateControls (false);
		}
		void OnIntensityChanged (SliderControl slider)
		{
			this.options.PointIntensity  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		void OnYPosChanged (SliderControl slider)
		{
			this.options.PointYPos  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		void OnHeightChanged (SliderControl slider)
		{
			this.options.PointHeight  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		void OnColourSetSelected (Button button)
		{
			this.options.ColourSet  =  ( LightingSettings.ColourSet )button.GetSelection ();
			this.UpdateControls (false);
		}
		void OnColourPicked (ColourPicker picker)
		{
			this.options.MainColour  =  picker.GetColour ();
			this.UpdateControls (false);
		}
		/// <summary>
		/// Bound by OnSystemChanged instead of OnData; the effect is the same as the Changed
		/// variants.
		/// </summary>
		void OnDirectionalAmbientUpdated (SliderControl slider)
		{
			this.options.DirectionalAmbientLevel  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		void OnPointAmbientUpdated (SliderControl slider)
		{
			this.options.PointAmbientLevel  =  slider.GetFloat ();
			this.UpdateControls (false);
		}
		#endregion
	}
}
