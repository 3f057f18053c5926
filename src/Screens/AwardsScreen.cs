/*
 * Shows the award catalog as a list with name, next-task and medal columns, dropping the next-task
 * column on an active hybrid phone when DeviceInfo.ar() holds. OnData lays out the columns, row
 * count, background and back button, attaches DrawProgress as the list's draw handler and calls
 * RebuildRows. RebuildRows reloads the awards and either overwrites rows in place or clears and
 * re-adds them. ApplyRowColours colours cells from each award's level, and OnRedraw creates
 * goldPulse on first use, blends goldColour from it and recolours, so gold cells and gold bars
 * follow the pulse. After RebuildRows, list row i matches awardList[i], and DrawProgress draws
 * nothing until OnRedraw has run once.
 */
using System.Collections.Generic;
using Engine;
using Microsoft.Xna.Framework;

namespace Screens
{
    public class AwardsScreen : App.Boards.AwardsScreen
    {
        /// <summary>
        /// Colours and scale for the next-task column. The 0.3 and 0.7 alphas set in the static
        /// constructor are further multiplied by textAlpha.
        /// </summary>
        private static readonly ColourRGBA CompletedTaskColour;
        private static readonly ColourRGBA NextTaskColour;
        private static readonly Vector2 NextTaskScale;

        /// <summary>
        /// Each table has five entries indexed by (int)DeviceInfo.A(Layout.Unset), so that call
        /// must return 0 to 4.
        /// </summary>
        private static readonly float[] RowHeights;
        private static readonly float[] PendingMedalSizes;
        private static readonly float[] MedalSizes;

        /// <summary>
        /// awardList is replaced from awards.D() on each RebuildRows and maps a row index to its
        /// award for drawing and details. Null entries are kept so that indices stay aligned with
        /// rows.
        /// </summary>
        private App.Cameras.AwardCatalog awards;
        private App.Menus.LaunchManager launchManager;
        private List<App.Cameras.AwardCatalog.Award> awardList;
        /// <summary>
        /// A value of -1 marks the next-task column as absent in the two-column layout. The header,
        /// row text and colour code check for &gt;= 0 before using an index.
        /// </summary>
        private sbyte nameColumn;
        private sbyte nextTaskColumn;
        private sbyte medalColumn;
        private sbyte columnCount;
        private bool showCompleted;
        private float textAlpha;
        private ColourRGBA goldColour;
        private Utilities.TimeUtil.ProgressGradient goldPulse;
        /// <summary>
        /// Bar heights per layout, indexed the same way as RowHeights.
        /// </summary>
        private readonly float[] progressBarHeights = new float[] { 40f, 15f, 20f, 40f, 40f };

        /// <summary>
        /// Starts in the three-column layout with showCompleted false and textAlpha 1. With those
        /// values, ApplyRowColours uses NextTaskColour at full alpha.
        /// </summary>
        public AwardsScreen(App.Widgets.ScreenHost host,
            App.Cameras.AwardCatalog catalog, App.Menus.LaunchManager launcher) : base(host)
        {
            Utilities.Log2.LogCondition(catalog != null, "No awards.");
            awards = catalog;
            launchManager = launcher;
            nameColumn = 0;
            nextTaskColumn = 1;
            medalColumn = 2;
            columnCount = 3;
            showCompleted = false;
            textAlpha = 1f;
        }

        /// <summary>
        /// Everything below reruns on each OnData, so the column layout follows the device state at
        /// that moment.
        /// </summary>
        public override void OnData(object e)
        {
            MainWindow.Z();
            MainWindow.Y();
            // Two-column layout: name 0, medal 1, next-task -1 and a count of 2; otherwise the
            // three-column defaults are restored.
            if (Utilities.DeviceDetector.IsHybridPhoneActive() && DeviceInfo.ar())
            {
                nextTaskColumn = -1;
                nameColumn = 0;
                medalColumn = 1;
                columnCount = 2;
            }
            else
            {
                nameColumn = 0;
                nextTaskColumn = 1;
                medalColumn = 2;
                columnCount = 3;
            }
            App.Menus.ChatSource.RowOptions rowOptions;
            // All list setup, including RebuildRows, is skipped when TasksList is null.
            if (TasksList != null)
            {
                rowOptions = new App.Menus.ChatSource.RowOptions
                {
                    CJJ = true,
                    CJj = true,
                    CJK = true,
                    CJk = true
                };
                _ = TasksList.A(rowOptions);
                Engine.Dimension area = TasksList.i();
                TasksList.A(columnCount);
                // The widths 25 + 55 + 20 and 60 + 40 each sum to 100.
                if (nextTaskColumn >= 0)
                {
                    TasksList.A(nameColumn, 25, true);
                    TasksList.A(nextTaskColumn, 55, true);
                    TasksList.A(medalColumn, 20, true);
                }
                else
                {
                    TasksList.A(nameColumn, 60, true);
                    TasksList.A(medalColumn, 40, true);
                }
                TasksList.A(nameColumn, Utilities.TextRenderer.HorizontalAlign.None);
                if (nextTaskColumn >= 0)
                {
                    TasksList.A(nextTaskColumn, Utilities.TextRenderer.HorizontalAlign.None);
                }
                TasksList.A(medalColumn, Utilities.TextRenderer.HorizontalAlign.Centre);
                // Clamped to at least 1 so the division below never divides by zero. For example,
                // area.H of 430 over a row height of 50 gives 8 rows after truncation.
                float rowHeight = RowHeights[(int)DeviceInfo.A(Utilities.DisplayProfile.Layout.Unset)];
                if (rowHeight < 1f)
                {
                    rowHeight = 1f;
                }
                int visibleRows = (int)(area.H / rowHeight);
                // After the row count is set, DrawProgress is registered on the list as a
                // Button.DrawHandler.
                TasksList.A(App.Menus.ChatSource.ButtonAnchor.CJg, visibleRows, default);
                ((App.Widgets.Button)TasksList).A(new App.Widgets.Button.DrawHandler(DrawProgress), 0, null);
                TasksList.A(true, true);
                // Rows are built only after the columns are set, so RebuildRows uses the indices
                // chosen above.
                RebuildRows();
            }
            // A null H() makes the test false through the ?? false.
            if ((MainWindow.H()?.n() ?? false) && !awards.A())
            {
                _ = MainWindow.H().at();
            }
            if (DeviceInfo.ScreenMetrics.D() && BackgroundControl != null)
            {
                // The inset is measured before the background is resized and is removed from both
                // sides of the list. With an inset of 10 and ad() capped at 700, the list receives
                // 700 − 10 − 10 = 680.
                float inset = TasksList.ac() - BackgroundControl.ac();
                BackgroundControl.e(DeviceInfo.ScreenMetrics.a().W - 20);
                // The background first gets the metrics width less 20, capped at 700.
                if (BackgroundControl.ad() > 700f)
                {
                    BackgroundControl.e(700f);
                }
                BackgroundControl.AlignRightEdge();
                ((App.Widgets.Button)TasksList).d(BackgroundControl.ac() + inset);
                TasksList.e(BackgroundControl.ad() - inset - inset);
                MainWindow.aX();
            }
            // launchManager is consulted only on hybrid desktop/off or an active hybrid tablet;
            // otherwise the expression is null and the else branch runs. BackgroundControl must
            // also be non-null.
            if (((Utilities.DeviceDetector.IsHybridDesktopOrOff() || Utilities.DeviceDetector.IsHybridTabletActive()) ? launchManager : null)?.State?.CCV is true && BackgroundControl != null)
            {
                BackButton?.N();
                TransferButton?.at();
                App.Menus.LaunchManager.ConfigureScreen(DeviceInfo, BackButton, true, true);
                App.Menus.LaunchManager.LayoutMetrics metrics = App.Menus.LaunchManager.GetLayoutMetrics(DeviceInfo);
                // The back button's bottom is set to MainWindow.aE() minus 10.
                BackButton.SetBottomY(MainWindow.aE() - 10f);
                if (Utilities.DeviceDetector.IsHybridTabletActive())
                {
                    float num = 7f;
                    float num2 = 5f;
                    BackgroundControl.N();
                    ((App.Widgets.Button)TasksList).d(num2);
                    TasksList.e(DeviceInfo.j().W - num2);
                    ((App.Widgets.Button)TasksList).E(num2);
                    BackgroundControl.a(Utilities.DimensionExtensions.Inflate(((App.Widgets.Button)TasksList).x(), num));
                    // If the inflated background's ac() comes out below the 5 margin, say at −2,
                    // then num3 is 5 − (−2) = 7 and both controls are deflated by 7.
                    if (BackgroundControl.ac() < num2)
                    {
                        float num3 = num2 - BackgroundControl.ac();
                        BackgroundControl.a(Utilities.DimensionExtensions.Deflate(BackgroundControl.x(), num3));
                        TasksList.a(Utilities.DimensionExtensions.Deflate(((App.Widgets.Button)TasksList).x(), num3));
                    }
                    BackgroundControl.T().p();
                }
                // num4 is read before SetHeightTo, so the list is sized from the background's new
                // aG() less the old difference. The background itself is sized to the back
                // button's aD() less metrics.Gap.
                float num4 = BackgroundControl.aG() - TasksList.aG();
                BackgroundControl.SetHeightTo(BackButton.aD() - metrics.Gap);
                TasksList.SetHeightTo(BackgroundControl.aG() - num4);
            }
            else
            {
                // Outside that case, both buttons get at().
                BackButton?.at();
                TransferButton?.at();
            }
            // CCv (not CCV) decides the first argument; a null launchManager or State gives false.
            MainWindow.A(launchManager?.State?.CCv is true, 0.1, false, 1f, false);
        }

        /// <summary>
        /// Writes headers and one row per award. Rows are cleared and re-added only when the award
        /// list changed or the row count differs; otherwise each row is overwritten by index.
        /// </summary>
        public void RebuildRows()
        {
            if (TasksList == null)
            {
                Utilities.Log2.LogNoteR(null);
                return;
            }
            // Read before any clearing so that it can be restored with B(selectedRow) after a
            // rebuild.
            int selectedRow = TasksList.P();
            // Five slots, like the row arrays. Only the slots at active column indices get a
            // header; the rest stay null.
            Utilities.LocalizedText[] headers = new Utilities.LocalizedText[5];

            if (nameColumn >= 0)
            {
                headers[nameColumn] = App.Core.Localization.B("Awards_Name", "Name", false);
            }
            if (nextTaskColumn >= 0)
            {
                headers[nextTaskColumn] = App.Core.Localization.B("Awards_NextTask", "Next Task", false);
            }
            if (medalColumn >= 0)
            {
                headers[medalColumn] = App.Core.Localization.B("Awards_Medal", "Medal", false);
            }
            _ = TasksList.A(headers);

            bool flag = false;
            int num;
            // The first load counts as a change. Otherwise the old list's IDs are saved before
            // awards.D() replaces it and are compared index by index, so old IDs 3, 7, 9 against
            // new 3, 9, 7 differ at index 1. A null old entry, a count mismatch, or a null or
            // different new entry also counts as a change.
            if (awardList == null)
            {
                awardList = awards.D();
                flag = true;
            }
            else
            {
                int count = awardList.Count;
                App.Core.ScreenId[] array = new App.Core.ScreenId[awardList.Count];
                for (num = 0; num < awardList.Count; num++)
                {
                    if (awardList[num] == null)
                    {
                        flag = true;
                        continue;
                    }
                    array[num] = new App.Core.ScreenId((uint)awardList[num].A());
                }
                awardList = awards.D();
                if (count == awardList.Count)
                {
                    for (num = 0; num < awardList.Count; num++)
                    {
                        if (awardList[num] == null || awardList[num].A() != array[num])
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                else
                {
                    flag = true;
                }
            }
            bool flag2 = false;
            // Also rebuilds when the widget's L() differs from awardList.Count, so the in-place
            // path runs only with matching counts.
            if (flag || TasksList.L() != awardList.Count)
            {
                _ = TasksList.J();
                flag2 = true;
            }
            for (num = 0; num < awardList.Count; num++)
            {
                App.Cameras.AwardCatalog.Award award = awardList[num];
                // The medal cell text stays null because DrawProgress draws the medals. A null
                // award gives an all-null row, which keeps later rows aligned.
                string[] array2 = new string[5];
                if (award != null)
                {
                    if (nameColumn >= 0)
                    {
                        array2[nameColumn] = award.G();
                    }
                    if (nextTaskColumn >= 0)
                    {
                        array2[nextTaskColumn] = GetTaskText(award, showCompleted);
                    }
                }
                // After a clear, rows are appended in order; otherwise row num is overwritten.
                if (flag2)
                {
                    _ = TasksList.A(array2, true);
                }
                else
                {
                    _ = TasksList.A(num, array2, true);
                }
            }
            // Colours are set once every row exists. The saved selection is restored only if the
            // rows were cleared.
            ApplyRowColours();
            if (flag2 && selectedRow >= 0)
            {
                _ = TasksList.B(selectedRow);
            }
        }

        /// <summary>
        /// With completed false: Gold returns b() and any other level returns C(), provided the
        /// level is not None or d() holds. With completed true: b() is returned only when award.D()
        /// at the level's index is above 0 and the same level/d() test passes. Every other case
        /// returns null.
        /// </summary>
        private static string GetTaskText(App.Cameras.AwardCatalog.Award award, bool completed)
        {
            if (!completed || award.D()[(int)award.a()] > 0L)
            {
                if (award.a() != App.Cameras.AwardCatalog.Level.None || award.d())
                {
                    if (completed || award.a() == App.Cameras.AwardCatalog.Level.Gold)
                    {
                        return award.b();
                    }
                    return award.C();
                }
            }
            return null;
        }

        /// <summary>
        /// Gold rows use the pulsing goldColour in the name and next-task cells. Other rows use
        /// AwardCatalog.A(level) for the name and a fixed next-task colour whose alpha is scaled by
        /// textAlpha, for example 0.7 × 1 = 0.7. Null awards get no colour and no stripe.
        /// </summary>
        private void ApplyRowColours()
        {
            if (TasksList == null)
            {
                Utilities.Log2.LogNoteR(null);
                return;
            }
            if (awardList == null)
            {
                return;
            }
            for (int i = 0; i < awardList.Count; i++)
            {
                App.Cameras.AwardCatalog.Award award = awardList[i];
                if (award != null)
                {
                    if (nextTaskColumn >= 0)
                    {
                        if (award.a() == App.Cameras.AwardCatalog.Level.Gold)
                        {
                            TasksList.A(i, nextTaskColumn, (ColourRGBA?)goldColour);
                        }
                        else if (showCompleted)
                        {
                            TasksList.A(i, nextTaskColumn, (ColourRGBA?)new ColourRGBA(CompletedTaskColour.R, CompletedTaskColour.G, CompletedTaskColour.B, CompletedTaskColour.A * textAlpha));
                        }
                        else
                        {
                            TasksList.A(i, nextTaskColumn, (ColourRGBA?)new ColourRGBA(NextTaskColour.R, NextTaskColour.G, NextTaskColour.B, NextTaskColour.A * textAlpha));
                        }
                        // The 0.8 scale applies to each next-task cell whichever colour branch
                        // ran.
                        TasksList.A(i, nextTaskColumn, (Vector2?)NextTaskScale);
                    }
                    if (nameColumn >= 0)
                    {
                        if (award.a() == App.Cameras.AwardCatalog.Level.Gold)
                        {
                            TasksList.A(i, nameColumn, (ColourRGBA?)goldColour);
                        }
                        else
                        {
                            TasksList.A(i, nameColumn, (ColourRGB?)App.Cameras.AwardCatalog.A(award.a()));
                        }
                    }
                    // When window.g() holds, even rows (0, 2, …) get a dark slate background and
                    // odd rows black, both at 0.9 alpha.
                    if (window.g())
                    {
                        if (i % 2 == 0)
                        {
                            TasksList.a(i, new ColourRGBA(Colour.DarkSlateGray.B(0.25f), 0.9f));
                        }
                        else
                        {
                            TasksList.a(i, new ColourRGBA(Colour.Black, 0.9f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs as the list's draw handler. It needs goldPulse from OnRedraw and awardList from
        /// RebuildRows, and returns without drawing while either is null.
        /// </summary>
        private void DrawProgress(App.Widgets.Button button, in Engine.Dimension area, App.Widgets.Renderer.State state, ColourRGBA? tint, int index, object tag)
        {
            if (TasksList == null)
            {
                return;
            }
            if (goldPulse == null)
            {
                return;
            }
            if (awardList == null)
            {
                return;
            }
            // alpha is the tint's alpha, or 1 when there is no tint. It is passed to medal
            // drawing, while bar colours are multiplied by the whole tint.
            ColourRGBA? listTint = TasksList.BK();
            float alpha = listTint.HasValue ? listTint.Value.A : 1f;
            TasksList.c(false);
            float barHeight = progressBarHeights[(int)DeviceInfo.A(Utilities.DisplayProfile.Layout.Unset)];
            // Covers from two rows before P() to one row after p(). The range may run past either
            // end of awardList, so indices outside it are skipped.
            for (int k = TasksList.P() - 2; k <= TasksList.p() + 1; k++)
            {
                if (k < 0 || k >= awardList.Count)
                {
                    continue;
                }
                App.Cameras.AwardCatalog.Award award = awardList[k];
                if (award != null)
                {
                    // A negative B() means no bar. Gold always draws a full 100 percent bar.
                    if (award.B() >= 0)
                    {
                        int percent;
                        ColourRGBA barColour;
                        if (award.a() == App.Cameras.AwardCatalog.Level.Gold)
                        {
                            percent = 100;
                            barColour = goldColour;
                        }
                        else
                        {
                            percent = award.B();
                            barColour = (ColourRGBA)App.Cameras.AwardCatalog.A(award.a());
                        }
                        if (listTint.HasValue)
                        {
                            barColour *= listTint.Value;
                        }
                        if (nextTaskColumn >= 0)
                        {
                            // Cells 0 and 1 are read by number; these are the name and next-task
                            // indices in the three-column layout. The bar starts at the name cell
                            // and grows across the task cell, so nameCell.W 100, taskCell.W 220
                            // and 50 percent give 100 + 110 = 210, placed barHeight plus 2 above
                            // the task cell's Bottom.
                            if (TasksList.a(k, 0, out var nameCell) && TasksList.a(k, 1, out var taskCell))
                            {
                                Dimension dimension = new Dimension(nameCell.X, taskCell.Bottom - barHeight - 2f, nameCell.W + taskCell.W * percent / 100f, barHeight);
                                awards.A(in dimension, barColour);
                            }
                        }
                        else if (TasksList.A(k, out var rowCell))
                        {
                            // In the two-column layout, the bar scales the whole row cell: 300
                            // wide at 40 percent gives 120.
                            Dimension dimension2 = new Dimension(rowCell.X, rowCell.Bottom - barHeight - 2f, rowCell.W * percent / 100f, barHeight);
                            awards.A(in dimension2, barColour);
                        }
                    }
                    // Level None draws a pending medal at the next-task cell unless d() holds.
                    // Levels above Started draw a medal in the medal column, so Started itself
                    // draws none.
                    if (award.a() == App.Cameras.AwardCatalog.Level.None)
                    {
                        if (!award.d() && TasksList.a(k, nextTaskColumn, out var pendingCell))
                        {
                            awards.A(award.a(), pendingCell.CenterX, pendingCell.CenterY, PendingMedalSizes[(int)DeviceInfo.A(Utilities.DisplayProfile.Layout.Unset)], true, 1f, alpha);
                        }
                    }
                    else if (award.a() > App.Cameras.AwardCatalog.Level.Started && TasksList.a(k, medalColumn, out var medalCell))
                    {
                        // Gold and Silver scales follow goldPulse.BHh: a BHh of 0.5 gives 0.95 for
                        // Gold and 0.875 for Silver. Other levels stay at 0.8.
                        float num3;
                        if (award.a() == App.Cameras.AwardCatalog.Level.Gold)
                        {
                            num3 = 0.9f + (goldPulse.BHh * 0.1f);
                        }
                        else if (award.a() == App.Cameras.AwardCatalog.Level.Silver)
                        {
                            num3 = 0.85f + (goldPulse.BHh * 0.05f);
                        }
                        else
                        {
                            num3 = 0.8f;
                        }
                        awards.A(award.a(), medalCell.CenterX, medalCell.CenterY, MedalSizes[(int)DeviceInfo.A(Utilities.DisplayProfile.Layout.Unset)], true, num3, alpha);
                    }
                }
            }
            TasksList.w();
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool IsReady() => true;

        /// <summary>
        /// Empty, though GoBack still calls it before window.A().
        /// </summary>
        public void ResetSelection()
        {
        }

        /// <summary>
        /// goldPulse is created once, on the first redraw. Each redraw then blends goldColour
        /// between ThemeColours.LK and Lk by goldPulse.A(out _) and reapplies row colours so that
        /// gold cells follow the blend.
        /// </summary>
        public override void OnRedraw()
        {
            if (goldPulse == null)
            {
                goldPulse = new Utilities.TimeUtil.ProgressGradient(DeviceInfo, Utilities.TimeUtil.ProgressGradient.GradientKind.ChU, 0.5f);
            }
            ColourRGBA from = (ColourRGBA)Utilities.ThemeColours.LK;
            ColourRGBA to = (ColourRGBA)Utilities.ThemeColours.Lk;
            goldColour = Utilities.MathUtil.A(in from, in to, goldPulse.A(out _));
            ApplyRowColours();
        }

        /// <summary>
        /// The transfer button calls awards?.a(), the back button runs GoBack, and a list click
        /// with Anchor &gt;= 0 opens details. Returns true for these three buttons even when the
        /// anchor is negative, and false for any other button.
        /// </summary>
        public override bool OnCommand(App.Widgets.Button button, App.Widgets.Button.ButtonSnapshot snapshot)
        {
            if (button.ax() || button == TransferButton)
            {
                awards?.a();
            }
            else if (button.aX() || button == BackButton)
            {
                GoBack();
            }
            else
            {
                if (button != TasksList)
                {
                    return false;
                }
                if (snapshot.Anchor >= 0)
                {
                    ShowAwardDetails(snapshot.Anchor);
                }
            }
            return true;
        }

        public override void OnEvent(App.Widgets.InputEvent e)
        {
        }

        /// <summary>
        /// Builds up to two text blocks, completed text from GetTaskText(award, true) and next-task
        /// text from GetTaskText(award, false). Each block is prefixed by a localised heading, a
        /// colon and a line break.
        /// </summary>
        private void ShowAwardDetails(int row)
        {
            if (awardList == null || row < 0 || row >= awardList.Count)
            {
                return;
            }
            App.Cameras.AwardCatalog.Award award = awardList[row];
            if (award != null)
            {
                string text = GetTaskText(award, true);
                string text2 = GetTaskText(award, false);
                string text3 = null;
                if (Utilities.StringUtil.a(text))
                {
                    text3 = App.Core.Localization.B("Awards_Completed", "Completed", false)?.Value + ":\n" + text;
                }
                string text4 = null;
                if (Utilities.StringUtil.a(text2))
                {
                    // When B() is above 0, trailing periods are trimmed and the percentage
                    // appended, so "Win 5 games." with B() of 40 becomes "Win 5 games (40%
                    // complete).".
                    if (award.B() > 0)
                    {
                        text4 = App.Core.Localization.B("Awards_NextTask", "Next Task", false)?.Value + ":\n" + text2.TrimEnd('.') + string.Format(" ({0}% complete).", award.B());
                    }
                    else
                    {
                        text4 = App.Core.Localization.B("Awards_NextTask", "Next Task", false)?.Value + ":\n" + text2;
                    }
                }
                // Gold shows only the completed block, which may be null. Other levels show the
                // next-task block then the completed block, separated by a blank line, or
                // whichever one passes StringUtil.a. Nothing is shown when neither passes.
                if (award.a() == App.Cameras.AwardCatalog.Level.Gold)
                {
                    window.B(award.G(), text3);
                }
                else if (Utilities.StringUtil.a(text3) && Utilities.StringUtil.a(text4))
                {
                    window.B(award.G(), text4 + "\n\n" + text3);
                }
                else if (Utilities.StringUtil.a(text4))
                {
                    window.B(award.G(), text4);
                }
                else if (Utilities.StringUtil.a(text3))
                {
                    window.B(award.G(), text3);
                }
            }
        }

        private void GoBack()
        {
            ResetSelection();
            window.A();
        }

        /// <summary>
        /// The three size tables share the layout index from DeviceInfo.A; entry 2 is the largest
        /// in each (100, 80, 90).
        /// </summary>
        static AwardsScreen()
        {
            ColourRGB colour;
            colour = Colour.GreenA;
            CompletedTaskColour = new ColourRGBA(colour, 0.3f);
            colour = Colour.White1;
            NextTaskColour = new ColourRGBA(colour, 0.7f);
            NextTaskScale = new Vector2(0.8f, 0.8f);

            RowHeights = new float[5]
                {
                    50f,
                    50f,
                    100f,
                    40f,
                    50f
                };
            PendingMedalSizes = new float[5]
                {
                    50f,
                    50f,
                    80f,
                    40f,
                    50f
                };
            MedalSizes = new float[5]
                {
                    50f,
                    50f,
                    90f,
                    40f,
                    40f
                };
        }
    }
}
