// Stands in for Spire.Presentation, which no package registry here serves.
// Writes a chart (c:chartSpace) from the chart model: series names, categories and values are
// written as references into the data sheet with their cached values (c:strCache,
// c:numCache), so viewers draw the chart without an embedded workbook.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Presentation.Charts.Data;
using Spire.Presentation.Charts.Entity;
using Spire.Presentation.Charts.Properties;
using A = DocumentFormat.OpenXml.Drawing;
using C = DocumentFormat.OpenXml.Drawing.Charts;

namespace Spire.Presentation.Charts
{
    /// <summary>
    /// Build assembles c:chart in one pass: the title if HasTitle is set, a fixed 3-D view for the
    /// two 3-D types, then a plot area holding one chart group chosen by Type, then the legend, all
    /// wrapped in c:chartSpace with the style number. Pie charts get no axes; line charts and the
    /// 3-D bar types share one category axis and one value axis, linked by two fixed ids. When the
    /// legend has both a width and a height, it is placed with a manual layout, and the plot area
    /// is shrunk to the rest of the frame.
    /// </summary>
    internal static class ChartWriter
    {
        private const uint CategoryAxisId = 50010001;
        private const uint ValueAxisId = 50010002;

        public static C.ChartSpace Build(Chart chart)
        {
            bool is3D = chart.Type == ChartType.Column3DClustered || chart.Type == ChartType.PyramidStacked100;

            var c = new C.Chart();
            if (chart.HasTitle) c.Append(Title(chart.ChartTitle));
            c.Append(new C.AutoTitleDeleted { Val = !chart.HasTitle });
            if (is3D) c.Append(new C.View3D(new C.RotateX { Val = 15 }, new C.RotateY { Val = 20 }, new C.RightAngleAxes { Val = true }));

            var plot = new C.PlotArea(PlotLayout(chart));
            var series = chart.Series.Items;
            switch (chart.Type)
            {
                case ChartType.Pie:
                    var pie = new C.PieChart(new C.VaryColors { Val = true });
                    for (int i = 0; i < series.Count; i++)
                        pie.Append(Series(new C.PieChartSeries(), chart, series[i], i, false, false));
                    pie.Append(new C.FirstSliceAngle { Val = 0 });
                    plot.Append(pie);
                    break;
                case ChartType.Line:
                    var line = new C.LineChart(new C.Grouping { Val = C.GroupingValues.Standard }, new C.VaryColors { Val = false });
                    for (int i = 0; i < series.Count; i++)
                        line.Append(Series(new C.LineChartSeries(), chart, series[i], i, false, false));
                    line.Append(new C.ShowMarker { Val = true }, new C.AxisId { Val = CategoryAxisId }, new C.AxisId { Val = ValueAxisId });
                    plot.Append(line, CategoryAxis(chart.PrimaryCategoryAxis), ValueAxis(chart.PrimaryValueAxis, false));
                    break;
                default:
                    bool pyramid = chart.Type == ChartType.PyramidStacked100;
                    var bar = new C.Bar3DChart(
                        new C.BarDirection { Val = C.BarDirectionValues.Column },
                        new C.BarGrouping { Val = pyramid ? C.BarGroupingValues.PercentStacked : C.BarGroupingValues.Clustered },
                        new C.VaryColors { Val = false });
                    for (int i = 0; i < series.Count; i++)
                        bar.Append(Series(new C.BarChartSeries(), chart, series[i], i, true, pyramid));
                    bar.Append(new C.GapWidth { Val = 150 },
                        new C.Shape { Val = pyramid ? C.ShapeValues.Pyramid : C.ShapeValues.Box },
                        new C.AxisId { Val = CategoryAxisId }, new C.AxisId { Val = ValueAxisId });
                    plot.Append(bar, CategoryAxis(chart.PrimaryCategoryAxis), ValueAxis(chart.PrimaryValueAxis, pyramid));
                    break;
            }
            c.Append(plot);
            c.Append(Legend(chart));
            c.Append(new C.PlotVisibleOnly { Val = true }, new C.DisplayBlanksAs { Val = C.DisplayBlanksAsValues.Gap });

            var space = new C.ChartSpace(new C.Date1904 { Val = false }, new C.RoundedCorners { Val = false });
            if (chart.ChartStyle != ChartStyle.NotDefined) space.Append(new C.Style { Val = (byte)chart.ChartStyle });
            space.Append(c);
            space.AddNamespaceDeclaration("c", "http://schemas.openxmlformats.org/drawingml/2006/chart");
            space.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            return space;
        }

        // c:ser for pie, line and bar series; the element order follows each series type.
        private static OpenXmlCompositeElement Series(OpenXmlCompositeElement ser, Chart chart, ChartSeriesDataFormat s, int index, bool bar, bool pyramid)
        {
            ser.Append(new C.Index { Val = (uint)index }, new C.Order { Val = (uint)index });
            if (s.NameCell != null)
                ser.Append(new C.SeriesText(Strings(CellReference(s.NameCell), new List<ChartDataCell> { s.NameCell })));

            var outline = PptxWriter.Outline(s.Line);
            if (outline != null) ser.Append(new C.ChartShapeProperties(outline));
            if (bar) ser.Append(new C.InvertIfNegative { Val = false });
            if (ser is C.LineChartSeries) ser.Append(new C.Marker(new C.Symbol { Val = C.MarkerStyleValues.None }));

            foreach (var point in s.DataPoints.Items.OrderBy(p => p.Index))
            {
                var fill = PptxWriter.Fill(point.Fill.FillType, point.Fill.SolidColor);
                if (fill == null) continue; // nothing set on the point
                var dPt = new C.DataPoint(new C.Index { Val = (uint)point.Index });
                if (bar) dPt.Append(new C.InvertIfNegative { Val = false });
                dPt.Append(new C.Bubble3D { Val = false }, new C.ChartShapeProperties(fill));
                ser.Append(dPt);
            }

            ser.Append(DataLabels(s.DataLabels, bar));

            if (chart.Categories.CategoryLabels != null)
                ser.Append(new C.CategoryAxisData(Strings(chart.Categories.CategoryLabels.Reference, chart.Categories.CategoryLabels.Cells)));
            if (s.Values != null)
                ser.Append(new C.Values(Numbers(s.Values)));

            if (ser is C.LineChartSeries) ser.Append(new C.Smooth { Val = false });
            if (bar) ser.Append(new C.Shape { Val = pyramid ? C.ShapeValues.Pyramid : C.ShapeValues.Box });
            return ser;
        }

        private static string CellReference(ChartDataCell cell)
        {
            string column = "";
            for (int n = cell.Column + 1; n > 0; n = (n - 1) / 26) column = (char)('A' + (n - 1) % 26) + column;
            return "Sheet1!$" + column + "$" + (cell.Row + 1);
        }

        private static C.StringReference Strings(string reference, List<ChartDataCell> cells)
        {
            var cache = new C.StringCache(new C.PointCount { Val = (uint)cells.Count });
            for (int i = 0; i < cells.Count; i++)
                if (cells[i].Value != null)
                    cache.Append(new C.StringPoint(new C.NumericValue(cells[i].Text)) { Index = (uint)i });
            return new C.StringReference(new C.Formula(reference), cache);
        }

        private static C.NumberReference Numbers(CellRange range)
        {
            var cache = new C.NumberingCache(new C.FormatCode("General"), new C.PointCount { Val = (uint)range.Count });
            for (int i = 0; i < range.Count; i++)
            {
                double value;
                if (ToNumber(range.Cells[i].Value, out value))
                    cache.Append(new C.NumericPoint(new C.NumericValue(value.ToString("R", CultureInfo.InvariantCulture))) { Index = (uint)i });
            }
            return new C.NumberReference(new C.Formula(range.Reference), cache);
        }

        private static bool ToNumber(object value, out double number)
        {
            number = 0;
            if (value == null) return false;
            if (value is string)
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            try { number = Convert.ToDouble(value, CultureInfo.InvariantCulture); return true; }
            catch (Exception) { return false; }
        }

        private static C.DataLabels DataLabels(ChartDataLabelCollection labels, bool is3D)
        {
            var d = new C.DataLabels();
            foreach (var label in labels.Items)
            {
                var l = new C.DataLabel(new C.Index { Val = (uint)label.Index });
                if (label.NumberFormat != null)
                    l.Append(new C.NumberingFormat { FormatCode = label.NumberFormat, SourceLinked = label.HasDataSource });
                var txPr = TextProperties(label.TextProperties);
                if (txPr != null) l.Append(txPr);
                // 3-D bar charts take no label position in PowerPoint, so there the position is
                // kept in the label only.
                if (label.Position != ChartDataLabelPosition.NotDefined && !is3D)
                    l.Append(new C.DataLabelPosition { Val = Position(label.Position) });
                l.Append(Shows(label.LabelValueVisible, false));
                d.Append(l);
            }
            var fill = PptxWriter.Fill(labels.Fill.FillType, labels.Fill.SolidColor);
            if (fill != null) d.Append(new C.ChartShapeProperties(fill));
            d.Append(Shows(labels.LabelValueVisible, labels.PercentValueVisible));
            return d;
        }

        private static OpenXmlElement[] Shows(bool value, bool percent)
        {
            return new OpenXmlElement[]
            {
                new C.ShowLegendKey { Val = false }, new C.ShowValue { Val = value }, new C.ShowCategoryName { Val = false },
                new C.ShowSeriesName { Val = false }, new C.ShowPercent { Val = percent }, new C.ShowBubbleSize { Val = false }
            };
        }

        private static C.DataLabelPositionValues Position(ChartDataLabelPosition p)
        {
            if (p == ChartDataLabelPosition.Center) return C.DataLabelPositionValues.Center;
            if (p == ChartDataLabelPosition.InsideEnd) return C.DataLabelPositionValues.InsideEnd;
            return C.DataLabelPositionValues.OutsideEnd;
        }

        // c:txPr from chart text (axis, data label); null when nothing in it is set.
        private static C.TextProperties TextProperties(TextFrame frame)
        {
            if (!frame.Paragraphs.Items.Any(p => PptxWriter.IsSet(p.DefaultCharacterProperties) || p.Alignment != TextAlignmentType.NotDefined))
                return null;
            var txPr = new C.TextProperties(PptxWriter.Body(frame, false), new A.ListStyle());
            foreach (var p in PptxWriter.Paragraphs(frame)) txPr.Append(p);
            return txPr;
        }

        private static C.TextProperties TextProperties(TextCharacterProperties chars)
        {
            return new C.TextProperties(new A.BodyProperties(), new A.ListStyle(),
                new A.Paragraph(new A.ParagraphProperties(PptxWriter.Chars<A.DefaultRunProperties>(chars)), new A.EndParagraphRunProperties { Language = "en-US" }));
        }

        private static C.Title Title(ChartTitle title)
        {
            var rich = new C.RichText(PptxWriter.Body(title.TextProperties, false), new A.ListStyle());
            foreach (var p in PptxWriter.Paragraphs(title.TextProperties)) rich.Append(p);
            return new C.Title(new C.ChartText(rich), new C.Overlay { Val = false });
        }

        private static C.Legend Legend(Chart chart)
        {
            var legend = chart.ChartLegend;
            var pos = legend.Position == ChartLegendPositionType.Bottom ? C.LegendPositionValues.Bottom
                : legend.Position == ChartLegendPositionType.Top ? C.LegendPositionValues.Top
                : legend.Position == ChartLegendPositionType.Left ? C.LegendPositionValues.Left : C.LegendPositionValues.Right;
            var l = new C.Legend(new C.LegendPosition { Val = pos });

            // One c:legendEntry per index: a deleted entry, or the entry's text.
            foreach (int i in legend.DeletedEntries.Union(legend.EntryTextProperties.Items.Keys).OrderBy(i => i))
            {
                if (legend.DeletedEntries.Contains(i))
                    l.Append(new C.LegendEntry(new C.Index { Val = (uint)i }, new C.Delete { Val = true }));
                else
                    l.Append(new C.LegendEntry(new C.Index { Val = (uint)i }, TextProperties(legend.EntryTextProperties.Items[i])));
            }

            var box = LegendBox(chart);
            if (box != null) l.Append(new C.Layout(Manual(box[0], box[1], box[2], box[3], false)));
            l.Append(new C.Overlay { Val = false });
            return l;
        }

        // The legend's size as fractions of the chart frame, placed at the side Position names;
        // null when the caller gave no size.
        private static double[] LegendBox(Chart chart)
        {
            var legend = chart.ChartLegend;
            if (legend.Width <= 0 || legend.Height <= 0) return null;
            double w = Math.Min(0.96, legend.Width / chart.Frame.Width), h = Math.Min(0.96, legend.Height / chart.Frame.Height);
            double x = legend.Position == ChartLegendPositionType.Left ? 0.02 : legend.Position == ChartLegendPositionType.Right ? 0.98 - w : (1 - w) / 2;
            double y = legend.Position == ChartLegendPositionType.Top ? 0.02 : legend.Position == ChartLegendPositionType.Bottom ? 0.98 - h : (1 - h) / 2;
            return new[] { x, y, w, h };
        }

        // A legend placed by size does not make room for itself, so the plot area (with its
        // axis labels) is given the rest of the frame; otherwise its layout is automatic.
        private static C.Layout PlotLayout(Chart chart)
        {
            var box = LegendBox(chart);
            if (box == null) return new C.Layout();
            double left = 0.02, top = chart.HasTitle ? 0.12 : 0.02, right = 0.98, bottom = 0.98;
            switch (chart.ChartLegend.Position)
            {
                case ChartLegendPositionType.Bottom: bottom = box[1] - 0.02; break;
                case ChartLegendPositionType.Top: top = box[1] + box[3] + 0.02; break;
                case ChartLegendPositionType.Left: left = box[0] + box[2] + 0.02; break;
                default: right = box[0] - 0.02; break;
            }
            if (right - left < 0.1 || bottom - top < 0.1) return new C.Layout();
            return new C.Layout(Manual(left, top, right - left, bottom - top, true));
        }

        private static C.ManualLayout Manual(double x, double y, double w, double h, bool outer)
        {
            var m = new C.ManualLayout();
            if (outer) m.Append(new C.LayoutTarget { Val = C.LayoutTargetValues.Outer });
            m.Append(new C.LeftMode { Val = C.LayoutModeValues.Edge }, new C.TopMode { Val = C.LayoutModeValues.Edge },
                new C.Left { Val = x }, new C.Top { Val = y }, new C.Width { Val = w }, new C.Height { Val = h });
            return m;
        }

        private static C.CategoryAxis CategoryAxis(ChartAxis axis)
        {
            var ax = new C.CategoryAxis(
                new C.AxisId { Val = CategoryAxisId },
                new C.Scaling(new C.Orientation { Val = C.OrientationValues.MinMax }),
                new C.Delete { Val = false },
                new C.AxisPosition { Val = C.AxisPositionValues.Bottom },
                new C.MajorTickMark { Val = C.TickMarkValues.Outside },
                new C.MinorTickMark { Val = C.TickMarkValues.None },
                new C.TickLabelPosition { Val = C.TickLabelPositionValues.NextTo });
            var txPr = TextProperties(axis.TextProperties);
            if (txPr != null) ax.Append(txPr);
            ax.Append(
                new C.CrossingAxis { Val = ValueAxisId },
                new C.Crosses { Val = C.CrossesValues.AutoZero },
                new C.AutoLabeled { Val = true },
                new C.LabelAlignment { Val = C.LabelAlignmentValues.Center },
                new C.LabelOffset { Val = 100 });
            if (!axis.IsAutomaticTickLabelSpacing) ax.Append(new C.TickLabelSkip { Val = axis.TickLabelSpacing });
            ax.Append(new C.NoMultiLevelLabels { Val = false });
            return ax;
        }

        private static C.ValueAxis ValueAxis(ChartAxis axis, bool percent)
        {
            var ax = new C.ValueAxis(
                new C.AxisId { Val = ValueAxisId },
                new C.Scaling(new C.Orientation { Val = C.OrientationValues.MinMax }),
                new C.Delete { Val = false },
                new C.AxisPosition { Val = C.AxisPositionValues.Left },
                new C.MajorGridlines(),
                new C.NumberingFormat { FormatCode = percent ? "0%" : "General", SourceLinked = !percent },
                new C.MajorTickMark { Val = C.TickMarkValues.Outside },
                new C.MinorTickMark { Val = C.TickMarkValues.None },
                new C.TickLabelPosition { Val = C.TickLabelPositionValues.NextTo });
            var txPr = TextProperties(axis.TextProperties);
            if (txPr != null) ax.Append(txPr);
            ax.Append(
                new C.CrossingAxis { Val = CategoryAxisId },
                new C.Crosses { Val = C.CrossesValues.AutoZero },
                new C.CrossBetween { Val = C.CrossBetweenValues.Between });
            return ax;
        }
    }
}
