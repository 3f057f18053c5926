/*
 * Builds a tagged, multi-line credits string and shows it on a one-column grid screen with an
 * optional picture row, a credits label and a Back button. Callers call ClearCredits, then any of
 * the appending methods in the order the blocks should appear, and optionally SetTexture, all
 * before the grid is attached; Attach reads the accumulated text and texture. Each credit line
 * starts with a tag <1>, <2> or <3>, and Attach sets a colour for line styles 1 to 3 on the label.
 * OnState discards the texture, picture button and text, so they must be supplied again before the
 * next Attach.
 */
using System;
using App.Widgets;
using Game;
using App.Menus;
using App.Core;
using Microsoft.Xna.Framework;
using Utilities;

namespace App.Boards
{
	public class CreditsScreen : Game.ScreenBase
	{
		private readonly DisplayProfile profile;
		private readonly ActionIds actionIds;
		private readonly WindowManager windowManager;
		private readonly bool animateIn;
		private Texture texture;
		private Engine.Size textureSize;
		private float gridPadding;
		/// <summary>
		/// Accumulated credits text, which is null after ClearCredits or OnState; C# concatenation
		/// onto null yields just the appended text, so the first append needs no initialisation.
		/// </summary>
		private string credits;
		private Button pictureButton;

		public CreditsScreen(DisplayProfile displayProfile, ActionIds actions, ScreenId id, bool animate)
			: base(actions.GetScreenHost(), id)
		{
			profile = displayProfile;
			actionIds = actions;
			windowManager = actionIds.GetScreenHost().GetWindow();
			animateIn = animate;
		}

		public void ClearCredits()
		{
			credits = null;
		}

		/// <summary>
		/// Appends a title line, then a line holding the localized version label and the formatted
		/// version, then two blank lines as a block separator.
		/// </summary>
		public void AddVersionCredit(string title, float version)
		{
			credits += "<2>" + title + "\n";
			credits += string.Format("<1>{0} {1}\n", Localization.GetOrDefault("Startup_Version", "Version", false), TimeUtil.FormatVersion(version));
			credits += "\n\n";
		}

		public void TryLoad()
		{
			credits += "<1>created by\n";
			credits += "<2>TelriLia\n";
			credits += "<3>www.telrilia.example\n";
			credits += "\n\n";
		}

		/// <summary>
		/// The first block is added only when IsHybridDesktopOrOff is true; the second block is
		/// always added.
		/// </summary>
		public void EnsureLoaded()
		{
			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				credits += "<1>card decks\n";
				credits += "<2>www.dxpo-playingcards.com\n";
				credits += "\n\n";
			}
			credits += "<1>cartoon art\n";
			credits += "<2>www.wpclipart.com\n";
			credits += "\n\n";
		}

		/// <summary>
		/// Adds one block on desktop-or-off, a different block when a hybrid tablet is active, and
		/// nothing on any other device.
		/// </summary>
		public void Unload()
		{
			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				credits += "<1>board textures\n";
				credits += "<2>WebTreats ETC\n";
				credits += "<3>webtreats.mysitemyway.com\n";
				credits += "\n\n";
			}
			else if (DeviceDetector.IsHybridTabletActive())
			{
				credits += "<1>backgrounds\n";
				credits += "<2>Pixabay\n";
				credits += "<3>www.pixabay.com\n";
				credits += "\n\n";
			}
		}

		public void GetResources()
		{
			credits += "<1>grass field picture\n";
			credits += "<2>Sam Sample\n";
			credits += "<3>unsplash.com/@samsample\n";
			credits += "\n\n";
		}

		public void GetHost()
		{
			credits += "<1>other textures\n";
			credits += "<2>macrovector / Freepik\n";
			credits += "<3>freepik.com/macrovector\n\n";
		}

		/// <summary>
		/// Without AddMGPadding this block ends right after its third line, with no blank separator
		/// lines.
		/// </summary>
		public void FindWindow(bool AddMGPadding = false)
		{
			credits += "<1>built with\n";
			credits += "<2>MonoGame\n";
			credits += "<3>www.monogame.net\n";
			if (AddMGPadding)
			{
				credits += "\n\n";
			}
		}

		public void SetTexture(Texture picture, Engine.Size size, float padding)
		{
			texture = picture;
			textureSize = size;
			gridPadding = padding;
		}

		public override Game.ScreenBase.SetupData GetSetup()
		{
			return new Game.ScreenBase.SetupData()
			{
				AnimateOpen = false,
				PosX = 1,
				PosY = 3,
				ButtonText = "MWIN_TEXBUT_NONE"
			};
		}

		/// <summary>
		/// Row 0 gets the texture height only when a texture is set, row 1 takes the remaining
		/// space for the credits, and row 2 is fixed to the label height plus bottom padding for
		/// the Back button; the method always returns true.
		/// </summary>
		public override bool Attach(ButtonGrid ps)
		{
			LaunchManager.LayoutMetrics values = LaunchManager.GetLayoutMetrics(profile);

			ps.SetPadding(gridPadding);
			ps.SetColumnStars(0, 1f);

			if (texture != null)
			{
				ps.SetRowPixels(0, textureSize.H);
			}

			ps.SetRowStars(1, 1f);
			ps.SetRowPixels(2, values.LabelHeight + ps.Padding.Bottom);

			// The picture button is created only for a loaded texture; a texture that is set but
			// not loaded is only logged and leaves row 0 empty.
			if (texture?.IsLoaded() == true)
			{
				pictureButton = ps.AddTextButton(0, 0, null, "MWIN_TEXBUT_NONE", "Main", "Buttons", null, null, new ButtonGrid.CellOptions()
				{
					FixedWidth = textureSize.W
				})?.Button;

				pictureButton?.SetTexture(texture, 0);
			}
			else if (texture != null)
			{
				Log2.LogStep("Texture is not loaded.");
			}

			if (StringUtil.HasText(credits))
			{
				ButtonGrid.CellOptions options = null;
				// On desktop-or-off the label is fixed to 300 by 250; elsewhere the null options
				// let the grid size it.
				if (DeviceDetector.IsHybridDesktopOrOff())
				{
					options = new ButtonGrid.CellOptions()
					{
						FixedWidth = 300,
						FixedHeight = 250
					};
				}
				// The null check covers a cell that was not created; the explicit cast requires
				// the created button to be a DetailsBox.
				var label = (DetailsBox)ps.AddTextInputButton(0, 1, credits, "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", null, null, options)?.Button;
				if (label != null)
				{
					// Style 2 lines get full-strength black on a light theme and white on a dark
					// one; styles 1 and 3 use tinted colours with 0.8 as both trailing arguments
					// instead of 1.
					if (windowManager.IsLightTheme())
					{
						label.SetLineColour(1, Engine.Colour.FernGreen.Scale(0.8f).Lighten(0f), 0.8f, 0.8f);
						label.SetLineColour(2, Engine.Colour.Black, 1f, 1f);
						label.SetLineColour(3, Engine.Colour.FuelYellow.Lighten(0.2f), 0.8f, 0.8f);
					}
					else
					{
						label.SetLineColour(1, Engine.Colour.FernGreen.Scale(0.8f).Tint(0.3f), 0.8f, 0.8f);
						label.SetLineColour(2, Engine.Colour.White, 1f, 1f);
						label.SetLineColour(3, Engine.Colour.LightGoldenrodYellow.Lighten(0.2f), 0.8f, 0.8f);
					}
					label.SetLineSpacing(1.2f);
				}
			}

			// The Back button in row 2 is sized by BuildButtonOptions and takes focus; clicking it
			// calls GoBack, just as Escape does in OnEvent.
			ps.AddToggleButton(0, 2, "Back", new Button.ListSource2(OnBackClicked), "MWIN_TEXBUT_DEFAULT", "Main", "Small", null, false, false, BuildButtonOptions(profile))?.Button?.Focus();
			return true;
		}

		/// <summary>
		/// Width comes from the layout metrics' TopOffset and height from their LabelHeight.
		/// </summary>
		internal static ButtonGrid.CellOptions BuildButtonOptions(DisplayProfile displayProfile)
		{
			LaunchManager.LayoutMetrics metrics = LaunchManager.GetLayoutMetrics(displayProfile);
			return new ButtonGrid.CellOptions()
			{
				FixedWidth = metrics.TopOffset,
				FixedHeight = metrics.LabelHeight
			};
		}

		public override void OnEnter(object tag)
		{
			base.FindWindow(true).ResetView();
			base.FindWindow(true).SetBackdropVisible(animateIn, 0.1, false, 1f, false);
			pictureButton?.ClearAnimation();
		}

		public override void OnShow()
		{
		}

		private void OnBackClicked()
		{
			GoBack();
		}

		public override void OnHide()
		{
		}

		public override void OnEvent(InputEvent inputEvent)
		{
			if (inputEvent == InputEvent.Escape)
			{
				GoBack();
			}
		}

		/// <summary>
		/// Any state change clears the texture, the picture button and the credits text, whatever
		/// the state value is.
		/// </summary>
		public override void OnState(ScreenId? state)
		{
			texture = null;
			pictureButton = null;
			ClearCredits();
		}
	}
}
