/*
 * Drives a promotional screen inside the window named GameAds/MainWin. LayoutScreen reads the
 * current ad's text, pictures and layout data from a ContactOptions object and sets up buttons it
 * finds by name. The per-frame Update runs the exit countdown, the scrolling description ticker,
 * swipe and arrow-key navigation, and the download-button pulse. Moving to another ad clears the
 * images, asks ContactOptions to switch ads, and calls LayoutScreen again with a non-null argument
 * so the frame is not shown again. Button presses arrive through QueueTransition and are
 * dispatched on the next Update by HandleButton, which compares them with the buttons cached by
 * LayoutScreen.
 */
using System;

using App.Boards;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace Screens
{
	public partial class MainMenuScreen : ScreenBase
	{
		private ContactOptions              appInfo                 = null;
        private LaunchManager               launchManager           = null;
		private bool                        pagingEnabled           = false;
        private CloseCallback               closeCallback           = null;
		/// <summary>
		/// Holds the profile.TotalSeconds value at which the exit countdown began; the exit button
		/// becomes usable three seconds later.
		/// </summary>
		private double                      exitStartTime           = 0;
		private bool                        keepNote                = false;
		private Button                      exitButton              = null;
		private Button                      prevButton              = null;
		private Button                      nextButton              = null;
		private Button                      backButton              = null;
		private Button                      tellAFriendButton       = null;
		private Button                      downloadButton          = null;
		private Button                      picture1Background      = null;
		private Button                      picture1                = null;
		private Button                      picture2Background      = null;
		private Button                      picture2                = null;
		private Button                      centerPicture           = null;
		private Button                      centerPictureBackground = null;
		private Button                      descriptionButton       = null;
		/// <summary>
		/// Set at the end of the first LayoutScreen. Later layouts skip the countdown by moving
		/// exitStartTime back.
		/// </summary>
		private bool                        shownBefore             = false;
		private Engine.ColourRGBA           downloadColour          = new Engine.ColourRGBA (1.0f, 1.0f, 1.0f, 1.0f);
		/// <summary>
		/// Makes sure the download button's base colour is copied only on the first layout that
		/// finds the button.
		/// </summary>
		private bool                        downloadColourSaved     = false;
		private Button                      getAppButton			= null;
		private Highlighter					swipeHighlighter		= null;
		/// <summary>
		/// Holds the button pressed through QueueTransition; it is handled and cleared at the start
		/// of the next Update.
		/// </summary>
		private Button						pendingButton			= null;
		private bool						pulseDownload			= false;
		/// <summary>
		/// Stores the original bounds of the six picture buttons for each layout. The index is the
		/// layout value times six plus the button slot, which leaves room for five layout values.
		/// </summary>
		private Engine.Dimension[]			pictureSizes			= new Engine.Dimension[30];
        private string                      tickerText              = null;
		private float                       tickerWidth             = 0;
		/// <summary>
		/// Horizontal draw position of the ticker text. It moves left each frame and wraps.
		/// </summary>
		private float                       tickerX                 = 640f;
		/// <summary>
		/// A value of -1 means not yet decided, 0 means no swipe hint, and 1 to 5 are the steps of
		/// the hint animation run in Draw.
		/// </summary>
		private sbyte                       swipeHintStage          = -1;
		private float                       swipeHintAlpha          = 0;
        private double                      swipeHintTime           = 0;
		private const float					TickerSpeed				= 250f;
		/// <summary>
		/// Wall-clock time before which arrow keys are ignored, which limits key navigation to one
		/// ad change per second.
		/// </summary>
		private DateTime					nextKeyTime				= DateTime.MinValue;
		private float						pulsePhase				= 0;
        /// <summary>
        /// Created once and reused, so the platform menu's selection callback can read the chosen
        /// index.
        /// </summary>
        private Engine.IntHolder			platformChoice			= null;

		public MainMenuScreen (DisplayProfile _profile, ContactOptions _info, ScreenHost _host, LaunchManager _launcher) : base (_host)
		{
			profile = _profile;
			appInfo = _info;
			launchManager = _launcher;

			swipeHighlighter = new Highlighter (_profile);
		}

		public void SetAppInfo (ContactOptions _info) { appInfo = _info; }

		public override bool OnHostReady (WindowManager _host) => base.OnHostReady (_host) && CreateAdsWindow (_host);

		/// <summary>
		/// Rebuilds the screen for the current ad. A null p means a fresh show and ends by showing
		/// the frame, while StartGame and ContinueGame pass true to lay out again in place.
		/// </summary>
		public override void LayoutScreen (object p = null)
		{
			if (appInfo == null)							{ Log2.LogNoteR (); return; }
			appInfo.Refresh ();

			// On hybrid phone or tablet builds, the Platform button names the target platform. The
			// checks run in this order, so the first matching flag wins.
			if (DeviceDetector.IsHybridPhoneOrTablet ())
			{
				Button _pt = window.FindButton ("GameAds", "MainWin", "Platform", true);
				if (_pt != null)
				{
					if (appInfo.IsIPhone ())				_pt.SetCaption ("for iPhones");
					else if (appInfo.IsIPad ())				_pt.SetCaption ("for the iPad");
					else if (appInfo.IsAndroid ())			_pt.SetCaption ("for Android");
					else if (appInfo.IsXbox ())				_pt.SetCaption ("for the Xbox");
					else if (appInfo.IsMultiPlatform ())	_pt.SetCaption ("at TelriLia.example & in App Stores");
					else									_pt.SetCaption ("for Macs & PCs from TelriLia.example");
					_pt.SetTextColour (new Engine.ColourRGBA (Engine.Colour.GreenC1, 1.0f));
				}
			}

			ContactOptions.AdText		_gd			= appInfo.GetAdText ();
            ContactOptions.AdDisplay    _gds        = appInfo.GetAdDisplay ();
			ContactOptions.AdLayout		_gl			= appInfo.GetAdLayout ();
			// If any of the three ad data blocks is missing, the window is closed instead of being
			// laid out half-filled.
			if ((_gd == null) || (_gds == null) || (_gl == null)) { window.CloseWindow (); return; }

			Button				_title		= window.FindButton ("GameAds", "MainWin", "Title", true);
			_title?.GetFrame ()?.ResetLayout ();
			if (_title != null)
			{
				// On hybrid phone or tablet builds that are not in active phone layout, or that
				// use tablet layout, the plain title becomes the caption. Otherwise it becomes the
				// label, with the platform added in parentheses when one matches.
				if (DeviceDetector.IsHybridPhoneOrTablet () && (!DeviceDetector.IsHybridPhoneActive () || profile.IsTabletLayout ()))
					_title.SetCaption (_gd.Title);
				else
				{
					if (appInfo.IsIPhone ())				_title.SetLabel (_gd.Title + "  (iPhone)");
					else if (appInfo.IsIPad ())				_title.SetLabel (_gd.Title + "  (iPad)");
					else if (appInfo.IsAndroid ())			_title.SetLabel (_gd.Title + "  (Android)");
					else if (appInfo.IsXbox ())				_title.SetLabel (_gd.Title + "  (Xbox)");
					else									_title.SetLabel (_gd.Title);
				}

				// When the frame has its own title, it copies the title button's caption.
				if (DeviceDetector.IsHybridPhoneActive () && profile.HasFrameTitle ())
				{
					Window _fr = _title.GetFrame ();
					if (_fr != null)						_fr.SetCaption (_title.GetCaption ());
				}
			}

			if (DeviceDetector.IsHybridPhoneOrTablet () && DeviceDetector.IsHybridPhoneActive ())
			{
                if ((descriptionButton = window.FindButton ("GameAds", "MainWin", "Desc", true)) != null)
                {
                    // Starting from null works because concatenating onto a null string yields
                    // just the appended text. Line2 and Line3 each get four leading spaces if they
                    // start with an uppercase A–Z letter, otherwise one, and a missing line adds
                    // eight spaces. For example, "Fun" and Line2 "Play now" give "Fun    Play now"
                    // followed by eight spaces.
                    tickerText = null;
                    if (StringUtil.HasText (_gd.Description))   tickerText += _gd.Description;
                    if (StringUtil.HasText (_gd.Line2))         { tickerText += ((_gd.Line2 [0] >= 'A') && (_gd.Line2 [0] <= 'Z')) ? "    " : " "; tickerText += _gd.Line2; }
                    else                                        tickerText += "        ";
                    if (StringUtil.HasText (_gd.Line3))         { tickerText += ((_gd.Line3 [0] >= 'A') && (_gd.Line3 [0] <= 'Z')) ? "    " : " "; tickerText += _gd.Line3; }
                    else                                        tickerText += "        ";

                    // Setting the width to 0 makes DrawDescription measure the new text on its
                    // next draw, and the ticker starts again at x 640.
                    tickerX = 640f;
                    tickerWidth = 0;

					// The caption is emptied so that only the custom ticker drawing appears in
					// this button.
					descriptionButton.SetCaption ("");
					descriptionButton.SetDrawHandler (new Button.DrawHandler (DrawDescription), 0, null);
                }
			}
			else if ((heading != null) && heading.IsVisible ())
			{
				// Outside active phone layout, the description and any extra lines go into the
				// heading as wrapped text separated by newlines.
				string			_s			= _gd.Description;
				if (StringUtil.HasText (_gd.Line2))		_s += "\n" + _gd.Line2;
				if (StringUtil.HasText (_gd.Line3))		_s += "\n" + _gd.Line3;
				heading.SetCaption ("");
				heading.SetLabel (_s);
				heading.SetWrap (true);
			}
			SetupPictures ();

            picture1Background = window.FindButton ("GameAds", "MainWin", "Pic1Bg", false);
            picture1 = window.FindButton ("GameAds", "MainWin", "Pic1", false);
            picture2Background = window.FindButton ("GameAds", "MainWin", "Pic2Bg", false);
            picture2 = window.FindButton ("GameAds", "MainWin", "Pic2", false);
            centerPictureBackground = window.FindButton ("GameAds", "MainWin", "PicCenBg", false);
            centerPicture = window.FindButton ("GameAds", "MainWin", "PicCen", false);
            // The side pictures start shown and the centre picture hidden. All textures are
            // cleared, so a previous ad's images never remain when the new ones are not loaded.
            if (picture1Background != null)				picture1Background.Show ();
			if (picture1 != null)						picture1.Show ();
			if (picture2Background != null)				picture2Background.Show ();
			if (picture2 != null)						picture2.Show ();
			if (centerPicture != null)					centerPicture.Hide ();
			if (centerPictureBackground != null)		centerPictureBackground.Hide ();
			if (picture1 != null)						picture1.ClearTexture ();
			if (picture2 != null)						picture2.ClearTexture ();
			if (centerPicture != null)					centerPicture.ClearTexture ();

			// Load images
			Texture			_af1			= appInfo.GetPicture1 ();
			// A texture is attached only once it has loaded; otherwise the button stays cleared.
			if ((_af1 != null)	&& _af1.IsLoaded () && (picture1 != null))
			{
				picture1.SetTextureObject (_af1);
			}
			Texture			_af2			= appInfo.GetPicture2 ();
			if ((_af2 != null) && _af2.IsLoaded () && (picture2 != null))
			{
				picture2.SetTextureObject (_af2);
			}

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Iterate
			if (pagingEnabled)
			{
				prevButton = window.FindButton ("GameAds", "MainWin", "Prev", true);
				nextButton = window.FindButton ("GameAds", "MainWin", "Next", true);

				backButton = window.FindButton ("GameAds", "MainWin", "Back", false);
				// If the layout has no Back button, the frame's own back button is used, and
				// HandleButton treats it as Back.
				if (backButton == null)
				{
					Window			_fr			= window.FindWindow ("GameAds", "MainWin", true);
					if (_fr != null)				backButton = _fr.GetBackButton ();
					if (backButton == null)			Log2.LogStep ("No back button");
				}

				if (DeviceDetector.IsHybridPhoneOrTablet ())
				{
					// Where the title was set as the caption, GetApp is a layout button. On an
					// active phone layout, the frame's action button takes that role.
					if (!DeviceDetector.IsHybridPhoneActive () || profile.IsTabletLayout ())		getAppButton = window.FindButton ("GameAds", "MainWin", "GetApp", true);
					else
					{
						Window _fr = window.FindWindow ("GameAds", "MainWin", true);
						getAppButton = null;		if (_fr != null)		getAppButton = _fr.GetActionButton ();
					}
				}

				if (backButton != null)
				{
					backButton.SetAsCancel ();
				}
			}
			else if (DeviceDetector.IsHybridDesktopOrOff ())
			{
				exitButton = window.FindButton ("GameAds", "MainWin", "Exit", true);
				// On the first show, the exit button is disabled and Update's three-second
				// countdown starts now. Later shows move the start back by three seconds, so
				// Update enables the button at once.
				if (!shownBefore)
				{
					exitStartTime = profile.TotalSeconds;
					if (exitButton != null) exitButton.Deactivate ();
				} else exitStartTime = profile.TotalSeconds - 3;
			}

            //////////////////////////////////////////////////////////////////////////////////////////////////
            // Store buttons
            pulseDownload = false;
            // Store buttons exist only on desktop builds. pulseDownload was reset just before, so
            // only an ad that qualifies will pulse.
            if (DeviceDetector.IsHybridDesktopOrOff ())
            {
                tellAFriendButton = window.FindButton ("GameAds", "MainWin", "TellAFriend", false);

                downloadButton = window.FindButton ("GameAds", "MainWin", "Download", false);
				// The HomePage button is the fallback when the layout has no Download button.
				if (downloadButton == null) downloadButton = window.FindButton ("GameAds", "MainWin", "HomePage", true);
                if (downloadButton != null)
                {
					if (!downloadColourSaved)						{ downloadColour.CopyFrom (downloadButton.BaseColour); downloadColourSaved = true; }
					// With a download URL, a button whose caption is not already "Download"
					// (ignoring case) is relabelled and set to pulse, while a null caption leaves
					// it untouched. Without a URL, the label names the store for the platform.
					if (StringUtil.HasText (appInfo.GetDownloadUrl ()))
					{
						if (downloadButton.GetCaption () != null)
						{
							if (!StringUtil.EqualsIgnoreCase (downloadButton.GetCaption (), "Download"))		{ downloadButton.SetLabel (Localization.Get ("GameAds_Download", "Instant Download", false)); pulseDownload = true; }
						}
					}
					else if (appInfo.IsAppStore ())					downloadButton.SetLabel (Localization.Get ("GameAds_AppStore", "App Store", false));
					else if (appInfo.IsAndroid ())					downloadButton.SetLabel (Localization.Get ("GameAds_PlayStore", "Play Store", false));
					else if (appInfo.IsXbox ())						downloadButton.SetLabel (Localization.Get ("GameAds_XboxStore", "Xbox Store", false));
					else if (appInfo.IsMultiPlatform ())			downloadButton.SetLabel (Localization.Get ("GameAds_GetApp", "Get App!", false));
					else											downloadButton.SetLabel (Localization.Get ("Startup_HomePage", "Home Page", false));
                }
                // Alpha is reset to full so a pulse from the previous ad does not linger.
                if (downloadButton != null)							downloadButton.SetAlpha (1.0f);
			}

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Center pic
			if (DeviceDetector.IsHybridDesktopOrOff () && StringUtil.IsTrue (_gds.CenterPicture))
			{
				// Centre-picture mode hides both side pictures and shows picture 1 in the centre.
				if (centerPicture == null)				Log2.LogStep ("No center pic button");
				if (picture1Background != null)			picture1Background.Hide ();
				if (picture1 != null)					picture1.Hide ();
				if (picture2Background != null)			picture2Background.Hide ();
				if (picture2 != null)					picture2.Hide ();
				if (centerPicture != null)				centerPicture.Show ();
				if (centerPictureBackground != null)	centerPictureBackground.Show ();

				// Load img
				if ((_af1 != null)		&& _af1.IsLoaded () && (centerPicture != null))
				{
					centerPicture.SetTextureObject (_af1);
				}
			}

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Settings
			shownBefore = true;
			// shownBefore is set only after the exit-button branch above has read its old value.
			// The NoteText button is hidden unless SetNoteHidden set keepNote.
			if (DeviceDetector.IsHybridDesktopOrOff () && !keepNote)
			{
				Button			_t			= window.FindButton ("GameAds", "MainWin", "NoteText", false);
				if (_t != null)					_t.Hide ();
			}

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Determine whether any multi-ad images
			if (swipeHintStage == -1)
			{
				// The hint decision is made only in the -1 state, so a hint that has finished
				// (stage 0) is not shown again on later layouts.
				if (appInfo.GetAdCount () > 1)		swipeHintStage = 1;
				else								swipeHintStage = 0;
			}

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Style zoom (iOS)
			if (DeviceDetector.IsHybridPhoneOrTablet ())
			{
				if ((picture1 != null) && (appInfo.GetAdCount () > 1))
				{
					Engine.Dimension		_dm			= picture1.GetScreenBounds ();
					// On tablet layouts, the swipe area covers the full 640-unit width instead of
					// the picture's own bounds.
					if (DeviceDetector.IsHybridTabletActive () || profile.IsTabletLayout ())
					{
						_dm.X						= 0;
						_dm.W						= 640;
					}
					// The highlighter starts only when there is more than one ad. Otherwise any
					// running highlighter is stopped, so swipes do nothing.
					swipeHighlighter.Start (
						_dm,
						true,
						true,
						0f,
						-320,
						320,
						1,
						0,
						true,
						false,
						0,
						0,
						0,
						0,
						0,
						false,
						1);
				} else swipeHighlighter.Stop ();
			}
            
            //////////////////////////////////////////////////////////////////////////////////////////////////
            // Determine sizes
            Button []					_ab			= new Button [] { picture1Background, picture1, picture2Background, picture2, centerPictureBackground, centerPicture };
            // The layout value selects the block of six slots in pictureSizes.
            DisplayProfile.Layout		_bvl		= profile.GetLayout (DisplayProfile.Layout.Unset);
            for (int i = 0; i < 6; i ++)
            {
                // A zero width marks a slot not yet recorded. Each visible button's bounds are
                // captured once per layout, so later scaling always starts from that original size
                // instead of compounding.
                if ((pictureSizes [(int) _bvl * 6 + i].W == 0) && (_ab [i] != null) && _ab [i].IsVisible ())
                {
                    pictureSizes [(int) _bvl * 6 + i] = _ab [i].GetBounds ();
                }
            }

            //////////////////////////////////////////////////////////////////////////////////////////////////
            // Position/size pics for current screen size
            float				_fx			= 1;
			float				_fy			= 1;
            // A scale factor applies only when it is positive and not 1.
            if ((_gds.ScaleX != 1) && (_gds.ScaleX > 0))				_fx *= _gds.ScaleX;
			if ((_gds.ScaleY != 1) && (_gds.ScaleY > 0))				_fy *= _gds.ScaleY;

            for (int i = 0; i < 6; i ++)
            {
                if ((_ab [i] != null) && _ab [i].IsVisible ())
                {
                    Engine.Dimension _dm = _ab [i].GetBounds ();
					// Each button is resized from its recorded size and kept centred on its
					// current midpoint. For example, bounds with X 100 and W 200 scaled by 1.5
					// give W 300 around midpoint 200, so X becomes 50.
					float			_fMidX		= _dm.X + _dm.W / 2;
					float			_fMidY		= _dm.Y + _dm.H / 2;
                    _dm.W = pictureSizes [(int) _bvl * 6 + i].W * _fx;
                    _dm.H = pictureSizes [(int) _bvl * 6 + i].H * _fy;
					_dm.X		= _fMidX - _dm.W / 2;
					_dm.Y		= _fMidY - _dm.H / 2;
                    _ab [i].SetBounds (_dm);
                }
            }
            // A background is hidden only when its picture is showing.
            if (_gl.HideBackgrounds)
            {
                if (picture1Background != null && picture1 != null && picture1.IsVisible ())					picture1Background.Hide ();
                if (picture2Background != null && picture2 != null && picture2.IsVisible ())					picture2Background.Hide ();
                if (centerPictureBackground != null && centerPicture != null && centerPicture.IsVisible ())	centerPictureBackground.Hide ();
            }

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Hide nav as nec
			if (appInfo.GetAdCount () <= 1)
			{
				// With a single ad, the navigation buttons are hidden. On desktop, the download
				// and tell-a-friend buttons are aligned only when both are visible.
				if (prevButton != null)					prevButton.Hide ();
				if (nextButton != null)					nextButton.Hide ();
                if (DeviceDetector.IsHybridDesktopOrOff ())
                {
					if ((downloadButton?.IsVisible ()) ?? false)
                        if ((tellAFriendButton?.IsVisible ()) ?? false)       frame.AlignButtons (new Button [] { downloadButton, tellAFriendButton }, true, false);
                }
			}

			if (profile.Screen.IsCompact ())				frame.ShrinkToFit ();

			// If launchManager or its State is null, the frame shows without animation.
			if (p == null)									frame.Show (((launchManager?.State?.Animate) ?? false), 0.1, false, 1.0f, false);
        }

		public override void Update ()
		{
            // A queued press is handled on its own and ends this frame's update.
            if (pendingButton != null)
            {
                Button       _t      = pendingButton;
                pendingButton = null;
                HandleButton (_t);
                return;
            }

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Support for Multi-ad images
			if (DateTime.Now >= nextKeyTime)
			{
				// Left shows the previous ad and Right the next. Each press blocks keys for one
				// second of wall-clock time, not profile time.
				if (profile.IsKeyDown (KeyCode.Left))			{ nextKeyTime = DateTime.Now.AddSeconds (1); StartGame (); return; }
				else if (profile.IsKeyDown (KeyCode.Right))		{ nextKeyTime = DateTime.Now.AddSeconds (1); ContinueGame (); return; }
			}

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Exit-button countdown
			if (!pagingEnabled)
            {
                if (exitButton != null)
                {
                    if (profile.TotalSeconds - exitStartTime >= 3)
                    {
						// This runs only once, since the activated button then reports IsEnabled.
						if (!exitButton.IsEnabled ()) { if (Localization.Has ("Common_ButtonExit")) exitButton.SetTextKey ("Common_ButtonExit"); else exitButton.SetCaption ("Exit"); exitButton.Activate (); }
                    }
                    else
                    {
                    // The count uses integer truncation: 0.4 s elapsed shows (3), 1.2 s shows (2),
                    // and 2.9 s shows (1).
                    int			_i			= (int) (profile.TotalSeconds - exitStartTime);
                    if (Localization.Has ("Common_ButtonExit"))	exitButton.SetLabel (Localization.GetText ("Common_ButtonExit")?.Value + " (" + (3 - _i).ToString () + ")");
					else										exitButton.SetLabel ("Exit (" + (3 - _i).ToString () + ")");
                    }
                }
            }

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// iOS
			if (DeviceDetector.IsHybridPhoneOrTablet () && DeviceDetector.IsHybridPhoneActive ())
			{
				//////////////////////////////////////////////////////////////////////////////////////////////
				// Advance ticker
				if ((descriptionButton != null) && (tickerWidth > 0))
				{
					// The ticker moves only after DrawDescription has measured a positive width.
					// It scrolls 250 units per second on tablet layout and 187.5 otherwise.
					if (profile.IsTabletLayout ())				tickerX -= TickerSpeed * profile.DeltaSeconds;
					else										tickerX -= 187.5f * profile.DeltaSeconds;
					// Once the text has scrolled fully past the left edge, it starts again at x
					// 960.
					if (tickerX < -tickerWidth)					tickerX = 960;
				}
			}

			//////////////////////////////////////////////////////////////////////////////////////////////
			// Apply multi-page
			if (DeviceDetector.IsHybridPhoneOrTablet () && swipeHighlighter.IsRunning ())
			{
				// An angle past ±0.05 stops the highlighter and moves to the previous ad if
				// negative or the next ad if positive.
				swipeHighlighter.Step ();
				float			_fAngle		= swipeHighlighter.GetAngle ();

				if (_fAngle < -0.05f)						{ swipeHighlighter.Stop (); StartGame (); return; }
				else if (_fAngle > 0.05f)					{ swipeHighlighter.Stop (); ContinueGame (); return; }
			}

			if ((downloadButton != null) && downloadButton.IsVisible () && pulseDownload)
			{
				// The pulse value is scaled by 0.3 and offset by 0.7, so values from 0 to 1 give
				// alpha between 0.7 and 1.0, stepping at four times frame time.
				float				_fAlpha			= TimeUtil.Pulse (ref pulsePhase, profile.DeltaSeconds * 4.0f) * 0.3f + 0.7f;
				downloadButton.SetAlpha (_fAlpha);
			}
		}

		/// <summary>
		/// Presses are not handled here but stored for the next Update; a null button is refused.
		/// </summary>
		public override bool QueueTransition (Button _t, Button.ButtonSnapshot _snap)
		{
			if (_t == null)								return (false);

            pendingButton = _t;
			return (true);
		}

        /// <summary>
        /// Matches by reference against the buttons cached by LayoutScreen, in this order, and
        /// returns false for anything else. Exit calls OpenHelp, which goes to
        /// MacSystemServices.ExitWithCallback.
        /// </summary>
        public bool HandleButton (Button _t)
		{
			if (appInfo == null)						{ Log2.LogNoteR (); return (false); }
			if (_t == prevButton)						{ StartGame (); return (true); }
			if (_t == nextButton)						{ ContinueGame (); return (true); }
            if (_t == backButton)                       { Close (); return (true); }
            if (_t == getAppButton)                     { ShowGetAppHelp (); return (true); }
            if (_t == exitButton)						{ OpenHelp (); return (true); }
			if (_t == tellAFriendButton)				{ appInfo.TellAFriend (window); return (true); }
			// The back button of the prev button's frame also closes the screen.
			if ((prevButton != null) && (prevButton.GetFrame () != null) && (_t != null) && (_t == prevButton.GetFrame ().GetBackButton ()))
															{ Close (); return (true); }
			if (_t == downloadButton)
			{
				// A download URL takes precedence over any store choice.
				if (StringUtil.HasText (appInfo.GetDownloadUrl ()))		{ appInfo.StartDownload (); return (true); }

				if (appInfo.IsAppStore ())				{ ShowStoreHint (window); return (true); }
				else if (appInfo.IsAndroid ())			{ ShowStoreHint (window); return (true); }
				else if (appInfo.IsXbox ())				{ ShowStoreHint (window); return (true); }
				else if (appInfo.IsMultiPlatform ())	{ ShowPlatformMenu (window); return (true); }
				else									{ appInfo.OpenHomePage (); return (true); }
			}

			return (false);
		}

		/// <summary>
		/// The swipe hint is drawn only on hybrid phone or tablet builds, and only on the PostDraw
		/// event.
		/// </summary>
		public override void Draw (InputEvent ev)
		{
			if (!DeviceDetector.IsHybridPhoneOrTablet ())	return;
			if (ev != InputEvent.PostDraw)					return;

			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Support for Multi-ad images (iOS)
			if (swipeHintStage > 0)
			{
				TextRenderer	_sf			= window.Fonts.Get ("Main", true);
				// Without the font, the stage returns to -1, so the next LayoutScreen decides
				// again.
				if (_sf == null)				{ swipeHintStage = -1; return; }
				// Stage 2 waits 0.5 s, stage 3 fades in at 2 per second with a one-second limit,
				// stage 4 holds 1.5 s, and stage 5 fades out, ending at stage 0.
				switch (swipeHintStage)
				{
				case 1						: swipeHintTime = profile.TotalSeconds + 0.5; swipeHintAlpha = 0; ++swipeHintStage; break;
				case 2						: if (profile.TotalSeconds >= swipeHintTime) { swipeHintTime = profile.TotalSeconds + 1; ++swipeHintStage; } break;
				case 3						: swipeHintAlpha += 2.0f * profile.DeltaSeconds; if ((swipeHintAlpha >= 1f) || (profile.TotalSeconds > swipeHintTime)) { swipeHintAlpha = 1; swipeHintTime = profile.TotalSeconds + 1.5; ++swipeHintStage; } break;
				case 4						: if (profile.TotalSeconds >= swipeHintTime) { ++swipeHintStage; } break;
				case 5						: swipeHintAlpha -= 2.0f * profile.DeltaSeconds; if (swipeHintAlpha <= 0) { swipeHintAlpha = 0; swipeHintStage = 0; } break;
				}

				// The batch and the font's draw mode are each ended below only if this call began
				// them.
				bool			_bTO		= profile.Graphics.BeginBatch (true);
				bool			_bTEx;
				_sf.EnsureDrawModeHost ((sbyte) 1, out _bTEx, true);
				Microsoft.Xna.Framework.Vector2	[] _vb		=
													new Microsoft.Xna.Framework.Vector2 []
													{
														new Microsoft.Xna.Framework.Vector2 (1, 1),				// Unset
														new Microsoft.Xna.Framework.Vector2 (6, 4),
														new Microsoft.Xna.Framework.Vector2 (5, 5),
														new Microsoft.Xna.Framework.Vector2 (3, 1.5f),
														new Microsoft.Xna.Framework.Vector2 (2, 2),
													};
				// Text scale is looked up by layout value, with one entry per value starting from
				// Unset.
				_sf.SetScaleVector (_vb [(int) profile.GetLayout (DisplayProfile.Layout.Unset)]);
				_sf.SetColourComponents (0, 0, 0, swipeHintAlpha);
				LocalizedText _f = new LocalizedText ("<-- SWIPE -->");
				// A black copy offset by 3 units is drawn first, as a shadow under the white text.
				_sf.DrawTextCentred (profile.Screen.GetCentre ().X + 3, profile.Screen.GetCentre ().Y + 3, _f, false);
				_sf.SetColourComponents (1, 1, 1, swipeHintAlpha);
				_sf.DrawTextCentred (profile.Screen.GetCentre ().X, profile.Screen.GetCentre ().Y, _f, false);
				if (_bTEx)						_sf.TryEndDrawing ();
				if (_bTO)						profile.Graphics.EndBatch ();
			}
		}

		/// <summary>
		/// Must be called before LayoutScreen, which reads pagingEnabled to choose between
		/// navigation and the exit countdown.
		/// </summary>
		public void EnablePaging ()
		{
			pagingEnabled = true;
		}

		public void SetClosedCallback (CloseCallback _s)
		{
			closeCallback = _s;
		}

		/// <summary>
		/// Null leaves keepNote unchanged; true stops LayoutScreen from hiding the NoteText button.
		/// </summary>
		public void SetNoteHidden (bool? _bA)
		{
			if (_bA.HasValue)				keepNote = _bA.Value;
		}

		/// <summary>
		/// Returns true when there is no appInfo, otherwise the result of LoadPictures.
		/// </summary>
		public bool SetupPictures ()
		{
			ClearImages ();
			return ((appInfo == null) || appInfo.LoadPictures (true));
		}
		
		public void ClearImages ()
		{
            Button _t;
            if ((_t = window.FindButton ("GameAds", "MainWin", "Pic1", true)) != null)		_t.SetTextureObject ((Texture) null);
			// Pic2 is cleared only outside hybrid phone and tablet builds.
			if (!DeviceDetector.IsHybridPhoneOrTablet ()) if ((_t = window.FindButton ("GameAds", "MainWin", "Pic2", true)) != null)	_t.SetTextureObject ((Texture) null);
			if (appInfo != null)			appInfo.ReleasePictures ();
		}

		public void DrawDescription (Button _t, in Engine.Dimension _dmArea, Renderer.State _state, Engine.ColourRGBA? _colBg, int _iOffsetIndex, object _vr)
		{
			//////////////////////////////////////////////////////////////////////////////////////////////////
			// Draw dynamic message text
			if (DeviceDetector.IsHybridPhoneOrTablet () && DeviceDetector.IsHybridPhoneActive ())
			{
				if (_t == null)							return;

				TextRenderer		_mfd			= _t.GetTextRenderer ();
				if (_mfd == null)						return;

				// Width is measured once after each layout resets it to 0. A non-positive result
				// means nothing is drawn and the ticker does not advance.
				if (tickerWidth == 0)					tickerWidth = _mfd.MeasureTextWidth (tickerText, true, true);
				if (tickerWidth <= 0)					return;

				// The text is drawn at tickerX and centred vertically in the button area.
				_mfd.DrawTextAligned (tickerX, _dmArea.Y + _dmArea.H / 2, TextRenderer.HorizontalAlign.None, TextRenderer.VerticalAlign.Middle, new LocalizedText (tickerText), true);
			}
		}

		public void OpenHelp () { MacSystemServices.ExitWithCallback (profile, 0, null); }
		/// <summary>
		/// StartGame shows the previous ad and ContinueGame the next; each clears images first and
		/// lays the screen out again in place.
		/// </summary>
		public void StartGame () { if (appInfo == null)			{ Log2.LogNoteR (); return; } ClearImages (); appInfo.ShowPrevious (); LayoutScreen (true); }
		public void ContinueGame () { if (appInfo == null)		{ Log2.LogNoteR (); return; } ClearImages (); appInfo.ShowNext (); LayoutScreen (true); }

		/// <summary>
		/// The flags are combined with the non-short-circuit | so a caller can force the iPhone,
		/// iPad or Android message whatever appInfo says. Platforms that match nothing only log.
		/// </summary>
		private void ShowStoreHint (WindowManager _box, bool bIos = false, bool bIPad = false, bool bAndroid = false)
		{
			if ((appInfo == null) || (_box == null) || !_box.IsOpen ())		{ Log2.LogNoteR (); return; }
			if (appInfo.IsIPhone () | bIos)
			{
				_box.ShowMessage ("Search the App Store on your iPhone for \"TelriLia\" to find the app.");
			}
			else if (appInfo.IsIPad () | bIPad)
			{
				_box.ShowMessage ("Search the App Store on your iPad for \"TelriLia\" to find the app.");
			}
			else if (appInfo.IsAndroid () | bAndroid)
			{
				_box.ShowMessage ("Search Google Play on your Android phone\nor tablet for \"TelriLia\" to find the app.");
			}
			else if (appInfo.IsXbox ())
			{
				_box.ShowMessage ("Search the Xbox Store for \"TelriLia\" to find the app.");
			}
			else Log2.LogNoteM ();
		}

		private void ShowPlatformMenu (WindowManager _box)
		{
			if ((appInfo == null) || (_box == null) || !_box.IsOpen ())		{ Log2.LogNoteR (); return; }
			// When Linux is supported, it is inserted at index 2, which shifts iPhone, iPad and
			// Android up by one.
			sbyte				_sUseLinux		= appInfo.Supports (ContactOptions.Platform.Linux) ? (sbyte) 1 : (sbyte) 0;
			float				_fMinAdWidth	= _box.GetStyle ().ButtonHeight;
			if (DeviceDetector.IsHybridDesktopOrOff ())		_fMinAdWidth *= 1.5f;

			// The minimum height allows one button height per option plus 20. For example, a
			// height of 40 on desktop becomes 60, giving 60 × 6 + 20 = 380 with Linux.
			float				_flMinHeight	= _fMinAdWidth * (5 + _sUseLinux) + 20;

			if (platformChoice == null)						platformChoice = new Engine.IntHolder ();

			_box.ShowChoice (null,
                    null,
                    5 + _sUseLinux,
                    5 + _sUseLinux,
                    DeviceDetector.IsHybridDesktopOrOff () ? 200 : 300,
                    _flMinHeight,
					(x, t) =>
						{
							// With Linux, indices 0–5 are Mac, Windows, Linux, iPhone, iPad and
							// Android; without it, iPhone starts at 2.
							if (x == 0)								return ("Mac OS X");
							if (x == 1)								return ("Windows");
							if ((_sUseLinux == 1) && (x == 2))		return ("Linux");
							if (x == 2 + _sUseLinux)				return ("iPhone");
							if (x == 3 + _sUseLinux)				return ("iPad");
							if (x == 4 + _sUseLinux)				return ("Android");
							return (null);
						},
					false,
					false,
					platformChoice, 
					(i) =>
					{
						_box.CloseDialog ();
						// Desktop choices open the home page on desktop builds and show a message
						// elsewhere. iPhone and iPad force their store hints, and every other
						// index falls through to the Android hint.
						if ((platformChoice.GetValue () == 0) || (platformChoice.GetValue () == 1) || ((_sUseLinux == 1) && (platformChoice.GetValue () == 2)))
						{
							if (DeviceDetector.IsHybridDesktopOrOff ())	appInfo.OpenHomePage ();
							else										_box.ShowMessage ("Go online to  TelriLia.example  on your computer to download the app.");
						}
						else if (platformChoice.GetValue () == 2 + _sUseLinux)
						{
							ShowStoreHint (_box, true, false, false);
						}
						else if (platformChoice.GetValue () == 3 + _sUseLinux)
						{
							ShowStoreHint (_box, false, true, false);
						}
						else								ShowStoreHint (_box, false, false, true);
					},
					null,
					null);
		}

		/// <summary>
		/// Picks the store message by platform; multi-platform apps get the platform menu instead.
		/// </summary>
		public void ShowGetAppHelp ()
		{
			if (appInfo == null)						{ Log2.LogNoteR (); return; }
			if (appInfo.IsIPhone ())					{ window.ShowMessage ("Search for \"telrilia\" " +
                                                               "(one word) in the App Store on your " +
                                                               "iPhone to get the app."); return; }
			else if (appInfo.IsIPad ())					{ window.ShowMessage ("Search for \"telrilia\" " +
                                                               "(one word) in the App Store on your " +
                                                               "iPad to get the app."); return; }
			else if (appInfo.IsAndroid ())				{ window.ShowMessage ("Search for \"telrilia\" " +
                                                               "(one word) in the Play Store on your " +
                                                               "phone or tablet to get the app."); return; }
			else if (appInfo.IsXbox ())					{ window.ShowMessage ("Search for \"telrilia\" " +
                                                               "(one word) in the Xbox Store to get the app."); return; }
			else if (appInfo.IsMultiPlatform ())		{ ShowPlatformMenu (window); return; }
			else window.ShowMessage ("Go online to " +
                       " TelriLia.example " +
                       " on your computer to download the app.");
		}

		public bool HandleInput (InputEvents.InputEvent _gmTS)
		{
			// Input is claimed only while the highlighter runs; otherwise false lets other
			// handlers take it.
			if (swipeHighlighter.IsRunning ())
			{
                // Swipe input goes to the highlighter only while the screens are open and no
                // dialog is over them.
                if ((window != null) && window.IsOpen () && window.IsTopmost ())	return (swipeHighlighter.HandleInput (_gmTS));
			}
			return (false);
		}

        /// <summary>
        /// Cached buttons are dropped so later HandleButton calls match nothing stale, and the
        /// callback is cleared after its single call.
        /// </summary>
        public void Close ()
        {
            exitButton = null;
            prevButton = null;
            nextButton = null;
            backButton = null;
            downloadButton = null;
            picture1Background = null;
            picture1 = null;
            picture2Background = null;
            picture2 = null;
            centerPicture = null;
            centerPictureBackground = null;
            descriptionButton = null;
            getAppButton = null;

            window.CloseWindow ();

            if (closeCallback != null) { closeCallback (); closeCallback = null; }
		}
    }
}
