/*
 * Builds and runs an avatar editor screen over a character object obtained from a supplied
 * provider. On first data the character's settings are saved as avatar text and the character is
 * hidden, then BuildControls binds every selector, slider and colour picker to one settings field.
 * Each change writes the field and calls ApplySettings(true), some after a colour refresh.
 * LayoutControls shows only the controls of the part chosen in PartPanel, tracked in the static
 * selectedPart. The command handlers randomize, reset, preview opening or closing, or leave
 * through closeCallback; leaving for the main menu may restore the saved text first.
 */
namespace Screens
{
    using System.Collections.Generic;
    using System.Linq;
    using App.Boards;
    using App.Cameras;
    using App.Core;
    using App.Menus;
    using App.Widgets;
    using Utilities;

    /// <summary>
    /// The character and preview renderer are fetched through the providers on each use rather than
    /// kept, so every handler works on whatever object the provider returns at that moment and
    /// tolerates a null result.
    /// </summary>
    public class AvatarEditorPresenter : AvatarEditPanel
    {
        /// <summary>
        /// Must equal the number of Part members and the length of the sections array in
        /// LayoutControls, since the section walk there stops advancing at PartCount - 1.
        /// </summary>
        private const int PartCount = 10;

        /// <summary>
        /// Supplies the renderer whose Draw methods paint the preview images inside the selector
        /// cells; every use goes through ?.Invoke, so a null provider or result just leaves cells
        /// undrawn.
        /// </summary>
        private RendererProvider getCharacterWindow;
        /// <summary>
        /// Supplies the character being edited; its settings object is the target of every control
        /// handler.
        /// </summary>
        private ModelProvider getCharacter;
        /// <summary>
        /// Called with false when leaving for the game and with true when leaving for the main
        /// menu.
        /// </summary>
        private CloseCallback closeCallback;
        /// <summary>
        /// Avatar text of the settings as they were when editing began; null means no snapshot has
        /// been taken yet, so the next OnData will take one.
        /// </summary>
        private string savedAvatarText;
        /// <summary>
        /// Set only after a randomize confirmed through the dialog; from then on RandomizeAll can
        /// run without asking while the character is not shown.
        /// </summary>
        private bool hasRandomizedAll;
        /// <summary>
        /// Static, so the chosen part outlives this presenter and is reused the next time the
        /// controls are laid out.
        /// </summary>
        private static int selectedPart;

        /// <summary>
        /// Returns the preview renderer used by the selector cell drawing callbacks.
        /// </summary>
        public delegate AvatarTextures RendererProvider();

        /// <summary>
        /// Returns the character being edited, or null when none is available.
        /// </summary>
        public delegate SpeechBubble ModelProvider();

        /// <summary>
        /// Receives true when the editor closes toward the main menu and false when it closes back
        /// to the game.
        /// </summary>
        public delegate void CloseCallback(bool returningToMainMenu);

        /// <summary>
        /// A null getCharacter or closeCallback is logged but not rejected; later methods check for
        /// null and return early or fall back instead.
        /// </summary>
        public AvatarEditorPresenter(WindowManager manager, ScreenHost host, RendererProvider getCharacterWindow,
            ModelProvider getCharacter, CloseCallback closeCallback)
            : base(manager, host)
        {
            this.getCharacterWindow = getCharacterWindow;
            this.getCharacter = getCharacter;
            if (this.getCharacter == null)
            {
                Log2.LogNoteD(null);
            }

            this.closeCallback = closeCallback;
            if (this.closeCallback == null)
            {
                Log2.LogNoteD(null);
            }
        }

        /// <summary>
        /// The snapshot is taken only when savedAvatarText is null, so repeated OnData calls during
        /// one session keep the first snapshot, the one ReturnToMainMenu can restore.
        /// </summary>
        public override void OnData(object data)
        {
            EditWindow?.Z();
            EditWindow?.Y();

            if (savedAvatarText == null)
            {
                // The provider is invoked twice here, once to read the settings as text and once
                // to hide, so both calls act on whatever the provider returns each time.
                savedAvatarText = getCharacter?.Invoke()?.settings.ToAvatarText(null);
                getCharacter?.Invoke()?.Hide();
            }

            // Controls are rebuilt on each OnData so they read the current settings values.
            BuildControls();
            EditWindow.H()?.aU();
        }

        /// <summary>
        /// Binds every control to a settings field: each control is given its current value and a
        /// handler that writes back and calls ApplySettings(true). Preview selectors also get a
        /// drawing callback that asks the renderer to paint one option into the cell area. Ends
        /// with LayoutControls so only the selected part is visible. Called again after randomize
        /// and reset so the controls show the new values.
        /// </summary>
        private void BuildControls()
        {
            // Without a character nothing is bound; the controls keep whatever state they had.
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Used for selectors whose cells show drawn previews instead of text.
            WindowManager.DialogSelectHandler noLabel = (index, button) => "";
            // Gives labels such as "None", "1", "2", "3", "4" for a five-item selector.
            WindowManager.DialogSelectHandler noneOrNumber = (index, button) =>
            {
                if (index == 0)
                {
                    return "None";
                }

                return index.ToString();
            };

            // Shrinks a cell area to the given width-to-height ratio and then shrinks it again by
            // the inset, so each preview keeps its proportions with a border around it.
            Engine.Dimension Fit(Engine.Dimension area, float aspect, float inset)
            {
                Engine.Dimension fitted = DimensionExtensions.FitToAspectRatio(in area, aspect);
                return DimensionExtensions.Deflate(in fitted, inset);
            }

            // The part names come from the Part enum, so the order of its members is the order of
            // the panel entries and of selectedPart values.
            PartPanel.SetStringArray(EnumNameHelper.A(typeof(Part), false));
            // Only records the new part; the re-layout happens when OnCommand sees PartPanel as
            // the control.
            PartPanel.SetValueWithFlag<int>(selectedPart, button => selectedPart = button.GetSelection(), false);

            // Colour-affecting settings also call a refresh of the matching colour set before
            // redrawing. Settings that only change shape just call ApplySettings.
            SkinColourPicker.A(AvatarData.SkinColours, character.settings.SkinIndex, index =>
            {
                character.settings.SkinIndex = index;
                character.RefreshBaseColours();
                character.ApplySettings(true);
            });
            // Sliders bound to 0..1 fields are mostly colour or fade values that also trigger a
            // colour refresh; shape sliders use 0..2.
            SkinAdjustSlider1.SetFloatRange(0f, 1f, 0f, 0f);
            SkinAdjustSlider1.SetValueWithHandler<float>(character.settings.EyeSize, slider =>
            {
                character.settings.EyeSize = slider.GetFloat();
                character.RefreshBaseColours();
                character.ApplySettings(true);
            }, false);
            SkinAdjustSlider2.SetFloatRange(0f, 1f, 0f, 0f);
            SkinAdjustSlider2.SetValueWithHandler<float>(character.settings.NoseSize, slider =>
            {
                character.settings.NoseSize = slider.GetFloat();
                character.RefreshBaseColours();
                character.ApplySettings(true);
            }, false);
            // Five entries, so DetailStyle is expected to stay within 0..4, with 0 labelled
            // "None".
            SkinLinesSelector.SetStringProvider(5, noneOrNumber);
            SkinLinesSelector.SetValueWithFlag<int>(character.settings.DetailStyle, button =>
            {
                character.settings.DetailStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            SkinLinesFadeSlider.SetFloatRange(0f, 1f, 0f, 0f);
            SkinLinesFadeSlider.SetValueWithHandler<float>(character.settings.DetailAmount, slider =>
            {
                character.settings.DetailAmount = slider.GetFloat();
                character.RefreshBaseColours();
                character.ApplySettings(true);
            }, false);
            SkinFrecklesSelector.SetStringProvider(5, noneOrNumber);
            SkinFrecklesSelector.SetValueWithFlag<int>(character.settings.MarkStyle, button =>
            {
                character.settings.MarkStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            SkinFrecklesFadeSlider.SetFloatRange(0f, 1f, 0f, 0f);
            SkinFrecklesFadeSlider.SetValueWithHandler<float>(character.settings.MarkAmount, slider =>
            {
                character.settings.MarkAmount = slider.GetFloat();
                character.RefreshBaseColours();
                character.ApplySettings(true);
            }, false);

            // Range 0 to 2, with the field written as the slider reports it.
            HeadWidthSlider.SetFloatRange(0f, 2f, 0f, 0f);
            HeadWidthSlider.SetValueWithHandler<float>(character.settings.Face, slider =>
            {
                character.settings.Face = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            JawTypeSelector.SetStringProvider(5, noLabel);
            // Each jaw cell is drawn with a 1.5 aspect ratio and a 3-unit inset.
            JawTypeSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawJaw(index, Fit(area, 1.5f, 3f)));
            JawTypeSelector.SetValueWithFlag<int>(character.settings.EyebrowStyle, button =>
            {
                character.settings.EyebrowStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            JawSizeSlider.SetFloatRange(0f, 2f, 0f, 0f);
            JawSizeSlider.SetValueWithHandler<float>(character.settings.ChinSize, slider =>
            {
                character.settings.ChinSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            ShouldersSizeSlider.SetFloatRange(0f, 2f, 0f, 0f);
            ShouldersSizeSlider.SetValueWithHandler<float>(character.settings.MouthSize, slider =>
            {
                character.settings.MouthSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);

            // The 77 values of settings.Expression are spread over five HairStyle selectors.
            // columnCount is 77 / 5 + 1 = 16, so the selectors cover 0..15, 16..31, 32..47, 48..63
            // and 64..76.
            const int rowsPerColumn = 5;
            int columnCount = 77 / rowsPerColumn + 1;

            // Gives the half-open range of Expression values a selector covers; the end is clamped
            // to 77, so slot 4 gets 64..77 and only 13 usable cells out of 16.
            void GetSlotRange(int slot, out int start, out int end)
            {
                start = slot * columnCount;
                end = start + columnCount;
                if (end > 77)
                {
                    end = 77;
                }
            }

            // Returns the position of the current Expression inside the slot's range, or -1 when
            // it lies in another slot. Example: Expression 40 gives -1 for slots 0, 1, 3 and 4 and
            // 8 for slot 2.
            int GetSlotIndex(int slot)
            {
                GetSlotRange(slot, out int start, out int end);
                if (character.settings.Expression < start || character.settings.Expression >= end)
                {
                    return -1;
                }

                return character.settings.Expression - start;
            }

            // Converts a cell index back to an Expression value by adding the slot start, so cell
            // 8 of slot 2 becomes 32 + 8 = 40. Negative selections and cells past 76, which exist
            // only in slot 4, are ignored.
            void AssignSlot(int slot, Button button)
            {
                int index = button.GetSelection();
                if (index < 0)
                {
                    return;
                }

                GetSlotRange(slot, out int start, out int end);
                index += start;
                if (index >= 77)
                {
                    return;
                }

                character.settings.Expression = index;
                character.ApplySettings(true);
                // Clears the selection in the four other selectors so that only the one holding
                // the current Expression shows a choice.
                if (slot != 0)
                {
                    HairStyleOne.SelectIndex(-1);
                }

                if (slot != 1)
                {
                    HairStyleTwo.SelectIndex(-1);
                }

                if (slot != 2)
                {
                    HairStyleThree.SelectIndex(-1);
                }

                if (slot != 3)
                {
                    HairStyleFour.SelectIndex(-1);
                }

                if (slot != 4)
                {
                    HairStyleFive.SelectIndex(-1);
                }
            }

            // Draws the option for a cell using the same slot offset as AssignSlot; cells at 77 or
            // above, the last three of slot 4, stay empty.
            void ApplyArea(int slot, int index, in Engine.Dimension area)
            {
                GetSlotRange(slot, out int start, out int end);
                if (index + start >= 77)
                {
                    return;
                }

                getCharacterWindow?.Invoke()?.DrawHair(index + start, area);
            }

            // Each selector gets 16 cells; its starting value comes from GetSlotIndex, so at most
            // one of the five starts with a selection.
            HairStyleOne.SetStringProvider(columnCount, noLabel);
            HairStyleOne.SetTextFormat((index, area) => ApplyArea(0, index, area));
            HairStyleOne.SetValueWithFlag<int>(GetSlotIndex(0), button => AssignSlot(0, button), false);
            HairStyleTwo.SetStringProvider(columnCount, noLabel);
            HairStyleTwo.SetTextFormat((index, area) => ApplyArea(1, index, area));
            HairStyleTwo.SetValueWithFlag<int>(GetSlotIndex(1), button => AssignSlot(1, button), false);
            HairStyleThree.SetStringProvider(columnCount, noLabel);
            HairStyleThree.SetTextFormat((index, area) => ApplyArea(2, index, area));
            HairStyleThree.SetValueWithFlag<int>(GetSlotIndex(2), button => AssignSlot(2, button), false);
            HairStyleFour.SetStringProvider(columnCount, noLabel);
            HairStyleFour.SetTextFormat((index, area) => ApplyArea(3, index, area));
            HairStyleFour.SetValueWithFlag<int>(GetSlotIndex(3), button => AssignSlot(3, button), false);
            HairStyleFive.SetStringProvider(columnCount, noLabel);
            HairStyleFive.SetTextFormat((index, area) => ApplyArea(4, index, area));
            HairStyleFive.SetValueWithFlag<int>(GetSlotIndex(4), button => AssignSlot(4, button), false);

            // A two-entry selector bound to the bool HasGlasses, read back with GetBool.
            HairDirectionSelector.SetStringArray(new[] { "Left", "Right" });
            HairDirectionSelector.SetValueWithFlag<bool>(character.settings.HasGlasses, button =>
            {
                character.settings.HasGlasses = button.GetBool();
                character.ApplySettings(true);
            }, false);

            // Builds the picker palette from AvatarData.Backgrounds and finds the entry whose code
            // equals the stored BackgroundCode. If none matches, selectedColour stays null; if
            // several match, the last one wins. The handler stores the chosen entry's code, not
            // its index.
            Engine.ColourRGB[] colours = new Engine.ColourRGB[AvatarData.Backgrounds.Length];
            int? selectedColour = null;

            for (int n = 0; n < colours.Length; n++)
            {
                colours[n] = AvatarData.Backgrounds[n].bUB;
                if (AvatarData.Backgrounds[n].bUb == character.settings.BackgroundCode)
                {
                    selectedColour = n;
                }
            }

            HairColourPicker.A(colours, selectedColour, index =>
            {
                character.settings.BackgroundCode = AvatarData.Backgrounds[index].bUb;
                character.RefreshAccentColours();
                character.ApplySettings(true);
            });
            HairColourAdjustSlider1.SetFloatRange(0f, 1f, 0f, 0f);
            HairColourAdjustSlider1.SetValueWithHandler<float>(character.settings.EarSize, slider =>
            {
                character.settings.EarSize = slider.GetFloat();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);
            HairColourAdjustSlider2.SetFloatRange(0f, 1f, 0f, 0f);
            HairColourAdjustSlider2.SetValueWithHandler<float>(character.settings.CheekSize, slider =>
            {
                character.settings.CheekSize = slider.GetFloat();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);

            // Eye cells are drawn at a 1.4 ratio with a 5-unit inset, and the chosen index is
            // stored in TopStyle.
            EyeShapeSelector.SetStringProvider(5, noLabel);
            EyeShapeSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawEyes(index, Fit(area, 1.4f, 5f)));
            EyeShapeSelector.SetValueWithFlag<int>(character.settings.TopStyle, button =>
            {
                character.settings.TopStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            EyeColourPicker.A(AvatarData.ShirtColours, character.settings.ShirtColourIndex, index =>
            {
                character.settings.ShirtColourIndex = index;
                character.ApplySettings(true);
            });
            EyesHeightSlider.SetFloatRange(0f, 2f, 0f, 0f);
            EyesHeightSlider.SetValueWithHandler<float>(character.settings.ArmLength, slider =>
            {
                character.settings.ArmLength = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            EyesWidthSlider.SetFloatRange(0f, 2f, 0f, 0f);
            EyesWidthSlider.SetValueWithHandler<float>(character.settings.LegLength, slider =>
            {
                character.settings.LegLength = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            // Eight entries drawn at a 1.4 ratio with a 3-unit inset, stored in EyeStyle.
            EyebrowSelector.SetStringProvider(8, noLabel);
            EyebrowSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawEyebrows(index, Fit(area, 1.4f, 3f)));
            EyebrowSelector.SetValueWithFlag<int>(character.settings.EyeStyle, button =>
            {
                character.settings.EyeStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            EyebrowDarkenSlider.SetFloatRange(0f, 1f, 0f, 0f);
            EyebrowDarkenSlider.SetValueWithHandler<float>(character.settings.EyeOpenness, slider =>
            {
                character.settings.EyeOpenness = slider.GetFloat();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);
            EyebrowFadeSlider.SetFloatRange(0f, 1f, 0f, 0f);
            EyebrowFadeSlider.SetValueWithHandler<float>(character.settings.EyeTilt, slider =>
            {
                character.settings.EyeTilt = slider.GetFloat();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);
            EyebrowThicknessSlider.SetFloatRange(0f, 2f, 0f, 0f);
            EyebrowThicknessSlider.SetValueWithHandler<float>(character.settings.EyeSpacing, slider =>
            {
                character.settings.EyeSpacing = slider.GetFloat();
                character.ApplySettings(true);
            }, false);

            // Three entries drawn at a 0.5 ratio with a 2-unit inset, stored in BootStyle.
            EarsShapeSelector.SetStringProvider(3, noLabel);
            EarsShapeSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawEars(index, Fit(area, 0.5f, 2f)));
            EarsShapeSelector.SetValueWithFlag<int>(character.settings.BootStyle, button =>
            {
                character.settings.BootStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            EarsHeightSlider.SetFloatRange(0f, 2f, 0f, 0f);
            EarsHeightSlider.SetValueWithHandler<float>(character.settings.HandSize, slider =>
            {
                character.settings.HandSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            EarsWidthSlider.SetFloatRange(0f, 2f, 0f, 0f);
            EarsWidthSlider.SetValueWithHandler<float>(character.settings.FootSize, slider =>
            {
                character.settings.FootSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);

            // Six entries drawn at a 0.8 ratio with a 4-unit inset, stored in HatStyle.
            NoseTypeSelector.SetStringProvider(6, noLabel);
            NoseTypeSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawNose(index, Fit(area, 0.8f, 4f)));
            NoseTypeSelector.SetValueWithFlag<int>(character.settings.HatStyle, button =>
            {
                character.settings.HatStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            NosePosSlider.SetFloatRange(0f, 2f, 0f, 0f);
            NosePosSlider.SetValueWithHandler<float>(character.settings.HatSize, slider =>
            {
                character.settings.HatSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            NoseLengthSlider.SetFloatRange(0f, 2f, 0f, 0f);
            NoseLengthSlider.SetValueWithHandler<float>(character.settings.ShoeSize, slider =>
            {
                character.settings.ShoeSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            NoseWidthSlider.SetFloatRange(0f, 2f, 0f, 0f);
            NoseWidthSlider.SetValueWithHandler<float>(character.settings.BeltSize, slider =>
            {
                character.settings.BeltSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);

            MouthHeightSlider.SetFloatRange(0f, 2f, 0f, 0f);
            MouthHeightSlider.SetValueWithHandler<float>(character.settings.AccentSize, slider =>
            {
                character.settings.AccentSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            MouthWidthSlider.SetFloatRange(0f, 2f, 0f, 0f);
            MouthWidthSlider.SetValueWithHandler<float>(character.settings.ScarfSize, slider =>
            {
                character.settings.ScarfSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            TopLipHeightSlider.SetFloatRange(0f, 2f, 0f, 0f);
            TopLipHeightSlider.SetValueWithHandler<float>(character.settings.CollarSize, slider =>
            {
                character.settings.CollarSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);
            BottomLipHeightSlider.SetFloatRange(0f, 2f, 0f, 0f);
            BottomLipHeightSlider.SetValueWithHandler<float>(character.settings.CuffSize, slider =>
            {
                character.settings.CuffSize = slider.GetFloat();
                character.ApplySettings(true);
            }, false);

            // Sixteen entries drawn at a 1.0 ratio with a 1-unit inset; changing the choice also
            // refreshes the accent colours.
            BeardSelector.SetStringProvider(16, noLabel);
            BeardSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawBeard(index, Fit(area, 1f, 1f)));
            BeardSelector.SetValueWithFlag<int>(character.settings.ShirtStyle, button =>
            {
                character.settings.ShirtStyle = button.GetSelection();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);
            BeardAgeSlider.SetFloatRange(0f, 1f, 0f, 0f);
            BeardAgeSlider.SetValueWithHandler<float>(character.settings.LipWidth, slider =>
            {
                character.settings.LipWidth = slider.GetFloat();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);
            BeardAlphaSlider.SetFloatRange(0f, 1f, 0f, 0f);
            BeardAlphaSlider.SetValueWithHandler<float>(character.settings.LipHeight, slider =>
            {
                character.settings.LipHeight = slider.GetFloat();
                character.RefreshAccentColours();
                character.ApplySettings(true);
            }, false);
            // Thirteen entries stored in ShirtPattern; only ApplySettings runs after a change.
            MoustacheSelector.SetStringProvider(13, noLabel);
            MoustacheSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawMoustache(index, Fit(area, 1f, 1f)));
            MoustacheSelector.SetValueWithFlag<int>(character.settings.ShirtPattern, button =>
            {
                character.settings.ShirtPattern = button.GetSelection();
                character.ApplySettings(true);
            }, false);

            // Seventeen entries drawn at a 1.2 ratio with a 4-unit inset, stored in PatternStyle.
            GlassesShapeSelector.SetStringProvider(17, noLabel);
            GlassesShapeSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawGlasses(index, Fit(area, 1.2f, 4f)));
            GlassesShapeSelector.SetValueWithFlag<int>(character.settings.PatternStyle, button =>
            {
                character.settings.PatternStyle = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            GlassesColourPicker.A(AvatarData.PaletteColours, character.settings.PaletteIndex, index =>
            {
                character.settings.PaletteIndex = index;
                character.RefreshFillColour();
                character.ApplySettings(true);
            });
            GlassesFadeSlider.SetFloatRange(0f, 1f, 0f, 0f);
            GlassesFadeSlider.SetValueWithHandler<float>(character.settings.StripeSize, slider =>
            {
                character.settings.StripeSize = slider.GetFloat();
                character.RefreshFillColour();
                character.ApplySettings(true);
            }, false);
            GlassesHeightSlider.SetFloatRange(0f, 2f, 0f, 0f);
            GlassesHeightSlider.SetValueWithHandler<float>(character.settings.StripeWidth, slider =>
            {
                character.settings.StripeWidth = slider.GetFloat();
                character.ApplySettings(true);
            }, false);

            // The selector is zero-based while HairStyle is stored one higher. Cell 0 is drawn
            // with DrawClothes(1, ...) and saved as HairStyle 1, and a stored HairStyle of 1
            // selects cell 0. The 26 cells therefore cover stored values 1..26.
            ShirtSelector.SetStringProvider(26, noLabel);
            ShirtSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawClothes(index + 1, true, false, Fit(area, 1.1f, 3f)));
            ShirtSelector.SetValueWithFlag<int>(character.settings.HairStyle - 1, button =>
            {
                character.settings.HairStyle = button.GetSelection() + 1;
                character.ApplySettings(true);
            }, false);
            // The handler passes settings.PrimaryColour as an out argument, so the picker's colour
            // is written straight into the settings before the redraw.
            ShirtColourPicker.A<Engine.ColourRGB>(character.settings.PrimaryColour, picker =>
            {
                picker.A(out character.settings.PrimaryColour);
                character.ApplySettings(true);
            });
            // Jacket cells are drawn from clothing index 31 upward (cell 0 draws 31), but the cell
            // index itself, not index + 31, is what is stored in HairColourIndex.
            JacketSelector.SetStringProvider(23, noLabel);
            JacketSelector.SetTextFormat((index, area) =>
                getCharacterWindow?.Invoke()?.DrawClothes(index + 31, false, true, Fit(area, 1f, 4f)));
            JacketSelector.SetValueWithFlag<int>(character.settings.HairColourIndex, button =>
            {
                character.settings.HairColourIndex = button.GetSelection();
                character.ApplySettings(true);
            }, false);
            JacketColourPicker.A<Engine.ColourRGB>(character.settings.SecondaryColour, picker =>
            {
                picker.A(out character.settings.SecondaryColour);
                character.ApplySettings(true);
            });

            // Layout runs last so the new values are in place before the visible part is chosen.
            LayoutControls();
        }

        /// <summary>
        /// Places the fixed controls (part panel, avatar frame, randomize, frown, smile), then
        /// walks the control chain from the first section header and keeps only the controls of the
        /// selected part. Those controls are shifted as a group to the content origin and sized
        /// according to their kind and column.
        /// </summary>
        private void LayoutControls()
        {
            // Must list the ten section headers in Part order; a control whose reference equals
            // the next header starts a new section.
            Button[] sections =
            {
                HeadShapeSection, SkinSection, HairSection, EyesSection, NoseSection,
                MouthSection, EarsSection, FacialHairSection, GlassesSection, ClothesSection
            };
            // Sliders in these two lists share one row, one on the left half and one on the right
            // half.
            Button[] leftSliders =
            {
                HairColourAdjustSlider1, EyesHeightSlider, EyebrowDarkenSlider, SkinAdjustSlider1, BeardAgeSlider
            };
            Button[] rightSliders =
            {
                HairColourAdjustSlider2, EyesWidthSlider, EyebrowFadeSlider, SkinAdjustSlider2, BeardAlphaSlider
            };

            // margin is the horizontal inset and top the vertical one, both 10.
            float margin = 10f;
            float top = 10f;
            PartPanel.InsetBy(margin);
            PartPanel.E(top);
            PartPanel.F(35f);
            // Content starts 10 below the value PartPanel.aG() returns after the panel is
            // positioned.
            float contentTop = PartPanel.aG() + top;

            // The offset between AvatarBackground and AvatarBgBorder is measured before the border
            // moves and added back afterwards, so the two keep their relative placement.
            float backgroundOffsetX = AvatarBackground.ac() - AvatarBgBorder.ac();
            float backgroundOffsetY = AvatarBackground.aD() - AvatarBgBorder.aD();
            AvatarBgBorder.AlignRightInset(margin);
            AvatarBgBorder.E(contentTop);
            AvatarBackground.d(AvatarBgBorder.ac() + backgroundOffsetX);
            AvatarBackground.E(AvatarBgBorder.aD() + backgroundOffsetY);

            float leftEdge = margin;
            // usableHeight is the span from the left margin to 10 before the value
            // AvatarBgBorder.ae() returns, and it sets the widths given to the part controls
            // below.
            float rightEdge = AvatarBgBorder.ae() - top;
            float usableHeight = rightEdge - leftEdge;

            RandomiseButton.SetLeft(margin);
            RandomiseButton.AlignBottomInset(top);
            RandomiseButton.B("Randomize All");

            // Frown and Smile take RandomiseButton's bounds, so all three start at the same size.
            Engine.Dimension bounds = RandomiseButton.x();
            FrownButton.a(in bounds);
            FrownButton.e(50f);
            FrownButton.AlignRightInset(margin);
            bounds = FrownButton.x();
            SmileButton.a(in bounds);
            SmileButton.g(FrownButton.ac() - 10f);
            ResetButton.at();

            // Precondition: selectedPart must be 0..9 and its section must hold at least one
            // control, since visible[0] is read below.
            List<Button> visible = new List<Button>();
            int section = 0;
            // section starts at 0 and rises by one each time the walk reaches the next header, so
            // every control is tagged with the part of the header before it. Each control is told
            // whether its part is selected, and only the selected part's controls are collected.
            for (Button control = sections[0]; control != null; control = control.GetNext())
            {
                if (section < PartCount - 1 && ReferenceEquals(control, sections[section + 1]))
                {
                    section++;
                }

                control.B(section == selectedPart);
                if (section == selectedPart)
                {
                    visible.Add(control);
                }
            }

            float gap = 4f;
            float rowHeight = 60f;
            // The same offset is added to every visible control, so the first one lands at
            // (margin, contentTop) and the rest keep their positions relative to it.
            float offsetX = margin - visible[0].ac();
            float offsetY = contentTop - visible[0].aD();

            foreach (Button control in visible)
            {
                control.d(control.ac() + offsetX);
                control.E(control.aD() + offsetY);
                // Space controls get icon sizing, controls other than Space and Mark get row
                // sizing, and Mark controls span the whole width from leftEdge.
                if (control.j() == Button.ButtonKind.Space)
                {
                    SizeIcon(control);
                }
                else if (control.j() != Button.ButtonKind.Mark)
                {
                    // Always true, so rows are placed after a 60-wide icon column.
                    bool indented = true;
                    if (leftSliders.Contains(control))
                    {
                        SizeLeftHalf(control, indented);
                    }
                    else if (rightSliders.Contains(control))
                    {
                        SizeRightHalf(control, indented);
                    }
                    else
                    {
                        SizeFull(control, indented);
                    }
                }
                else
                {
                    control.B(leftEdge, usableHeight);
                }
            }

            // Icon column: position leftEdge + 4 = 14, width 60.
            void SizeIcon(Button control)
            {
                control.B(leftEdge + gap, rowHeight);
            }

            // Indented full row: with usableHeight 500 it passes 10 + 4 + 60 + 4 = 78 and 500 - 60
            // - 12 = 428.
            void SizeFull(Button control, bool indented)
            {
                if (indented)
                {
                    control.B(leftEdge + gap + rowHeight + gap, usableHeight - rowHeight - gap * 3f);
                    return;
                }

                control.B(leftEdge + gap, usableHeight - gap * 2f);
            }

            // Indented left half: half of the full width less the margin; with usableHeight 500
            // that is 428 / 2 - 10 = 204, starting at 78.
            void SizeLeftHalf(Button control, bool indented)
            {
                if (indented)
                {
                    control.B(leftEdge + gap + rowHeight + gap, (usableHeight - rowHeight - gap * 3f) / 2f - margin);
                    return;
                }

                control.B(leftEdge + gap, (usableHeight - gap * 2f) / 2f - margin);
            }

            // Right half: same width as the left half, placed after it and two margins further on;
            // with usableHeight 500 it starts at 78 + 204 + 20 = 302 with width 204.
            void SizeRightHalf(Button control, bool indented)
            {
                float width;
                if (indented)
                {
                    width = (usableHeight - rowHeight - gap * 3f) / 2f - margin;
                }
                else
                {
                    width = (usableHeight - gap * 2f) / 2f - margin;
                }

                if (indented)
                {
                    control.B(leftEdge + gap + rowHeight + gap + width + margin * 2f, width);
                    return;
                }

                control.B(leftEdge + gap + width + margin * 2f, width);
            }
        }

        /// <summary>
        /// With entries in PartPanel the change goes through the panel's selection; before the
        /// panel is filled the value is stored directly so the next BuildControls and
        /// LayoutControls start on that part.
        /// </summary>
        public void SetSelectedPart(int part)
        {
            if (PartPanel?.GetCount() > 0)
            {
                PartPanel.SetSelection(part, 1);
                return;
            }

            selectedPart = part;
        }

        /// <summary>
        /// Returns true when the control was handled and false otherwise; nothing is handled when
        /// there is no character.
        /// </summary>
        public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
        {
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            
            if (ReferenceEquals(control, RandomiseButton))
            {
                ConfirmRandomizeAll();
            }
            else if (ReferenceEquals(control, ResetButton))
            {
                ConfirmReload();
            }
            else if (ReferenceEquals(control, PartPanel))
            {
                // PartPanel's handler has already updated selectedPart, so laying out again shows
                // the newly chosen part.
                LayoutControls();
            }
            else if (ReferenceEquals(control, SmileButton))
            {
                character.StartOpening();
            }
            else if (ReferenceEquals(control, FrownButton))
            {
                character.StartClosing();
            }
            else if (control.aX())
            {
                ReturnToGame();
            }
            else if (control.ax())
            {
                ConfirmReturnToMainMenu();
            }
            else
            {
                // Unrecognised controls are reported as not handled.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks first unless the character is not shown and a confirmed randomize has already
        /// happened in this presenter.
        /// </summary>
        private void ConfirmRandomizeAll()
        {
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                Log2.LogNoteR(null);
                return;
            }
            
            if (character.isShown || !hasRandomizedAll)
            {
                window.b("Randomize All Settings", "This will undo all your modifications.\n\nContinue?",
                    ConfirmRandomizeAllButton);
                return;
            }

            RandomizeAll();
        }

        /// <summary>
        /// ResetAndHide changes the settings, so the controls are rebuilt to show the new values.
        /// </summary>
        private void RandomizeAll()
        {
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                Log2.LogNoteR(null);
                return;
            }
            
            character.ResetAndHide();
            BuildControls();
        }

        /// <summary>
        /// Resets the settings straight away, without a dialog, and rebuilds the controls from the
        /// reset values.
        /// </summary>
        private void ConfirmReload()
        {
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                Log2.LogNoteR(null);
                return;
            }
            
            character.ResetSettings();
            BuildControls();
        }

        /// <summary>
        /// Clearing the snapshot makes the next OnData save a new one, and the edits stay on the
        /// character because nothing is restored.
        /// </summary>
        private void ReturnToGame()
        {
            if (closeCallback == null)
            {
                Log2.LogNoteR(null);
                return;
            }
            
            savedAvatarText = null;
            
            closeCallback(false);
        }

        /// <summary>
        /// Leaves without a dialog, passing BSP, when there is no character, when StringUtil.A
        /// reports true for the snapshot, or when the character is not shown. Otherwise it asks
        /// "Save Changes?" and passes the answer to ReturnToMainMenu.
        /// </summary>
        private void ConfirmReturnToMainMenu()
        {
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                ReturnToMainMenu(WindowManager.DialogResult.BSP);
                return;
            }

            if (StringUtil.A(savedAvatarText))
            {
                ReturnToMainMenu(WindowManager.DialogResult.BSP);
                return;
            }

            if (!character.isShown)
            {
                ReturnToMainMenu(WindowManager.DialogResult.BSP);
                return;
            }

            window.C((string)null, "Save Changes?", ReturnToMainMenu);
        }

        /// <summary>
        /// Result handling: BSO leaves through ReturnToGame, keeping the edits and calling back
        /// with false. The default value stays in the editor. Any other result, BSP included,
        /// closes with true, first restoring the snapshot when StringUtil.a accepts it and the
        /// character is shown.
        /// </summary>
        private void ReturnToMainMenu(WindowManager.DialogResult choice = WindowManager.DialogResult.BSP)
        {
            if (closeCallback == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            SpeechBubble character = getCharacter?.Invoke();
            // With no character there is nothing to restore; the snapshot is dropped and the
            // editor closes toward the main menu.
            if (character == null)
            {
                savedAvatarText = null;
                closeCallback(true);
                
                return;
            }

            // ReturnToGame clears the snapshot and calls the callback itself, so this path must
            // return at once.
            if (choice == WindowManager.DialogResult.BSO)
            {
                ReturnToGame();
                
                return;
            }
            
            if (choice == default(WindowManager.DialogResult))
            {
                return;
            }

            // Without a usable snapshot or a shown character the edits are left as they are and
            // only the close happens.
            if (!StringUtil.a(savedAvatarText) || !character.isShown)
            {
                savedAvatarText = null;
                closeCallback(true);
                
                return;
            }
            
            // The saved text is parsed back first, then ApplySettings(false) and RefreshAll
            // rebuild the character from it. The snapshot is cleared only after that.
            getCharacter?.Invoke()?.settings.ParseAvatarText(savedAvatarText);
            getCharacter?.Invoke()?.ApplySettings(false);
            
            getCharacter?.Invoke()?.RefreshAll();
            savedAvatarText = null;

            closeCallback(true);
        }

        /// <summary>
        /// Updates the character on every redraw while the editor is open.
        /// </summary>
        public override void OnRedraw()
        {
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                return;
            }

            character.Update();
        }

        /// <summary>
        /// Draws the character into AvatarBackground's area, only for InputEvent.Yc and only when a
        /// character exists.
        /// </summary>
        public override void OnEvent(InputEvent e1)
        {
            if (e1 != InputEvent.Yc)
            {
                return;
            }
            
            SpeechBubble character = getCharacter?.Invoke();
            if (character == null)
            {
                return;
            }

            // The value from RenderState.f(false) is read before k() runs, and it decides whether
            // aL() is called once the bubble has been drawn.
            bool isTickUpdateNext = UiHost.RenderState.f(false);
            UiHost.RenderState.k();

            Engine.Dimension area = AvatarBackground.am();
            character.ShowBubble(in area, false, true, true, false);
            if (isTickUpdateNext)
            {
                UiHost.RenderState.aL();
            }
        }

        /// <summary>
        /// Only BSO randomizes and marks the confirmation as given; any other result does nothing.
        /// </summary>
        private void ConfirmRandomizeAllButton(WindowManager.DialogResult choice)
        {
            if (choice == WindowManager.DialogResult.BSO)
            {
                RandomizeAll();
                hasRandomizedAll = true;
            }
        }

        /// <summary>
        /// Member order fixes the PartPanel entries, the selectedPart values and the required order
        /// of the sections array; the member count must equal PartCount.
        /// </summary>
        [System.Reflection.Obfuscation]
        private enum Part
        {
            HeadShape,
            Skin,
            Hair,
            Eyes,
            Nose,
            Mouth,
            Ears,
            FacialHair,
            Glasses,
            Clothes
        }
    }
}
