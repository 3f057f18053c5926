/*
 * Shows the trophies of a UserCabinet as a paged thumbnail grid inside a frame built from one
 * texture, with previous, next, sort and back buttons. OnEnter takes the cabinet, copies and sorts
 * its trophies, builds the texture regions and the panel layout, computes the page count and loads
 * the textures; OnShow repeats the layout once the buttons exist. Drawing runs in OnEvent, which
 * rebuilds the layout whenever the window size changes. Sorting and paging change mSortDate and
 * mSortedID, which OnEvent reads to pick the slice it draws. OnState drops the buttons and the
 * sorted copy and unloads the textures.
 */
using Color = Engine.ColourRGBA;

using App.Cameras;
using App.Core;
using App.Widgets;
using Game;
using Utilities;

namespace App.Menus
{
	public class CabinetScreen : ScreenBase
	{
		readonly ReplayViewer mGame;
		readonly ScreenHost mObjMgr;
		readonly DisplayProfile mDisplay;

		Button mPrevButton;
		Button mNextButton;
		Button mSortButton;
		Button mBackButton;

		Texture mGraphicsInGame;
		TrophyRenderer mTrophyRenderer;
		UserCabinet mSheetsContainer;

		/// <summary>
		/// Fade value that OnEnter resets to 0 and OnHide raises toward 1; it scales every piece
		/// drawn.
		/// </summary>
		float mDialog0Alpha;
		/// <summary>
		/// Extra factor for the highlight frame only, kept between 0.4 and 1.0.
		/// </summary>
		float mDialogAlpha;

		TimeUtil.GlowEffect mTweener;

		TextureCoordinateSet mDecorRendersData;
		LayoutRects mDecorRenders;
		GridLayout mGrid;
		System.Nullable<Engine.Size> mLastWindowSize;
		/// <summary>
		/// Page count, at least 1; mSortedID is the 0-based current page, kept within 0 to
		/// mSortedPages - 1.
		/// </summary>
		int mSortedPages;
		int mSortedID;
		/// <summary>
		/// Sort mode from 0 to 3, read by Comparison.
		/// </summary>
		sbyte mSortDate;
		/// <summary>
		/// Lets OnEnter force date-ascending order once; later entries keep the mode the user
		/// picked.
		/// </summary>
		bool mSortDateAssigned;
		/// <summary>
		/// Sorted copy of the cabinet's trophies; the cabinet's own array keeps its order.
		/// </summary>
		UserCabinet.Trophy[] mSortedSheet;

		public CabinetScreen(ReplayViewer g, ScreenHost objMgr, ScreenId ap) : base(objMgr, ap)
		{
			mGame = g;
			mObjMgr = objMgr;
			mDisplay = mObjMgr.GetWindow().Profile;
			Log2.LogCondition(mDisplay != null, "");

			mTrophyRenderer = new TrophyRenderer(mDisplay);
		}

		public override ScreenBase.SetupData GetSetup() => new ScreenBase.SetupData {
			AnimateOpen = false,
			PosX = 3,
			PosY = 3,
			ButtonText = "MWIN_TEXBUT_NONE",
		};

		/// <summary>
		/// Builds a 3 by 3 grid: outer rows fit their content, the middle row and column take the
		/// remaining space, and both outer columns get the fixed width from the layout options. The
		/// four buttons go in the corner cells.
		/// </summary>
		public override bool Attach(ButtonGrid grid)
		{
			ButtonGrid.CellOptions d = LaunchManager.CreateLayoutOptions(mDisplay);

			grid.SetLargePadding();
			grid.SetSmallCellPadding();
			grid.FitRowAdaptive(0, 0f);
			grid.SetRowStars(1, 1f);
			grid.FitRowAdaptive(2, 0f);
			grid.SetColumnPixels(0, d.FixedWidth.Value);
			grid.SetColumnStars(1, 1f);
			grid.SetColumnPixels(2, d.FixedWidth.Value);
			mPrevButton = grid.AddSmallButton(0, 0, "Previous", new Button.ListSource2(ButtonLocationHandleLeftButton), "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, false, false, d)?.Button;
			mNextButton = grid.AddSmallButton(2, 0, "Next", new Button.ListSource2(ButtonLocationHandleRightButton), "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, false, false, d)?.Button;
			mSortButton = grid.AddSmallButton(0, 2, "Sort", new Button.ListSource2(ButtonLocationHandleSortButton), "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, false, false, d)?.Button;
			mBackButton = grid.AddSmallButton(2, 2, "Back", new Button.ListSource2(ButtonLocationHandleBackButton), "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, true, false, d)?.Button;
			base.FindWindow(true)?.Y();
			return true;
		}

		/// <summary>
		/// A UserCabinet argument replaces the shown cabinet. Any other object is logged and clears
		/// it, and null keeps the current cabinet and re-sorts it.
		/// </summary>
		public override void OnEnter(object e)
		{
			if (e != null)
			{
				if (e is UserCabinet)
				{
					mSheetsContainer = e as UserCabinet;
					PrepareSortedSheet();
				}
				else
				{
					Log2.LogNoteH(null);
					mSheetsContainer = null;
				}
			}
			else
			{
				PrepareSortedSheet();
			}
			// PrepareGrid must run before prepare_cup_data, which divides by mGrid.thumbsPerPage,
			// and the sorted copy must exist before pages are counted.
			PrepareDecorRendersData();
			PrepareGrid();
			prepare_cup_data();
			if (!mSortDateAssigned)
			{
				ButtonSortHandler(0);
				mSortDateAssigned = true;
			}
			// Restarts the fade-in and drops the tween so OnHide creates a new one.
			mDialog0Alpha = 0.0f;
			mDialogAlpha = 1.0f;
			mTweener = null;
			PrepareTables();
			Window _bMWindow = base.FindWindow(true);
			if (_bMWindow != null)
			{
				_bMWindow.A(mGame.context?.State?.CCv == true, 0.1, false, 1f, false);
			}
			this.OnHide();
		}

		public override void OnShow()
		{
			PrepareGrid();
			prepare_cup_data();
			// Uses mPrevButton, mSortButton and mNextButton without null checks, so Attach must
			// have created them before the screen is shown.
			float x = mPrevButton.ac();
			mSortButton.E(mPrevButton.aD());
			mSortButton.g(mDisplay.L().Right - x);
			mNextButton.d(mPrevButton.af() + 10f);
			mBackButton?.AlignRightEdge();
		}

		private void PrepareSortedSheet()
		{
			mSortedSheet = null;
			UserCabinet.Trophy[] sheet = mSheetsContainer?.GetData()?.bTa;
			if (sheet != null)
			{
				mSortedSheet = new UserCabinet.Trophy[sheet.Length];
				for (int i = 0; i < mSortedSheet.Length; i++)
				{
					mSortedSheet[i] = new UserCabinet.Trophy(sheet[i]);
				}
			}

			if (mSortedSheet != null)
			{
				System.Array.Sort<UserCabinet.Trophy>(mSortedSheet, Comparison);
			}
		}

		/// <summary>
		/// Mode 0: date ascending. Mode 1: kind, then tier, then date, all descending. Mode 2:
		/// tier, then kind, then date, all descending. Any other value (mode 3): date descending.
		/// Array.Sort is not stable, so trophies with equal keys may come out in any order.
		/// </summary>
		private int Comparison(UserCabinet.Trophy s1, UserCabinet.Trophy s2)
		{
			if (mSortDate == 0)
			{
				return s1.Date.CompareTo(s2.Date);
			}

			if (mSortDate == 1)
			{
				if (s1.Kind != s2.Kind)
				{
					return s2.Kind.CompareTo(s1.Kind);
				}
				if (s1.Tier != s2.Tier)
				{
					return s2.Tier.CompareTo(s1.Tier);
				}
				return s2.Date.CompareTo(s1.Date);
			}

			if (mSortDate == 2)
			{
				if (s1.Tier != s2.Tier)
				{
					return s2.Tier.CompareTo(s1.Tier);
				}
				if (s1.Kind != s2.Kind)
				{
					return s2.Kind.CompareTo(s1.Kind);
				}
				return s2.Date.CompareTo(s1.Date);
			}

			return s2.Date.CompareTo(s1.Date);
		}

		/// <summary>
		/// Regions are pixel positions in a 1024-pixel texture, divided by 1024. The frame is cut
		/// at u = 118 and u = 396 into a left edge, a middle strip and a right edge: the left edge
		/// spans u 29 to 118, the middle 118 to 396, the right 396 to 481.
		/// </summary>
		private void PrepareDecorRendersData()
		{
			mDecorRendersData = new TextureCoordinateSet();
			mDecorRendersData.FrameCenter = new Engine.TexCoords(29f / 1024f, 26f / 1024f, 481f / 1024f, 256f / 1024f);
			mDecorRendersData.FrameUpperLeft = new Engine.TexCoords(mDecorRendersData.FrameCenter.TU1, 766f / 1024f, mDecorRendersData.FrameCenter.TU2, 954f / 1024f);
			// This row of the frame lies between the centre row's bottom (v 256) and the upper
			// row's top (v 766).
			mDecorRendersData.FrameLowerLeft = new Engine.TexCoords(mDecorRendersData.FrameCenter.TU1, mDecorRendersData.FrameCenter.TV2, mDecorRendersData.FrameCenter.TU2, mDecorRendersData.FrameUpperLeft.TV1);
			mDecorRendersData.SlotFilled = new Engine.TexCoords(544f / 1024f, 32f / 1024f, 833f / 1024f, 248f / 1024f);
			mDecorRendersData.SlotEmpty = new Engine.TexCoords(mDecorRendersData.SlotFilled.TU1, 292f / 1024f, mDecorRendersData.SlotFilled.TU2, 504f / 1024f);
			mDecorRendersData.Highlight = new Engine.TexCoords(550f / 1024f, 588f / 1024f, 858f / 1024f, 946f / 1024f);
			float x = 118f / 1024f;
			mDecorRendersData.EdgeCenter = mDecorRendersData.FrameCenter;
			mDecorRendersData.EdgeCenter.TU2 = x;
			mDecorRendersData.EdgeLower = mDecorRendersData.FrameLowerLeft;
			mDecorRendersData.EdgeLower.TU2 = x;
			mDecorRendersData.EdgeUpper = mDecorRendersData.FrameUpperLeft;
			mDecorRendersData.EdgeUpper.TU2 = x;
			float x2 = 396f / 1024f;
			mDecorRendersData.EdgeCenterRight = mDecorRendersData.FrameCenter;
			mDecorRendersData.EdgeCenterRight.TU1 = x2;
			mDecorRendersData.EdgeLowerRight = mDecorRendersData.FrameLowerLeft;
			mDecorRendersData.EdgeLowerRight.TU1 = x2;
			mDecorRendersData.EdgeUpperRight = mDecorRendersData.FrameUpperLeft;
			mDecorRendersData.EdgeUpperRight.TU1 = x2;
			mDecorRendersData.CornerLower = mDecorRendersData.FrameCenter;
			mDecorRendersData.CornerLower.TU1 = x;
			mDecorRendersData.CornerLower.TU2 = x2;
			mDecorRendersData.CornerUpper = mDecorRendersData.FrameUpperLeft;
			mDecorRendersData.CornerUpper.TU1 = x;
			mDecorRendersData.CornerUpper.TU2 = x2;
		}

		/// <summary>
		/// Builds the frame from a 620 by 415 panel, 460 high when the screen is more than 840
		/// wide. When both buttons exist, the panel's top and height come from them instead, with
		/// 5-pixel gaps.
		/// </summary>
		private void PrepareGrid()
		{
			float margins_x = 50f;
			float column_width = margins_x * 0.9f;
			mDecorRenders = new LayoutRects();
			mDecorRenders.PanelRect = new Engine.Dimension(0f, 10f, 620f, 415f);
			if (mDisplay.ScreenMetrics.a().W - 640 > 200)
			{
				mDecorRenders.PanelRect.H = 460f;
			}
			mDecorRenders.PanelRect.CenterX = mDisplay.ScreenMetrics.B().X;
			if (mPrevButton != null && mBackButton != null)
			{
				mDecorRenders.PanelRect.Y = mPrevButton.aG() + 5f;
				mDecorRenders.PanelRect.H = mBackButton.aF() - 5f - mDecorRenders.PanelRect.Y;
			}
			mDecorRenders.ListRect = mDecorRenders.PanelRect;
			// The top and bottom strips each take a tenth of the panel and the middle rect fills
			// the space between: a 415 panel gives 41.5, 332 and 41.5.
			mDecorRenders.ListRect.H = mDecorRenders.PanelRect.H / 10f;
			mDecorRenders.ListBottomRect = mDecorRenders.PanelRect;
			mDecorRenders.ListBottomRect.H = mDecorRenders.ListRect.H;
			mDecorRenders.ListBottomRect.Bottom = mDecorRenders.PanelRect.Bottom;
			mDecorRenders.HeaderRect = mDecorRenders.PanelRect;
			mDecorRenders.HeaderRect.Y = mDecorRenders.ListRect.Bottom;
			mDecorRenders.HeaderRect.H = mDecorRenders.ListBottomRect.Top - mDecorRenders.HeaderRect.Y;
			float vsize = mDecorRenders.ListRect.H * 0.06f;
			float vsize2 = mDecorRenders.ListBottomRect.H * 0.07f;
			// Content is inset 45 (0.9 times the 50 margin) on each side and reaches 6% into the
			// top strip and 7% into the bottom strip: with strips of 41.5 that is 2.49 up and
			// 2.905 down.
			mDecorRenders.ContentRect = new Engine.Dimension(mDecorRenders.HeaderRect.X + column_width, mDecorRenders.HeaderRect.Y - vsize, mDecorRenders.HeaderRect.W - column_width - column_width, mDecorRenders.HeaderRect.H + vsize + vsize2);
			mDecorRenders.ContentFrameRect = DimensionExtensions.SetSizeAroundCenter2(in mDecorRenders.ContentRect, 1.04f, 1.04f);
			mDecorRenders.HeaderLeftRect = mDecorRenders.HeaderRect;
			mDecorRenders.HeaderLeftRect.W = margins_x;
			mDecorRenders.HeaderRightRect = mDecorRenders.HeaderRect;
			mDecorRenders.HeaderRightRect.W = margins_x;
			// All right-hand pieces use the middle rect's right edge, which equals the panel's,
			// because every strip is copied from the panel.
			mDecorRenders.HeaderRightRect.X = mDecorRenders.HeaderRect.Right - margins_x;
			mDecorRenders.ListLeftRect = mDecorRenders.ListRect;
			mDecorRenders.ListLeftRect.W = margins_x;
			mDecorRenders.ListCenterRect = mDecorRenders.ListRect;
			mDecorRenders.ListCenterRect.W = mDecorRenders.ListRect.W - margins_x - margins_x;
			mDecorRenders.ListCenterRect.X = mDecorRenders.ListRect.X + margins_x;
			mDecorRenders.ListRightRect = mDecorRenders.ListRect;
			mDecorRenders.ListRightRect.W = margins_x;
			mDecorRenders.ListRightRect.X = mDecorRenders.HeaderRect.Right - margins_x;
			mDecorRenders.ListBottomLeftRect = mDecorRenders.ListBottomRect;
			mDecorRenders.ListBottomLeftRect.W = margins_x;
			mDecorRenders.ListBottomCenterRect = mDecorRenders.ListBottomRect;
			mDecorRenders.ListBottomCenterRect.W = mDecorRenders.ListBottomRect.W - margins_x - margins_x;
			mDecorRenders.ListBottomCenterRect.X = mDecorRenders.ListBottomRect.X + margins_x;
			mDecorRenders.ListBottomRightRect = mDecorRenders.ListBottomRect;
			mDecorRenders.ListBottomRightRect.W = margins_x;
			mDecorRenders.ListBottomRightRect.X = mDecorRenders.HeaderRect.Right - margins_x;
			mGrid = new GridLayout(mDisplay);
			float ww = mDecorRenders.ContentRect.W / mGrid.columns;
			float xx = mDecorRenders.ContentRect.X;
			for (int i = 0; i < mGrid.columns; i++)
			{
				float yy = mDecorRenders.ContentRect.Y;
				float hh = mDecorRenders.ContentRect.H / mGrid.rows;
				for (int j = 0; j < mGrid.rows; j++)
				{
					// Slots are stored row by row; even rows draw SlotFilled and odd rows
					// SlotEmpty in OnEvent.
					int n = j * mGrid.columns + i;
					mGrid.slotRects[n] = new Engine.Dimension(xx, yy, ww, hh);
					mGrid.rowParity[n] = (sbyte)((j % 2 == 0) ? 0 : 1);
					yy += hh;
				}
				xx += ww;
			}
			// Thumbnails are inset 3 pixels on each side and trimmed to 96% of the row height.
			// Since scale is 1, thumbColumns equals columns and thumbnails line up with the slots.
			float w2 = (mDecorRenders.ContentRect.W - 6f) / mGrid.thumbColumns;
			float x2 = mDecorRenders.ContentRect.X + 3f;
			for (int k = 0; k < mGrid.thumbColumns; k++)
			{
				float y2 = mDecorRenders.ContentRect.Y;
				float h2 = mDecorRenders.ContentRect.H / mGrid.rows;
				for (int l = 0; l < mGrid.rows; l++)
				{
					int n2 = l * mGrid.thumbColumns + k;
					mGrid.thumbRects[n2] = new Engine.Dimension(x2, y2, w2, h2);
					mGrid.thumbRects[n2].H *= 0.96f;
					y2 += h2;
				}
				x2 += w2;
			}
		}

		/// <summary>
		/// Rounds the page count up: 25 trophies at 24 per page give 1.04, so 2 pages. An empty or
		/// missing list still gives 1 page, and the current page is clamped into range before the
		/// buttons are updated.
		/// </summary>
		private void prepare_cup_data()
		{
			mSortedPages = 1;
			if (mSortedSheet != null)
			{
				float pages = (float)mSortedSheet.Length / (float)mGrid.thumbsPerPage;
				if (pages - (int)pages > 0f)
				{
					pages++;
				}

				mSortedPages = (int)pages;
				if (mSortedPages < 1)
				{
					mSortedPages = 1;
				}
			}

			if (mSortedID < 0)
			{
				mSortedID = 0;
			}

			if (mSortedID >= mSortedPages)
			{
				mSortedID = mSortedPages - 1;
			}

			mPrevButton?.B(mSortedPages > 1);
			mNextButton?.B(mSortedPages > 1);
			mPrevButton?.A(mSortedID > 0);
			mNextButton?.A(mSortedID < mSortedPages - 1);
		}

		/// <summary>
		/// Loads the texture only once; on failure the texture stays null, so OnEvent draws nothing
		/// until a later load succeeds.
		/// </summary>
		bool PrepareTables()
		{
			if (mGraphicsInGame == null)
			{
				mGraphicsInGame = new Texture(mDisplay, null, false);
				if (!mGraphicsInGame.A(mCabinetFile, true, Texture.RenderPass.BMv))
				{
					mGraphicsInGame = null;
					return false;
				}
			}
			mTrophyRenderer.LoadTrophySprites(null);
			return true;
		}

		/// <summary>
		/// Nulling the texture makes the next PrepareTables load it again.
		/// </summary>
		void CloseTables()
		{
			mTrophyRenderer.UnloadSprites();
			mGraphicsInGame?.E();
			mGraphicsInGame = null;
		}

		/// <summary>
		/// Fade-in grows by 2 * mDisplay.DeltaSeconds per call and stops at 1. mDialogAlpha maps a tween
		/// value of 0 to 1.0 and a tween value of 1 to 0.4.
		/// </summary>
		public override void OnHide()
		{
			if (mDialog0Alpha < 1.0f)
			{
				mDialog0Alpha += 2.0f * mDisplay.DeltaSeconds;
				if (mDialog0Alpha > 1.0f)
				{
					mDialog0Alpha = 1.0f;
				}
			}

			if (mTweener == null)
			{
				mTweener = new TimeUtil.GlowEffect(mDisplay, 0.2f, 0f, 1f, 0f);
			}

			mDialogAlpha = (1f - mTweener.A()) * 0.6f + 0.4f;
		}

		public override void OnEvent(InputEvent rt)
		{
			// Draws only for this one event and only once the texture has loaded.
			if (rt != InputEvent.Yc || mGraphicsInGame == null)
			{
				return;
			}

			// mLastWindowSize starts empty, so the first draw always builds the layout, which also
			// guarantees that mGrid exists below.
			if (mDecorRenders == null || !mLastWindowSize.HasValue || !mDisplay.ScreenMetrics.a().IsEqualTo(mLastWindowSize.Value))
			{
				mLastWindowSize = mDisplay.ScreenMetrics.a();
				PrepareGrid();
			}
			bool _IntraFrame2DBuffer = mDisplay.RenderState.f(true);
			mDisplay.RenderState.A(false, false);
			mGraphicsInGame.A(mDialog0Alpha);
			// Draw order: slot backgrounds, then the current page's trophies, then the highlight
			// frame, then the frame pieces on top.
			for (int m = 0; m < mGrid.slotRects.Length; m++)
			{
				mGraphicsInGame.a(in mGrid.slotRects[m], true);
				if (mGrid.rowParity[m] == 0)
				{
					mGraphicsInGame.B(in mDecorRendersData.SlotFilled, false);
				}
				else
				{
					mGraphicsInGame.B(in mDecorRendersData.SlotEmpty, false);
				}
			}
			if (mSortedSheet != null)
			{
				// Page p covers trophies p*perPage to p*perPage + perPage - 1, cut at the end:
				// with 30 trophies, 24 per page and page 1, it draws 24 to 29 into thumbnails 0 to
				// 5.
				int num2 = mSortedID * mGrid.thumbsPerPage;
				int num = num2 + mGrid.thumbsPerPage - 1;
				if (num2 < mSortedSheet.Length)
				{
					if (num >= mSortedSheet.Length)
					{
						num = mSortedSheet.Length - 1;
					}
					int num3 = 0;
					for (int k = num2; k <= num; k++)
					{
						if (num3 >= mGrid.thumbsPerPage)
						{
							Log2.LogNoteH(null);
							break;
						}
						mTrophyRenderer.DrawTrophy(mBackButton?.Bn(), mSortedSheet[k], in mGrid.thumbRects[num3], true, mDialog0Alpha);
						num3++;
					}
				}
			}
			// Only the highlight uses the combined alpha; the alpha goes back to the plain fade
			// for the frame pieces.
			mGraphicsInGame.A(mDialog0Alpha * mDialogAlpha);
			mGraphicsInGame.a(in mDecorRenders.ContentFrameRect, true);
			mGraphicsInGame.B(in mDecorRendersData.Highlight, false);
			mGraphicsInGame.A(mDialog0Alpha);
			mGraphicsInGame.a(in mDecorRenders.HeaderLeftRect, true);
			mGraphicsInGame.B(in mDecorRendersData.EdgeLower, false);
			mGraphicsInGame.a(in mDecorRenders.HeaderRightRect, true);
			mGraphicsInGame.B(in mDecorRendersData.EdgeLowerRight, false);
			// Top strip: left edge, middle strip and right edge regions. The middle rect uses the
			// lower-edge regions, and the bottom strip uses the upper-edge regions.
			mGraphicsInGame.a(in mDecorRenders.ListLeftRect, true);
			mGraphicsInGame.B(in mDecorRendersData.EdgeCenter, false);
			mGraphicsInGame.a(in mDecorRenders.ListCenterRect, true);
			mGraphicsInGame.B(in mDecorRendersData.CornerLower, false);
			mGraphicsInGame.a(in mDecorRenders.ListRightRect, true);
			mGraphicsInGame.B(in mDecorRendersData.EdgeCenterRight, false);
			mGraphicsInGame.a(in mDecorRenders.ListBottomLeftRect, true);
			mGraphicsInGame.B(in mDecorRendersData.EdgeUpper, false);
			mGraphicsInGame.a(in mDecorRenders.ListBottomCenterRect, true);
			mGraphicsInGame.B(in mDecorRendersData.CornerUpper, false);
			mGraphicsInGame.a(in mDecorRenders.ListBottomRightRect, true);
			mGraphicsInGame.B(in mDecorRendersData.EdgeUpperRight, false);
			mDisplay.RenderState.p();
			// The extra call at the end depends on the flag returned before drawing began.
			if (_IntraFrame2DBuffer)
			{
				mDisplay.RenderState.aL();
			}
		}

		public override bool HandleInput(in InputEvents.InputEvent input)
		{
			return false;
		}

		/// <summary>
		/// Moves by u pages and clamps into range; a delta of 0 only re-clamps and refreshes the
		/// buttons' state.
		/// </summary>
		void ButtonModHandler(sbyte u)
		{
			mSortedID += u;
			if (mSortedID >= mSortedPages)
			{
				mSortedID = mSortedPages - 1;
			}

			if (mSortedID < 0)
			{
				mSortedID = 0;
			}

			mPrevButton?.A(mSortedID > 0);
			mNextButton?.A(mSortedID < mSortedPages - 1);
		}

		/// <summary>
		/// An explicit value sets the mode; no value cycles 0, 1, 2, 3, then back to 0. Mode 0
		/// sorts oldest first, so it opens on the last page, which holds the largest dates; the
		/// other modes open on page 0.
		/// </summary>
		void ButtonSortHandler(System.Nullable<sbyte> su = default)
		{
			if (su.HasValue)
			{
				mSortDate = su.Value;
			}
			else
			{
				mSortDate++;
				if (mSortDate >= 4)
				{
					mSortDate = 0;
				}
			}

			PrepareSortedSheet();
			if (mSortDate == 0)
			{
				mSortedID = mSortedPages - 1;
			}
			else
			{
				mSortedID = 0;
			}
			ButtonModHandler(0);
		}

		/// <summary>
		/// Drops the button references and the sorted copy, then releases the textures.
		/// </summary>
		public override void OnState(System.Nullable<ScreenId> dController)
		{
			mPrevButton = null;
			mNextButton = null;
			mSortButton = null;
			mBackButton = null;
			mSortedSheet = null;
			CloseTables();
		}

		static readonly string mCabinetFile = string.Concat(DeviceDetector.AssetsFolder, "/Common/Cabinet/Cabinet.png");

		void ButtonLocationHandleLeftButton()
		{
			ButtonModHandler(-1);
		}

		void ButtonLocationHandleRightButton()
		{
			ButtonModHandler(1);
		}

		void ButtonLocationHandleSortButton()
		{
			ButtonSortHandler();
		}

		void ButtonLocationHandleBackButton()
		{
			GoBack();
		}

		/// <summary>
		/// Texture regions for the frame, slots and highlight, filled once per entry by
		/// PrepareDecorRendersData.
		/// </summary>
		private class TextureCoordinateSet
		{
			public Engine.TexCoords FrameCenter;
			public Engine.TexCoords FrameLowerLeft;
			public Engine.TexCoords FrameUpperLeft;
			public Engine.TexCoords SlotFilled;
			public Engine.TexCoords SlotEmpty;
			public Engine.TexCoords EdgeCenter;
			public Engine.TexCoords EdgeLower;
			public Engine.TexCoords EdgeUpper;
			public Engine.TexCoords EdgeCenterRight;
			public Engine.TexCoords EdgeLowerRight;
			public Engine.TexCoords EdgeUpperRight;
			public Engine.TexCoords CornerLower;
			public Engine.TexCoords CornerUpper;
			public Engine.TexCoords Highlight;
		}

		/// <summary>
		/// Screen rectangles for the panel, its three strips, their left, middle and right pieces,
		/// and the content area.
		/// </summary>
		private class LayoutRects
		{
			public Engine.Dimension PanelRect;
			public Engine.Dimension ListRect;
			public Engine.Dimension ListBottomRect;
			public Engine.Dimension HeaderRect;
			public Engine.Dimension ContentRect;
			public Engine.Dimension ContentFrameRect;
			public Engine.Dimension HeaderLeftRect;
			public Engine.Dimension HeaderRightRect;
			public Engine.Dimension ListLeftRect;
			public Engine.Dimension ListCenterRect;
			public Engine.Dimension ListRightRect;
			public Engine.Dimension ListBottomLeftRect;
			public Engine.Dimension ListBottomCenterRect;
			public Engine.Dimension ListBottomRightRect;
		}

		/// <summary>
		/// Grid size and precomputed slot and thumbnail rects for one display layout.
		/// </summary>
		private class GridLayout
		{
			readonly DisplayProfile display;
			public int columns;
			public int scale;
			public int rows;
			public int thumbColumns;
			public Engine.Dimension[] slotRects;
			public sbyte[] rowParity;
			public Engine.Dimension[] thumbRects;
			public int thumbsPerPage;

			public GridLayout(DisplayProfile e)
			{
				display = e;
				LoadGridSize();
				thumbColumns = columns * scale;
				// thumbsPerPage must match the length of thumbRects, since OnEvent stops drawing
				// at that count.
				thumbsPerPage = columns * scale * rows;
				slotRects = new Engine.Dimension[columns * rows];
				rowParity = new sbyte[columns * rows];
				thumbRects = new Engine.Dimension[thumbsPerPage];
			}

			public void LoadGridSize()
			{
				int[] columnCounts = new int[] { 8, 3, 4, 3, 4 };
				int[] rowCounts = new int[] { 3, 4, 2, 3, 2 };
				// The layout value indexes both tables and must be 0 to 4. A null display uses
				// index 0, giving 8 columns and 3 rows, so 24 per page.
				int layout = (display != null) ? (int)display.A(DisplayProfile.Layout.Unset) : 0;
				columns = columnCounts[layout];
				rows = rowCounts[layout];
				scale = 1;
			}
		}
	}
}
