/*
 * Draws a chart widget that plots line, step, area, bar or candle-style range series inside a
 * framed plot, with grid lines, axis marks, labels and annotations. Callers set layout, grids and
 * colours, add series, then supply data either as value pairs or as a CandleSet. RefreshSeries
 * scans that data for ranges and spacing, and ApplyRange allocates the horizontal marks.
 * RebuildGeometry computes the plot rectangle, sizes every mesh and positions the marks, and
 * BuildCell writes the triangles of each cell. Draw renders the meshes and then the text each
 * frame. Most setters end in RebuildGeometry, which re-runs RefreshSeries, so a flag blocks
 * recursion.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using App.Widgets;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// Keeps all chart state in fields shared by the data, layout and drawing passes. The horzMarks
	/// array, the Points lists of each series and the triangle counts of each mesh must stay
	/// consistent with horzMarkCount. RefreshSeries, ApplyRange and RebuildGeometry keep these in
	/// step.
	/// </summary>
	public class ChartView : Button
	{
		/// <summary>
		/// The horizontal data range. In date mode (Range kind, or after SetDateRange) these hold
		/// seconds from DateUtil.ToSeconds. UpdateHorzMarks spreads mark values evenly between
		/// them.
		/// </summary>
		private decimal horzMin;

		private decimal horzMax;

		/// <summary>
		/// Number of horizontal marks in use; after ApplyRange, horzMarks holds one more entry than
		/// this. GetCellCount turns it into a cell count that depends on the chart kind.
		/// </summary>
		private int horzMarkCount;

		/// <summary>
		/// The value the vertical scale is measured from. GetValueY maps vertBase to the plot
		/// bottom and vertMax to the plot top. RebuildGeometry rounds it down to the tick unit
		/// while it builds the vertical marks.
		/// </summary>
		private decimal vertBase;

		private decimal vertMin;

		private decimal vertMax;

		/// <summary>
		/// Largest candle volume in the current data, used to scale the volume bars. RefreshSeries
		/// resets it to zero on every call.
		/// </summary>
		private decimal volumeMax;

		/// <summary>
		/// Decimal places for horizontal and vertical number labels, used as the digit count in an
		/// "N" format string.
		/// </summary>
		private decimal horzDecimals;

		private decimal vertDecimals;

		/// <summary>
		/// Screen anchors for the vertical mark labels and the four axis labels. RebuildGeometry
		/// sets them and DrawLabels reads them.
		/// </summary>
		private float vertLabelX;

		private float topLabelY;

		private float bottomLabelX;

		private float bottomLabelY;

		private float startLabelX;

		private float startLabelY;

		private float endLabelX;

		private float endLabelY;

		private ChartView.LayoutSettings layout;

		private ChartView.AxisStyle horzGrid;

		private ChartView.AxisStyle vertGrid;

		private ChartView.ColourSet2 colours;

		private bool labelsOnLeft;

		private bool showLabels;

		private bool showDate;

		private bool showSeconds;

		private bool autoScale;

		private bool zeroBase;

		/// <summary>
		/// When set, AdjustVertRange replaces the autoscaled vertical range with a window sized as
		/// this percentage of vertMax.
		/// </summary>
		private float? vertPaddingPercent;

		/// <summary>
		/// Records whether an animation ran on the previous frame. DrawChart uses it to reapply
		/// tinted colours while the animation runs and once more when it stops.
		/// </summary>
		private bool animating;

		private ChartView.VertMark[] vertMarks;

		/// <summary>
		/// Number of subdivisions drawn between neighbouring vertical marks (0, 2, 4 or 10), with
		/// the per-step offsets in pixel and screen space. RebuildGeometry sets all three from the
		/// mark spacing.
		/// </summary>
		private int subMarkCount;

		private float subMarkStep;

		private float subMarkScreenStep;

		/// <summary>
		/// Optional bar placement shared by all bar series. Offset and scale are fractions of the
		/// cell width, applied in BuildCell before each series' own ratios.
		/// </summary>
		private bool hasAnchor;

		private float anchorOffset;

		private float anchorScale;

		private ChartView.HorzMark[] horzMarks;

		private ChartView.AxisLabels axisLabels;

		/// <summary>
		/// Width of the longest horizontal mark label, measured by MeasureHorzLabels. DrawLabels
		/// uses it to skip labels that would overlap.
		/// </summary>
		private float maxHorzLabelWidth;

		/// <summary>
		/// Width of the widest vertical mark label. RebuildGeometry reserves this much room beside
		/// the plot and lays out again when the width changes.
		/// </summary>
		private float vertLabelWidth;

		private bool hideVolumeStrip;

		private float volumeStripHeight;

		/// <summary>
		/// Screen width of one horizontal cell, derived from the first two mark positions.
		/// DrawLabels uses half of it to centre labels under bars.
		/// </summary>
		private float cellWidth;

		/// <summary>
		/// Shared meshes. The frame and tick meshes hold four triangles each; the others hold a
		/// single two-triangle quad. Mark and grid quads are built around zero on one axis and
		/// moved into place by transform translations at draw time.
		/// </summary>
		private Mesh frameMesh;

		private Mesh volumeLineMesh;

		private Mesh horzGridMesh;

		private Mesh vertGridMesh;

		private Mesh tickMesh;

		private Mesh minorMarkMesh;

		private Mesh majorMarkMesh;

		private Mesh horzMarkMesh;

		/// <summary>
		/// Floating text items placed by data value or by ratio. Null until the first
		/// AddAnnotation, and null again after ClearAnnotations.
		/// </summary>
		public List<ChartView.Annotation> Annotations;

		/// <summary>
		/// Re-entry guard for RefreshSeries, because ApplyRange and RebuildGeometry both call back
		/// into it.
		/// </summary>
		private bool refreshing;

		/// <summary>
		/// Set only by SetDateRange. It makes UpdateHorzLabels format mark values as dates and
		/// times.
		/// </summary>
		private bool horzIsDate;

		/// <summary>
		/// True between BeginHorzValues and EndHorzValues; SetHorzValue refuses to write outside
		/// that window.
		/// </summary>
		private bool settingHorzValues;

		/// <summary>
		/// Edges of the plot rectangle in screen units. frameRight and frameBottom extend past the
		/// plot to cover the frame, and plotBottom sits above frameBottom by volumeStripHeight.
		/// </summary>
		private float plotLeft;

		private float plotTop;

		private float plotRight;

		private float frameRight;

		private float plotBottom;

		private float frameBottom;

		/// <summary>
		/// The plot rectangle, used as the clip region for the series meshes.
		/// </summary>
		private Engine.Dimension plotArea;

		/// <summary>
		/// One entry per series. The index returned by AddSeries is the position in this list, and
		/// every per-series method takes that index.
		/// </summary>
		public List<ChartView.ChartSeries> Series = new List<ChartView.ChartSeries>();

		/// <summary>
		/// Creates the fixed-size shared meshes first, because RebuildGeometry returns early while
		/// frameMesh is null. ResetState then loads the theme defaults, and RebuildGeometry lays
		/// out the empty chart.
		/// </summary>
		public ChartView(WindowManager manager, string name, ButtonContainer container, string text, float x, float y, float width, float height)
			: base(manager, name, container, Button.ButtonKind.Brace, text, (string)null, x, y, width, height)
		{
			this.frameMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 4, null);
			this.volumeLineMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 2, null);
			this.horzGridMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 2, null);
			this.vertGridMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 2, null);
			this.tickMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 4, null);
			this.minorMarkMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 2, null);
			this.majorMarkMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 2, null);
			this.horzMarkMesh = new Mesh(manager.Device, Mesh.MeshKind.Triangles, 2, null);
			this.ResetState();
			this.RebuildGeometry();
		}

		/// <summary>
		/// Restores the defaults: horizontal and vertical ranges of 0 to 100, layout and colours
		/// from the host theme and dialog metrics, grids off, no anchor and autoscaling on.
		/// ClearAll drops every series, mark and axis label, so series must be added again
		/// afterwards.
		/// </summary>
		public override void ResetState()
		{
			this.horzMin = default(decimal);
			this.horzMax = new decimal(100);
			this.horzMarks = null;
			this.vertBase = default(decimal);
			this.vertMin = default(decimal);
			this.vertMax = new decimal(100);
			// The metrics supply the size fields; the theme supplies the kind, visibility and
			// placement flags.
			WindowManager.DialogListItem metrics = this.GetMetrics();
			this.layout = new ChartView.LayoutSettings
			{
				Kind = this.Host.Theme.ChartKind,
				ShowLines = this.Host.Theme.ChartShowLines,
				Placement = this.Host.Theme.ChartPlacement,
				ShowTicks = this.Host.Theme.ChartShowTicks,
				LabelGap = metrics.ChartLabelGap,
				LabelWidth = metrics.ChartLabelWidth,
				AxisPadding = metrics.ChartAxisPadding,
				SideLabelWidth = metrics.ChartSideLabelWidth,
				BottomLabelHeight = metrics.ChartBottomLabelHeight,
				LineWidth = 0f,
				ReverseLabels = null
			};
			// A default AxisStyle has ShowGrid and ShowMarks false, so no grid lines or mark
			// labels appear until SetHorzGrid, SetVertGrid or the Update methods turn them on.
			this.horzGrid = default(ChartView.AxisStyle);
			this.vertGrid = default(ChartView.AxisStyle);
			this.colours = new ChartView.ColourSet2
			{
				OuterColour = new Engine.ColourRGBA(this.Host.Theme.ChartOuterColour),
				MainColour = new Engine.ColourRGBA(this.Host.Theme.ChartMainColour),
				AccentColour = new Engine.ColourRGBA(this.Host.Theme.ChartAccentColour)
			};
			this.hasAnchor = false;
			this.anchorOffset = 0f;
			this.anchorScale = 0f;
			this.showLabels = false;
			this.showDate = true;
			this.showSeconds = false;
			this.autoScale = true;
			this.zeroBase = false;
			this.vertPaddingPercent = default(float?);
			this.ClearAll();
			this.UpdateHorzMarks();
		}

		/// <summary>
		/// Replaces the whole layout at once. Any field the caller left unset in settings takes its
		/// default value, unlike UpdateLayout.
		/// </summary>
		public void SetLayout(ChartView.LayoutSettings settings)
		{
			this.layout = settings;
			this.RebuildGeometry();
		}

		/// <summary>
		/// Changes only the fields whose arguments are non-null, then rebuilds geometry once.
		/// Because null means "leave unchanged", this method cannot put ReverseLabels back to null;
		/// SetLayout can.
		/// </summary>
		public void UpdateLayout(ChartView.ChartKind? kind = null, bool? showLines = null, ChartView.LabelPlacement? placement = null, bool? showTicks = null, float? labelWidth = null, float? axisPadding = null, float? sideLabelWidth = null, float? bottomLabelHeight = null, float? lineWidth = null, float? labelGap = null, bool? reverseLabels = null)
		{
			if (kind.HasValue)
			{
				this.layout.Kind = kind.Value;
			}
			if (showLines.HasValue)
			{
				this.layout.ShowLines = showLines.Value;
			}
			if (placement.HasValue)
			{
				this.layout.Placement = placement.Value;
			}
			if (showTicks.HasValue)
			{
				this.layout.ShowTicks = showTicks.Value;
			}
			if (labelWidth.HasValue)
			{
				this.layout.LabelWidth = labelWidth.Value;
			}
			if (axisPadding.HasValue)
			{
				this.layout.AxisPadding = axisPadding.Value;
			}
			if (sideLabelWidth.HasValue)
			{
				this.layout.SideLabelWidth = sideLabelWidth.Value;
			}
			if (bottomLabelHeight.HasValue)
			{
				this.layout.BottomLabelHeight = bottomLabelHeight.Value;
			}
			if (lineWidth.HasValue)
			{
				this.layout.LineWidth = lineWidth.Value;
			}
			if (labelGap.HasValue)
			{
				this.layout.LabelGap = labelGap.Value;
			}
			if (reverseLabels.HasValue)
			{
				this.layout.ReverseLabels = new bool?(reverseLabels.Value);
			}
			this.RebuildGeometry();
		}

		/// <summary>
		/// Converts a layout size from theme units to screen units using the host's unit width.
		/// ToUnitsY uses the display's unit height instead, so the same setting can yield different
		/// sizes on the two axes.
		/// </summary>
		private float ToUnitsX(float value)
		{
			float scale = this.Host.GetUnitWidth();
			return value * scale;
		}

		private float ToUnitsY(float value)
		{
			return value * this.Display.Metrics.UnitHeight;
		}

		/// <summary>
		/// Grid colour is baked into mesh vertex colours, so colours are reapplied before the
		/// geometry rebuild.
		/// </summary>
		public void SetHorzGrid(ChartView.AxisStyle style)
		{
			this.horzGrid = style;
			this.ApplyColours();
			this.RebuildGeometry();
		}

		/// <summary>
		/// Works like SetHorzGrid, but only overwrites the non-null fields of the current style.
		/// </summary>
		public void UpdateHorzGrid(bool? showGrid = null, float? gridWidth = null, Engine.ColourRGBA? gridColour = null, bool? showMarks = null, Vector2? markOffset = null, Engine.ColourRGBA? markColour = null)
		{
			if (showGrid.HasValue)
			{
				this.horzGrid.ShowGrid = showGrid.Value;
			}
			if (gridWidth.HasValue)
			{
				this.horzGrid.GridWidth = gridWidth.Value;
			}
			if (gridColour.HasValue)
			{
				this.horzGrid.GridColour = gridColour.Value;
			}
			if (showMarks.HasValue)
			{
				this.horzGrid.ShowMarks = showMarks.Value;
			}
			if (markOffset.HasValue)
			{
				this.horzGrid.MarkOffset = markOffset.Value;
			}
			if (markColour.HasValue)
			{
				this.horzGrid.MarkColour = markColour.Value;
			}
			this.ApplyColours();
			this.RebuildGeometry();
		}

		/// <summary>
		/// Sets the horizontal mark label scale and colour without reapplying colours or
		/// rebuilding. DrawLabels reads both values on the next frame.
		/// </summary>
		public void SetHorzGridOffset(float offset, Engine.ColourRGBA colour)
		{
			this.horzGrid.MarkOffset = new Vector2(offset, offset);
			this.horzGrid.MarkColour = colour;
		}

		public void SetVertGrid(ChartView.AxisStyle style)
		{
			this.vertGrid = style;
			this.ApplyColours();
			this.RebuildGeometry();
		}

		public void UpdateVertGrid(bool? showGrid = null, float? gridWidth = null, Engine.ColourRGBA? gridColour = null, bool? showMarks = null, Vector2? markOffset = null, Engine.ColourRGBA? markColour = null)
		{
			if (showGrid.HasValue)
			{
				this.vertGrid.ShowGrid = showGrid.Value;
			}
			if (gridWidth.HasValue)
			{
				this.vertGrid.GridWidth = gridWidth.Value;
			}
			if (gridColour.HasValue)
			{
				this.vertGrid.GridColour = gridColour.Value;
			}
			if (showMarks.HasValue)
			{
				this.vertGrid.ShowMarks = showMarks.Value;
			}
			if (markOffset.HasValue)
			{
				this.vertGrid.MarkOffset = markOffset.Value;
			}
			if (markColour.HasValue)
			{
				this.vertGrid.MarkColour = markColour.Value;
			}
			this.ApplyColours();
			this.RebuildGeometry();
		}

		/// <summary>
		/// Outer colours the frame, main colours the mark quads, and accent colours the tick bars.
		/// </summary>
		public void SetColours(ChartView.ColourSet2 colourSet)
		{
			this.colours = colourSet;
			this.ApplyColours();
		}

		/// <summary>
		/// Overload that changes only the colours passed as non-null.
		/// </summary>
		public void SetColours(Engine.ColourRGBA? outer, Engine.ColourRGBA? main, Engine.ColourRGBA? accent)
		{
			if (outer.HasValue)
				this.colours.OuterColour = new Engine.ColourRGBA(outer.Value);
			if (main.HasValue)
				this.colours.MainColour = new Engine.ColourRGBA(main.Value);
			if (accent.HasValue)
				this.colours.AccentColour = new Engine.ColourRGBA(accent.Value);
			this.ApplyColours();
		}

		/// <summary>
		/// With autoscaling off, RefreshSeries keeps the current horizontal and vertical ranges
		/// instead of deriving them from the data. Only ResetState turns it back on.
		/// </summary>
		public void DisableAutoScale()
		{
			this.autoScale = false;
		}

		/// <summary>
		/// Makes AdjustVertRange pin vertMin to zero on every refresh; ResetState clears the
		/// setting.
		/// </summary>
		public void EnableZeroBase()
		{
			this.zeroBase = true;
		}

		public void SetVertPadding(float? percent)
		{
			this.vertPaddingPercent = percent;
		}

		public void ClearSeries()
		{
			this.Series.Clear();
		}

		/// <summary>
		/// Creates a series, with defaults for anything not passed: width from the dialog metrics,
		/// line colour from the theme, and fill colour as the theme line colour darkened by 0.2.
		/// Its four meshes start empty. EnsureSeriesSlots gives it placeholder points for the
		/// current marks, and RebuildGeometry sizes the meshes. Returns the index to use with the
		/// other series methods.
		/// </summary>
		public int AddSeries(float? width = null, Engine.ColourRGBA? lineColour = null, Engine.ColourRGBA? fillColour = null, float? offsetRatio = null, float? scaleRatio = null)
		{
			ChartView.ChartSeries series = new ChartView.ChartSeries();
			if (width.HasValue)
			{
				series.Width = width.Value;
			}
			else
			{
				series.Width = this.GetMetrics().ChartLineWidth;
			}
			if (lineColour.HasValue)
			{
				series.LineColour = new Engine.ColourRGBA(lineColour.Value);
			}
			else
			{
				series.LineColour = new Engine.ColourRGBA(this.Host.Theme.ChartLineColour);
			}
			if (fillColour.HasValue)
			{
				series.FillColour = new Engine.ColourRGBA(fillColour.Value);
			}
			else
			{
				Engine.ColourRGB faded = this.Host.Theme.ChartLineColour.Darken(0.2f);
				series.FillColour = new Engine.ColourRGBA(faded);
			}
			series.OffsetRatio = offsetRatio;
			series.ScaleRatio = scaleRatio;
			series.ValuePairs = new List<ChartView.ValuePair>();
			series.IsRanged = false;
			series.DataSet = null;
			series.Points = new List<ChartView.PointSlot>();
			series.LineMesh = new Mesh(this.Host.Device, Mesh.MeshKind.Triangles, 0, null);
			series.LineMeshAlt = new Mesh(this.Host.Device, Mesh.MeshKind.Triangles, 0, null);
			series.BandMesh = new Mesh(this.Host.Device, Mesh.MeshKind.Triangles, 0, null);
			series.MarkerMesh = new Mesh(this.Host.Device, Mesh.MeshKind.Triangles, 0, null);
			this.Series.Add(series);
			// The new series is last in the list, so its index is Count - 1.
			this.EnsureSeriesSlots(this.Series.Count - 1);

			this.RebuildGeometry();
			return this.Series.Count - 1;
		}

		public int GetSeriesCount()
		{
			return this.Series.Count;
		}

		/// <summary>
		/// Gives a series with no explicit data one placeholder value pair and one empty point per
		/// horizontal interval, so drawing has slots to write into. Range charts and series filled
		/// by AddPoint are left alone. With 5 entries in horzMarks it creates 4 pairs, each with
		/// Value set to its mark value and Offset set to vertMin + 10.
		/// </summary>
		private void EnsureSeriesSlots(int index)
		{
			if (index < 0 || index >= this.Series.Count)
			{
				Log2.LogNoteD(null);
				return;
			}
			ChartView.ChartSeries series = this.Series[index];
			if (this.IsRangeKind() || series.IsRanged)
			{
				return;
			}
			if (this.horzMarks == null)
			{
				return;
			}
			// The placeholders are rebuilt only when the count no longer matches, so repeated
			// calls keep the existing pairs.
			if (series.ValuePairs.Count != this.horzMarks.Length - 1)
			{
				series.ValuePairs.Clear();
				if (this.horzMarks != null && this.horzMarks.Length > 1)
				{
					for (int i = 0; i < this.horzMarks.Length - 1; i++)
					{
						series.ValuePairs.Add(new ChartView.ValuePair
						{
							Offset = this.vertMin + new decimal(10),
							Value = this.horzMarks[i].Value
						});
					}
				}
			}
			if (series.Points.Count != this.horzMarks.Length - 1)
			{
				series.Points = new List<ChartView.PointSlot>();
				if (this.horzMarks != null && this.horzMarks.Length > 1)
				{
					for (int j = 0; j < this.horzMarks.Length - 1; j++)
					{
						series.Points.Add(new ChartView.PointSlot());
					}
				}
			}
		}

		/// <summary>
		/// Writes tinted colours into every vertex colour of the shared meshes, then of the series
		/// meshes. RebuildGeometry calls it after each Resize so that new triangles receive
		/// colours.
		/// </summary>
		private void ApplyColours()
		{
			Engine.ColourRGBA? tint = this.GetTint();
			Engine.ColourRGBA outerColour = Button.ApplyTint(this.colours.OuterColour, tint);
			Engine.ColourRGBA mainColour = Button.ApplyTint(this.colours.MainColour, tint);
			Engine.ColourRGBA horzGridColour = Button.ApplyTint(this.horzGrid.GridColour, tint);
			Engine.ColourRGBA vertGridColour = Button.ApplyTint(this.vertGrid.GridColour, tint);
			Engine.ColourRGBA accentColour = Button.ApplyTint(this.colours.AccentColour, tint);

			// These loop bounds match the triangle counts the meshes were created with in the
			// constructor.
			for (int i = 0; i < 4; i++)
			{
				this.frameMesh.SetColour(i, outerColour);
			}
			for (int j = 0; j < 2; j++)
			{
				this.volumeLineMesh.SetColour(j, this.colours.OuterColour);
			}
			for (int l = 0; l < 2; l++)
			{
				this.minorMarkMesh.SetColour(l, mainColour);
				this.majorMarkMesh.SetColour(l, mainColour);
				this.horzMarkMesh.SetColour(l, mainColour);
			}
			for (int m = 0; m < 2; m++)
			{
				this.horzGridMesh.SetColour(m, horzGridColour);
			}
			for (int n = 0; n < 2; n++)
			{
				this.vertGridMesh.SetColour(n, vertGridColour);
			}
			for (int k = 0; k < this.tickMesh.GetTriangleCount(); k++)
			{
				this.tickMesh.SetColour(k, accentColour);
			}
			this.ApplySeriesColours(tint);
		}

		/// <summary>
		/// Step charts use two meshes: LineMesh holds the filled area and takes the fill colour,
		/// while LineMeshAlt holds the line and takes the line colour. Other kinds colour LineMesh
		/// with the line colour. Range candles later get per-cell colours from BuildCell.
		/// </summary>
		private void ApplySeriesColours(Engine.ColourRGBA? tint)
		{
			foreach (ChartView.ChartSeries series in this.Series)
			{
				if (this.layout.Kind == ChartView.ChartKind.Step)
				{
					if (series.LineMesh.HasData())
					{
						for (int j = 0; j < series.LineMesh.GetTriangleCount(); j++)
						{
							Engine.ColourRGBA fill = Button.ApplyTint(series.FillColour, tint);
							series.LineMesh.SetColour(j, fill);
						}
					}
					if (series.LineMeshAlt.HasData())
					{
						for (int l = 0; l < series.LineMeshAlt.GetTriangleCount(); l++)
						{
							Engine.ColourRGBA line = Button.ApplyTint(series.LineColour, tint);
							series.LineMeshAlt.SetColour(l, line);
						}
					}
				}
				else
				{
					if (series.LineMesh.HasData())
					{
						for (int m = 0; m < series.LineMesh.GetTriangleCount(); m++)
						{
							Engine.ColourRGBA line = Button.ApplyTint(series.LineColour, tint);
							series.LineMesh.SetColour(m, line);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the four end labels; passing null for all four removes them. DrawLabels draws the
		/// numeric mark labels only while this object exists, so clearing it also hides the mark
		/// labels.
		/// </summary>
		public void SetAxisLabels(string top, string bottom, string start, string end)
		{
			if (top == null && bottom == null && start == null && end == null)
			{
				this.axisLabels = null;
				return;
			}
			this.axisLabels = new ChartView.AxisLabels();
			if (top != null)
			{
				this.axisLabels.TopLabel = new LocalizedText(top);
			}
			else
			{
				this.axisLabels.TopLabel = null;
			}
			if (bottom != null)
			{
				this.axisLabels.BottomLabel = new LocalizedText(bottom);
			}
			else
			{
				this.axisLabels.BottomLabel = null;
			}
			if (start != null)
			{
				this.axisLabels.StartLabel = new LocalizedText(start);
			}
			else
			{
				this.axisLabels.StartLabel = null;
			}
			if (end != null)
			{
				this.axisLabels.EndLabel = new LocalizedText(end);
				return;
			}
			this.axisLabels.EndLabel = null;
		}

		/// <summary>
		/// A scale of zero or less turns anchoring off and returns without rebuilding. Offset and
		/// scale are fractions of the cell width: an offset of 0.25 with a scale of 0.5 puts the
		/// bar in the middle half of its cell.
		/// </summary>
		public void SetAnchor(float offset, float scale)
		{
			if (scale <= 0f)
			{
				this.hasAnchor = false;
				return;
			}
			this.hasAnchor = true;
			this.anchorOffset = offset;
			this.anchorScale = scale;
			this.RebuildGeometry();
		}

		/// <summary>
		/// Empties a series' data and meshes, then refreshes it. When it is the only series, the
		/// marks are also reset to two blank entries with horzMarkCount 1 and no vertical marks, so
		/// the next data load starts from scratch.
		/// </summary>
		public void ResetSeries(int index)
		{
			if (index < 0 || index >= this.Series.Count)
			{
				Log2.LogNoteD(null);
				return;
			}
			ChartView.ChartSeries series = this.Series[index];
			series.ValuePairs.Clear();
			series.IsRanged = false;
			series.DataSet = null;
			series.Points.Clear();
			series.LineMesh.Resize((short)0);
			series.LineMeshAlt.Resize((short)0);
			series.BandMesh.Resize((short)0);
			series.MarkerMesh.Resize((short)0);
			if (index == 0 && this.Series.Count == 1)
			{
				this.vertMarks = new ChartView.VertMark[0];
				this.horzMarks = new ChartView.HorzMark[2];
				for (int i = 0; i < this.horzMarks.Length; i++)
				{
					this.horzMarks[i] = new ChartView.HorzMark();
				}
				this.horzMarkCount = 1;
			}
			// RefreshSeries with keepMarks false recomputes the ranges and marks from the
			// now-empty data.
			this.RefreshSeries(index, false, false);
		}

		public void ResetAllSeries()
		{
			for (int i = 0; i < this.Series.Count; i++)
			{
				this.ResetSeries(i);
			}
		}

		/// <summary>
		/// The first call on a series switches it to explicit data and discards the placeholder
		/// pairs from EnsureSeriesSlots. Value is the horizontal position and Offset is the
		/// vertical value. Pass refresh false while adding many points, then refresh once at the
		/// end, since each refresh re-sorts and rescans every pair. Returns the stored pair, or
		/// null for a bad index.
		/// </summary>
		public ChartView.ValuePair AddPoint(int seriesIndex, decimal value, decimal offset, bool refresh)
		{
			if (seriesIndex < 0 || seriesIndex >= this.Series.Count)
			{
				Log2.LogNoteD(null);
				return null;
			}
			ChartView.ChartSeries series = this.Series[seriesIndex];
			if (!series.IsRanged)
			{
				series.ValuePairs.Clear();
				series.IsRanged = true;
			}
			ChartView.ValuePair pair = new ChartView.ValuePair
			{
				Value = value,
				Offset = offset
			};
			series.ValuePairs.Add(pair);
			if (refresh)
			{
				this.RefreshSeries(seriesIndex, false, false);
			}
			return pair;
		}

		/// <summary>
		/// Stores the time as seconds from DateUtil.ToSeconds. If the horizontal axis is not in
		/// date mode, it only logs a hint and still adds the point.
		/// </summary>
		public ChartView.ValuePair AddDatePoint(int seriesIndex, DateTime when, decimal offset, bool refresh)
		{
			if (!this.horzIsDate)
			{
				Log2.LogHint("Horz marks are not dates.");
			}
			return this.AddPoint(seriesIndex, (decimal)DateUtil.ToSeconds(when), offset, refresh);
		}

		/// <summary>
		/// Replaces a series' data with a candle set. Passing updateBase true keeps the vertBase
		/// that RefreshSeries derives instead of restoring the previous one.
		/// </summary>
		public void SetSeriesData(int seriesIndex, CandleSet data)
		{
			if (seriesIndex < 0 || seriesIndex >= this.Series.Count)
			{
				Log2.LogNoteD(null);
				return;
			}
			this.ResetSeries(seriesIndex);
			this.Series[seriesIndex].DataSet = data;
			this.RefreshSeries(seriesIndex, false, true);
		}

		/// <summary>
		/// Checks that the series has a candle set and that dataIndex lies within it. On success it
		/// also refreshes the series before returning true.
		/// </summary>
		public bool HasDataValue(int seriesIndex, int dataIndex)
		{
			if (seriesIndex < 0 || seriesIndex >= this.Series.Count)
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (this.Series[seriesIndex].DataSet == null)
			{
				Log2.LogNoteR(null);
				return false;
			}
			if (dataIndex < 0 || dataIndex >= this.Series[seriesIndex].DataSet.Candles.Count)
			{
				Log2.LogStep("Bad data num: " + dataIndex.ToString());
				return false;
			}
			this.RefreshSeries(seriesIndex, false, true);
			return true;
		}

		/// <summary>
		/// showLabels is read only by UpdateHorzLabels, where it selects local time over UTC for
		/// date labels. The change shows after the next mark update.
		/// </summary>
		public void HideLabels(bool hide = true)
		{
			this.showLabels = !hide;
		}

		public void ShowLabels(bool show = true)
		{
			this.showLabels = show;
		}

		/// <summary>
		/// Chooses between date-plus-time labels and time-only labels, and whether times include
		/// seconds. Takes effect on the next UpdateHorzLabels.
		/// </summary>
		public void SetDateFlags(bool dateShown, bool secondsShown)
		{
			this.showDate = dateShown;
			this.showSeconds = secondsShown;
		}

		public void ClearAnnotations()
		{
			if (this.Annotations == null)
			{
				return;
			}
			this.Annotations.Clear();
			this.Annotations = null;
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's object do not move the drawn annotation.
		/// </summary>
		public void AddAnnotation(ChartView.Annotation annotation)
		{
			if (this.Annotations == null)
			{
				this.Annotations = new List<ChartView.Annotation>();
			}
			this.Annotations.Add(new ChartView.Annotation(annotation));
		}

		/// <summary>
		/// Recomputes the ranges, marks and point slots of one series from its data, then rebuilds
		/// its cells. Candle data (Range kind) or explicit pairs are scanned for minimum and
		/// maximum, the largest volume and the smallest positive horizontal gap. Evenly spaced data
		/// gets one mark per point. Uneven data gets one mark per smallest gap, and each point
		/// snaps to the nearest mark. keepMarks reuses the current marks and slots, clearing only
		/// their contents.
		/// </summary>
		public void RefreshSeries(int seriesIndex, bool keepMarks = false, bool updateBase = false)
		{
			if (seriesIndex < 0 || seriesIndex >= this.Series.Count)
			{
				Log2.LogNoteD(null);
				return;
			}
			if (this.refreshing)
			{
				return;
			}
			this.refreshing = true;
			ChartView.ChartSeries series = this.Series[seriesIndex];
			// Clearing the ranges lets the scan below rebuild them from the first data item.
			// Placeholder series keep the current ranges, because neither scan runs for them.
			if (this.autoScale && (this.IsRangeKind() || series.IsRanged))
			{
				this.horzMin = default(decimal);
				this.horzMax = default(decimal);
				this.vertMin = default(decimal);
				this.vertMax = default(decimal);
			}
			if (!keepMarks)
			{
				this.horzMarkCount = 0;
			}
			// decimal(0, 0, 0, false, 1) is 0.0. The same value marks step as "not yet found"
			// below.
			this.volumeMax = new decimal(0, 0, 0, false, 1);
			bool irregular = false;
			decimal step = default(decimal);
			if (this.IsRangeKind())
			{
				if (series.DataSet != null)
				{
					CandleSet data = series.DataSet;
					bool vertStarted = false;
					for (int i = 0; i < data.Candles.Count; i++)
					{
						CellStyle candle = data.Candles[i];
						long time = DateUtil.ToSeconds(candle.Time);
						if (this.autoScale)
						{
							if (i == 0)
							{
								this.horzMin = time;
								this.horzMax = time;
							}
							else
							{
								// This branch is reached only when candles are not in ascending
								// time order.
								if (time < this.horzMin)
								{
									this.horzMin = time;
									Log2.LogNoteH(null);
								}
								if (time > this.horzMax)
								{
									this.horzMax = time;
								}
							}
							// The first candle seeds the vertical range with its low and high.
							if (!vertStarted)
							{
								this.vertMin = candle.Low;
								this.vertMax = candle.High;
								vertStarted = true;
							}
							if (vertStarted)
							{
								if (candle.Low < this.vertMin)
								{
									this.vertMin = candle.Low;
								}
								if (candle.High > this.vertMax)
								{
									this.vertMax = candle.High;
								}
							}
						}
						if (candle.Volume > this.volumeMax)
						{
							this.volumeMax = candle.Volume;
						}
						// Tracks the smallest positive time gap between neighbours. Once a gap
						// differs from the current smallest, the data counts as irregular. Gaps of
						// 60, 60 and 120 give step 60 and irregular true; 60, 60, 60 stays
						// regular. Zero and negative gaps are ignored.
						if (i > 0)
						{
							CellStyle previous = data.Candles[i - 1];
							decimal gap = time - DateUtil.ToSeconds(previous.Time);
							if (gap > decimal.Zero)
							{
								if (step != new decimal(0, 0, 0, false, 1) && gap != step)
								{
									irregular = true;
								}
								if (step == new decimal(0, 0, 0, false, 1) || gap < step)
								{
									step = gap;
								}
							}
						}
					}
				}
			}
			else if (series.IsRanged)
			{
				// Sorting by Value puts the pairs in horizontal order so the gap scan works. With
				// keepMarks, the existing order is kept.
				if (!keepMarks)
				{
					series.ValuePairs.Sort((x, y) => x.Value.CompareTo(y.Value));
				}
				bool vertStarted = false;
				for (int j = 0; j < series.ValuePairs.Count; j++)
				{
					ChartView.ValuePair pair = series.ValuePairs[j];
					if (this.autoScale)
					{
						if (j == 0)
						{
							this.horzMin = pair.Value;
							this.horzMax = pair.Value;
						}
						else
						{
							if (pair.Value < this.horzMin)
							{
								this.horzMin = pair.Value;
								Log2.LogNoteH(null);
							}
							if (pair.Value > this.horzMax)
							{
								this.horzMax = pair.Value;
							}
						}
						if (!vertStarted)
						{
							this.vertMin = pair.Offset;
							this.vertMax = pair.Offset;
							vertStarted = true;
						}
						if (vertStarted)
						{
							if (pair.Offset < this.vertMin)
							{
								this.vertMin = pair.Offset;
							}
							if (pair.Offset > this.vertMax)
							{
								this.vertMax = pair.Offset;
							}
						}
					}
					if (j > 0)
					{
						ChartView.ValuePair previous = series.ValuePairs[j - 1];
						decimal gap = pair.Value - previous.Value;
						if (gap > decimal.Zero)
						{
							if (step != new decimal(0, 0, 0, false, 1) && gap != step)
							{
								irregular = true;
							}
							if (step == new decimal(0, 0, 0, false, 1) || gap < step)
							{
								step = gap;
							}
						}
					}
				}
			}
			// Padding and the zero base adjust the range before the label decimals are derived
			// from it.
			this.AdjustVertRange();
			// Horizontal labels get zero decimals here. Vertical decimals follow the size of the
			// vertical span: a span of 0.05 gives 2.
			this.horzDecimals = default(decimal);
			this.vertDecimals = (decimal)this.GetDecimalPlaces(this.vertMax, this.vertMin);
			// Saved so the refresh leaves vertBase unchanged unless updateBase asks to keep the
			// new value.
			decimal savedBase = this.vertBase;
			// Regular spacing gives one mark per data point: 24 hourly candles give ApplyRange 24
			// marks from the first hour to the last.
			if (!irregular)
			{
				int pointCount = 0;
				if (this.IsRangeKind())
				{
					if (series.DataSet != null)
					{
						pointCount = series.DataSet.Candles.Count;
					}
				}
				else
				{
					pointCount = series.ValuePairs.Count;
				}
				if (pointCount > 0)
				{
					if (this.IsRangeKind() || series.IsRanged)
					{
						if (!keepMarks)
						{
							series.Points.Clear();
							for (int k = 0; k < pointCount; k++)
							{
								series.Points.Add(new ChartView.PointSlot());
							}
							// A rebuild is requested only when marks are replaced. The
							// RefreshSeries call inside it returns at the re-entry guard.
							this.ApplyRange(this.horzMin, this.horzMax, pointCount, this.vertMin, this.vertMax, !keepMarks);
						}
						else
						{
							foreach (ChartView.PointSlot slot in series.Points)
							{
								slot.Value = default(decimal?);
								slot.DataPoint = null;
							}
							this.ApplyRange(this.horzMin, this.horzMax, pointCount, this.vertMin, this.vertMax, !keepMarks);
						}
					}
				}
				if (this.IsRangeKind())
				{
					if (series.DataSet != null)
					{
						// Candle k goes straight into slot k, which relies on the points list
						// holding one slot per candle.
						this.BeginHorzValues();
						for (int k = 0; k < series.DataSet.Candles.Count; k++)
						{
							this.SetHorzValue(seriesIndex, k, default(decimal?), series.DataSet.Candles[k]);
						}
						// Cells are built explicitly afterwards, so EndHorzValues is told not to
						// build them.
						this.EndHorzValues(false);
						for (int k = 0; k < series.DataSet.Candles.Count; k++)
						{
							this.BuildCell(k, this.GetCellCount());
						}
					}
				}
				else
				{
					if (series.IsRanged)
					{
						this.BeginHorzValues();
						for (int k = 0; k < series.ValuePairs.Count; k++)
						{
							this.SetHorzValue(seriesIndex, k, new decimal?(series.ValuePairs[k].Offset), null);
						}
						this.EndHorzValues(false);
					}
					// Placeholder series also reach this loop and redraw with their existing slot
					// values.
					for (int k = 0; k < series.ValuePairs.Count; k++)
					{
						this.BuildCell(k, this.GetCellCount());
					}
				}
			}
			else
			{
				// Irregular spacing: a step of zero or less falls back to 1, which keeps the
				// division below defined.
				if (step <= decimal.Zero)
				{
					step = decimal.One;
				}
				// One cell per smallest step across the range: a range of 0 to 600 with step 60
				// gives 10 cells. The integer cast drops any remainder.
				int cellCount = (int)((this.horzMax - this.horzMin) / step);
				if (!keepMarks)
				{
					series.Points.Clear();
					for (int l = 0; l < cellCount; l++)
					{
						series.Points.Add(new ChartView.PointSlot());
					}
					this.ApplyRange(this.horzMin, this.horzMax, cellCount, this.vertMin, this.vertMax, !keepMarks);
				}
				else
				{
					foreach (ChartView.PointSlot slot in series.Points)
					{
						slot.Value = default(decimal?);
						slot.DataPoint = null;
					}
				}
				if (this.IsRangeKind())
				{
					if (series.DataSet != null)
					{
						this.BeginHorzValues();
						for (int m = 0; m < series.DataSet.Candles.Count; m++)
						{
							CellStyle candle = series.DataSet.Candles[m];
							long time = DateUtil.ToSeconds(candle.Time);
							// Linear search for the mark closest in time to this candle; ties keep
							// the earlier mark. With marks every 60 seconds starting at 0, a
							// candle at 130 lands on mark 2, at distance 10.
							int nearest = -1;
							decimal nearestDistance = default(decimal);
							for (int n = 0; n < cellCount; n++)
							{
								decimal distance = Math.Abs(this.horzMarks[n].Value - (decimal)time);
								if (nearest == -1 || distance < nearestDistance)
								{
									nearestDistance = distance;
									nearest = n;
								}
							}
							// nearest stays -1 only when cellCount is zero.
							if (nearest >= 0)
							{
								this.SetHorzValue(seriesIndex, nearest, default(decimal?), candle);
							}
							else
							{
								Log2.LogStep("Could not get horzMarkNum for point at " + time.ToString() + ".");
							}
						}
						this.EndHorzValues(true);
					}
				}
				else
				{
					this.BeginHorzValues();
					for (int m = 0; m < series.ValuePairs.Count; m++)
					{
						ChartView.ValuePair pair = series.ValuePairs[m];
						int nearest = -1;
						decimal nearestDistance = default(decimal);
						for (int n = 0; n < cellCount; n++)
						{
							decimal distance = Math.Abs(this.horzMarks[n].Value - pair.Value);
							if (nearest == -1 || distance < nearestDistance)
							{
								nearestDistance = distance;
								nearest = n;
							}
						}
						if (nearest >= 0)
						{
							this.SetHorzValue(seriesIndex, nearest, new decimal?(pair.Offset), null);
						}
						else
						{
							Log2.LogStep("Could not get horzMarkNum for point at " + pair.Value.ToString() + ".");
						}
					}
					this.EndHorzValues(true);
				}
			}
			if (!updateBase)
			{
				this.vertBase = savedBase;
			}
			// Mark values and labels are refreshed last, from the ranges found above.
			this.UpdateHorzMarks();
			this.refreshing = false;
		}

		/// <summary>
		/// Returns how many decimals vertical labels need: zero when the span is above 2, otherwise
		/// the negated magnitude. A span of 0.05 has magnitude -2 and gives 2 places. A zero span
		/// uses high itself.
		/// </summary>
		private int GetDecimalPlaces(decimal high, decimal low)
		{
			decimal span = high - low;
			if (span < decimal.Zero)
			{
				span = -span;
			}
			else
			{
				if (span == decimal.Zero)
				{
					span = high;
				}
			}
			decimal unit;
			int magnitude = ChartView.GetMagnitude(span, out unit);
			if (magnitude >= 0)
			{
				return 0;
			}
			return -magnitude;
		}

		/// <summary>
		/// With a padding percentage and a positive vertMax, the range becomes a window of vertMax
		/// × percent / 100 centred on the old midpoint. For min 40, max 60 and 50%, padding is 30
		/// and half is 15, giving 35 to 65. Zero base then forces vertMin to 0 and lifts a negative
		/// vertMax to 0.
		/// </summary>
		private void AdjustVertRange()
		{
			if (this.vertPaddingPercent.HasValue && this.vertMax > decimal.Zero)
			{
				decimal padding = this.vertMax * (decimal)this.vertPaddingPercent.Value * new decimal(1, 0, 0, false, 2);
				decimal middle = MathUtil.Midpoint(this.vertMin, this.vertMax);
				// decimal(20, 0, 0, false, 1) is 2.0, so half is padding divided by two.
				decimal half = padding / new decimal(20, 0, 0, false, 1);
				this.vertMax = middle + half;
				this.vertMin = middle - half;
			}
			if (this.zeroBase)
			{
				this.vertMin = default(decimal);
				if (this.vertMax < decimal.Zero)
				{
					this.vertMax = default(decimal);
				}
			}
		}

		private bool IsRangeKind()
		{
			return this.layout.Kind == ChartView.ChartKind.Range;
		}

		/// <summary>
		/// Bar and Range kinds draw one item per mark, so they accept a single mark. The other
		/// kinds join marks with segments and need at least two.
		/// </summary>
		private bool UsesCellMarks()
		{
			return this.layout.Kind == ChartView.ChartKind.Bar || this.IsRangeKind();
		}

		public void SetHorzRange(decimal min, decimal max, int markCount, decimal vertLow, decimal vertHigh, bool rebuild = true)
		{
			this.ApplyRange(min, max, markCount, vertLow, vertHigh, rebuild);
		}

		/// <summary>
		/// Switches the horizontal axis to date labels and applies the range from the two times,
		/// converted to seconds.
		/// </summary>
		public void SetDateRange(DateTime start, DateTime end, int markCount, decimal vertLow, decimal vertHigh, bool rebuild = true)
		{
			this.horzIsDate = true;
			this.ApplyRange((decimal)DateUtil.ToSeconds(start), (decimal)DateUtil.ToSeconds(end), markCount, vertLow, vertHigh, rebuild);
			this.ApplyRange((decimal)DateUtil.ToSeconds(start), (decimal)DateUtil.ToSeconds(end), markCount, vertLow, vertHigh, rebuild);
		}

		/// <summary>
		/// Validates and stores a new horizontal range and mark count, and allocates markCount + 1
		/// fresh marks, which drops any custom labels. It then sets the vertical range and vertBase
		/// and fits placeholder slots on every series. Invalid horizontal input leaves everything
		/// unchanged. An inverted vertical range is rejected only after the horizontal part has
		/// been stored. With rebuild false, the caller must rebuild geometry itself.
		/// </summary>
		private void ApplyRange(decimal min, decimal max, int markCount, decimal vertLow, decimal vertHigh, bool rebuild = true)
		{
			int minCount;
			if (this.UsesCellMarks())
			{
				minCount = 1;
			}
			else
			{
				minCount = 2;
			}
			if (markCount < minCount || min > max)
			{
				Log2.LogStep("Invalid Horz Parameters");
				return;
			}
			// One spare entry beyond markCount, because RebuildGeometry writes positions for
			// indices up to cellCount.
			this.horzMarks = new ChartView.HorzMark[markCount + 1];
			for (int i = 0; i < markCount + 1; i++)
			{
				this.horzMarks[i] = new ChartView.HorzMark();
			}
			this.horzMin = min;
			this.horzMax = max;
			this.horzMarkCount = markCount;
			if (vertLow > vertHigh)
			{
				Log2.LogStep("Invalid Vert Parameters");
				return;
			}
			this.vertBase = vertLow;
			this.vertMin = vertLow;
			this.vertMax = vertHigh;
			for (int j = 0; j < this.Series.Count; j++)
			{
				this.EnsureSeriesSlots(j);
			}
			if (!rebuild)
			{
				return;
			}
			// Mark values and labels are refreshed between two layout passes, so the second pass
			// works from the values UpdateHorzMarks has just filled in.
			this.RebuildGeometry();
			this.UpdateHorzMarks();
			this.RebuildGeometry();
		}

		/// <summary>
		/// Replaces the generated label of one mark with fixed text. IsCustomLabel makes
		/// UpdateHorzLabels leave that mark alone until ApplyRange allocates new marks.
		/// </summary>
		public void SetHorzMarkLabel(int index, string label)
		{
			if (this.horzMarks == null)
			{
				Log2.LogStep("Marks not setup");
				return;
			}
			if (index < 0 || index >= this.horzMarkCount)
			{
				Log2.LogStep("Invalid horz mark num: " + index.ToString());
				return;
			}
			if (this.horzMarks[index] == null)
			{
				Log2.LogNoteH(null);
				return;
			}
			this.horzMarks[index].PrimaryLabel = new LocalizedText(label);
			this.horzMarks[index].IsCustomLabel = true;
			this.horzMarks[index].DateLabel = null;
			this.horzMarks[index].TimeLabel = null;
		}

		/// <summary>
		/// Opens a batch of SetHorzValue calls; a nested call only logs.
		/// </summary>
		public void BeginHorzValues()
		{
			if (this.settingHorzValues)
			{
				Log2.LogNoteB(null);
			}
			this.settingHorzValues = true;
		}

		/// <summary>
		/// Writes one slot of a series: a vertical value for line-type kinds, or a candle for
		/// Range. It requires an open batch, a mark index below horzMarkCount, and a series whose
		/// point count equals horzMarkCount. Any failed check logs and writes nothing.
		/// </summary>
		public void SetHorzValue(int seriesIndex, int markIndex, decimal? value, CellStyle dataPoint = null)
		{
			if (!this.settingHorzValues)
			{
				Log2.LogStep("BeginSettingHorizontalMarkValues() not called.");
				return;
			}
			if (this.horzMarks == null)
			{
				Log2.LogStep("Marks not setup");
				return;
			}
			if (markIndex < 0 || markIndex >= this.horzMarkCount)
			{
				Log2.LogStep("Invalid horz mark num: " + markIndex.ToString());
				return;
			}
			if (seriesIndex < 0 || seriesIndex >= this.Series.Count)
			{
				Log2.LogStep("Invalid line num: " + seriesIndex.ToString());
				return;
			}
			ChartView.ChartSeries series = this.Series[seriesIndex];
			if (series.Points.Count != this.horzMarkCount)
			{
				Log2.LogStep(string.Concat(new string[]
				{
					"Line not ok (",
					series.Points.Count.ToString(),
					"!=",
					this.horzMarkCount.ToString(),
					")."
				}));
				return;
			}
			series.Points[markIndex].Value = value;
			series.Points[markIndex].DataPoint = dataPoint;
		}

		/// <summary>
		/// Closes the batch and, unless build is false, rebuilds the triangles of every cell.
		/// </summary>
		public void EndHorzValues(bool build = true)
		{
			if (build)
			{
				int cellCount = this.GetCellCount();
				for (int i = 0; i < cellCount; i++)
				{
					this.BuildCell(i, cellCount);
				}
			}
			this.settingHorzValues = false;
		}

		public int GetHorzMarkCount()
		{
			return this.horzMarkCount;
		}

		/// <summary>
		/// Spreads mark values evenly from horzMin to horzMax: 5 marks over 0 to 100 give 0, 25,
		/// 50, 75 and 100. With too few marks or an inverted range, it falls back to minCount marks
		/// and writes horzMin and horzMax into the first two entries, so horzMarks must hold at
		/// least two. Labels are regenerated afterwards.
		/// </summary>
		private void UpdateHorzMarks()
		{
			if (this.horzMarks == null)
			{
				return;
			}
			decimal span = this.horzMax - this.horzMin;
			int minCount;
			if (this.UsesCellMarks())
			{
				minCount = 1;
			}
			else
			{
				minCount = 2;
			}
			if (span >= decimal.Zero && this.horzMarkCount > minCount)
			{
				this.horzMarks[0].Value = this.horzMin;
				this.horzMarks[this.horzMarkCount - 1].Value = this.horzMax;
				if (this.UsesCellMarks())
				{
					for (int i = 1; i < this.horzMarkCount; i++)
					{
						this.horzMarks[i].Value = this.horzMin + (decimal)i * span / (decimal)(this.horzMarkCount - 1);
					}
				}
				else
				{
					for (int i = 1; i < this.horzMarkCount; i++)
					{
						this.horzMarks[i].Value = this.horzMin + (decimal)i * span / (decimal)(this.horzMarkCount - 1);
					}
				}
			}
			else
			{
				this.horzMarkCount = minCount;
				this.horzMarks[0].Value = this.horzMin;
				this.horzMarks[1].Value = this.horzMax;
			}
			this.UpdateHorzLabels();
		}

		/// <summary>
		/// Builds the text for each non-custom mark. In date mode (Range kind or a date range), the
		/// value becomes a DateTime and yields either a date label plus a time label, or a
		/// time-only primary label. In numeric mode the value is formatted with horzDecimals
		/// places. Finishes by measuring the widest label.
		/// </summary>
		private void UpdateHorzLabels()
		{
			for (int i = 0; i < this.horzMarkCount; i++)
			{
				if (!this.horzMarks[i].IsCustomLabel)
				{
					if (this.IsRangeKind() || this.horzIsDate)
					{
						DateTime dateTime;
						if (this.showLabels)
						{
							// showLabels selects local time; otherwise times are shown in UTC.
							dateTime = TimeUtil.FromSecondsLocal((long)this.horzMarks[i].Value);
						}
						else
						{
							dateTime = TimeUtil.FromSecondsUtc((long)this.horzMarks[i].Value);
						}
						if (this.showDate)
						{
							this.horzMarks[i].DateLabel = new LocalizedText(dateTime.ToString("MMM d"));
							if (this.showSeconds)
							{
								this.horzMarks[i].TimeLabel = new LocalizedText(dateTime.ToString("HH:mm:ss"));
							}
							else
							{
								this.horzMarks[i].TimeLabel = new LocalizedText(dateTime.ToString("HH:mm"));
							}
							this.horzMarks[i].PrimaryLabel = null;
						}
						else
						{
							if (this.showSeconds)
							{
								this.horzMarks[i].PrimaryLabel = new LocalizedText(dateTime.ToString("HH:mm:ss"));
							}
							else
							{
								this.horzMarks[i].PrimaryLabel = new LocalizedText(dateTime.ToString("HH:mm"));
							}
							this.horzMarks[i].DateLabel = null;
							this.horzMarks[i].TimeLabel = null;
						}
					}
					else
					{
						this.horzMarks[i].PrimaryLabel = new LocalizedText(this.horzMarks[i].Value.ToString("N" + this.horzDecimals.ToString()));
						this.horzMarks[i].DateLabel = null;
						this.horzMarks[i].TimeLabel = null;
					}
				}
			}
			this.MeasureHorzLabels();
		}

		/// <summary>
		/// Finds the label with the most characters across all primary, date and time labels (later
		/// labels win ties) and measures only that one, as the width to reserve for each label. If
		/// no label, font or measurement is available, the previous width is kept.
		/// </summary>
		private void MeasureHorzLabels()
		{
			if (ArrayUtil.IsNullOrEmpty<ChartView.HorzMark>(this.horzMarks, false))
			{
				Log2.LogNoteR(null);
				return;
			}
			LocalizedText longest = null;
			int longestLength = 0;
			for (int i = 0; i < this.horzMarks.Length; i++)
			{
				int primaryLength = TextExtensions.Length(this.horzMarks[i].PrimaryLabel);
				int dateLength = TextExtensions.Length(this.horzMarks[i].DateLabel);
				int timeLength = TextExtensions.Length(this.horzMarks[i].TimeLabel);
				if (primaryLength >= longestLength)
				{
					longestLength = primaryLength;
					longest = this.horzMarks[i].PrimaryLabel;
				}
				if (dateLength >= longestLength)
				{
					longestLength = dateLength;
					longest = this.horzMarks[i].DateLabel;
				}
				if (timeLength >= longestLength)
				{
					longestLength = timeLength;
					longest = this.horzMarks[i].TimeLabel;
				}
			}
			if (longest == null)
			{
				return;
			}
			TextRenderer font = this.Host.Fonts.GetRenderer(this.Layer, true);
			if (font == null)
			{
				return;
			}
			float? width = longest.MeasureWidth(font);
			if (!width.HasValue)
			{
				return;
			}
			this.maxHorzLabelWidth = width.Value;
		}

		/// <summary>
		/// Full layout pass. It resizes the series meshes for the current cell count and kind,
		/// refreshes every series on its current marks, and computes the plot rectangle and label
		/// anchors from Bounds and the layout sizes. It then fills the shared meshes, positions the
		/// horizontal marks, rebuilds the cells and derives the vertical marks. When the widest
		/// vertical label changes, it calls itself again, because that width moves plotLeft or
		/// plotRight.
		/// </summary>
		internal override void RebuildGeometry()
		{
			// Returns before the constructor has created the meshes.
			if (this.frameMesh == null)
			{
				return;
			}
			int cellCount;
			int minCells;
			this.GetCellCounts(out cellCount, out minCells);
			for (int k = 0; k < this.Series.Count; k++)
			{
				ChartView.ChartSeries series = this.Series[k];
				if (cellCount >= minCells)
				{
					int triangles;
					// Triangles per cell: a candle needs four (a wick quad and a body quad); every
					// other kind needs one quad. Step also needs a second mesh of the same size
					// for its line.
					if (this.layout.Kind == ChartView.ChartKind.Range)
					{
						triangles = cellCount * 4;
					}
					else
					{
						triangles = cellCount * 2;
					}
					if (series.LineMesh.GetTriangleCount() != triangles)
					{
						series.LineMesh.Release();
						// Triangle counts are passed as short, so a count of 32767 or more is not
						// allocated.
						if (triangles < 32767)
						{
							series.LineMesh.Resize((short)triangles);
							this.ApplyColours();
						}
						else
						{
							Log2.LogStep("Too many horz values.");
						}
					}
					if (this.layout.Kind == ChartView.ChartKind.Step)
					{
						if (series.LineMeshAlt.GetTriangleCount() != triangles)
						{
							series.LineMeshAlt.Release();
							if (triangles < 32767)
							{
								series.LineMeshAlt.Resize((short)triangles);
								this.ApplyColours();
							}
							else
							{
								Log2.LogStep("Too many horz values.");
							}
						}
					}
					else
					{
						if (series.LineMeshAlt.GetTriangleCount() != 0)
						{
							series.LineMeshAlt.Resize((short)0);
						}
					}
					// Range kind adds one volume-bar quad per cell in BandMesh, plus twelve marker
					// triangles per cell: three moving-average strips of four triangles each.
					if (this.layout.Kind == ChartView.ChartKind.Range)
					{
						triangles = cellCount * 2;
						if (series.BandMesh.GetTriangleCount() != triangles)
						{
							series.BandMesh.Release();
							if (triangles < 32767)
							{
								series.BandMesh.Resize((short)triangles);
								this.ApplyColours();
							}
						}
						triangles = cellCount * 12;
						if (series.MarkerMesh.GetTriangleCount() != triangles)
						{
							series.MarkerMesh.Release();
							if (triangles < 32767)
							{
								series.MarkerMesh.Resize((short)triangles);
								this.ApplyColours();
							}
						}
					}
				}
				else
				{
					series.LineMesh.Release();
					series.LineMeshAlt.Release();
					series.BandMesh.Release();
					series.MarkerMesh.Release();
				}
			}
			// With keepMarks true, series values are re-placed on the existing marks without
			// changing them.
			for (int l = 0; l < this.Series.Count; l++)
			{
				this.RefreshSeries(l, true, false);
			}
			// Vertical labels go on the right for Range charts or when ReverseLabels is explicitly
			// false; null or true puts them on the left.
			if (this.IsRangeKind() || this.layout.ReverseLabels == false)
			{
				this.labelsOnLeft = false;
			}
			else
			{
				this.labelsOnLeft = true;
			}
			this.hideVolumeStrip = true;
			if (this.IsRangeKind() && !this.hideVolumeStrip)
			{
				this.volumeStripHeight = 40f;
			}
			else
			{
				this.volumeStripHeight = 0f;
			}
			// Layout sizes are converted separately for each axis, since horizontal and vertical
			// units can differ.
			float axisPaddingX = this.ToUnitsX(this.layout.AxisPadding);
			float axisPaddingY = this.ToUnitsY(this.layout.AxisPadding);
			float sideWidthX = this.ToUnitsX(this.layout.SideLabelWidth);
			float sideWidthY = this.ToUnitsY(this.layout.SideLabelWidth);
			float gapX = this.ToUnitsX(this.layout.LabelGap);
			float gapY = this.ToUnitsY(this.layout.LabelGap);
			float markLengthX = this.ToUnitsX(this.layout.BottomLabelHeight);
			float markLengthY = this.ToUnitsY(this.layout.BottomLabelHeight);
			float halfMarkLength = markLengthX / 2f;
			float halfSideWidthX = sideWidthX / 2f;
			float halfSideWidthY = sideWidthY / 2f;
			// The label side reserves room for the widest vertical label scaled by the vertical
			// mark offset, plus the mark length, a 3-unit gap and a label gap.
			if (this.labelsOnLeft)
			{
				this.plotLeft = this.Bounds.X + gapX + this.vertLabelWidth * this.vertGrid.MarkOffset.X + markLengthX + 3f + gapX;
				this.plotRight = this.Bounds.X + this.Bounds.W - gapX - gapX;
				this.frameRight = this.plotRight;
			}
			else
			{
				this.plotLeft = this.Bounds.X + gapX;
				this.plotRight = this.Bounds.X + this.Bounds.W - gapX - gapX - this.vertLabelWidth * this.vertGrid.MarkOffset.X - markLengthX - 3f;
				this.frameRight = this.Bounds.X + this.Bounds.W - gapX - gapX;
			}
			this.plotTop = this.Bounds.Y + gapY;
			// A title pushes the plot down by one line of text plus a gap; 10 units are used when
			// no font is available.
			if (this.HasTitle())
			{
				TextRenderer font = this.Host.Fonts.GetRenderer(this.Layer, true);
				if (font != null)
				{
					this.plotTop += font.TextHeight() * this.TextScaleX + gapY;
				}
				else
				{
					this.plotTop += 10f + gapY;
				}
			}
			// The frame bottom sits 16 units plus a gap above the widget's bottom edge; horizontal
			// labels start at the frame bottom.
			this.frameBottom = this.Bounds.Y + this.Bounds.H - gapY - 16f;
			this.plotBottom = this.frameBottom - this.volumeStripHeight;
			this.plotArea = new Engine.Dimension(this.plotLeft, this.plotTop, this.plotRight - this.plotLeft, this.plotBottom - this.plotTop);
			if (this.labelsOnLeft)
			{
				this.vertLabelX = this.plotLeft - markLengthX - 3f;
			}
			else
			{
				this.vertLabelX = this.plotRight + markLengthX + 3f;
			}
			this.topLabelY = this.plotTop;
			this.bottomLabelX = this.vertLabelX;
			this.bottomLabelY = this.plotBottom - axisPaddingY;
			this.startLabelX = this.plotLeft + axisPaddingX;
			this.startLabelY = this.frameBottom;
			if (this.layout.Placement == ChartView.LabelPlacement.Outside)
			{
				this.startLabelY += markLengthY + 3f;
			}
			this.endLabelX = this.plotRight;
			this.endLabelY = this.startLabelY;
			// The tick mesh is a horizontal bar across the top of the plot plus a vertical bar on
			// the side away from the vertical labels, each LabelWidth thick.
			float halfLabelWidthX = this.ToUnitsX(this.layout.LabelWidth) / 2f;
			float halfLabelWidthY = this.ToUnitsY(this.layout.LabelWidth) / 2f;
			float tickLeft = this.Bounds.X + gapX;
			if (this.labelsOnLeft)
			{
				tickLeft = this.plotLeft;
			}
			float tickRight = this.Bounds.Right - gapX - halfLabelWidthX;
			if (!this.labelsOnLeft)
			{
				tickRight = this.plotRight;
			}
			float tickTop = this.plotTop - halfLabelWidthY;
			float tickBottom = this.frameBottom;
			this.tickMesh.SetTriangle(0, tickLeft - halfLabelWidthX, tickTop - halfLabelWidthY, 0f, tickRight, tickTop + halfLabelWidthY, 0f, tickLeft - halfLabelWidthX, tickTop + halfLabelWidthY, 0f);
			this.tickMesh.SetTriangle(1, tickLeft - halfLabelWidthX, tickTop - halfLabelWidthY, 0f, tickRight, tickTop - halfLabelWidthY, 0f, tickRight, tickTop + halfLabelWidthY, 0f);
			if (this.labelsOnLeft)
			{
				this.tickMesh.SetTriangle(2, tickRight - halfLabelWidthX, tickTop, 0f, tickRight + halfLabelWidthX, tickBottom, 0f, tickRight - halfLabelWidthX, tickBottom, 0f);
				this.tickMesh.SetTriangle(3, tickRight - halfLabelWidthX, tickTop, 0f, tickRight + halfLabelWidthX, tickTop, 0f, tickRight + halfLabelWidthX, tickBottom, 0f);
			}
			else
			{
				this.tickMesh.SetTriangle(2, tickLeft - halfLabelWidthX, tickTop, 0f, tickLeft + halfLabelWidthX, tickBottom, 0f, tickLeft - halfLabelWidthX, tickBottom, 0f);
				this.tickMesh.SetTriangle(3, tickLeft - halfLabelWidthX, tickTop, 0f, tickLeft + halfLabelWidthX, tickTop, 0f, tickLeft + halfLabelWidthX, tickBottom, 0f);
			}
			// The frame is a vertical strip, AxisPadding wide, on the label side of the plot, plus
			// a horizontal strip, AxisPadding high, along the frame bottom.
			if (this.labelsOnLeft)
			{
				this.frameMesh.SetTriangle(0, this.plotLeft, this.plotTop, 0f, this.plotLeft + axisPaddingX, this.frameBottom, 0f, this.plotLeft, this.frameBottom, 0f);
				this.frameMesh.SetTriangle(1, this.plotLeft, this.plotTop, 0f, this.plotLeft + axisPaddingX, this.plotTop, 0f, this.plotLeft + axisPaddingX, this.frameBottom, 0f);
				this.frameMesh.SetTriangle(2, this.plotLeft, this.frameBottom - axisPaddingY, 0f, this.frameRight, this.frameBottom - axisPaddingY, 0f, this.frameRight, this.frameBottom, 0f);
				this.frameMesh.SetTriangle(3, this.plotLeft, this.frameBottom - axisPaddingY, 0f, this.frameRight, this.frameBottom, 0f, this.plotLeft, this.frameBottom, 0f);
				if (this.volumeStripHeight > 0f)
				{
					this.volumeLineMesh.SetTriangle(0, this.plotLeft, this.plotBottom - axisPaddingY, 0f, this.frameRight, this.plotBottom - axisPaddingY, 0f, this.frameRight, this.plotBottom, 0f);
					this.volumeLineMesh.SetTriangle(1, this.plotLeft, this.plotBottom - axisPaddingY, 0f, this.frameRight, this.plotBottom, 0f, this.plotLeft, this.plotBottom, 0f);
				}
			}
			else
			{
				this.frameMesh.SetTriangle(0, this.plotRight - axisPaddingX, this.plotTop, 0f, this.plotRight, this.frameBottom, 0f, this.plotRight - axisPaddingX, this.frameBottom, 0f);
				this.frameMesh.SetTriangle(1, this.plotRight - axisPaddingX, this.plotTop, 0f, this.plotRight, this.plotTop, 0f, this.plotRight, this.frameBottom, 0f);
				this.frameMesh.SetTriangle(2, this.plotLeft, this.frameBottom - axisPaddingY, 0f, this.frameRight, this.frameBottom - axisPaddingY, 0f, this.frameRight, this.frameBottom, 0f);
				this.frameMesh.SetTriangle(3, this.plotLeft, this.frameBottom - axisPaddingY, 0f, this.frameRight, this.frameBottom, 0f, this.plotLeft, this.frameBottom, 0f);
				if (this.volumeStripHeight > 0f)
				{
					this.volumeLineMesh.SetTriangle(0, this.plotLeft, this.plotBottom - axisPaddingY, 0f, this.frameRight, this.plotBottom - axisPaddingY, 0f, this.frameRight, this.plotBottom, 0f);
					this.volumeLineMesh.SetTriangle(1, this.plotLeft, this.plotBottom - axisPaddingY, 0f, this.frameRight, this.plotBottom, 0f, this.plotLeft, this.plotBottom, 0f);
				}
			}
			// The mark quads are built centred on y = 0 (vertical marks) or x = 0 (horizontal
			// marks), so DrawChart can translate one mesh to every mark. Minor marks are half the
			// length of major ones.
			if (this.labelsOnLeft)
			{
				this.minorMarkMesh.SetTriangle(0, this.plotLeft - halfMarkLength, -halfSideWidthY, 0f, this.plotLeft, -halfSideWidthY, 0f, this.plotLeft, halfSideWidthY, 0f);
				this.minorMarkMesh.SetTriangle(1, this.plotLeft - halfMarkLength, -halfSideWidthY, 0f, this.plotLeft, halfSideWidthY, 0f, this.plotLeft - halfMarkLength, halfSideWidthY, 0f);
				this.majorMarkMesh.SetTriangle(0, this.plotLeft - markLengthX, -halfSideWidthY, 0f, this.plotLeft, -halfSideWidthY, 0f, this.plotLeft, halfSideWidthY, 0f);
				this.majorMarkMesh.SetTriangle(1, this.plotLeft - markLengthX, -halfSideWidthY, 0f, this.plotLeft, halfSideWidthY, 0f, this.plotLeft - markLengthX, halfSideWidthY, 0f);
			}
			else
			{
				this.minorMarkMesh.SetTriangle(0, this.plotRight, -halfSideWidthY, 0f, this.plotRight + halfMarkLength, -halfSideWidthY, 0f, this.plotRight + halfMarkLength, halfSideWidthY, 0f);
				this.minorMarkMesh.SetTriangle(1, this.plotRight, -halfSideWidthY, 0f, this.plotRight + halfMarkLength, halfSideWidthY, 0f, this.plotRight, halfSideWidthY, 0f);
				this.majorMarkMesh.SetTriangle(0, this.plotRight, -halfSideWidthY, 0f, this.plotRight + markLengthX, -halfSideWidthY, 0f, this.plotRight + markLengthX, halfSideWidthY, 0f);
				this.majorMarkMesh.SetTriangle(1, this.plotRight, -halfSideWidthY, 0f, this.plotRight + markLengthX, halfSideWidthY, 0f, this.plotRight, halfSideWidthY, 0f);
			}
			this.horzMarkMesh.SetTriangle(0, -halfSideWidthX, this.frameBottom, 0f, halfSideWidthX, this.frameBottom + markLengthY, 0f, -halfSideWidthX, this.frameBottom + markLengthY, 0f);
			this.horzMarkMesh.SetTriangle(1, -halfSideWidthX, this.frameBottom, 0f, halfSideWidthX, this.frameBottom, 0f, halfSideWidthX, this.frameBottom + markLengthY, 0f);
			// Mark positions are stored as fractions of half the viewport width. With a viewport
			// 800 wide, a mark at x 55 gets 55 / 400 = 0.1375. Range kind shifts each mark by half
			// a cell so it sits at the candle centre.
			if (this.horzMarks != null && cellCount >= minCells)
			{
				float usableWidth = this.plotRight - this.plotLeft - sideWidthX;
				float leftOffset;
				if (this.labelsOnLeft)
				{
					leftOffset = axisPaddingX;
				}
				else
				{
					leftOffset = 0f;
				}
				for (int m = 0; m < cellCount + 1; m++)
				{
					float slot = m;
					if (this.IsRangeKind())
					{
						slot += 0.5f;
					}
					if (m < this.horzMarks.Length)
					{
						this.horzMarks[m].Position = (decimal)(slot * (usableWidth - axisPaddingX) / cellCount + this.plotLeft + halfSideWidthX + leftOffset) / ((decimal)this.Host.Camera.GetViewport().W / new decimal(20, 0, 0, false, 1));
					}
					else if (m != 2)
					{
						Log2.LogStep(string.Format("Bad index {0} ({1}).", (object)m, (object)this.horzMarks.Length));
					}
				}
				this.cellWidth = 0f;
				if (cellCount > 0)
				{
					// Converting the gap between the first two marks back to screen units gives
					// the width of one cell.
					this.cellWidth = (float)(this.horzMarks[1].Position - this.horzMarks[0].Position) * (this.Host.Camera.GetViewport().W / 2f);
				}
			}
			foreach (ChartView.ChartSeries series in this.Series)
			{
				if (series.LineMesh.HasData())
				{
					for (int m = 0; m < cellCount; m++)
					{
						this.BuildCell(m, cellCount);
					}
				}
			}
			// The grid quads span the full plot height (horizontal grid) or width (vertical grid),
			// again centred on zero so they can be translated.
			if (this.horzGrid.ShowGrid || this.horzGrid.ShowMarks)
			{
				float halfGrid = this.horzGrid.GridWidth / 2f;
				this.horzGridMesh.SetRect(0, 1, new Vector3(-halfGrid, this.plotTop, 0f), new Vector3(halfGrid, this.frameBottom, 0f));
			}
			if (this.vertGrid.ShowGrid || this.vertGrid.ShowMarks)
			{
				float halfGrid = this.vertGrid.GridWidth / 2f;
				this.vertGridMesh.SetRect(0, 1, new Vector3(this.plotLeft, -halfGrid, 0f), new Vector3(this.frameRight, halfGrid, 0f));
				this.vertMarks = null;
				// Vertical marks pick a unit from the magnitude of the span, start at vertMin
				// rounded down to that unit, and step upward. Min 32 and max 87 give a span of 55,
				// unit 10, vertBase 30, and 8 marks from 30 to 100. Marks above plotTop are
				// skipped when drawn.
				if (this.vertMax > this.vertMin)
				{
					decimal shift = new decimal(0, 0, 0, false, 1);
					// Negative ranges are shifted up so the modulo rounding works on positive
					// values. Labels subtract the shift again, and the fields are restored after
					// the loop.
					if (this.vertMin < decimal.Zero)
					{
						shift = -this.vertMin;
						this.vertBase += shift;
						this.vertMax += shift;
						this.vertMin += shift;
					}
					decimal unit;
					ChartView.GetMagnitude(this.vertMax - this.vertMin, out unit);
					float widestLabel = 0f;
					decimal topRemainder;
					// These loops subtract whole units until at most one unit remains; subtracting
					// that remainder from the start gives the largest multiple below it. For 87
					// with unit 10 the loop ends at 7, so topRemainder becomes 80.
					for (topRemainder = this.vertMax; topRemainder > unit; topRemainder -= unit)
					{
					}
					topRemainder = this.vertMax - topRemainder;
					this.vertBase = this.vertMin - this.vertMin % unit;
					decimal baseRemainder;
					for (baseRemainder = this.vertBase; baseRemainder > unit; baseRemainder -= unit)
					{
					}
					baseRemainder = this.vertBase - baseRemainder;
					// Marks run from baseRemainder up to topRemainder, plus two more to cover both
					// ends: (80 - 20) / 10 + 2 = 8.
					int markCount = (int)((topRemainder - baseRemainder) / unit) + 2;
					if (markCount > 0)
					{
						this.vertMarks = new ChartView.VertMark[markCount];
						decimal plotHeight = (decimal)(this.topLabelY - this.bottomLabelY);
						TextRenderer font = this.Host.Fonts.GetRenderer(this.Layer, true);
						for (int l = 0; l < markCount; l++)
						{
							this.vertMarks[l] = new ChartView.VertMark();
							decimal markValue = (decimal)l * unit + this.vertBase;
							this.vertMarks[l].Label = new LocalizedText((markValue - shift).ToString("N" + this.vertDecimals.ToString()));
							if (font != null)
							{
								this.vertMarks[l].Label.MeasureWidth(font);
							}
							if (this.vertMarks[l].Label.MeasuredWidth.HasValue && this.vertMarks[l].Label.MeasuredWidth.Value > widestLabel)
							{
								widestLabel = this.vertMarks[l].Label.MeasuredWidth.Value;
							}
							// Each mark's height is its share of the vertBase-to-vertMax span,
							// times the distance between the top and bottom label anchors. PixelY
							// is ScreenY divided by the negated bottom edge of the viewport, for
							// use in the draw transform.
							decimal fraction = (markValue - this.vertBase) / (this.vertMax - this.vertBase);
							fraction *= -plotHeight;
							this.vertMarks[l].ScreenY = this.plotBottom - halfSideWidthY - (float)fraction - axisPaddingY;
							this.vertMarks[l].PixelY = this.vertMarks[l].ScreenY / -this.Host.Camera.GetViewport().Bottom;
						}
						this.subMarkCount = 0;
						// Subdivisions: the largest of 10, 4 or 2 that keeps sub-marks more than 5
						// units apart. Spacing of 60 gives 10, 30 gives 4, 15 gives 2, and 8 gives
						// none.
						if (markCount > 1)
						{
							float spacing = this.vertMarks[0].ScreenY - this.vertMarks[1].ScreenY;
							if (spacing > 0f)
							{
								float minSpacing = 5f;
								if (spacing / 10f > minSpacing)
								{
									this.subMarkCount = 10;
								}
								else if (spacing / 4f > minSpacing)
								{
									this.subMarkCount = 4;
								}
								else if (spacing / 2f > minSpacing)
								{
									this.subMarkCount = 2;
								}
								if (this.subMarkCount > 0)
								{
									this.subMarkStep = (this.vertMarks[1].PixelY - this.vertMarks[0].PixelY) / (float)this.subMarkCount;
									this.subMarkScreenStep = -spacing / (float)this.subMarkCount;
								}
							}
						}
					}
					if (shift != decimal.Zero)
					{
						this.vertBase -= shift;
						this.vertMax -= shift;
						this.vertMin -= shift;
					}
					// A new label width changes the space reserved for labels, so layout restarts
					// with that width.
					if (widestLabel > 0f && widestLabel != this.vertLabelWidth)
					{
						this.vertLabelWidth = widestLabel;
						this.RebuildGeometry();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns the power of ten k for which the value lies above 2 × 10^k and at most 2 ×
		/// 10^(k+1), limited to -15..15, and sets unit to 10^k. 75 gives 1 with unit 10; 150 also
		/// gives 1; 0.5 gives -1 with unit 0.1. Zero gives 0 with unit 0, and negative values fall
		/// through to -15.
		/// </summary>
		private static int GetMagnitude(decimal value, out decimal unit)
		{
			if (value == decimal.Zero)
			{
				unit = default(decimal);
				return 0;
			}
			int magnitude;
			if (value > new decimal(2000000000000000L))
			{
				magnitude = 15;
			}
			else if (value > new decimal(200000000000000L))
			{
				magnitude = 14;
			}
			else if (value > new decimal(20000000000000L))
			{
				magnitude = 13;
			}
			else if (value > new decimal(2000000000000L))
			{
				magnitude = 12;
			}
			else if (value > new decimal(200000000000L))
			{
				magnitude = 11;
			}
			else if (value > new decimal(20000000000L))
			{
				magnitude = 10;
			}
			else if (value > new decimal(2000000000))
			{
				magnitude = 9;
			}
			else if (value > new decimal(200000000))
			{
				magnitude = 8;
			}
			else if (value > new decimal(20000000))
			{
				magnitude = 7;
			}
			else if (value > new decimal(2000000))
			{
				magnitude = 6;
			}
			else if (value > new decimal(200000))
			{
				magnitude = 5;
			}
			else if (value > new decimal(20000))
			{
				magnitude = 4;
			}
			else if (value > new decimal(2000))
			{
				magnitude = 3;
			}
			else if (value > new decimal(200))
			{
				magnitude = 2;
			}
			else if (value > new decimal(20))
			{
				magnitude = 1;
			}
			else if (value > new decimal(2))
			{
				magnitude = 0;
			}
			else if (value > new decimal(2, 0, 0, false, 1))
			{
				magnitude = -1;
			}
			else if (value > new decimal(2, 0, 0, false, 2))
			{
				magnitude = -2;
			}
			else if (value > new decimal(2, 0, 0, false, 3))
			{
				magnitude = -3;
			}
			else if (value > new decimal(2, 0, 0, false, 4))
			{
				magnitude = -4;
			}
			else if (value > new decimal(2, 0, 0, false, 5))
			{
				magnitude = -5;
			}
			else if (value > new decimal(2, 0, 0, false, 6))
			{
				magnitude = -6;
			}
			else if (value > new decimal(2, 0, 0, false, 7))
			{
				magnitude = -7;
			}
			else if (value > new decimal(2, 0, 0, false, 8))
			{
				magnitude = -8;
			}
			else if (value > new decimal(2, 0, 0, false, 9))
			{
				magnitude = -9;
			}
			else if (value > new decimal(2, 0, 0, false, 10))
			{
				magnitude = -10;
			}
			else if (value > new decimal(2, 0, 0, false, 11))
			{
				magnitude = -11;
			}
			else if (value > new decimal(2, 0, 0, false, 12))
			{
				magnitude = -12;
			}
			else if (value > new decimal(2, 0, 0, false, 13))
			{
				magnitude = -13;
			}
			else if (value > new decimal(2, 0, 0, false, 14))
			{
				magnitude = -14;
			}
			else
			{
				magnitude = -15;
			}
			unit = decimal.One;
			if (magnitude > 0)
			{
				for (int i = 0; i < magnitude; i++)
				{
					// decimal(100, 0, 0, false, 1) is 10.0, so each step multiplies or divides by
					// ten.
					unit = unit * new decimal(100, 0, 0, false, 1);
				}
			}
			if (magnitude < 0)
			{
				for (int j = 0; j < -magnitude; j++)
				{
					unit = unit / new decimal(100, 0, 0, false, 1);
				}
			}
			return magnitude;
		}

		private void GetCellCounts(out int cellCount, out int minCells)
		{
			cellCount = this.GetCellCount();
			if (this.UsesCellMarks())
			{
				minCells = 1;
				return;
			}
			minCells = 2;
		}

		/// <summary>
		/// Bar and Range draw one cell per mark; other kinds draw segments between marks, which is
		/// one fewer. With 5 marks, a bar chart has 5 cells and a line chart has 4.
		/// </summary>
		private int GetCellCount()
		{
			if (this.UsesCellMarks())
			{
				return this.horzMarkCount;
			}
			return this.horzMarkCount - 1;
		}

		/// <summary>
		/// Maps a value to screen y: vertBase lands on baseY and vertBase + range lands on plotTop.
		/// With baseY 400, plotTop 100, vertBase 0 and range 100, a value of 25 maps to 325. A
		/// non-positive range puts everything on baseY.
		/// </summary>
		private float GetValueY(decimal range, float baseY, decimal value)
		{
			if (range <= decimal.Zero)
			{
				return baseY;
			}
			return baseY - (float)((value - this.vertBase) / range) * (baseY - this.plotTop);
		}

		/// <summary>
		/// Writes the triangles of one cell for every series whose LineMesh has triangles and
		/// enough points. Cells split the plot width evenly after the side label width and axis
		/// padding; cell i spans x1 to x2. Triangle indices are cell × 2 for two-triangle kinds and
		/// cell × 4 for candles, so RebuildGeometry must have sized the meshes first.
		/// </summary>
		private void BuildCell(int cell, int cellCount)
		{
			if (cell >= cellCount)
			{
				return;
			}
			foreach (ChartView.ChartSeries series in this.Series)
			{
				if (series.LineMesh.HasData() && cell < series.Points.Count)
				{
					float usableWidth = this.plotRight - this.plotLeft - this.ToUnitsX(this.layout.SideLabelWidth) - this.ToUnitsX(this.layout.AxisPadding);
					float leftOffset;
					if (this.labelsOnLeft)
					{
						leftOffset = this.ToUnitsX(this.layout.AxisPadding);
					}
					else
					{
						leftOffset = 0f;
					}
					float startX = this.plotLeft + leftOffset + this.ToUnitsX(this.layout.SideLabelWidth) / 2f;
					float x1 = (float)cell * usableWidth / (float)cellCount + startX;
					float x2 = (float)(cell + 1) * usableWidth / (float)cellCount + startX;
					float baseY = this.plotBottom - this.ToUnitsY(this.layout.AxisPadding);
					float halfWidth = series.Width / 2f;
					decimal range = this.vertMax - this.vertBase;
					if (this.layout.Kind == ChartView.ChartKind.Line || this.layout.Kind == ChartView.ChartKind.Step)
					{
						// A segment joins this point to the next one, so the last cell, and any
						// cell next to an empty slot, writes nothing here.
						if (cell < series.Points.Count - 1 && series.Points[cell].Value.HasValue && series.Points[cell + 1].Value.HasValue)
						{
							float y1 = this.GetValueY(range, baseY, series.Points[cell].Value.Value);
							float y2 = this.GetValueY(range, baseY, series.Points[cell + 1].Value.Value);
							// The segment's angle gives a perpendicular offset of half the series
							// width, turning the line into a quad of that thickness.
							float angle = (float)Math.Atan2((double)(y1 - y2), (double)(x2 - x1));
							float offsetX = halfWidth * (float)Math.Sin((double)angle);
							float offsetY = halfWidth * (float)Math.Cos((double)angle);
							if (this.layout.Kind == ChartView.ChartKind.Line)
							{
								series.LineMesh.SetTriangle(cell * 2, x1 + offsetX, y1 + offsetY, 0f, x1 - offsetX, y1 - offsetY, 0f, x2 - offsetX, y2 - offsetY, 0f);
								series.LineMesh.SetTriangle(cell * 2 + 1, x1 + offsetX, y1 + offsetY, 0f, x2 - offsetX, y2 - offsetY, 0f, x2 + offsetX, y2 + offsetY, 0f);
							}
							else
							{
								series.LineMeshAlt.SetTriangle(cell * 2, x1 + offsetX, y1 + offsetY, 0f, x1 - offsetX, y1 - offsetY, 0f, x2 - offsetX, y2 - offsetY, 0f);
								series.LineMeshAlt.SetTriangle(cell * 2 + 1, x1 + offsetX, y1 + offsetY, 0f, x2 - offsetX, y2 - offsetY, 0f, x2 + offsetX, y2 + offsetY, 0f);
							}
						}
					}
					// Area fills from the line down to baseY. For Step, this fill goes into
					// LineMesh while the line went into LineMeshAlt above.
					if (this.layout.Kind == ChartView.ChartKind.Area || this.layout.Kind == ChartView.ChartKind.Step)
					{
						if (cell < series.Points.Count - 1 && series.Points[cell].Value.HasValue && series.Points[cell + 1].Value.HasValue)
						{
							float y1 = this.GetValueY(range, baseY, series.Points[cell].Value.Value);
							float y2 = this.GetValueY(range, baseY, series.Points[cell + 1].Value.Value);
							series.LineMesh.SetTriangle(cell * 2, x1, y1, 0f, x2, baseY, 0f, x1, baseY, 0f);
							series.LineMesh.SetTriangle(cell * 2 + 1, x1, y1, 0f, x2, y2, 0f, x2, baseY, 0f);
						}
					}
					if (this.layout.Kind == ChartView.ChartKind.Bar && series.Points[cell].Value.HasValue)
					{
						float top = this.GetValueY(range, baseY, series.Points[cell].Value.Value);
						float topRight = top;
						// Bars are inset by half of LineWidth on each side, unless the cell is too
						// narrow for the inset.
						float gap = this.layout.LineWidth / 2f;
						if (x2 - x1 <= gap)
						{
							gap = 0f;
						}
						// The anchor offset and then the series offset shift the bar's left edge,
						// and both scales shrink its width, all as fractions of the cell width.
						// For a cell 40 wide with anchor offset 0.25 and scale 0.5, x1 moves 10 to
						// the right and the bar is 20 wide.
						if (this.hasAnchor || series.OffsetRatio.HasValue || series.ScaleRatio.HasValue)
						{
							float barWidth = x2 - x1;
							if (this.hasAnchor)
							{
								x1 += barWidth * this.anchorOffset;
							}
							if (series.OffsetRatio.HasValue)
							{
								x1 += barWidth * series.OffsetRatio.Value;
							}
							if (this.hasAnchor)
							{
								barWidth *= this.anchorScale;
							}
							if (series.ScaleRatio.HasValue)
							{
								barWidth *= series.ScaleRatio.Value;
							}
							x2 = x1 + barWidth;
							series.LineMesh.SetTriangle(cell * 2, x1 + gap, top, 0f, x2 - gap, baseY, 0f, x1 + gap, baseY, 0f);
							series.LineMesh.SetTriangle(cell * 2 + 1, x1 + gap, top, 0f, x2 - gap, topRight, 0f, x2 - gap, baseY, 0f);
						}
						else
						{
							series.LineMesh.SetTriangle(cell * 2, x1 + gap, top, 0f, x2 - gap, baseY, 0f, x1 + gap, baseY, 0f);
							series.LineMesh.SetTriangle(cell * 2 + 1, x1 + gap, top, 0f, x2 - gap, topRight, 0f, x2 - gap, baseY, 0f);
						}
					}
					if (this.layout.Kind == ChartView.ChartKind.Range)
					{
						// A candle is drawn as a wick 2 units wide at the cell centre from high to
						// low, and a body inset 0.8 from each side between open and close. It also
						// gets a volume bar in BandMesh and moving-average strips in MarkerMesh.
						CellStyle candle = series.Points[cell].DataPoint;
						if (candle != null)
						{
							float middleX = x1 + (x2 - x1) / 2f;
							float wickLeft = middleX - 1f;
							float wickRight = middleX + 1f;
							float bodyLeft = x1 + 0.8f;
							float bodyRight = x2 - 0.8f;
							float volumeLeft = x1 + 0.1f;
							float volumeRight = x2 - 0.1f;
							bool rising = candle.Close >= candle.Open;
							float openY = this.GetValueY(range, baseY, candle.Open);
							float highY = this.GetValueY(range, baseY, candle.High);
							float lowY = this.GetValueY(range, baseY, candle.Low);
							float closeY = this.GetValueY(range, baseY, candle.Close);
							float volumeY;
							// Volume is scaled so the largest volume reaches half the plot height
							// (0.5 × volume / volumeMax). A zero volumeMax keeps every bar flat on
							// baseY.
							if (this.volumeMax <= decimal.Zero)
							{
								volumeY = baseY;
							}
							else
							{
								volumeY = baseY - (float)(candle.Volume * new decimal(5, 0, 0, false, 1) / this.volumeMax) * (baseY - this.plotTop);
							}
							// A flat candle would have a zero-height body; nudging each edge by
							// half a unit makes it one unit tall.
							if (openY == closeY)
							{
								openY += 0.5f;
								closeY -= 0.5f;
							}
							float gap = this.layout.LineWidth / 2f;
							if (x2 - x1 <= gap)
							{
								gap = 0f;
							}
							series.LineMesh.SetTriangle(cell * 4, wickLeft + gap, highY, 0f, wickRight - gap, lowY, 0f, wickLeft + gap, lowY, 0f);
							series.LineMesh.SetTriangle(cell * 4 + 1, wickLeft + gap, highY, 0f, wickRight - gap, highY, 0f, wickRight - gap, lowY, 0f);
							// Rising candles have close at or above open. The vertex order differs
							// between the branches, but both cover the band between open and
							// close.
							if (rising)
							{
								series.LineMesh.SetTriangle(cell * 4 + 2, bodyLeft + gap, closeY, 0f, bodyRight - gap, openY, 0f, bodyLeft + gap, openY, 0f);
								series.LineMesh.SetTriangle(cell * 4 + 3, bodyLeft + gap, closeY, 0f, bodyRight - gap, closeY, 0f, bodyRight - gap, openY, 0f);
							}
							else
							{
								series.LineMesh.SetTriangle(cell * 4 + 2, bodyLeft + gap, openY, 0f, bodyRight - gap, closeY, 0f, bodyLeft + gap, closeY, 0f);
								series.LineMesh.SetTriangle(cell * 4 + 3, bodyLeft + gap, openY, 0f, bodyRight - gap, openY, 0f, bodyRight - gap, closeY, 0f);
							}
							// Candle colours are fixed here for each cell: a dark wick, green
							// bodies for rising candles and red for falling ones.
							float alpha = 1f;
							Engine.ColourRGB shade = Engine.Colour.BlizzardBlue;
							shade = shade.Darken(0.6f);
							Engine.ColourRGBA wickColour = new Engine.ColourRGBA(shade, alpha);
							for (int i = 0; i < 2; i++)
							{
								series.LineMesh.SetColour(cell * 4 + i, wickColour);
							}
							for (int j = 2; j < 4; j++)
							{
								if (rising)
								{
									shade = Engine.Colour.DarkGreen;
									series.LineMesh.SetColour(cell * 4 + j, new Engine.ColourRGBA(shade, alpha));
								}
								else
								{
									shade = Engine.Colour.DarkRed;
									series.LineMesh.SetColour(cell * 4 + j, new Engine.ColourRGBA(shade, alpha));
								}
							}
							series.BandMesh.SetTriangle(cell * 2, volumeLeft + gap, volumeY, 0f, volumeRight - gap, baseY, 0f, volumeLeft + gap, baseY, 0f);
							series.BandMesh.SetTriangle(cell * 2 + 1, volumeLeft + gap, volumeY, 0f, volumeRight - gap, volumeY, 0f, volumeRight - gap, baseY, 0f);
							for (int k = 0; k < 2; k++)
							{
								shade = Engine.Colour.SlateGray;
								shade = shade.Desaturate(0.3f);
								shade = shade.Darken(0.3f);
								series.BandMesh.SetColour(cell * 2 + k, new Engine.ColourRGBA(shade, 1f));
							}
							// At either end of the data, the candle itself is used as its missing
							// neighbour, so the strip runs flat there.
							CellStyle previous = null;
							if (cell > 0)
							{
								previous = series.Points[cell - 1].DataPoint;
							}
							if (previous == null)
							{
								previous = candle;
							}
							CellStyle next = null;
							if (cell < series.Points.Count - 1)
							{
								next = series.Points[cell + 1].DataPoint;
							}
							if (next == null)
							{
								next = candle;
							}
							float thickness = 1f;
							float top, bottom, prevTop, prevBottom, nextTop, nextBottom;

							// Each average becomes a strip: from the midpoint with the previous
							// candle at x1, to this candle at the centre, then to the midpoint
							// with the next candle at x2. Neighbouring cells compute the same
							// midpoint, so their strips meet.
							float fastY = this.GetIndicatorY(range, baseY, candle.Averages.Fast, thickness, out top, out bottom, null);
							this.GetIndicatorY(range, baseY, previous.Averages.Fast, thickness, out prevTop, out prevBottom, new float?(fastY));
							this.GetIndicatorY(range, baseY, next.Averages.Fast, thickness, out nextTop, out nextBottom, new float?(fastY));
							series.MarkerMesh.SetTriangle(cell * 12, x1, prevTop, 0f, middleX, bottom, 0f, x1, prevBottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 1, x1, prevTop, 0f, middleX, top, 0f, middleX, bottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 2, middleX, top, 0f, x2, nextBottom, 0f, middleX, bottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 3, middleX, top, 0f, x2, nextTop, 0f, x2, nextBottom, 0f);

							float mediumY = this.GetIndicatorY(range, baseY, candle.Averages.Medium, thickness, out top, out bottom, null);
							this.GetIndicatorY(range, baseY, previous.Averages.Medium, thickness, out prevTop, out prevBottom, new float?(mediumY));
							this.GetIndicatorY(range, baseY, next.Averages.Medium, thickness, out nextTop, out nextBottom, new float?(mediumY));
							series.MarkerMesh.SetTriangle(cell * 12 + 4, x1, prevTop, 0f, middleX, bottom, 0f, x1, prevBottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 5, x1, prevTop, 0f, middleX, top, 0f, middleX, bottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 6, middleX, top, 0f, x2, nextBottom, 0f, middleX, bottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 7, middleX, top, 0f, x2, nextTop, 0f, x2, nextBottom, 0f);

							float slowY = this.GetIndicatorY(range, baseY, candle.Averages.Slow, thickness, out top, out bottom, null);
							this.GetIndicatorY(range, baseY, previous.Averages.Slow, thickness, out prevTop, out prevBottom, new float?(slowY));
							this.GetIndicatorY(range, baseY, next.Averages.Slow, thickness, out nextTop, out nextBottom, new float?(slowY));
							series.MarkerMesh.SetTriangle(cell * 12 + 8, x1, prevTop, 0f, middleX, bottom, 0f, x1, prevBottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 9, x1, prevTop, 0f, middleX, top, 0f, middleX, bottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 10, middleX, top, 0f, x2, nextBottom, 0f, middleX, bottom, 0f);
							series.MarkerMesh.SetTriangle(cell * 12 + 11, middleX, top, 0f, x2, nextTop, 0f, x2, nextBottom, 0f);

							// The first four triangles (the fast average) are yellowish; the
							// medium and slow averages are blue. All are half transparent.
							for (int l = 0; l < 4; l++)
							{
								shade = Engine.Colour.SelectiveYellow;
								shade = shade.Desaturate(0.2f);
								shade = shade.Darken(0.2f);
								series.MarkerMesh.SetColour(cell * 12 + l, new Engine.ColourRGBA(shade, 0.5f));
							}
							for (int m = 4; m < 12; m++)
							{
								shade = Engine.Colour.Blue;
								shade = shade.Lighten(0.2f);
								series.MarkerMesh.SetColour(cell * 12 + m, new Engine.ColourRGBA(shade, 0.5f));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same mapping as GetValueY. With neighbourY set, it returns the midpoint between
		/// that y and this value's y. top and bottom bracket the result by half the thickness: a
		/// current y of 100 and a previous y of 120 give 110, with top 109.5 and bottom 110.5.
		/// </summary>
		private float GetIndicatorY(decimal range, float baseY, decimal value, float thickness, out float top, out float bottom, float? neighbourY = default(float?))
		{
			float y;
			if (range <= decimal.Zero)
			{
				y = baseY;
			}
			else
			{
				y = baseY - (float)((value - this.vertBase) / range) * (baseY - this.plotTop);
			}
			if (neighbourY.HasValue)
			{
				y = neighbourY.Value + (y - neighbourY.Value) / 2f;
			}
			top = y - thickness / 2f;
			bottom = y + thickness / 2f;
			return y;
		}

		/// <summary>
		/// Draws the background, then the meshes, then the text, so labels sit on top.
		/// </summary>
		internal override void Draw()
		{
			if (!this.IsVisible())
			{
				return;
			}
			base.SetMaxLengthIfSpecified(this.GetMaxLength());
			this.DrawBackground();
			this.DrawChart();
			this.DrawLabels();
		}

		/// <summary>
		/// Reapplies colours on every frame while an animation runs, and once after it ends, so the
		/// tint follows it. Then draws the ticks, frame, mark quads and grid lines, and finally the
		/// series meshes clipped to the plot rectangle.
		/// </summary>
		private void DrawChart()
		{
			if (this.Animation != null && this.Animation.IsActive)
			{
				this.animating = true;
				this.ApplyColours();
			}
			else if (this.animating)
			{
				this.animating = false;
				this.ApplyColours();
			}
			if (this.layout.ShowTicks)
			{
				this.tickMesh.Draw();
			}
			if (this.layout.ShowLines)
			{
				this.frameMesh.Draw();
				if (this.volumeStripHeight > 0f)
				{
					this.volumeLineMesh.Draw();
				}
			}
			if (this.layout.Placement != ChartView.LabelPlacement.Hidden)
			{
				this.Host.Transform.Push();
				if (this.layout.Placement == ChartView.LabelPlacement.Outside)
				{
					// Each vertical mark interval draws subMarkCount marks. The first is long, and
					// so is the middle one for 10 or 4 subdivisions; with 2 subdivisions every
					// mark is long. Marks above plotTop are skipped.
					if (this.vertMarks != null && this.subMarkCount > 0)
					{
						for (int i = 0; i < this.vertMarks.Length; i++)
						{
							float pixelY = this.vertMarks[i].PixelY;
							float screenY = this.vertMarks[i].ScreenY;
							for (int j = 0; j < this.subMarkCount; j++)
							{
								if (screenY > this.plotTop)
								{
									this.Host.Transform.Translate(0f, pixelY, 0f);
									if (j == 0 || ((this.subMarkCount != 10 || j == 5) && (this.subMarkCount != 4 || j == 2)))
									{
										this.majorMarkMesh.Draw();
									}
									else
									{
										this.minorMarkMesh.Draw();
									}
								}
								pixelY += this.subMarkStep;
								screenY += this.subMarkScreenStep;
							}
						}
					}
					if (this.horzMarks != null)
					{
						for (int i = 0; i < this.horzMarkCount; i++)
						{
							this.Host.Transform.Translate((float)this.horzMarks[i].Position, 0f, 0f);
							this.horzMarkMesh.Draw();
						}
					}
				}
				else
				{
					if (this.horzMarks != null)
					{
						// Centre placement draws only the first and last horizontal marks by
						// stepping horzMarkCount - 1. The break stops a zero step from looping
						// forever when there is a single mark.
						for (int i = 0; i < this.horzMarkCount; i += this.horzMarkCount - 1)
						{
							this.Host.Transform.Translate((float)this.horzMarks[i].Position, 0f, 0f);
							this.horzMarkMesh.Draw();
							if (this.horzMarkCount <= 1)
							{
								break;
							}
						}
					}
				}
				this.Host.Transform.Pop();
			}
			if (this.horzGrid.ShowGrid && this.horzMarks != null)
			{
				this.Host.Transform.Push();
				for (int i = 0; i < this.horzMarkCount; i++)
				{
					this.Host.Transform.Translate((float)this.horzMarks[i].Position, 0f, 0f);
					this.horzGridMesh.Draw();
				}
				this.Host.Transform.Pop();
			}
			if (this.vertGrid.ShowGrid && this.vertMarks != null && this.vertMarks.Length > 1)
			{
				this.Host.Transform.Push();
				for (int i = 1; i < this.vertMarks.Length; i++)
				{
					if (this.vertMarks[i].ScreenY > this.plotTop)
					{
						this.Host.Transform.Translate(0f, this.vertMarks[i].PixelY, 0f);
						this.vertGridMesh.Draw();
					}
				}
				this.Host.Transform.Pop();
			}
			// Series meshes are clipped to the plot. Volume bars draw first, so candles and
			// averages appear over them.
			base.SetClip(new Engine.Dimension?(this.plotArea));
			foreach (ChartView.ChartSeries series in this.Series)
			{
				if (series.BandMesh.HasData())
				{
					series.BandMesh.Draw();
				}
				if (series.LineMesh.HasData())
				{
					series.LineMesh.Draw();
				}
				if (series.LineMeshAlt.HasData())
				{
					series.LineMeshAlt.Draw();
				}
				if (series.MarkerMesh.HasData())
				{
					series.MarkerMesh.Draw();
				}
			}
			this.Present();
		}

		/// <summary>
		/// Draws the title in the strip above the plot. Then, only while axis labels are set, it
		/// draws the horizontal and vertical mark labels and the four axis labels. Annotations come
		/// last.
		/// </summary>
		private void DrawLabels()
		{
			this.ResetTextState();
			if (this.HasTitle())
			{
				Engine.Dimension savedBounds = this.Bounds;
				// Bounds height is shrunk so the title fits above the plot, then restored.
				this.Bounds.H = this.plotTop - this.Bounds.Y;
				this.DrawTitle();
				this.Bounds.H = savedBounds.H;
			}
			// With neither axis labels nor annotations, there is no further text to draw.
			if (this.axisLabels == null && this.Annotations == null)
			{
				return;
			}
			TextRenderer font = this.Host.Fonts.GetRenderer(this.Layer, true);
			if (font == null)
			{
				return;
			}
			Engine.ColourRGBA? tint = this.GetTint();
			font.BeginDrawingWithHost(1, true);
			if (this.axisLabels != null)
			{
				// Horizontal labels are drawn left to right. A mark is skipped when a start or end
				// axis label occupies its end, when its label would start within 2 units of the
				// last one drawn, or when it would run past the widget's right edge.
				if (this.horzGrid.ShowMarks && this.horzMarkCount > 0)
				{
					float lastRight = this.Bounds.X + this.ToUnitsX(this.layout.LabelGap);
					font.SetColourValue(Button.ApplyTint(this.horzGrid.MarkColour, tint));
					font.SetScaleVector(this.horzGrid.MarkOffset);
					for (int i = 0; i < this.horzMarkCount; i++)
					{
						if (!TextExtensions.HasText(this.axisLabels.EndLabel) || i != this.horzMarkCount - 1)
						{
							if (!TextExtensions.HasText(this.axisLabels.StartLabel) || i != 0)
							{
								// Position is a fraction of half the viewport width, so
								// multiplying by W / 2 gives the screen x back.
								float x = (float)this.horzMarks[i].Position * (this.Host.Camera.GetViewport().W / 2f);
								if (this.layout.Kind == ChartView.ChartKind.Bar)
								{
									x += this.cellWidth / 2f;
								}
								float halfLabel = this.maxHorzLabelWidth / 2f * font.GetScaleX();
								float left = x - halfLabel;
								float right = x + halfLabel;
								if (left > lastRight + 2f && right <= this.Bounds.X + this.Bounds.W)
								{
									// After the first label, a label is drawn only while lastRight
									// is on the plot side of vertLabelX, which keeps labels out of
									// the vertical label column. Its width still advances
									// lastRight.
									if (i == 0 || ((this.labelsOnLeft && lastRight > this.vertLabelX) || (!this.labelsOnLeft && lastRight < this.vertLabelX)))
									{
										if (this.horzMarks[i].DateLabel != null)
										{
											if (this.horzMarks[i].TimeLabel != null)
											{
												font.DrawAligned(x, this.startLabelY - 3f, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Top, this.horzMarks[i].DateLabel, false);
												font.DrawAligned(x, this.startLabelY + 3f, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Top, this.horzMarks[i].TimeLabel, false);
											}
											else
											{
												font.DrawAligned(x, this.startLabelY, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Top, this.horzMarks[i].DateLabel, false);
											}
										}
										else
										{
											if (this.horzMarks[i].PrimaryLabel != null)
											{
												font.DrawAligned(x, this.startLabelY, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Top, this.horzMarks[i].PrimaryLabel, false);
											}
										}
									}
									lastRight = right;
								}
							}
						}
					}
					this.ResetTextState();
				}
				// Vertical labels skip the ends occupied by the top and bottom axis labels, and
				// any mark above the plot. They are right-aligned to vertLabelX when labels are on
				// the left, and drawn from vertLabelX otherwise.
				if (this.vertGrid.ShowMarks && this.vertMarks != null)
				{
					font.SetColourValue(Button.ApplyTint(this.vertGrid.MarkColour, tint));
					font.SetScaleVector(this.vertGrid.MarkOffset);
					for (int j = 0; j < this.vertMarks.Length; j++)
					{
						if (!TextExtensions.HasText(this.axisLabels.TopLabel) || j != this.vertMarks.Length - 1)
						{
							if (!TextExtensions.HasText(this.axisLabels.BottomLabel) || j != 0)
							{
								if (this.vertMarks[j].ScreenY > this.plotTop)
								{
									TextRenderer.HorizontalAlign align;
									if (this.labelsOnLeft)
									{
										align = TextRenderer.HorizontalAlign.Right;
									}
									else
									{
										align = TextRenderer.HorizontalAlign.None;
									}
									font.DrawAligned(this.vertLabelX, this.vertMarks[j].ScreenY, align, TextRenderer.VerticalAlign.Middle, this.vertMarks[j].Label, false);
								}
							}
						}
					}
					this.ResetTextState();
				}
				if (TextExtensions.HasText(this.axisLabels.TopLabel))
				{
					font.DrawAligned(this.vertLabelX, this.topLabelY, TextRenderer.HorizontalAlign.Right, TextRenderer.VerticalAlign.Middle, this.axisLabels.TopLabel, false);
				}
				if (TextExtensions.HasText(this.axisLabels.BottomLabel))
				{
					font.DrawAligned(this.bottomLabelX, this.bottomLabelY, TextRenderer.HorizontalAlign.Right, TextRenderer.VerticalAlign.Bottom, this.axisLabels.BottomLabel, false);
				}
				if (TextExtensions.HasText(this.axisLabels.StartLabel))
				{
					TextRenderer.HorizontalAlign startAlign;
					if (this.layout.Placement == ChartView.LabelPlacement.Outside)
					{
						startAlign = TextRenderer.HorizontalAlign.Centre;
					}
					else
					{
						startAlign = TextRenderer.HorizontalAlign.None;
					}
					font.DrawAligned(this.startLabelX, this.startLabelY, startAlign, TextRenderer.VerticalAlign.Top, this.axisLabels.StartLabel, false);
				}
				if (TextExtensions.HasText(this.axisLabels.EndLabel))
				{
					TextRenderer.HorizontalAlign endAlign;
					if (this.layout.Placement == ChartView.LabelPlacement.Outside)
					{
						endAlign = TextRenderer.HorizontalAlign.Centre;
					}
					else
					{
						endAlign = TextRenderer.HorizontalAlign.Right;
					}
					font.DrawAligned(this.endLabelX, this.endLabelY, endAlign, TextRenderer.VerticalAlign.Top, this.axisLabels.EndLabel, false);
				}
			}
			// Annotations need a positive vertical and horizontal range, since both are used as
			// divisors below.
			if (this.Annotations != null && this.vertMax > this.vertMin && this.horzMax > this.horzMin)
			{
				decimal vertRange = this.vertMax - this.vertMin;
				decimal horzRange = this.horzMax - this.horzMin;
				float plotHeight = this.plotBottom - this.plotTop;
				float plotWidth = this.plotRight - this.plotLeft;
				foreach (ChartView.Annotation annotation in this.Annotations)
				{
					if (annotation.Text != null && (annotation.VertValue.HasValue || annotation.VertRatio.HasValue))
					{
						float y;
						// The vertical position comes either from a data value clamped to the
						// plot, or from a ratio between bottom (0) and top (1).
						if (annotation.VertValue.HasValue)
						{
							float vertFraction = (float)((annotation.VertValue.Value - this.vertMin) / vertRange);
							if (vertFraction < 0f)
							{
								vertFraction = 0f;
							}
							if (vertFraction > 1f)
							{
								vertFraction = 1f;
							}
							y = this.plotBottom - vertFraction * plotHeight;
						}
						else
						{
							y = MathUtil.Lerp(this.plotBottom, this.plotTop, annotation.VertRatio.Value);
						}
						// The horizontal position needs a date or a horizontal value; an
						// annotation with neither is not drawn.
						float? horzFraction = null;
						if (annotation.DateValue.HasValue)
						{
							DateTime when = annotation.DateValue.Value;
							horzFraction = new float?((float)(((decimal)DateUtil.ToSeconds(when) - this.horzMin) / horzRange));
						}
						else if (annotation.HorzValue.HasValue)
						{
							horzFraction = new float?((float)((annotation.HorzValue.Value - this.horzMin) / horzRange));
						}
						if (horzFraction.HasValue)
						{
							if (horzFraction.Value < 0f)
							{
								horzFraction = new float?(0f);
							}
							if (horzFraction.Value > 1f)
							{
								horzFraction = new float?(1f);
							}
							float x = this.plotLeft + horzFraction.Value * plotWidth;
							font.SetScaleSize(annotation.Size);
							font.SetColourValue(Button.ApplyTint(annotation.Colour, tint));
							font.DrawAligned(x, y, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Middle, annotation.Text, false);
						}
					}
				}
			}
			font.EndDrawing();
		}

		/// <summary>
		/// Drops the marks, the axis labels and all series. The annotation list is emptied but
		/// kept.
		/// </summary>
		private void ClearAll()
		{
			this.horzMarks = null;
			this.axisLabels = null;
			this.vertMarks = null;
			this.Series.Clear();
			List<ChartView.Annotation> list = this.Annotations;
			if (list == null)
			{
				return;
			}
			list.Clear();
		}

		/// <summary>
		/// Value is in data units (seconds in date mode), and Position is a fraction of half the
		/// viewport width. UpdateHorzLabels sets either PrimaryLabel or the date and time pair.
		/// </summary>
		private class HorzMark
		{
			public decimal Value;

			public decimal Position;

			public LocalizedText PrimaryLabel;

			public LocalizedText DateLabel;

			public LocalizedText TimeLabel;

			public bool IsCustomLabel;

			public override string ToString()
			{
				string result = "[" + this.Value.ToString("N2") + " " + this.Position.ToString("N2") + "]";
				if (this.PrimaryLabel != null)
				{
					return result + " " + this.PrimaryLabel?.ToString();
				}
				if (this.DateLabel != null && this.TimeLabel != null)
				{
					return result + " " + this.DateLabel?.ToString() + " - " + this.TimeLabel?.ToString();
				}
				if (this.DateLabel != null)
				{
					return result + " " + this.DateLabel?.ToString();
				}
				if (this.TimeLabel != null)
				{
					return result + " " + this.TimeLabel?.ToString();
				}
				return result;
			}
		}

		private class AxisLabels
		{
			public LocalizedText TopLabel;

			public LocalizedText BottomLabel;

			public LocalizedText StartLabel;

			public LocalizedText EndLabel;
		}

		/// <summary>
		/// ScreenY is the mark's screen y, used for labels; PixelY is the same place scaled for the
		/// draw transform.
		/// </summary>
		private class VertMark
		{
			public float PixelY;

			public float ScreenY;

			public LocalizedText Label;

			public override string ToString()
			{
				return TextExtensions.Text(this.Label) + ": " + this.PixelY.ToString("F3");
			}
		}

		/// <summary>
		/// Points holds one slot per cell, which BuildCell reads; ValuePairs or DataSet hold the
		/// raw input. IsRanged becomes true once AddPoint has supplied explicit pairs, and stays
		/// false while the pairs are EnsureSeriesSlots placeholders. Each series owns four meshes,
		/// which RebuildGeometry sizes.
		/// </summary>
		public class ChartSeries
		{
			public Engine.ColourRGBA LineColour;

			public Engine.ColourRGBA FillColour;

			public float Width;

			/// <summary>
			/// Per-series bar offset and width as fractions of the cell width, applied after the
			/// chart-wide anchor.
			/// </summary>
			public float? OffsetRatio;

			public float? ScaleRatio;

			public List<ChartView.PointSlot> Points;

			public bool IsRanged;

			public List<ChartView.ValuePair> ValuePairs;

			public CandleSet DataSet;

			public Mesh LineMesh;

			public Mesh LineMeshAlt;

			public Mesh BandMesh;

			public Mesh MarkerMesh;
		}

		/// <summary>
		/// Value is the horizontal coordinate, and Offset is the vertical value plotted at it.
		/// </summary>
		public class ValuePair
		{
			public decimal Value;

			public decimal Offset;

			public override string ToString()
			{
				return string.Format("{0} : {1}", this.Value, this.Offset);
			}
		}

		/// <summary>
		/// Value is used by line-type kinds and DataPoint by candles. A slot with neither draws
		/// nothing.
		/// </summary>
		public class PointSlot
		{
			public decimal? Value;

			public CellStyle DataPoint;

			public bool HasContent()
			{
				return this.Value.HasValue || this.DataPoint != null;
			}

			public override string ToString()
			{
				if (this.Value.HasValue && this.DataPoint != null)
				{
					return "Mixed";
				}
				if (this.Value.HasValue)
				{
					return this.Value.Value.ToString("N2");
				}
				if (this.DataPoint != null)
				{
					return this.DataPoint.ToText("N8");
				}
				return "(empty)";
			}
		}

		public class Annotation
		{
			public Engine.ColourRGBA Colour;

			public Engine.Size Size;

			public DateTime? DateValue;

			public decimal? HorzValue;

			public decimal? VertValue;

			public float? VertRatio;

			internal LocalizedText Text;

			public Annotation(string text)
			{
				this.Size = new Engine.Size(1f);
				this.SetText(text);
			}

			/// <summary>
			/// A size with zero or negative width is replaced by the default scale of 1. Text is
			/// rebuilt from the source's value rather than shared.
			/// </summary>
			public Annotation(ChartView.Annotation source)
			{
				this.Colour = source.Colour;
				this.DateValue = source.DateValue;
				this.HorzValue = source.HorzValue;
				this.VertValue = source.VertValue;
				this.VertRatio = source.VertRatio;
				this.Size = source.Size;
				if (this.Size.W <= 0f)
				{
					this.Size = new Engine.Size(1f);
				}
				if (source.Text != null)
				{
					this.Text = new LocalizedText(source.Text.Value);
				}
			}

			/// <summary>
			/// Empty text clears Text, and DrawLabels skips annotations without text.
			/// </summary>
			public void SetText(string text)
			{
				if (StringUtil.HasContent(text))
				{
					this.Text = new LocalizedText(text);
					return;
				}
				this.Text = null;
			}
		}

		/// <summary>
		/// Range draws candles with volume bars and averages from a CandleSet; the other kinds draw
		/// single values per slot.
		/// </summary>
		public enum ChartKind : int
		{
			Line,
			Step,
			Area,
			Bar,
			Range
		}

		/// <summary>
		/// Sizes are in theme units and are converted per axis by ToUnitsX and ToUnitsY. LineWidth
		/// is the inset between bars and candles. ReverseLabels null or true puts the vertical
		/// labels on the left, except on Range charts.
		/// </summary>
		public struct LayoutSettings
		{
			public ChartView.ChartKind Kind;

			public bool ShowLines;

			public ChartView.LabelPlacement Placement;

			public float LabelGap;

			public bool ShowTicks;

			public float LabelWidth;

			public float AxisPadding;

			public float SideLabelWidth;

			public float BottomLabelHeight;

			public float LineWidth;

			public bool? ReverseLabels;
		}

		public struct ColourSet2
		{
			public Engine.ColourRGBA OuterColour;

			public Engine.ColourRGBA MainColour;

			public Engine.ColourRGBA AccentColour;
		}

		/// <summary>
		/// Hidden draws no mark quads. Center draws only the first and last horizontal marks.
		/// Outside draws every mark plus the vertical sub-marks, and moves the start and end labels
		/// below them.
		/// </summary>
		public enum LabelPlacement : int
		{
			Hidden,
			Center,
			Outside
		}

		/// <summary>
		/// MarkOffset is used as the label text scale, and the X component of the vertical style
		/// also scales the room reserved for vertical labels.
		/// </summary>
		public struct AxisStyle
		{
			public bool ShowGrid;

			public float GridWidth;

			public Engine.ColourRGBA GridColour;

			public bool ShowMarks;

			public Vector2 MarkOffset;

			public Engine.ColourRGBA MarkColour;
		}
	}
}
