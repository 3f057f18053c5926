/*
 * LaunchManager holds startup settings and drives the loading splash shown before the menus. The
 * constructor stores the profile and an optional item resolver. StartModule and StartDisplay then
 * build the module and display objects, with StartDisplay first merging the caller's LaunchState
 * into State. On a hybrid phone or tablet whose State.Loaded is false, BeginLoad creates a single
 * splash texture; otherwise it creates picture sets. HandleInput draws whichever of the two
 * exists, FadeStep ramps the picture sets' colour multiplier toward the value given to
 * SetAlphaTargets, and Dispose releases both. Content names resolve through ItemPath and
 * ResolveFile, and static helpers size buttons by screen layout.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Reflection;
using ProtoBuf;
using Engine;
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Menus
{
	//
	// LaunchManager - startup content and splash handling
	//

	public class LaunchManager
	{
		//
		// Constants
		//

		public const string ConfigToken = "<config-token>";

		//
		// Globals
		//

		// Fields
		private DisplayProfile profile;
		/// <summary>
		/// Checked first by ItemPath; when this is null or returns null, the built-in switch
		/// supplies the path.
		/// </summary>
		private LaunchManager.ContentPathResolver pathResolver;
		/// <summary>
		/// Set only on the hybrid, not-yet-loaded path. It stays null when creation failed, which
		/// sends HandleInput to its early-return branch.
		/// </summary>
		private App.Widgets.Texture splashTexture;
		/// <summary>
		/// Non-null only after BeginLoad found drawable sets. While it is non-null, UpdateDrawArea
		/// is subscribed to screen-size changes, which is why Dispose unsubscribes under the same
		/// check.
		/// </summary>
		private App.Widgets.PictureSetManager pictureSets;
		/// <summary>
		/// FadeStep treats a null alpha as 1 and only ramps while currentAlpha and targetAlpha
		/// differ.
		/// </summary>
		private float? currentAlpha;
		private float? targetAlpha;
		/// <summary>
		/// Units per unit of profile.DeltaSeconds; a null rate is treated as 1.
		/// </summary>
		private float? alphaRate;

		// Properties
		public string ProgramName;
		public float TimeScale;
		public WindowDefs Module;
		public App.Core.FileSystem2 Display;
		public CountryFlagDisplay Overlay;
		/// <summary>
		/// StartDisplay copies members into this instance instead of replacing it, so avt and
		/// Sounds, which return this same reference, keep seeing current values.
		/// </summary>
		public LaunchManager.LaunchState State = new LaunchManager.LaunchState();
		public LaunchManager.LaunchState avt => State;
		public LaunchManager.LaunchState Sounds => State;
		/// <summary>
		/// Assigned only when RegisterFileResolver gets a non-null delegate; ResolveFile uses it
		/// for names it does not match itself.
		/// </summary>
		private App.Widgets.PictureSetManager.PathResolver fileResolver;

		//
		// Constructor
		//

		public LaunchManager( DisplayProfile profile, string programName, float timeScale, LaunchManager.ContentPathResolver resolver )
		{
			this.profile = profile;

			// A null name skips the check. A non-null name is stored by the next line whatever the
			// check's result, since nothing here branches on it.
			if ( programName != null )
			{
				Log2.LogCondition(EnumNameHelper.A(programName, false, false, false, false), "Program name is not alpha-numeric.");
				ProgramName = programName;
			}
			else
			{
				ProgramName = null;
			}

			TimeScale = timeScale;	
			pathResolver = resolver;
		}

		//
		// Module
		//

		public void StartModule( in WindowDefs.WindowInfo moduleInfo, EncryptedStore store, ContentLoader loader )
		{
			// The windowed-mode handler is built from the module only after A has received
			// moduleInfo.
			Module = new WindowDefs(profile, store, loader);
			Module.A( in moduleInfo );
			profile.OC = new DisplayProfile.WindowedModeHandler(Module.g);
		}

		//
		// Display
		//

		public void StartDisplay( float value, sbyte code, EncryptedStore firstStore, EncryptedStore secondStore, FileSystem2.cej firstHandler, System.Type type, FileSystem2.UserLoadedHandler secondHandler, FileSystem2.UserFileConvertHandler thirdHandler, string firstName, string secondName, FileSystem2.DeleteUserFilesHandler callbacks, FileSystem2.SharedSettings settings, in LaunchManager.LaunchState userModule )
		{
			// With no userModule, State keeps its current values. Otherwise its members are
			// overwritten in place.
			if ( userModule != null )
				DataHelpers.CopyMembers<LaunchManager.LaunchState>( State, userModule );
			// Derived after the copy, so any CCV value in userModule is replaced. For example,
			// PanelStyle Large gives true and every other size gives false.
			State.CCV = State.PanelStyle == PanelSize.Large;

			// Built only after State is settled; it receives this manager as well.
			Display = new FileSystem2(profile, this, value, code, firstStore, secondStore, firstHandler, type, secondHandler, thirdHandler, firstName, secondName, callbacks, settings);
		}

		//
		// Overlay
		//

		public void ShowOverlay( bool visible = true )
		{
			// Every call builds a new overlay, and the previous one is no longer referenced here.
			Overlay = new CountryFlagDisplay(profile, null);

			Overlay.SetVisibility( visible, 0f, 0f );
		}

		//
		// Local content name resolver for a built-in item. Does not load XNB content.
		//

		public string ItemPath( LaunchManager.ContentItem item )
		{
			// For example, if the resolver returns null for MiscPng, the switch below returns
			// ContentPaths.MiscPath.
			if ( pathResolver != null )
			{
				string path = pathResolver( item );
				if (path != null)
					return path;
			}

			// Items without a case, including every Reserved value, are logged and yield null.
			switch (item)
			{
				case LaunchManager.ContentItem.GrassRingPng:
					return LaunchManager.ContentPaths.GrassRingPath;

				case LaunchManager.ContentItem.GgTextPng:
					return LaunchManager.ContentPaths.GgTextPath;

				case LaunchManager.ContentItem.GgTextTtx:
					return LaunchManager.ContentPaths.GgTextTtxPath;

				case LaunchManager.ContentItem.MiscPng:
					return ContentPaths.MiscPath;
					
				case LaunchManager.ContentItem.MenuBgTtx:
					return ContentPaths.MenuBgTtxPath;

				case LaunchManager.ContentItem.MenuBgXnb:
					return ContentPaths.MenuBgXnbPath;

				case LaunchManager.ContentItem.MenuBgBaseXnb:
					return ContentPaths.MenuBgBaseXnbPath;

				case LaunchManager.ContentItem.MenuBgEffectPng:
					return ContentPaths.MenuBgEffectPath;
					
				default:
					Log2.LogStep( "Unexpected item :" + item.ToString() );
					return null;
			}
		}

		//
		// Local content name resolver dependent on file name. Does not load XNB content.
		//

		public string ResolveFile( string folder, string file )
		{
			// Names are tested in order, and each match goes through ItemPath, so an injected item
			// resolver still takes precedence. The .jpg menu background names map to the Xnb
			// items, so they resolve to .xnb paths.
			if (StringUtil.A(file, "GrassRing.png"))
			{
				return this.ItemPath(LaunchManager.ContentItem.GrassRingPng);
			}

			if (StringUtil.A(file, "GgText.png"))
			{
				return this.ItemPath(LaunchManager.ContentItem.GgTextPng);
			}

			if (StringUtil.A(file, "TexEffects1.png"))
			{
				return this.ItemPath(LaunchManager.ContentItem.TexEffects1Png);
			}
			
			if (StringUtil.A(file, "Misc.png"))
			{
				return this.ItemPath(LaunchManager.ContentItem.MiscPng);
			}
			
			if (StringUtil.A(file, "MenuBg.jpg"))
			{
				return this.ItemPath(LaunchManager.ContentItem.MenuBgXnb);
			}
			
			if (StringUtil.A(file, "MenuBg_Base.jpg"))
			{
				return this.ItemPath(LaunchManager.ContentItem.MenuBgBaseXnb);
			}
			
			if (StringUtil.A(file, "MenuBg_Effect.png"))
			{
				return this.ItemPath(LaunchManager.ContentItem.MenuBgEffectPng);
			}

			// Only names not matched above reach the custom resolver; with none registered, the
			// name is logged and null is returned.
			if ( fileResolver != null )
				return fileResolver( folder, file );
	
			Log2.LogStep( "Unexpected file <" + file + ">" );
			return null;
		}

		//
		// Set custom content resolver
		//

		public void RegisterFileResolver( App.Widgets.PictureSetManager.PathResolver resolver = null )
		{
			// Install our resolver if any provided
			if ( resolver != null )
				fileResolver = resolver;

			// Declare our delegate
			PictureSetManager.SetPathResolver( new PictureSetManager.PathResolver(ResolveFile) );
		}

		//
		// Readyness loader
		//

		public bool BeginLoad()
		{
			// BeginLoad uses the same condition as HandleInput, so the object created here is the
			// one that is drawn. Each branch builds its object only while the field is null, and
			// the method returns true in every case.
			if ( DeviceDetector.IsHybridPhoneOrTablet() && ! State.Loaded )
			{
				if ( splashTexture == null )
				{
					splashTexture = new App.Widgets.Texture(profile, null, false);

					// On failure the field is reset to null, so a later BeginLoad call tries to
					// load the texture again.
					if ( splashTexture.A( ItemPath( LaunchManager.ContentItem.MenuBgXnb ), false, App.Widgets.Texture.RenderPass.BMv ) )
					{
						splashTexture.g();
					}
					else
					{
						splashTexture = null;
					}
				}
			}
			else
			{
				if ( pictureSets == null )
				{
					pictureSets = new PictureSetManager(profile);

					bool useSplash = false;

					// The background set file is loaded only when the manager starts with no sets.
					if ( pictureSets.GetSetCount() <= 0 )
						pictureSets.LoadFromFile(null, ItemPath(ContentItem.MenuBgTtx), false, true);

					// Temporarily add file resolver if not done yet
					bool temporaryResolver = false;

					// A path resolver must be registered while CreateGraphics runs. One installed
					// here is cleared afterwards, while a resolver registered earlier is left in
					// place.
					if ( ! PictureSetManager.HasPathResolver() )
					{
						RegisterFileResolver(null);  
						temporaryResolver = true;
					}

					// Can do?
					if ( pictureSets.CreateGraphics(-1) && pictureSets.GetSetCount() > 0 && pictureSets.GetTextureCount() > 0 )
					{
						Engine.Dimension area = profile.ScreenMetrics.C();
						pictureSets.SetDrawArea( in area );

						// currentAlpha and targetAlpha start out equal, so FadeStep changes
						// nothing until SetAlphaTargets moves the target. A null StartAlpha leaves
						// the multiplier unset.
						if ( State != null && State.StartAlpha.HasValue )
							pictureSets.SetColourMultiplier( State.StartAlpha );

						currentAlpha = State?.StartAlpha;
						targetAlpha = currentAlpha;

						useSplash = true;
					}

					if ( temporaryResolver )
						PictureSetManager.SetPathResolver(null);
				
					// On success, draw-area updates follow screen-size changes. On failure the
					// sets are released and the field is cleared, so HandleInput takes its early
					// branch and the next BeginLoad tries again.
					if ( useSplash )
						profile.ScreenMetrics.A( new Metrics.SizeChangedHandler(UpdateDrawArea) );
					else
					{
						pictureSets.ReleaseGraphics(-1);
						pictureSets = null;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// The metrics argument is ignored; the area is reread from profile.ScreenMetrics, and a
		/// local copy of the field is null-checked before use.
		/// </summary>
		private void UpdateDrawArea( Metrics metrics )
		{
			// Update display when needed
			PictureSetManager sets = pictureSets;

			if ( sets == null )
				return;

			Engine.Dimension area = profile.ScreenMetrics.C();

			sets.SetDrawArea( in area );
		}

		//
		// Dispose
		//

		public void Dispose()
		{
			// Clearing each field after release makes a repeated Dispose call do nothing.
			if ( splashTexture != null )
			{
				splashTexture.E();
				splashTexture = null;
			}

			if ( pictureSets != null )
			{
				// Unhooks the handler added by BeginLoad before the sets are released.
				profile.ScreenMetrics.a( new Metrics.SizeChangedHandler(UpdateDrawArea) );
				pictureSets.ReleaseGraphics(-1);
				pictureSets = null;
			}
		}

		/// <summary>
		/// A null target is treated as 1 by FadeStep, and a null rate as 1 per unit of
		/// DeltaSeconds.
		/// </summary>
		public void SetAlphaTargets( float? target, float? rate = null )
		{
			targetAlpha = target;
			alphaRate = rate;
		}

		public void FadeStep()
		{
			if ( pictureSets != null )
			{
				// Update if any offset
				if ( currentAlpha != targetAlpha )
				{
					float g = 1f;
					float h = 1f;

					// Resolve start
					if ( currentAlpha.HasValue )
						g = currentAlpha.Value;

					// Resolve target
					if ( targetAlpha.HasValue )
						h = targetAlpha.Value;

					// Resolve ramp
					float j;

					// With no rate set, the ramp moves one unit per unit of profile.DeltaSeconds.
					if ( alphaRate.HasValue )
						j = alphaRate.Value;
					else
						j = 1f;

					// Ramp
					if ( g < h )
					{
						// Moves toward the target by rate times profile.DeltaSeconds, then clamps so it
						// never overshoots. With current 0.2, target 1, rate 2 and DeltaSeconds 0.1, the
						// step gives 0.4.
						g = g + j * profile.DeltaSeconds;

						if ( g > h )
							g = h;
					}
					else
						if ( g > h )
						{
							// For example, with current 1, target 0.3, rate null and DeltaSeconds
							// 0.5, the first step gives 0.5. The next step gives 0, which is
							// clamped to 0.3.
							g = g - j * profile.DeltaSeconds;

							if ( g < h )
							{
								g = h;
							}
						}

					// Update
						
					if ( g != h )
					{
						currentAlpha = g;
					}
					else
					{
						// Assigning targetAlpha rather than h keeps a null target null. For
						// example, ramping from 0.5 toward a null target ends with currentAlpha
						// null, equal to targetAlpha, so ramping stops.
						currentAlpha = targetAlpha;
					}

					// The multiplier is pushed only on steps that change alpha.
					pictureSets.SetColourMultiplier( currentAlpha );
				}

				// The animation advances on every call, whether or not a fade is in progress.
				pictureSets.AdvanceAnimation( 1f, false );
			}
		}

		// Render the loading splash or background
		public void HandleInput( WindowManager manager )
		{
			// If the expected object is missing, the method calls RenderState.H and returns
			// without drawing.
			if ( DeviceDetector.IsHybridPhoneOrTablet() && ! State.Loaded )
			{
				if ( splashTexture == null )
				{
					profile.RenderState.H();
					return;
				}

				// Fetch if HW set
				bool isHw = profile.RenderState.f(true);

				// The flag is read before A(false, false) runs, and aL is called afterwards only
				// if the flag was true.
				profile.RenderState.A(false, false);

				// Pass to render
				splashTexture.H();

				// Reset default
				profile.RenderState.p();

				// Flip back if expected
				if ( isHw )
					profile.RenderState.aL();
			}
			else
			{
				if ( pictureSets == null )
				{
					profile.RenderState.H();
					return;
				}

				// Fetch HW setting
				bool isHw = profile.RenderState.f(true);

				pictureSets.UpdateAllSets();

				// Flip back if expected
				if ( isHw )
					profile.RenderState.aL();
			}
		}

		//
		// Layout metrics for the current screen layout
		//

		public static LaunchManager.LayoutMetrics GetLayoutMetrics( DisplayProfile profile )
		{
			// Any layout other than the three handled below is logged and gets phone sizes, with
			// TopOffset 90 instead of 80.
			DisplayProfile.Layout layout = profile.A( DisplayProfile.Layout.Unset );

			if ( layout == DisplayProfile.Layout.Phone )
			{
				return new LaunchManager.LayoutMetrics() { MenuWidth = 200f, ItemHeight = 32f, Gap = 10f, TopOffset = 80f, LabelHeight = 25f };
			}

			if ( layout == DisplayProfile.Layout.TabletPortrait )
			{
				return new LaunchManager.LayoutMetrics() { MenuWidth = 300f, ItemHeight = 25f, Gap = 10f, TopOffset = 140f, LabelHeight = 22f };
			}

			if ( layout == DisplayProfile.Layout.TabletLandscape )
			{
				return new LaunchManager.LayoutMetrics() { MenuWidth = 240f, ItemHeight = 33f, Gap = 12f, TopOffset = 100f, LabelHeight = 28f };
			}

			Log2.LogNoteV( null );
			return new LaunchManager.LayoutMetrics() { MenuWidth = 200f, ItemHeight = 32f, Gap = 10f, TopOffset = 90f, LabelHeight = 25f };
		}

		public static ButtonGrid.CellOptions CreateLayoutOptions( DisplayProfile profile )
		{
			// Width comes from TopOffset and height from LabelHeight. For example, on a phone the
			// cell is 80 by 25.
			LaunchManager.LayoutMetrics metrics = GetLayoutMetrics( profile );

			return new ButtonGrid.CellOptions() { FixedWidth = metrics.TopOffset, FixedHeight = metrics.LabelHeight };
		}

		public static void ConfigureScreen( DisplayProfile profile, Button button, bool alignRight, bool refresh )
		{
			// A null button is logged and nothing is changed.
			if ( button == null )
			{
				Log2.LogNoteD( null );
				return;
			}

			LaunchManager.LayoutMetrics metrics = GetLayoutMetrics( profile );

			// Uses the same width and height as CreateLayoutOptions; for example, tablet portrait
			// gives 140 by 22.
			button.SetSize( metrics.TopOffset, metrics.LabelHeight );

			if ( alignRight )
			{
				button.AlignRightEdge();
			}

			button.a( "Main" );
			button.D( "Small" );
			button.aU();
			button.N();

			if ( refresh )
			{
				// The chain stops without error if T() or F() returns null.
				button.T()?.F()?.at();
			}
		}

		//
		// Built-in content items
		//

		public enum ContentItem : int
		{
			/// <summary>
			/// The reserved entries pin the named items to fixed int values: GgTextTtx is 9 and
			/// MenuBgEffectPng is 17. Removing or reordering entries would change those values.
			/// </summary>
			Reserved00,
			Reserved01,
			Reserved02,
			Reserved03,
			Reserved04,
			Reserved05,
			Reserved06,
			Reserved07,
			Reserved08,
			GgTextTtx,
			GrassRingPng,
			GgTextPng,
			TexEffects1Png,
			MiscPng,
			MenuBgTtx,
			MenuBgXnb,
			MenuBgBaseXnb,
			MenuBgEffectPng,
		}

		//
		// Supported universal date formats
		//

		[ObfuscationAttribute]
		public enum DateFormat : int
		{
			/// <summary>
			/// US is 0, the default value of a DateFormat field.
			/// </summary>
			US,
			RestOfWorld,
		}

		//
		// Options
		//

		[ProtoContract][ObfuscationAttribute(ApplyToMembers=false)]
		public class Options
		{
			//
			// Globals
			//

			// Fields
			[ProtoMember(1)][ObfuscationAttribute]
			public LaunchManager.DateFormat DateFormat;
			/// <summary>
			/// Tags 1 to 3 identify these fields in protobuf-serialized data, so changing a tag
			/// stops earlier stored data from mapping to the same field.
			/// </summary>
			[ProtoMember(2)][ObfuscationAttribute]
			public ScreenId OptionsSubScreenId;
			[ProtoMember(3)][ObfuscationAttribute]
			public DeviceDetector.HybridMode HybridMode;


			//
			// Constructor
			//

			public Options()
			{
				// Applying defaults with no country gives RestOfWorld, no sub-screen and detected
				// hybrid mode.
				ApplyFormat( (string)null );
			}

			public Options( string isoCountry )
			{
				// Only a country that StringUtil.A matches to "US" selects the US format; any
				// other value selects RestOfWorld.
				ApplyFormat(isoCountry);	
			}

			//
			// Set defaults
			//

			public void ApplyFormat( string isoCountry )
			{
				// Default derived from detecting user's system
				if ( isoCountry != null && StringUtil.A( isoCountry, "US" ) )
					DateFormat = LaunchManager.DateFormat.US;
				else
					DateFormat = LaunchManager.DateFormat.RestOfWorld;

				// Default
				OptionsSubScreenId = ScreenId.None;

				// Default for mode will detect
				HybridMode = DeviceDetector.HybridMode.Detect;
			}

			//
			// Refresh from pushed
			//

			public void CopyFrom( LaunchManager.Options pushing, string isoCountry )
			{
				// Defaults are reset first and the pushed members are then copied over them. With
				// a null pushing object, the result is just the defaults for isoCountry.
				ApplyFormat(isoCountry);

				if ( pushing != null )
				{
					DataHelpers.CopyMembers<LaunchManager.Options>(this, pushing);
				}
			}
		}

		//
		// Delegate to acquire a content path
		//

		public delegate string ContentPathResolver( LaunchManager.ContentItem item );

		//
		// User's module data
		//

		public class LaunchState
		{
			//
			// Globals
			//

			// Field(s)
			public EffectStyle ShadowStyle;
			public bool ShowLogo;
			/// <summary>
			/// Null means BeginLoad sets no initial multiplier, and FadeStep then treats the value
			/// as 1.
			/// </summary>
			public float? StartAlpha;
			public bool ShowProgress;
			public string Title;
			public Vector2 Offset;
			public ColourRGBA BackgroundColour;
			public EffectStyle TextStyle;
			public bool UseAnimation;
			public bool IsCentered;
			public bool ShowBorder;
			public Dimension Bounds;
			public bool AllowSkip;
			public bool IsFullscreen;
			public PanelSize PanelStyle;
			public bool HasFooter;
			public string Footer;
			public float FadeInTime;
			public float FadeOutTime;
			public Dimension ViewArea;
			/// <summary>
			/// Read by BeginLoad and HandleInput to choose between the splash texture and the
			/// picture sets on hybrid devices.
			/// </summary>
			public bool Loaded;
			public bool IsPaused;
			public bool Visible;
			public Dimension TitleBounds;
			public double TitleWidthScale;
			public double TitleHeightScale;
			public bool CustomTitle;
			public bool LocalisedTitle;
			public bool LanguageSelection;
			public bool ShowCountryFlag;
			public bool FlowLayout;
			public bool AutoLayout;
			/// <summary>
			/// StartDisplay overwrites this from PanelStyle.
			/// </summary>
			public bool CCV;
			public bool IsModal;
			public bool UseCompactButtons;
			public bool ShowSideButtons;

			// Names the callers use (read and written through, so CopyMembers copies them too)
			public bool ShowSplash { get => ShowLogo; set => ShowLogo = value; }
			public EffectStyle TitleStyle { get => ShadowStyle; set => ShadowStyle = value; }
			public string TitleTexture { get => Title; set => Title = value; }
			public Vector2 TitleTextOffset { get => Offset; set => Offset = value; }
			public ColourRGBA TitleTextColour { get => BackgroundColour; set => BackgroundColour = value; }
			public bool CCv { get => UseAnimation; set => UseAnimation = value; }
			/// <summary>
			/// These names all read and write UseAnimation. For example, setting IsBusy to true
			/// makes Animate and IsReady read true as well.
			/// </summary>
			public bool PageOpen { get => UseAnimation; set => UseAnimation = value; }
			public bool Animate { get => UseAnimation; set => UseAnimation = value; }
			public bool Animated { get => UseAnimation; set => UseAnimation = value; }
			public bool AnimateWindows { get => UseAnimation; set => UseAnimation = value; }
			public bool UseQuickTransitions { get => UseAnimation; set => UseAnimation = value; }
			public bool OpenEffect { get => UseAnimation; set => UseAnimation = value; }
			public bool IntroDuration { get => UseAnimation; set => UseAnimation = value; }
			public bool Time_ForFadeInOut__Quick { get => UseAnimation; set => UseAnimation = value; }
			public bool IsReady { get => UseAnimation; set => UseAnimation = value; }
			public bool IsBusy { get => UseAnimation; set => UseAnimation = value; }
		}

		//
		// Effect styles
		//

		public enum EffectStyle : int
		{
			None,
			Light,
			Strong,
		}

		//
		// Panel sizes
		//

		public enum PanelSize : int
		{
			Small,
			Medium,
			Large,
			Wide,
			Tall,
		}

		//
		// Built-in content
		//

		public class ContentPaths
		{
			//
			// Public
			//

			public static readonly string SplashTtxPath = DeviceDetector.AssetsFolder + "/Common/Splash/Splash.ttx";
			/// <summary>
			/// Built from DeviceDetector.AssetsFolder when the type initializes, unlike the const
			/// "Content" paths below, which C# copies into callers at compile time.
			/// </summary>
			public static readonly string GgTextTtxPath = DeviceDetector.AssetsFolder + "/Common/Splash/GgText.ttx";
			public static readonly string GrassRingPath = DeviceDetector.AssetsFolder + "/Common/Splash/GrassRing.png";
			public static readonly string GgTextPath = DeviceDetector.AssetsFolder + "/Common/Splash/GgText.png";
			
			public const string MenuBgTtxPath = "Content/Common/MenuBg/MenuBg.ttx";
			public const string MenuBgBaseXnbPath = "Content/Common/MenuBg/MenuBg_Base.xnb";
			public const string MiscPath = "Content/Common/Misc/Misc.png";
			public const string MenuBgXnbPath = "Content/Common/MenuBg/MenuBg.xnb";
			public const string MenuBgEffectPath = "Content/Common/MenuBg/MenuBg_Effect.png";
		}

		//
		// Layout properties
		//

		public struct LayoutMetrics
		{
			// Fields
			public float MenuWidth;
			/// <summary>
			/// Within this class only TopOffset and LabelHeight are read, as button width and
			/// height.
			/// </summary>
			public float ItemHeight;
			public float Gap;
			public float TopOffset;
			public float LabelHeight;
		}
	}
}
