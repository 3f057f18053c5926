/*
 * Builds the avatar editor dialog. It makes a collection named "Edit" that holds one 640 by 450
 * window titled "Edit Avatar". The window is filled with labelled sliders, selectors and colour
 * pickers grouped into sections for head, skin, hair, eyes, eyebrows, nose, mouth, ears, facial
 * hair, glasses and clothes, plus a framed preview area and four word buttons. Setup runs
 * OnHostReady, then CreateEditCollection, then CreateEditWindow, then AddEditControls; each step
 * logs and returns null or false when something it needs is missing. Every widget created is kept
 * in a public field, and OnLoad and AddEditControls null those fields before a rebuild.
 * BindContext must have found a window before CreateEditWindow runs, because that method reads
 * UiHost.Settings.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App.Boards
{
	//----
	public class AvatarEditPanel : Widgets.Control
	{
		/// <summary>
		/// Display profile copied from the bound window's Profile. It stays null until a frame
		/// whose window is set has been bound, and CreateEditWindow dereferences it to read
		/// Settings.Option.
		/// </summary>
		public global::Utilities.DisplayProfile UiHost;
		/// <summary>
		/// Collection made by CreateEditCollection. It is reset to null at the start of each call,
		/// so a failed call leaves no reference to an earlier collection.
		/// </summary>
		public Widgets.WindowWorkspace EditCollection;
		/// <summary>
		/// The single window named "Main" made by CreateEditWindow, and the window AddEditControls
		/// fills when called from there. It is null when AddWindow fails.
		/// </summary>
		public Widgets.Window EditWindow;
		/// <summary>
		/// AvatarBgBorder and AvatarBackground are textless Space buttons layered to form a framed
		/// preview box in the lower right of the window.
		/// </summary>
		public Widgets.Button AvatarBgBorder;
		public Widgets.Button AvatarBackground;
		public Widgets.Button RandomiseButton;
		public Widgets.Button ResetButton;
		public Widgets.Button SmileButton;
		public Widgets.Button FrownButton;
		/// <summary>
		/// Star-kind button across the top left, 245 wide and 35 high, sitting directly above the
		/// Head Shape and Hair sections.
		/// </summary>
		public Widgets.Button PartPanel;
		/// <summary>
		/// Each PushButton field holds a section frame made by AddSection. The fields after it, up
		/// to the next section, hold the labels and inputs drawn inside that frame.
		/// </summary>
		public Menus.PushButton HeadShapeSection;
		public Menus.SliderControl HeadWidthSlider;
		/// <summary>
		/// Label fields are Space buttons in the MWIN_TEXBUT_NONE font, right-aligned so their text
		/// ends against the input they name.
		/// </summary>
		public Widgets.Button HeadWidthLabel;
		public Menus.SliderControl JawSizeSlider;
		public Widgets.Button JawSizeLabel;
		public Widgets.Button JawTypeSelector;
		public Widgets.Button JawTypeLabel;
		public Menus.SliderControl ShouldersSizeSlider;
		public Widgets.Button ShouldersSizeLabel;
		public Menus.PushButton SkinSection;
		public Widgets.Button SkinColourLabel;
		public Menus.ColourPicker SkinColourPicker;
		public Menus.SliderControl SkinAdjustSlider1;
		public Menus.SliderControl SkinAdjustSlider2;
		public Widgets.Button SkinLinesLabel;
		public Widgets.Button SkinLinesSelector;
		public Menus.SliderControl SkinLinesFadeSlider;
		public Widgets.Button SkinFrecklesLabel;
		public Widgets.Button SkinFrecklesSelector;
		public Menus.SliderControl SkinFrecklesFadeSlider;
		public Menus.PushButton HairSection;
		public Widgets.Button HairStyleLabel;
		public Widgets.Button HairStyleOne;
		public Widgets.Button HairStyleTwo;
		public Widgets.Button HairStyleThree;
		public Widgets.Button HairStyleFour;
		public Widgets.Button HairStyleFive;
		public Widgets.Button HairDirectionLabel;
		public Widgets.Button HairDirectionSelector;
		public Menus.ColourPicker HairColourPicker;
		public Widgets.Button HairColourLabel;
		public Menus.SliderControl HairColourAdjustSlider1;
		public Menus.SliderControl HairColourAdjustSlider2;
		public Menus.PushButton EyesSection;
		public Widgets.Button EyeShapeLabel;
		public Widgets.Button EyeShapeSelector;
		public Widgets.Button EyeColourLabel;
		public Menus.ColourPicker EyeColourPicker;
		public Widgets.Button EyesSizeLabel;
		public Menus.SliderControl EyesWidthSlider;
		public Menus.SliderControl EyesHeightSlider;
		public Menus.PushButton EyebrowsSection;
		public Widgets.Button EyebrowLabel;
		public Widgets.Button EyebrowSelector;
		public Widgets.Button EyebrowColourLabel;
		public Menus.SliderControl EyebrowDarkenSlider;
		public Menus.SliderControl EyebrowFadeSlider;
		public Widgets.Button EyebrowThicknessLabel;
		public Menus.SliderControl EyebrowThicknessSlider;
		public Menus.PushButton NoseSection;
		public Widgets.Button NoseShapeLabel;
		public Widgets.Button NoseTypeSelector;
		public Widgets.Button NosePosLabel;
		public Menus.SliderControl NosePosSlider;
		public Widgets.Button NoseLengthLabel;
		public Menus.SliderControl NoseLengthSlider;
		public Widgets.Button NoseWidthLabel;
		public Menus.SliderControl NoseWidthSlider;
		public Menus.PushButton MouthSection;
		public Widgets.Button MouthHeightLabel;
		public Menus.SliderControl MouthHeightSlider;
		public Widgets.Button MouthWidthLabel;
		public Menus.SliderControl MouthWidthSlider;
		public Widgets.Button TopLipHeightLabel;
		public Menus.SliderControl TopLipHeightSlider;
		public Widgets.Button BottomLipHeightLabel;
		public Menus.SliderControl BottomLipHeightSlider;
		public Menus.PushButton EarsSection;
		public Widgets.Button EarsShapeLabel;
		public Widgets.Button EarsShapeSelector;
		public Widgets.Button EarsWidthLabel;
		public Menus.SliderControl EarsWidthSlider;
		public Widgets.Button EarsHeightLabel;
		public Menus.SliderControl EarsHeightSlider;
		public Menus.PushButton FacialHairSection;
		public Widgets.Button MoustacheLabel;
		public Widgets.Button MoustacheSelector;
		public Widgets.Button BeardLabel;
		public Widgets.Button BeardSelector;
		public Widgets.Button BeardColourLabel;
		public Menus.SliderControl BeardAgeSlider;
		public Menus.SliderControl BeardAlphaSlider;
		public Menus.PushButton GlassesSection;
		public Widgets.Button GlassesShapeLabel;
		public Widgets.Button GlassesShapeSelector;
		public Widgets.Button GlassesColourLabel;
		public Menus.ColourPicker GlassesColourPicker;
		public Menus.SliderControl GlassesFadeSlider;
		public Widgets.Button GlassesHeightLabel;
		public Menus.SliderControl GlassesHeightSlider;
		public Menus.PushButton ClothesSection;
		public Widgets.Button ShirtInnerLabel;
		public Widgets.Button ShirtSelector;
		public Widgets.Button ShirtColourLabel;
		public Menus.ColourPicker ShirtColourPicker;
		public Widgets.Button JacketOuterLabel;
		public Widgets.Button JacketSelector;
		public Widgets.Button JacketColourLabel;
		public Menus.ColourPicker JacketColourPicker;

		//----
		public override void OnLoad()
		{
			// Reset controls
			EditCollection = null;

			// OnLoad clears every control reference, including the collection and the window, but
			// not UiHost; the constructors clear UiHost themselves before calling it.
			EditWindow = null;
			AvatarBgBorder = null;
			AvatarBackground = null;
			//
			RandomiseButton = null;
			ResetButton = null;
			SmileButton = null;
			FrownButton = null;
			PartPanel = null;
			//
			HeadShapeSection = null;
			HeadWidthSlider = null;
			HeadWidthLabel = null;
			JawSizeSlider = null;
			JawSizeLabel = null;
			JawTypeSelector = null;
			JawTypeLabel = null;
			ShouldersSizeSlider = null;
			ShouldersSizeLabel = null;
			//
			SkinSection = null;
			SkinColourLabel = null;
			SkinColourPicker = null;
			SkinAdjustSlider1 = null;
			SkinAdjustSlider2 = null;
			SkinLinesLabel = null;
			SkinLinesSelector = null;
			SkinLinesFadeSlider = null;
			//
			SkinFrecklesLabel = null;
			SkinFrecklesSelector = null;
			SkinFrecklesFadeSlider = null;
			//
			HairSection = null;
			HairStyleLabel = null;
			HairStyleOne = null;
			HairStyleTwo = null;
			HairStyleThree = null;
			HairStyleFour = null;
			HairStyleFive = null;
			//
			HairDirectionLabel = null;
			HairDirectionSelector = null;
			HairColourPicker = null;
			HairColourLabel = null;
			//
			HairColourAdjustSlider1 = null;
			HairColourAdjustSlider2 = null;
			//
			EyesSection = null;
			EyeShapeLabel = null;
			EyeShapeSelector = null;
			EyeColourLabel = null;
			EyeColourPicker = null;
			//
			EyesSizeLabel = null;
			EyesWidthSlider = null;
			EyesHeightSlider = null;
			//
			EyebrowsSection = null;
			EyebrowLabel = null;
			EyebrowSelector = null;
			EyebrowColourLabel = null;
			//
			EyebrowDarkenSlider = null;
			EyebrowFadeSlider = null;
			EyebrowThicknessLabel = null;
			EyebrowThicknessSlider = null;
			//
			NoseSection = null;
			NoseShapeLabel = null;
			NoseTypeSelector = null;
			NosePosLabel = null;
			//
			NosePosSlider = null;
			NoseLengthLabel = null;
			NoseLengthSlider = null;
			NoseWidthLabel = null;
			//
			NoseWidthSlider = null;
			MouthSection = null;
			MouthHeightLabel = null;
			MouthHeightSlider = null;
			//
			MouthWidthLabel = null;
			MouthWidthSlider = null;
			TopLipHeightLabel = null;
			TopLipHeightSlider = null;
			//
			BottomLipHeightLabel = null;
			BottomLipHeightSlider = null;
			EarsSection = null;
			EarsShapeLabel = null;
			//
			EarsShapeSelector = null;
			EarsWidthLabel = null;
			EarsWidthSlider = null;
			//
			EarsHeightLabel = null;
			EarsHeightSlider = null;
			FacialHairSection = null;
			MoustacheLabel = null;
			//
			MoustacheSelector = null;
			BeardLabel = null;
			BeardSelector = null;
			BeardColourLabel = null;
			BeardAgeSlider = null;
			BeardAlphaSlider = null;
			GlassesSection = null;
			//
			GlassesShapeLabel = null;
			GlassesShapeSelector = null;
			GlassesColourLabel = null;
			GlassesColourPicker = null;
			//
			GlassesFadeSlider = null;
			GlassesHeightLabel = null;
			GlassesHeightSlider = null;
			//
			ClothesSection = null;
			ShirtInnerLabel = null;
			ShirtSelector = null;
			ShirtColourLabel = null;
			ShirtColourPicker = null;
			JacketOuterLabel = null;
			JacketSelector = null;
			JacketColourLabel = null;
			JacketColourPicker = null;
		}

		//----
		// Constructor with existing win
		public AvatarEditPanel( Widgets.WindowManager enlistWin, Widgets.ScreenHost frame ) : base( enlistWin, frame )
		{
			// UiHost is cleared here because OnLoad does not touch it; it is filled later only if
			// a window turns out to be available.
			UiHost = null;

			OnLoad();						// Default controls

			// The guard is needed because BindContext dereferences frame right after its logging
			// check.
			if (frame != null) BindContext( frame );		// Make corresponding object(s)

			// BindContext has already set UiHost the same way. This line only makes a difference
			// when frame was null and BindContext was skipped, and then it reads the inherited
			// window field as the base constructor left it.
			if (window != null)
				UiHost = window.Profile;
		}
		
		//----
		// Constructor for external window
		public AvatarEditPanel( Widgets.ScreenHost frame ) : base( frame )
		{
			// Same sequence as the other constructor, but the base is built from the frame alone,
			// with no WindowManager.
			UiHost = null;
			
			OnLoad();
		
			if (frame != null) BindContext( frame );
		
			if (window != null) UiHost = window.Profile;
		}
		
		//----
		// Collect the address(es) of the object(s) from the frame for later referencing
		public void BindContext( Widgets.ScreenHost frame )
		{
			// The check only logs. The lines below still run, so a caller must pass a frame; UiHost
			// stays null when its window is not set.
			global::Utilities.Log2.LogCondition( (frame != null) && (frame.GetWindow() != null), "" );
			
			// The base binding runs first. The window is then read from the frame and cached in
			// the inherited window field that the constructors and CreateEditWindow depend on.
			base.BindContext( frame );
			
			window = frame.GetWindow();
			// If the frame has no window, UiHost is set back to null, which drops any profile from
			// an earlier binding.
			UiHost = window != null ? window.Profile : null;
		}

		//----
		// Initialise the window
		public bool AttachToDisplay( Widgets.ScreenHost frame, Core.ScreenId data )
		{
			// This check only logs. A null frame still reaches BindContext and frame.Attach, and
			// both dereference it.
			global::Utilities.Log2.LogCondition( frame != null, "" );

			// Binding comes before Attach, so window and UiHost are already set when the frame
			// registers this panel under the given screen id.
			BindContext( frame );
			
			// The result is whatever frame.Attach reports; this method adds no check of its own.
			return frame.Attach( data, this );
		}

		//----
		// Inherited functions -------
		public override void OnData( object param ) { }
		/// <summary>
		/// These overrides are empty, so the panel does no custom drawing or event work, and
		/// OnCommand returns false for every button.
		/// </summary>
		public override void OnRedraw() { }
		public override void OnEvent( Widgets.InputEvent data ) { }
		//
		public override bool OnCommand( Widgets.Button c, Widgets.Button.ButtonSnapshot mflags ) { return false; }

		//----
		// Standard functions -----------------------------
		public override bool OnHostReady( Widgets.WindowManager enlistWin )
		{
			// A missing WindowManager stops setup before any collection is made, and false is
			// returned.
			if (enlistWin == null)
			{
				global::Utilities.Log2.LogStep( "No mwin" );
				return false;
			}

			// Passes the manager's own popup manager as the frame. If that is null,
			// CreateEditCollection asks the manager again and fails with a log if it is still
			// null. A true result means a collection exists, not that its window was built.
			if (this.CreateEditCollection( enlistWin, enlistWin.GetPopupManager() ) == null) return false;

			return true;
		}

		//----
		// Create collections
		public Widgets.WindowWorkspace CreateEditCollection( Widgets.WindowManager enlistWin, Widgets.PopupCollectionManager frame )
		{
			// Cleared first so that EditCollection is null on every failure path below; it is set
			// only at the end, on success.
			EditCollection = null;
			
			if (enlistWin == null)
			{
				global::Utilities.Log2.LogStep( "No mwin" );
				return null;
			}

			// Frame not provided? Use the "default" frame
			Widgets.PopupCollectionManager rframe;
			// An explicit frame wins. Otherwise the manager's popup manager is used, and a null
			// one ends the method.
			if (frame != null) rframe = frame;
			else
			{
				rframe = enlistWin.GetPopupManager();
				if (rframe == null)
				{
					global::Utilities.Log2.LogStep( "Could not get default desktop" );
					return null;
				}
			}

			//----
			// Create collection
			Widgets.WindowWorkspace ctn = rframe.AddCollection( "Edit" );
			// A null collection ends the method with a log and a null return, leaving
			// EditCollection null.
			if (ctn != null)
			{
				bool ok = false;

				// The collection first takes the manager's layout, but CreateEditWindow then calls
				// SetLayout with Desktop on the same collection, so that call comes last.
				ctn.SetLayout( enlistWin.GetLayout() );

				// Select the intended layout(s) to add controls to
				if (enlistWin.GetLayout() == global::Utilities.DisplayProfile.Layout.Desktop)
				{
					// Desktop and every other layout end in exactly one CreateEditWindow call. The
					// fallback below runs only while ok is still false, so the window is never
					// built twice.
					this.CreateEditWindow( ctn ); // "Desktop"
					ok = true;
				}

				if (!ok)
				{
					this.CreateEditWindow( ctn ); // Default to desktop if not otherwise set
					ok = true;
				}
			}
			else
			{
				global::Utilities.Log2.LogStep( "Could not create collection 'Edit'" );
				return null;
			}

			// EditCollection is stored whatever CreateEditWindow returned, so callers must look at
			// EditWindow to learn whether the window itself exists.
			EditCollection = ctn;
			
			return ctn;
		}

		//----
		// Create objects within a collection
		public bool ConfigureLayout( global::Utilities.DisplayProfile.Layout layoutCode, Widgets.Window ctn )
		{
			// A null window is logged and rejected before any control is added.
			if (ctn == null)
			{
				global::Utilities.Log2.LogNoteF( null );
				return false;
			}
		
			bool ok = false;
			
			// Desktop and unknown layouts get the same controls, and ok ends true on both paths.
			if (layoutCode == global::Utilities.DisplayProfile.Layout.Desktop)
			{
				this.AddEditControls( ctn ); // "Desktop"
				ok = true;
			}

			if (!ok)
			{
				// Default controls in case of unknown layout
				this.AddEditControls( ctn );
				ok = true;
			}

			// For a non-null window the result is always true, because the return value of
			// AddEditControls is not used here. A partial build shows up only in that method's own
			// log.
			return ok;
		}      

		//----
		// Create window
		public Widgets.Window CreateEditWindow( Widgets.WindowWorkspace cllection )
		{
			// Cleared first so that a failed AddWindow leaves EditWindow null rather than pointing
			// at an earlier window.
			EditWindow = null;
			
			// The options describe a 640 by 450 window with title, OK and cancel shown and all
			// four fonts set to MWIN_TEXBUT_DEFAULT. Its context "Main" is the same context every
			// control in AddEditControls receives. The control coordinates fit inside this size:
			// the right-most section ends at x 635 and the lowest at y 445.
			Widgets.Window.WindowOptions disfig = new Widgets.Window.WindowOptions
			{
				Frame = Widgets.Window.WindowAnchor2.Standard,
				X = 0.0f,
				Y = 30.0f,
				Width = 640.0f,
				Height = 450.0f,
				Anchor = Widgets.Window.WindowAnchor.Plain,
				ShowTitle = true,
				ShowOk = true,
				ShowCancel = true,
				TitleFont = "MWIN_TEXBUT_DEFAULT",
				TextFont = "MWIN_TEXBUT_DEFAULT",
				ButtonFont = "MWIN_TEXBUT_DEFAULT",
				BodyFont = "MWIN_TEXBUT_DEFAULT",
				Context = "Main",
				Title = "Edit Avatar",
				BWV = "Save",
				BWW = "Cancel",
				BWX = null,
				Icon = null,
				Tag = null,
			};

			cllection.SetLayout( global::Utilities.DisplayProfile.Layout.Desktop );
			
			// cllection must not be null, since AddWindow is called on it directly. OnHostReady's
			// path passes the collection just made by CreateEditCollection.
			EditWindow = cllection.AddWindow( "Main", disfig );
			// Without a window there is nothing to style or fill, so the method logs and returns
			// null.
			if (EditWindow == null)
			{
				global::Utilities.Log2.LogStep( "Could not add window" );
				return null;
			}
			
			// Blend
			EditWindow.SetBlend( 1.0f, 1.0f, 1.0f, 0.8f );
			
			// Scale
			EditWindow.SetScale( 1.0f, 1.0f );		// scale
			
			// Align
			EditWindow.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			
			// Relocate
			EditWindow.SetPosition( 0f, 0f );

			// A partial control set is logged but does not stop the method. The window is still
			// configured and returned with whichever controls were created.
			if (!this.AddEditControls( EditWindow ))
			{
				global::Utilities.Log2.LogStep( "Could not add buttons to window" );
			}

			// Precondition: UiHost must already have been set by BindContext. If it is null,
			// reading Settings throws a NullReferenceException here, after the window and its
			// controls already exist.
			if (UiHost.Settings.Option) EditWindow.SetOption( true, true );

			// The panel registers itself as owner last, once the window is fully built and styled.
			EditWindow.SetOwner( this );

			return EditWindow;
		}

		//----
		// Create controls
		public bool AddEditControls( Widgets.Window frame )
		{
			// Every control field is nulled before the null check on frame, so even a failed call
			// drops the references from an earlier build. EditWindow and EditCollection are left
			// alone because CreateEditWindow passes EditWindow in as frame.
			AvatarBgBorder = null;
			AvatarBackground = null;
			RandomiseButton = null;
			ResetButton = null;
			SmileButton = null;
			FrownButton = null;
			PartPanel = null;
			//
			HeadShapeSection = null;
			HeadWidthSlider = null;
			HeadWidthLabel = null;
			JawSizeSlider = null;
			JawSizeLabel = null;
			JawTypeSelector = null;
			JawTypeLabel = null;
			ShouldersSizeSlider = null;
			ShouldersSizeLabel = null;
			//
			SkinSection = null;
			SkinColourLabel = null;
			SkinColourPicker = null;
			SkinAdjustSlider1 = null;
			SkinAdjustSlider2 = null;
			SkinLinesLabel = null;
			SkinLinesSelector = null;
			SkinLinesFadeSlider = null;
			//
			SkinFrecklesLabel = null;
			SkinFrecklesSelector = null;
			SkinFrecklesFadeSlider = null;
			//
			HairSection = null;
			HairStyleLabel = null;
			HairStyleOne = null;
			HairStyleTwo = null;
			HairStyleThree = null;
			HairStyleFour = null;
			HairStyleFive = null;
			HairDirectionLabel = null;
			HairDirectionSelector = null;
			HairColourPicker = null;
			HairColourLabel = null;
			//
			HairColourAdjustSlider1 = null;
			HairColourAdjustSlider2 = null;
			//
			EyesSection = null;
			EyeShapeLabel = null;
			EyeShapeSelector = null;
			EyeColourLabel = null;
			EyeColourPicker = null;
			//
			EyesSizeLabel = null;
			EyesWidthSlider = null;
			EyesHeightSlider = null;
			//
			EyebrowsSection = null;
			EyebrowLabel = null;
			EyebrowSelector = null;
			EyebrowColourLabel = null;
			//
			EyebrowDarkenSlider = null;
			EyebrowFadeSlider = null;
			EyebrowThicknessLabel = null;
			EyebrowThicknessSlider = null;
			//
			NoseSection = null;
			NoseShapeLabel = null;
			NoseTypeSelector = null;
			NosePosLabel = null;
			//
			NosePosSlider = null;
			NoseLengthLabel = null;
			NoseLengthSlider = null;
			NoseWidthLabel = null;
			//
			NoseWidthSlider = null;
			MouthSection = null;
			MouthHeightLabel = null;
			MouthHeightSlider = null;
			//
			MouthWidthLabel = null;
			MouthWidthSlider = null;
			TopLipHeightLabel = null;
			TopLipHeightSlider = null;
			//
			BottomLipHeightLabel = null;
			BottomLipHeightSlider = null;
			EarsSection = null;
			EarsShapeLabel = null;
			//
			EarsShapeSelector = null;
			EarsWidthLabel = null;
			EarsWidthSlider = null;
			//
			EarsHeightLabel = null;
			EarsHeightSlider = null;
			FacialHairSection = null;
			MoustacheLabel = null;
			//
			MoustacheSelector = null;
			BeardLabel = null;
			BeardSelector = null;
			BeardColourLabel = null;
			BeardAgeSlider = null;
			BeardAlphaSlider = null;
			GlassesSection = null;
			//
			GlassesShapeLabel = null;
			GlassesShapeSelector = null;
			GlassesColourLabel = null;
			GlassesColourPicker = null;
			//
			GlassesFadeSlider = null;
			GlassesHeightLabel = null;
			GlassesHeightSlider = null;
			//
			ClothesSection = null;
			ShirtInnerLabel = null;
			ShirtSelector = null;
			ShirtColourLabel = null;
			ShirtColourPicker = null;
			JacketOuterLabel = null;
			JacketSelector = null;
			JacketColourLabel = null;
			JacketColourPicker = null;
			//

			if (frame == null)
			{
				// With no window nothing is created: the control fields stay null and false is
				// returned.
				global::Utilities.Log2.LogStep( "No window" );
				return false;
			}

			// Add objects to window
			bool ok = true;

			// Every control below follows one pattern. It is created through the window's builder
			// at an absolute x, y, width and height; if the result exists, it gets the "Main"
			// context, a blend with alpha 0.7, a scale of 0.8 and an alignment. A null result sets
			// ok to false but building continues, so one failure never stops the rest.
			AvatarBgBorder = frame.GetBuilder().AddButton( "AvBgBorder", Widgets.Button.ButtonKind.Space, // border
						"Box",
						"", 430f, 335f, 109f, 110f );

			// The border spans x 430 to 539 and y 335 to 445, which puts it below the Mouth
			// section, whose bottom edge is at 330.
			if (AvatarBgBorder != null)
			{
				AvatarBgBorder.SetContext( "Main" );
				AvatarBgBorder.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				AvatarBgBorder.SetScale( 0.8f, 0.8f ); // scale
				AvatarBgBorder.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None ); // align
			}
			else ok = false;
			//
 			AvatarBackground = frame.GetBuilder().AddButton( "AvBg",
						Widgets.Button.ButtonKind.Space, // background
						"StdWhite",
						"",
						435f, 340f, 100f, 100f ); // x, y, wt, ht
						
			// The 100 by 100 background at 435, 340 sits inside the border, leaving a margin of 5
			// on the left, top and bottom and 4 on the right (539 minus 535).
			if (AvatarBackground != null)
			{
				AvatarBackground.SetContext( "Main" );
				AvatarBackground.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				AvatarBackground.SetScale( 0.8f, 0.8f ); // scale
				AvatarBackground.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None ); // align
				// Only the background gets a fill, with its first three components equal at 0.62
				// and a fourth of 0.48. The border is drawn with blend only.
				AvatarBackground.SetFill( 0.62f,0.62f,0.62f, 0.48f );
			}
			else ok = false;
			//
			RandomiseButton = frame.GetBuilder().AddButton( "Randomise",
						Widgets.Button.ButtonKind.Word, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"Randomize",
						550f, 345f, 85f, 20f ); // x, y, wt, ht
			//
			if (RandomiseButton != null)
			{
				// The four Word buttons share x 550 and width 85, so they end at 635. They are
				// created in the order Randomise (345), Reset (420), Smile (370), Frown (395), so
				// the on-screen order from the top is Randomise, Smile, Frown, Reset.
				RandomiseButton.SetContext( "Main" );
				RandomiseButton.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				RandomiseButton.SetScale( 0.8f, 0.8f ); // scale
				RandomiseButton.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			ResetButton = frame.GetBuilder().AddButton( "Reset",
						Widgets.Button.ButtonKind.Word, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"Reset",
						550f, 420f, 85f, 20f ); // x, y, wt, ht
						
			// Reset is the lowest of the four: its 20-high button spans y 420 to 440, inside the
			// window's height of 450.
			if (ResetButton != null)
			{
				ResetButton.SetContext( "Main" );
				ResetButton.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ResetButton.SetScale( 0.8f, 0.8f ); // scale
				ResetButton.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			SmileButton = frame.GetBuilder().AddButton( "Smile",
						Widgets.Button.ButtonKind.Word, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"Smile",
						550f, 370f, 85f, 20f ); // x, y, wt, ht
						
			// Smile at y 370 leaves a 5 gap below Randomise, which ends at 365.
			if (SmileButton != null)
			{
				SmileButton.SetContext( "Main" );
				SmileButton.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SmileButton.SetScale( 0.8f, 0.8f ); // scale
				SmileButton.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			FrownButton = frame.GetBuilder().AddButton( "Frown",
						Widgets.Button.ButtonKind.Word, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"Frown",
						550f, 395f, 85f, 20f ); // x, y, wt, ht
						
			// Frown at y 395 ends at 415, leaving a 5 gap above Reset.
			if (FrownButton != null)
			{
				FrownButton.SetContext( "Main" );
				FrownButton.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				FrownButton.SetScale( 0.8f, 0.8f ); // scale
				FrownButton.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			PartPanel = frame.GetBuilder().AddButton( "Part",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						5f, 5f, 245f, 35f ); // x, y, wt, ht
						
			// The panel spans y 5 to 40 and x 5 to 250, so it ends exactly where the Head Shape
			// and Hair sections begin, at y 40.
			if (PartPanel != null)
			{
				PartPanel.SetContext( "Main" );
				PartPanel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				PartPanel.SetScale( 0.8f, 0.8f ); // scale
				PartPanel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			//
			HeadShapeSection = frame.GetBuilder().AddSection( "HeadShape",
						"MWIN_TEXBUT_DEFAULT", // text
						"Head Shape",
						5f, 40f, 80f, 170f ); // x, y, wt, ht
						
			// Head Shape covers x 5 to 85 and y 40 to 210. The Skin section starts at y 210, so
			// the two stack with no gap. Sections use alignment None, while sliders and pickers
			// are centred and labels right-aligned.
			if (HeadShapeSection != null)
			{
				HeadShapeSection.SetContext( "Main" );
				HeadShapeSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HeadShapeSection.SetScale( 0.8f, 0.8f ); // scale
				HeadShapeSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			// Head rows pair a label at x 10, 35 wide, with an input at x 45, 35 wide. Each label
			// therefore ends where its input starts, and the input ends at 80, inside the section
			// edge at 85.
			HeadWidthSlider = frame.GetBuilder().AddSlider( "HeadWidth",
						"MWIN_TEXBUT_DEFAULT", "",
						45f, 75f, 35f, 25f ); // x, y, wt, ht

			if (HeadWidthSlider != null)
			{
				HeadWidthSlider.SetContext( "Main" );
				HeadWidthSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HeadWidthSlider.SetScale( 0.8f, 0.8f ); // scale
				HeadWidthSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// Labels use the Space kind and the MWIN_TEXBUT_NONE font, while the inputs beside
			// them use MWIN_TEXBUT_DEFAULT.
			HeadWidthLabel = frame.GetBuilder().AddButton( "HeadWidthText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Head Width",
						10f, 75f, 35f, 25f ); // x, y, wt, ht
						
			if (HeadWidthLabel != null)
			{
				HeadWidthLabel.SetContext( "Main" );
				HeadWidthLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HeadWidthLabel.SetScale( 0.8f, 0.8f ); // scale
				HeadWidthLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			// Jaw Size is created before Jaw Type but sits lower (y 140 against 110). The screen
			// order is Head Width (75), Jaw Type (110), Jaw Size (140), Shoulders (175).
			JawSizeSlider = frame.GetBuilder().AddSlider( "JawSize",
						"MWIN_TEXBUT_DEFAULT", "",
						45f, 140f, 35f, 25f ); // x, y, wt, ht

			if (JawSizeSlider != null)
			{
				JawSizeSlider.SetContext( "Main" );
				JawSizeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JawSizeSlider.SetScale( 0.8f, 0.8f ); // scale
				JawSizeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			JawSizeLabel = frame.GetBuilder().AddButton( "JawSizeText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Jaw Size",
						10f, 140f, 35f, 25f ); // x, y, wt, ht
						
			if (JawSizeLabel != null)
			{
				JawSizeLabel.SetContext( "Main" );
				JawSizeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JawSizeLabel.SetScale( 0.8f, 0.8f ); // scale
				JawSizeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//--
			JawTypeSelector = frame.GetBuilder().AddButton( "JawType",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						45f, 110f, 35f, 25f ); // x, y, wt, ht
						
			// Selectors are Star buttons with empty text and alignment None; the shape and style
			// choosers further down use the same form.
			if (JawTypeSelector != null)
			{
				JawTypeSelector.SetContext( "Main" );
				JawTypeSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JawTypeSelector.SetScale( 0.8f, 0.8f ); // scale
				JawTypeSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			JawTypeLabel = frame.GetBuilder().AddButton( "JawTypeText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Jaw Type",
						10f, 110f, 35f, 25f ); // x, y, wt, ht
						
			if (JawTypeLabel != null)
			{
				JawTypeLabel.SetContext( "Main" );
				JawTypeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JawTypeLabel.SetScale( 0.8f, 0.8f ); // scale
				JawTypeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//--
			ShouldersSizeSlider = frame.GetBuilder().AddSlider( "ShouldersSize",
						"MWIN_TEXBUT_DEFAULT", "",
						45f, 175f, 35f, 25f ); // x, y, wt, ht

			// The Shoulders row at y 175 ends at 200, 10 above the bottom of the Head Shape
			// section at 210.
			if (ShouldersSizeSlider != null)
			{
				ShouldersSizeSlider.SetContext( "Main" );
				ShouldersSizeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ShouldersSizeSlider.SetScale( 0.8f, 0.8f ); // scale
				ShouldersSizeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			ShouldersSizeLabel = frame.GetBuilder().AddButton( "ShouldersSizeText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Shoulders",
						10f, 175f, 35f, 25f ); // x, y, wt, ht
						
			if (ShouldersSizeLabel != null)
			{
				ShouldersSizeLabel.SetContext( "Main" );
				ShouldersSizeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ShouldersSizeLabel.SetScale( 0.8f, 0.8f ); // scale
				ShouldersSizeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//--

			SkinSection = frame.GetBuilder().AddSection( "Skin",
						"MWIN_TEXBUT_DEFAULT", // text
						"Skin", 
						5f, 210f, 80f, 235f ); // x, y, wt, ht

			// Skin runs from y 210 to 445, the lowest edge of any section, 5 inside the window
			// height of 450.
			if (SkinSection != null)
			{
				SkinSection.SetContext( "Main" );
				SkinSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinSection.SetScale( 0.8f, 0.8f ); // scale
				SkinSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			// Skin labels are narrower than the head labels: 20 wide from x 10. Skin inputs
			// therefore begin at x 30 and, at 45 wide, end at 75.
			SkinColourLabel = frame.GetBuilder().AddButton( "SkinColourText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Colour",
						10f, 250f, 20f, 25f ); // x, y, wt, ht
						
			if (SkinColourLabel != null)
			{
				SkinColourLabel.SetContext( "Main" );
				SkinColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinColourLabel.SetScale( 0.8f, 0.8f ); // scale
				SkinColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			SkinColourPicker = frame.GetBuilder().AddColourPicker( "SkinColour",
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						30f, 250f, 45f, 25f ); // x, y, wt, ht

			if (SkinColourPicker != null)
			{
				SkinColourPicker.SetContext( "Main" );
				SkinColourPicker.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinColourPicker.SetScale( 0.8f, 0.8f ); // scale
				SkinColourPicker.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// The two adjust sliders share the row at y 280 with no label of their own. The first
			// spans 30 to 50 and the second 55 to 75, so together they split the picker's width
			// above them with a 5 gap.
			SkinAdjustSlider1 = frame.GetBuilder().AddSlider( "SkinAdjust1",
						"MWIN_TEXBUT_DEFAULT", "",
						30f, 280f, 20f, 25f ); // x, y, wt, ht

			if (SkinAdjustSlider1 != null)
			{
				SkinAdjustSlider1.SetContext( "Main" );
				SkinAdjustSlider1.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinAdjustSlider1.SetScale( 0.8f, 0.8f ); // scale
				SkinAdjustSlider1.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			SkinAdjustSlider2 = frame.GetBuilder().AddSlider( "SkinAdjust2",
						"MWIN_TEXBUT_DEFAULT", "",
						55f, 280f, 20f, 25f ); // x, y, wt, ht

			if (SkinAdjustSlider2 != null)
			{
				SkinAdjustSlider2.SetContext( "Main" );
				SkinAdjustSlider2.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinAdjustSlider2.SetScale( 0.8f, 0.8f ); // scale
				SkinAdjustSlider2.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			SkinLinesLabel = frame.GetBuilder().AddButton( "SkinLinesText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Lines",
						10f, 315f, 20f, 25f ); // x, y, wt, ht
						
			if (SkinLinesLabel != null)
			{
				SkinLinesLabel.SetContext( "Main" );
				SkinLinesLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinLinesLabel.SetScale( 0.8f, 0.8f ); // scale
				SkinLinesLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			//
			SkinLinesSelector = frame.GetBuilder().AddButton( "SkinLines",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						30f, 315f, 45f, 25f ); // x, y, wt, ht
						
			// The lines selector at y 315 has its fade slider directly beneath at y 345, in the
			// same 30 to 75 column and without a label. Freckles repeat this pair at y 380 and
			// 410.
			if (SkinLinesSelector != null)
			{
				SkinLinesSelector.SetContext( "Main" );
				SkinLinesSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinLinesSelector.SetScale( 0.8f, 0.8f ); // scale
				SkinLinesSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			//
			SkinLinesFadeSlider = frame.GetBuilder().AddSlider( "SkinLinesFade",
						"MWIN_TEXBUT_DEFAULT",
						"",
						30f, 345f, 45f, 25f ); // x, y, wt, ht

			if (SkinLinesFadeSlider != null)
			{
				SkinLinesFadeSlider.SetContext( "Main" );
				SkinLinesFadeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinLinesFadeSlider.SetScale( 0.8f, 0.8f ); // scale
				SkinLinesFadeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//
			SkinFrecklesLabel = frame.GetBuilder().AddButton( "SkinFrecklesText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Freckles",
						10f, 380f, 20f, 25f ); // x, y, wt, ht
						
			if (SkinFrecklesLabel != null)
			{
				SkinFrecklesLabel.SetContext( "Main" );
				SkinFrecklesLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinFrecklesLabel.SetScale( 0.8f, 0.8f ); // scale
				SkinFrecklesLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			//
			SkinFrecklesSelector = frame.GetBuilder().AddButton( "SkinFreckles",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						30f, 380f, 45f, 25f ); // x, y, wt, ht
						
			if (SkinFrecklesSelector != null)
			{
				SkinFrecklesSelector.SetContext( "Main" );
				SkinFrecklesSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinFrecklesSelector.SetScale( 0.8f, 0.8f ); // scale
				SkinFrecklesSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			//
			SkinFrecklesFadeSlider = frame.GetBuilder().AddSlider( "SkinFrecklesFade",
						"MWIN_TEXBUT_DEFAULT",
						"",
						30f, 410f, 45f, 25f ); // x, y, wt, ht

			// The freckle fade slider ends at y 435, 10 above the Skin section's bottom edge.
			if (SkinFrecklesFadeSlider != null)
			{
				SkinFrecklesFadeSlider.SetContext( "Main" );
				SkinFrecklesFadeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				SkinFrecklesFadeSlider.SetScale( 0.8f, 0.8f ); // scale
				SkinFrecklesFadeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//--
			HairSection = frame.GetBuilder().AddSection( "Hair",
						"MWIN_TEXBUT_DEFAULT", // text
						"Hair", 
						90f, 40f, 90f, 325f ); // x, y, wt, ht

			// Hair spans x 90 to 180 and y 40 to 365, between the Head/Skin column and the Eyes
			// column, which starts at x 185.
			if (HairSection != null)
			{
				HairSection.SetContext( "Main" );
				HairSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairSection.SetScale( 0.8f, 0.8f ); // scale
				HairSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			//
			HairStyleLabel = frame.GetBuilder().AddButton( "HairStyleText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Style",
						95f, 75f, 20f, 25f ); // x, y, wt, ht
						
			// Hair labels sit at x 95 and are 20 wide, so every hair input starts at x 115.
			if (HairStyleLabel != null)
			{
				HairStyleLabel.SetContext( "Main" );
				HairStyleLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairStyleLabel.SetScale( 0.8f, 0.8f ); // scale
				HairStyleLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			HairStyleOne = frame.GetBuilder().AddButton( "HairStyles1",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						115f, 75f, 60f, 35f ); // x, y, wt, ht
						
			// The five style buttons are 60 by 35 and placed every 35 down from y 75, so each one
			// touches the next: 75, 110, 145, 180 and 215, with the last ending at 250. Only the
			// first has the Style label on its row.
			if (HairStyleOne != null)
			{
				HairStyleOne.SetContext( "Main" );
				HairStyleOne.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairStyleOne.SetScale( 0.8f, 0.8f ); // scale
				HairStyleOne.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			HairStyleTwo = frame.GetBuilder().AddButton( "HairStyles2",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						115f, 110f, 60f, 35f ); // x, y, wt, ht
						
			if (HairStyleTwo != null)
			{
				HairStyleTwo.SetContext( "Main" );
				HairStyleTwo.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairStyleTwo.SetScale( 0.8f, 0.8f ); // scale
				HairStyleTwo.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			HairStyleThree = frame.GetBuilder().AddButton( "HairStyles3",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						115f, 145f, 60f, 35f ); // x, y, wt, ht
						
			if (HairStyleThree != null)
			{
				HairStyleThree.SetContext( "Main" );
				HairStyleThree.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairStyleThree.SetScale( 0.8f, 0.8f ); // scale
				HairStyleThree.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			HairStyleFour = frame.GetBuilder().AddButton( "HairStyles4",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						115f, 180f, 60f, 35f ); // x, y, wt, ht
						
			if (HairStyleFour != null)
			{
				HairStyleFour.SetContext( "Main" );
				HairStyleFour.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairStyleFour.SetScale( 0.8f, 0.8f ); // scale
				HairStyleFour.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			HairStyleFive = frame.GetBuilder().AddButton( "HairStyles5",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						115f, 215f, 60f, 35f ); // x, y, wt, ht
						
			if (HairStyleFive != null)
			{
				HairStyleFive.SetContext( "Main" );
				HairStyleFive.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairStyleFive.SetScale( 0.8f, 0.8f ); // scale
				HairStyleFive.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//

			HairDirectionLabel = frame.GetBuilder().AddButton( "HairDirectionText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Direction",
						95f, 265f, 20f, 25f ); // x, y, wt, ht
						
			if (HairDirectionLabel != null)
			{
				HairDirectionLabel.SetContext( "Main" );
				HairDirectionLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairDirectionLabel.SetScale( 0.8f, 0.8f ); // scale
				HairDirectionLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			// Unlike the other empty Star selectors, this one is given the text "Direction" and is
			// centred.
			HairDirectionSelector = frame.GetBuilder().AddButton( "HairDir",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"Direction",
						115f, 265f, 60f, 25f ); // x, y, wt, ht
						
			if (HairDirectionSelector != null)
			{
				HairDirectionSelector.SetContext( "Main" );
				HairDirectionSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairDirectionSelector.SetScale( 0.8f, 0.8f ); // scale
				HairDirectionSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// The picker is created before its label, which sits to its left at x 95 on the same
			// row at y 300.
			HairColourPicker = frame.GetBuilder().AddColourPicker( "HairColour",
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						115f, 300f, 60f, 25f ); // x, y, wt, ht

			if (HairColourPicker != null)
			{
				HairColourPicker.SetContext( "Main" );
				HairColourPicker.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairColourPicker.SetScale( 0.8f, 0.8f ); // scale
				HairColourPicker.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			HairColourLabel = frame.GetBuilder().AddButton( "HairColourText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Colour",
						95f, 300f, 20f, 25f ); // x, y, wt, ht
						
			if (HairColourLabel != null)
			{
				HairColourLabel.SetContext( "Main" );
				HairColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairColourLabel.SetScale( 0.8f, 0.8f ); // scale
				HairColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			HairColourAdjustSlider1 = frame.GetBuilder().AddSlider( "HairColAdjust1",
						"MWIN_TEXBUT_DEFAULT", "",
						115f, 330f, 25f, 25f ); // x, y, wt, ht

			// The two colour adjust sliders at y 330 split the 115 to 175 column into 115 to 140
			// and 150 to 175, with a 10 gap. They end at 355, inside the section bottom at 365.
			if (HairColourAdjustSlider1 != null)
			{
				HairColourAdjustSlider1.SetContext( "Main" );
				HairColourAdjustSlider1.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairColourAdjustSlider1.SetScale( 0.8f, 0.8f ); // scale
				HairColourAdjustSlider1.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			HairColourAdjustSlider2 = frame.GetBuilder().AddSlider( "HairColAdjust2",
						"MWIN_TEXBUT_DEFAULT", "",
						150f, 330f, 25f, 25f ); // x, y, wt, ht

			if (HairColourAdjustSlider2 != null)
			{
				HairColourAdjustSlider2.SetContext( "Main" );
				HairColourAdjustSlider2.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				HairColourAdjustSlider2.SetScale( 0.8f, 0.8f ); // scale
				HairColourAdjustSlider2.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//--
			EyesSection = frame.GetBuilder().AddSection( "Eyes",
						"MWIN_TEXBUT_DEFAULT", // text
						"Eyes", 
						185f, 45f, 110f, 140f ); // x, y, wt, ht

			// Eyes starts at y 45, 5 lower than Head Shape and Hair, and spans x 185 to 295 and
			// down to y 185.
			if (EyesSection != null)
			{
				EyesSection.SetContext( "Main" );
				EyesSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyesSection.SetScale( 0.8f, 0.8f ); // scale
				EyesSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			EyeShapeLabel = frame.GetBuilder().AddButton( "EyeShapeText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Shape",
						190f, 80f, 35f, 25f ); // x, y, wt, ht
						
			// Eye labels are 35 wide from x 190, so eye inputs start at 225 and end at 290.
			if (EyeShapeLabel != null)
			{
				EyeShapeLabel.SetContext( "Main" );
				EyeShapeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyeShapeLabel.SetScale( 0.8f, 0.8f ); // scale
				EyeShapeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			EyeShapeSelector = frame.GetBuilder().AddButton( "EyeShape",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						225f, 80f, 65f, 25f ); // x, y, wt, ht
						
			if (EyeShapeSelector != null)
			{
				EyeShapeSelector.SetContext( "Main" );
				EyeShapeSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyeShapeSelector.SetScale( 0.8f, 0.8f ); // scale
				EyeShapeSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			EyeColourLabel = frame.GetBuilder().AddButton( "EyeColourText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Color",
						190f, 115f, 35f, 25f ); // x, y, wt, ht
						
			if (EyeColourLabel != null)
			{
				EyeColourLabel.SetContext( "Main" );
				EyeColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyeColourLabel.SetScale( 0.8f, 0.8f ); // scale
				EyeColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			EyeColourPicker = frame.GetBuilder().AddColourPicker( "EyeColour",
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						225f, 115f, 65f, 25f ); // x, y, wt, ht

			if (EyeColourPicker != null)
			{
				EyeColourPicker.SetContext( "Main" );
				EyeColourPicker.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyeColourPicker.SetScale( 0.8f, 0.8f ); // scale
				EyeColourPicker.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			//
			EyesSizeLabel = frame.GetBuilder().AddButton( "EyesSizeText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Size",
						190f, 150f, 35f, 25f ); // x, y, wt, ht
						
			if (EyesSizeLabel != null)
			{
				EyesSizeLabel.SetContext( "Main" );
				EyesSizeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyesSizeLabel.SetScale( 0.8f, 0.8f ); // scale
				EyesSizeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			// Width is created first but placed on the right (260 to 290), with Height on the left
			// (225 to 255). Both sit on the Size row at y 150.
			EyesWidthSlider = frame.GetBuilder().AddSlider( "EyesWidth",
						"MWIN_TEXBUT_DEFAULT", "",
						260f, 150f, 30f, 25f ); // x, y, wt, ht

			if (EyesWidthSlider != null)
			{
				EyesWidthSlider.SetContext( "Main" );
				EyesWidthSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyesWidthSlider.SetScale( 0.8f, 0.8f ); // scale
				EyesWidthSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			EyesHeightSlider = frame.GetBuilder().AddSlider( "EyesHeight",
						"MWIN_TEXBUT_DEFAULT", "",
						225f, 150f, 30f, 25f ); // x, y, wt, ht

			if (EyesHeightSlider != null)
			{
				EyesHeightSlider.SetContext( "Main" );
				EyesHeightSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyesHeightSlider.SetScale( 0.8f, 0.8f ); // scale
				EyesHeightSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//--

			EyebrowsSection = frame.GetBuilder().AddSection( "Eyebrows",
						"MWIN_TEXBUT_DEFAULT", // text
						"Eyebrows", 
						185f, 195f, 80f, 130f ); // x, y, wt, ht

			// Eyebrows spans x 185 to 265 and y 195 to 325, starting 10 below the Eyes section's
			// bottom at 185.
			if (EyebrowsSection != null)
			{
				EyebrowsSection.SetContext( "Main" );
				EyebrowsSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowsSection.SetScale( 0.8f, 0.8f ); // scale
				EyebrowsSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			EyebrowLabel = frame.GetBuilder().AddButton( "EyebrowText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Shape",
						190f, 230f, 30f, 25f ); // x, y, wt, ht
						
			// Eyebrow labels are 30 wide, so eyebrow inputs start at x 220 and end at 260, 5
			// inside the section.
			if (EyebrowLabel != null)
			{
				EyebrowLabel.SetContext( "Main" );
				EyebrowLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowLabel.SetScale( 0.8f, 0.8f ); // scale
				EyebrowLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			EyebrowSelector = frame.GetBuilder().AddButton( "Eyebrow",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						220f, 230f, 40f, 25f ); // x, y, wt, ht
						
			if (EyebrowSelector != null)
			{
				EyebrowSelector.SetContext( "Main" );
				EyebrowSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowSelector.SetScale( 0.8f, 0.8f ); // scale
				EyebrowSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			//
			EyebrowColourLabel = frame.GetBuilder().AddButton( "EyebrowText2",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Colour",
						190f, 260f, 30f, 25f ); // x, y, wt, ht
						
			if (EyebrowColourLabel != null)
			{
				EyebrowColourLabel.SetContext( "Main" );
				EyebrowColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowColourLabel.SetScale( 0.8f, 0.8f ); // scale
				EyebrowColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			// Darken and fade are 15 wide each, at x 220 and 245, sharing the Colour row at y 260
			// with a 10 gap between them.
			EyebrowDarkenSlider = frame.GetBuilder().AddSlider( "EyebrowDarken",
						"MWIN_TEXBUT_DEFAULT", "",
						220f, 260f, 15f, 25f ); // x, y, wt, ht

			if (EyebrowDarkenSlider != null)
			{
				EyebrowDarkenSlider.SetContext( "Main" );
				EyebrowDarkenSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowDarkenSlider.SetScale( 0.8f, 0.8f ); // scale
				EyebrowDarkenSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			EyebrowFadeSlider = frame.GetBuilder().AddSlider( "EyebrowFade",
						"MWIN_TEXBUT_DEFAULT", "",
						245f, 260f, 15f, 25f ); // x, y, wt, ht

			if (EyebrowFadeSlider != null)
			{
				EyebrowFadeSlider.SetContext( "Main" );
				EyebrowFadeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowFadeSlider.SetScale( 0.8f, 0.8f ); // scale
				EyebrowFadeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			// The thickness row is labelled "Size" on screen, although its fields are named for
			// thickness.
			EyebrowThicknessLabel = frame.GetBuilder().AddButton( "EyebrowThicknessText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Size",
						190f, 290f, 30f, 25f ); // x, y, wt, ht
						
			if (EyebrowThicknessLabel != null)
			{
				EyebrowThicknessLabel.SetContext( "Main" );
				EyebrowThicknessLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowThicknessLabel.SetScale( 0.8f, 0.8f ); // scale
				EyebrowThicknessLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			EyebrowThicknessSlider = frame.GetBuilder().AddSlider( "EyebrowThickness",
						"MWIN_TEXBUT_DEFAULT", "",
						220f, 290f, 40f, 25f ); // x, y, wt, ht

			if (EyebrowThicknessSlider != null)
			{
				EyebrowThicknessSlider.SetContext( "Main" );
				EyebrowThicknessSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EyebrowThicknessSlider.SetScale( 0.8f, 0.8f ); // scale
				EyebrowThicknessSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//--
			NoseSection = frame.GetBuilder().AddSection( "Nose",
						"MWIN_TEXBUT_DEFAULT", // text
						"Nose", 
						395f, 5f, 90f, 160f ); // x, y, wt, ht

			// Nose and Mouth form a column from x 395 to 485. Nose covers y 5 to 165 and Mouth y
			// 170 to 330, and each has rows spaced 30 apart.
			if (NoseSection != null)
			{
				NoseSection.SetContext( "Main" );
				NoseSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseSection.SetScale( 0.8f, 0.8f ); // scale
				NoseSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			NoseShapeLabel = frame.GetBuilder().AddButton( "NoseShapeText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Shape",
						400f, 40f, 35f, 25f ); // x, y, wt, ht
						
			// Labels from x 400, 35 wide, meet their inputs at 435, which end at 480.
			if (NoseShapeLabel != null)
			{
				NoseShapeLabel.SetContext( "Main" );
				NoseShapeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseShapeLabel.SetScale( 0.8f, 0.8f ); // scale
				NoseShapeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			NoseTypeSelector = frame.GetBuilder().AddButton( "NoseType",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						435f, 40f, 45f, 25f ); // x, y, wt, ht
						
			if (NoseTypeSelector != null)
			{
				NoseTypeSelector.SetContext( "Main" );
				NoseTypeSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseTypeSelector.SetScale( 0.8f, 0.8f ); // scale
				NoseTypeSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			NosePosLabel = frame.GetBuilder().AddButton( "NosePosText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Pos.",
						400f, 70f, 35f, 25f ); // x, y, wt, ht
						
			if (NosePosLabel != null)
			{
				NosePosLabel.SetContext( "Main" );
				NosePosLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NosePosLabel.SetScale( 0.8f, 0.8f ); // scale
				NosePosLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			NosePosSlider = frame.GetBuilder().AddSlider( "NosePos",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 70f, 45f, 25f ); // x, y, wt, ht

			if (NosePosSlider != null)
			{
				NosePosSlider.SetContext( "Main" );
				NosePosSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NosePosSlider.SetScale( 0.8f, 0.8f ); // scale
				NosePosSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			NoseLengthLabel = frame.GetBuilder().AddButton( "NoseLengthText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Length",
						400f, 100f, 35f, 25f ); // x, y, wt, ht
						
			if (NoseLengthLabel != null)
			{
				NoseLengthLabel.SetContext( "Main" );
				NoseLengthLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseLengthLabel.SetScale( 0.8f, 0.8f ); // scale
				NoseLengthLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			NoseLengthSlider = frame.GetBuilder().AddSlider( "NoseLength",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 100f, 45f, 25f ); // x, y, wt, ht

			if (NoseLengthSlider != null)
			{
				NoseLengthSlider.SetContext( "Main" );
				NoseLengthSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseLengthSlider.SetScale( 0.8f, 0.8f ); // scale
				NoseLengthSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			NoseWidthLabel = frame.GetBuilder().AddButton( "NoseWidthText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Width",
						400f, 130f, 35f, 25f ); // x, y, wt, ht
						
			if (NoseWidthLabel != null)
			{
				NoseWidthLabel.SetContext( "Main" );
				NoseWidthLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseWidthLabel.SetScale( 0.8f, 0.8f ); // scale
				NoseWidthLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			NoseWidthSlider = frame.GetBuilder().AddSlider( "NoseWidth",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 130f, 45f, 25f ); // x, y, wt, ht

			if (NoseWidthSlider != null)
			{
				NoseWidthSlider.SetContext( "Main" );
				NoseWidthSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				NoseWidthSlider.SetScale( 0.8f, 0.8f ); // scale
				NoseWidthSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//--
			MouthSection = frame.GetBuilder().AddSection( "Mouth",
						"MWIN_TEXBUT_DEFAULT", // text
						"Mouth", 
						395f, 170f, 90f, 160f ); // x, y, wt, ht

			// Mouth rows are at y 205, 235, 265 and 295, so the last slider ends at 320, 10 above
			// the section bottom.
			if (MouthSection != null)
			{
				MouthSection.SetContext( "Main" );
				MouthSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MouthSection.SetScale( 0.8f, 0.8f ); // scale
				MouthSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			MouthHeightLabel = frame.GetBuilder().AddButton( "MouthHeightText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Height",
						400f, 205f, 35f, 25f ); // x, y, wt, ht
						
			if (MouthHeightLabel != null)
			{
				MouthHeightLabel.SetContext( "Main" );
				MouthHeightLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MouthHeightLabel.SetScale( 0.8f, 0.8f ); // scale
				MouthHeightLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			MouthHeightSlider = frame.GetBuilder().AddSlider( "MouthHeight",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 205f, 45f, 25f ); // x, y, wt, ht

			if (MouthHeightSlider != null)
			{
				MouthHeightSlider.SetContext( "Main" );
				MouthHeightSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MouthHeightSlider.SetScale( 0.8f, 0.8f ); // scale
				MouthHeightSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			MouthWidthLabel = frame.GetBuilder().AddButton( "MouthWidthText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Width",
						400f, 235f, 35f, 25f ); // x, y, wt, ht
						
			if (MouthWidthLabel != null)
			{
				MouthWidthLabel.SetContext( "Main" );
				MouthWidthLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MouthWidthLabel.SetScale( 0.8f, 0.8f ); // scale
				MouthWidthLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			MouthWidthSlider = frame.GetBuilder().AddSlider( "MouthWidth",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 235f, 45f, 25f ); // x, y, wt, ht

			if (MouthWidthSlider != null)
			{
				MouthWidthSlider.SetContext( "Main" );
				MouthWidthSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MouthWidthSlider.SetScale( 0.8f, 0.8f ); // scale
				MouthWidthSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			TopLipHeightLabel = frame.GetBuilder().AddButton( "TopLipHeightText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Top",
						400f, 265f, 35f, 25f ); // x, y, wt, ht
						
			// The two lip rows display "Top" and "Bottom", while their fields are named for top
			// and bottom lip height.
			if (TopLipHeightLabel != null)
			{
				TopLipHeightLabel.SetContext( "Main" );
				TopLipHeightLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				TopLipHeightLabel.SetScale( 0.8f, 0.8f ); // scale
				TopLipHeightLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			TopLipHeightSlider = frame.GetBuilder().AddSlider( "TopLipHeight",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 265f, 45f, 25f ); // x, y, wt, ht

			if (TopLipHeightSlider != null)
			{
				TopLipHeightSlider.SetContext( "Main" );
				TopLipHeightSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				TopLipHeightSlider.SetScale( 0.8f, 0.8f ); // scale
				TopLipHeightSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			BottomLipHeightLabel = frame.GetBuilder().AddButton( "BottomLipHeightText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Bottom",
						400f, 295f, 35f, 25f ); // x, y, wt, ht
						
			if (BottomLipHeightLabel != null)
			{
				BottomLipHeightLabel.SetContext( "Main" );
				BottomLipHeightLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BottomLipHeightLabel.SetScale( 0.8f, 0.8f ); // scale
				BottomLipHeightLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			BottomLipHeightSlider = frame.GetBuilder().AddSlider( "BottomLipHeight",
						"MWIN_TEXBUT_DEFAULT", "",
						435f, 295f, 45f, 25f ); // x, y, wt, ht

			if (BottomLipHeightSlider != null)
			{
				BottomLipHeightSlider.SetContext( "Main" );
				BottomLipHeightSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BottomLipHeightSlider.SetScale( 0.8f, 0.8f ); // scale
				BottomLipHeightSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//--
			EarsSection = frame.GetBuilder().AddSection( "Ears",
						"MWIN_TEXBUT_DEFAULT", // text
						"Ears", 
						515f, 5f, 120f, 130f ); // x, y, wt, ht

			// Ears spans x 515 to 635, the right-most edge of any control, 5 short of the window
			// width of 640.
			if (EarsSection != null)
			{
				EarsSection.SetContext( "Main" );
				EarsSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsSection.SetScale( 0.8f, 0.8f ); // scale
				EarsSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			EarsShapeLabel = frame.GetBuilder().AddButton( "EarsShapeText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Shape",
						520f, 40f, 45f, 25f ); // x, y, wt, ht
						
			// Ear labels are 45 wide from x 520, so ear inputs start at 565 and, at 65 wide, end
			// at 630.
			if (EarsShapeLabel != null)
			{
				EarsShapeLabel.SetContext( "Main" );
				EarsShapeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsShapeLabel.SetScale( 0.8f, 0.8f ); // scale
				EarsShapeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			EarsShapeSelector = frame.GetBuilder().AddButton( "EarsShape",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						565f, 40f, 65f, 25f ); // x, y, wt, ht
						
			if (EarsShapeSelector != null)
			{
				EarsShapeSelector.SetContext( "Main" );
				EarsShapeSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsShapeSelector.SetScale( 0.8f, 0.8f ); // scale
				EarsShapeSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			EarsWidthLabel = frame.GetBuilder().AddButton( "EarsWidthText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Width",
						520f, 100f, 45f, 25f ); // x, y, wt, ht
						
			if (EarsWidthLabel != null)
			{
				EarsWidthLabel.SetContext( "Main" );
				EarsWidthLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsWidthLabel.SetScale( 0.8f, 0.8f ); // scale
				EarsWidthLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			// Width is created before Height but placed lower (y 100 against 70), so the screen
			// order is Shape, Height, Width.
			EarsWidthSlider = frame.GetBuilder().AddSlider( "EarsWidth",
						"MWIN_TEXBUT_DEFAULT", "",
						565f, 100f, 65f, 25f ); // x, y, wt, ht

			if (EarsWidthSlider != null)
			{
				EarsWidthSlider.SetContext( "Main" );
				EarsWidthSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsWidthSlider.SetScale( 0.8f, 0.8f ); // scale
				EarsWidthSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//
			EarsHeightLabel = frame.GetBuilder().AddButton( "EarsHeightText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Height",
						520f, 70f, 45f, 25f ); // x, y, wt, ht
						
			if (EarsHeightLabel != null)
			{
				EarsHeightLabel.SetContext( "Main" );
				EarsHeightLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsHeightLabel.SetScale( 0.8f, 0.8f ); // scale
				EarsHeightLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			EarsHeightSlider = frame.GetBuilder().AddSlider( "EarsHeight",
						"MWIN_TEXBUT_DEFAULT", "",
						565f, 70f, 65f, 25f ); // x, y, wt, ht

			if (EarsHeightSlider != null)
			{
				EarsHeightSlider.SetContext( "Main" );
				EarsHeightSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				EarsHeightSlider.SetScale( 0.8f, 0.8f ); // scale
				EarsHeightSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//--
			FacialHairSection = frame.GetBuilder().AddSection( "FacialHair",
						"MWIN_TEXBUT_DEFAULT", // text
						"Facial Hair", 
						510f, 145f, 120f, 130f ); // x, y, wt, ht

			// Facial Hair starts at x 510, 5 left of the Ears section above it, and spans y 145 to
			// 275.
			if (FacialHairSection != null)
			{
				FacialHairSection.SetContext( "Main" );
				FacialHairSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				FacialHairSection.SetScale( 0.8f, 0.8f ); // scale
				FacialHairSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			MoustacheLabel = frame.GetBuilder().AddButton( "MoustacheText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Moustache",
						515f, 180f, 45f, 25f ); // x, y, wt, ht
						
			if (MoustacheLabel != null)
			{
				MoustacheLabel.SetContext( "Main" );
				MoustacheLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MoustacheLabel.SetScale( 0.8f, 0.8f ); // scale
				MoustacheLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			MoustacheSelector = frame.GetBuilder().AddButton( "Moustache",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						560f, 180f, 65f, 25f ); // x, y, wt, ht
						
			// The moustache and beard selectors use the same 560 to 625 column that the beard
			// colour sliders split below them.
			if (MoustacheSelector != null)
			{
				MoustacheSelector.SetContext( "Main" );
				MoustacheSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				MoustacheSelector.SetScale( 0.8f, 0.8f ); // scale
				MoustacheSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			BeardLabel = frame.GetBuilder().AddButton( "BeardText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Beard",
						515f, 210f, 45f, 25f ); // x, y, wt, ht
						
			if (BeardLabel != null)
			{
				BeardLabel.SetContext( "Main" );
				BeardLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BeardLabel.SetScale( 0.8f, 0.8f ); // scale
				BeardLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			BeardSelector = frame.GetBuilder().AddButton( "Beard",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						560f, 210f, 65f, 25f ); // x, y, wt, ht
						
			if (BeardSelector != null)
			{
				BeardSelector.SetContext( "Main" );
				BeardSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BeardSelector.SetScale( 0.8f, 0.8f ); // scale
				BeardSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			BeardColourLabel = frame.GetBuilder().AddButton( "BeardColourText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Color",
						515f, 240f, 45f, 25f ); // x, y, wt, ht
						
			if (BeardColourLabel != null)
			{
				BeardColourLabel.SetContext( "Main" );
				BeardColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BeardColourLabel.SetScale( 0.8f, 0.8f ); // scale
				BeardColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			// Age (560 to 590) and alpha (595 to 625) sliders share the Colour row at y 240, each
			// 30 wide with a 5 gap.
			BeardAgeSlider = frame.GetBuilder().AddSlider( "BeardAge", 
						"MWIN_TEXBUT_DEFAULT", "",
						560f, 240f, 30f, 25f ); // x, y, wt, ht

			if (BeardAgeSlider != null)
			{
				BeardAgeSlider.SetContext( "Main" );
				BeardAgeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BeardAgeSlider.SetScale( 0.8f, 0.8f ); // scale
				BeardAgeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			BeardAlphaSlider = frame.GetBuilder().AddSlider( "BeardAlpha", 
						"MWIN_TEXBUT_DEFAULT", "",
						595f, 240f, 30f, 25f ); // x, y, wt, ht

			if (BeardAlphaSlider != null)
			{
				BeardAlphaSlider.SetContext( "Main" );
				BeardAlphaSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				BeardAlphaSlider.SetScale( 0.8f, 0.8f ); // scale
				BeardAlphaSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//--
			GlassesSection = frame.GetBuilder().AddSection( "Glasses",
						"MWIN_TEXBUT_DEFAULT", // text
						"Glasses", 
						280f, 210f, 110f, 165f ); // x, y, wt, ht

			// Glasses spans x 280 to 390 and y 210 to 375, starting exactly where the Clothes
			// section above it ends.
			if (GlassesSection != null)
			{
				GlassesSection.SetContext( "Main" );
				GlassesSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesSection.SetScale( 0.8f, 0.8f ); // scale
				GlassesSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			GlassesShapeLabel = frame.GetBuilder().AddButton( "GlassesShapeText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Shape",
						285f, 245f, 35f, 25f ); // x, y, wt, ht
						
			if (GlassesShapeLabel != null)
			{
				GlassesShapeLabel.SetContext( "Main" );
				GlassesShapeLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesShapeLabel.SetScale( 0.8f, 0.8f ); // scale
				GlassesShapeLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			GlassesShapeSelector = frame.GetBuilder().AddButton( "GlassesShape",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"Glasses",
						320f, 245f, 65f, 25f ); // x, y, wt, ht
						
			// Besides the hair direction selector, this is the only Star selector given text
			// ("Glasses"), though it keeps alignment None.
			if (GlassesShapeSelector != null)
			{
				GlassesShapeSelector.SetContext( "Main" );
				GlassesShapeSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesShapeSelector.SetScale( 0.8f, 0.8f ); // scale
				GlassesShapeSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			GlassesColourLabel = frame.GetBuilder().AddButton( "GlassesColourText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Color",
						285f, 280f, 35f, 25f ); // x, y, wt, ht
						
			if (GlassesColourLabel != null)
			{
				GlassesColourLabel.SetContext( "Main" );
				GlassesColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesColourLabel.SetScale( 0.8f, 0.8f ); // scale
				GlassesColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			GlassesColourPicker = frame.GetBuilder().AddColourPicker( "GlassesColour",
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						320f, 280f, 65f, 25f ); // x, y, wt, ht

			if (GlassesColourPicker != null)
			{
				GlassesColourPicker.SetContext( "Main" );
				GlassesColourPicker.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesColourPicker.SetScale( 0.8f, 0.8f ); // scale
				GlassesColourPicker.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			// The fade slider sits at y 310, below the colour picker and without a label, in the
			// same 320 to 385 column.
			GlassesFadeSlider = frame.GetBuilder().AddSlider( "GlassesFade", 
						"MWIN_TEXBUT_DEFAULT", "",
						320f, 310f, 65f, 25f ); // x, y, wt, ht

			if (GlassesFadeSlider != null)
			{
				GlassesFadeSlider.SetContext( "Main" );
				GlassesFadeSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesFadeSlider.SetScale( 0.8f, 0.8f ); // scale
				GlassesFadeSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//
			GlassesHeightLabel = frame.GetBuilder().AddButton( "GlassesHeightText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Height",
						285f, 340f, 35f, 25f ); // x, y, wt, ht
						
			if (GlassesHeightLabel != null)
			{
				GlassesHeightLabel.SetContext( "Main" );
				GlassesHeightLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesHeightLabel.SetScale( 0.8f, 0.8f ); // scale
				GlassesHeightLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			// The height row ends at y 365, 10 inside the Glasses section's bottom.
			GlassesHeightSlider = frame.GetBuilder().AddSlider( "GlassesHeight", 
						"MWIN_TEXBUT_DEFAULT", "",
						320f, 340f, 65f, 25f ); // x, y, wt, ht

			if (GlassesHeightSlider != null)
			{
				GlassesHeightSlider.SetContext( "Main" );
				GlassesHeightSlider.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				GlassesHeightSlider.SetScale( 0.8f, 0.8f ); // scale
				GlassesHeightSlider.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;

			//--
			ClothesSection = frame.GetBuilder().AddSection( "Clothes",
						"MWIN_TEXBUT_DEFAULT", // text
						"Clothes", 
						310f, 5f, 80f, 205f ); // x, y, wt, ht

			// Clothes spans x 310 to 390 and y 5 to 210, sitting directly above Glasses and left
			// of the Nose column.
			if (ClothesSection != null)
			{
				ClothesSection.SetContext( "Main" );
				ClothesSection.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ClothesSection.SetScale( 0.8f, 0.8f ); // scale
				ClothesSection.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;
			
			//
			ShirtInnerLabel = frame.GetBuilder().AddButton( "ShirtText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Inner",
						315f, 40f, 25f, 25f ); // x, y, wt, ht
						
			// Clothes labels are 25 wide from x 315, so clothes inputs start at x 340 and end at
			// 385.
			if (ShirtInnerLabel != null)
			{
				ShirtInnerLabel.SetContext( "Main" );
				ShirtInnerLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ShirtInnerLabel.SetScale( 0.8f, 0.8f ); // scale
				ShirtInnerLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			ShirtSelector = frame.GetBuilder().AddButton( "Shirt",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						340f, 40f, 45f, 25f ); // x, y, wt, ht
						
			if (ShirtSelector != null)
			{
				ShirtSelector.SetContext( "Main" );
				ShirtSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ShirtSelector.SetScale( 0.8f, 0.8f ); // scale
				ShirtSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			ShirtColourLabel = frame.GetBuilder().AddButton( "ShirtColourText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Color",
						315f, 70f, 25f, 30f ); // x, y, wt, ht
						
			if (ShirtColourLabel != null)
			{
				ShirtColourLabel.SetContext( "Main" );
				ShirtColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ShirtColourLabel.SetScale( 0.8f, 0.8f ); // scale
				ShirtColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			// The shirt and jacket pickers are 45 by 45, taller than the other pickers, and their
			// colour labels are 30 high. The shirt picker covers y 70 to 115, leaving 10 before
			// the Outer row at 125.
			ShirtColourPicker = frame.GetBuilder().AddColourPicker( "ShirtColour",
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						340f, 70f, 45f, 45f ); // x, y, wt, ht

			if (ShirtColourPicker != null)
			{
				ShirtColourPicker.SetContext( "Main" );
				ShirtColourPicker.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				ShirtColourPicker.SetScale( 0.8f, 0.8f ); // scale
				ShirtColourPicker.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;
			
			//
			JacketOuterLabel = frame.GetBuilder().AddButton( "JacketText", 
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Outer",
						315f, 125f, 25f, 25f ); // x, y, wt, ht
						
			if (JacketOuterLabel != null)
			{
				JacketOuterLabel.SetContext( "Main" );
				JacketOuterLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JacketOuterLabel.SetScale( 0.8f, 0.8f ); // scale
				JacketOuterLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;

			//
			JacketSelector = frame.GetBuilder().AddButton( "Jacket",
						Widgets.Button.ButtonKind.Star, // button
						"MWIN_TEXBUT_DEFAULT", // font
						"",
						340f, 125f, 45f, 25f ); // x, y, wt, ht
						
			if (JacketSelector != null)
			{
				JacketSelector.SetContext( "Main" );
				JacketSelector.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JacketSelector.SetScale( 0.8f, 0.8f ); // scale
				JacketSelector.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.None );
			}
			else ok = false;

			//
			JacketColourLabel = frame.GetBuilder().AddButton( "JacketColourText",
						Widgets.Button.ButtonKind.Space, // button
						"MWIN_TEXBUT_NONE", // font
						"Color",
						315f, 155f, 25f, 30f ); // x, y, wt, ht
						
			if (JacketColourLabel != null)
			{
				JacketColourLabel.SetContext( "Main" );
				JacketColourLabel.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JacketColourLabel.SetScale( 0.8f, 0.8f ); // scale
				JacketColourLabel.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Right );
			}
			else ok = false;
			
			JacketColourPicker = frame.GetBuilder().AddColourPicker( "JacketColour",
						"MWIN_TEXBUT_DEFAULT", // text
						"",
						340f, 155f, 45f, 45f ); // x, y, wt, ht

			// The jacket picker covers y 155 to 200, 10 above the Clothes section's bottom at 210.
			if (JacketColourPicker != null)
			{
				JacketColourPicker.SetContext( "Main" );
				JacketColourPicker.SetBlend( 1f, 1f, 1f, 0.7f ); // blend
				JacketColourPicker.SetScale( 0.8f, 0.8f ); // scale
				JacketColourPicker.SetAlign( global::Utilities.TextRenderer.HorizontalAlign.Centre );
			}
			else ok = false;



			//--
			if (!ok)
			{
				// Reached when any builder call returned null. Fields of controls that were
				// created stay set, and the failed ones remain null.
				global::Utilities.Log2.LogStep( "Could not add button(s) to window" );
				return false;
			}
			// True only when every control in the window was created.
			return true;
		}
	}
}
