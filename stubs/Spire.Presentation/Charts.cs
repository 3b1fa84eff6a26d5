// Stands in for Spire.Presentation, which no package registry here serves.
// The chart model the callers fill in; ChartWriter turns it into a chart part.
using System.Collections.Generic;
using System.Drawing;
using Spire.Presentation.Charts.Data;
using Spire.Presentation.Charts.Entity;
using Spire.Presentation.Charts.Properties;
using Spire.Presentation.Drawing;

namespace Spire.Presentation.Charts
{
    public enum ChartType
    {
        Pie,
        Line,
        Column3DClustered,
        PyramidStacked100
    }

    // Written as c:style with the style's number.
    public enum ChartStyle
    {
        NotDefined = 0,
        Style4 = 4,
        Style18 = 18
    }

    public enum ChartLegendPositionType
    {
        Right,
        Left,
        Top,
        Bottom
    }

    public enum ChartDataLabelPosition
    {
        NotDefined,
        Center,
        InsideEnd,
        OutsideEnd
    }

    public interface IChart
    {
        ChartData ChartData { get; }
        ChartSeriesCollection Series { get; }
        ChartCategoryCollection Categories { get; }
        ChartLegend ChartLegend { get; }
        ChartTitle ChartTitle { get; }
        bool HasTitle { get; set; }
        ChartAxis PrimaryCategoryAxis { get; }
        ChartAxis PrimaryValueAxis { get; }
        ChartStyle ChartStyle { get; set; }
    }

    public class Chart : Shape, IChart
    {
        internal Chart(ChartType type, RectangleF frame, bool init) : base(frame)
        {
            Type = type;
            Init = init;
            Series = new ChartSeriesCollection(this);
        }

        internal ChartType Type { get; }
        // The flag that asks for sample data. No sample data is ever put in: the callers fill
        // ChartData themselves, so the flag is only kept here.
        internal bool Init { get; }

        public ChartData ChartData { get; } = new ChartData();
        public ChartSeriesCollection Series { get; }
        public ChartCategoryCollection Categories { get; } = new ChartCategoryCollection();
        public ChartLegend ChartLegend { get; } = new ChartLegend();
        public ChartTitle ChartTitle { get; } = new ChartTitle();
        public bool HasTitle { get; set; }
        public ChartAxis PrimaryCategoryAxis { get; } = new ChartAxis();
        public ChartAxis PrimaryValueAxis { get; } = new ChartAxis();
        public ChartStyle ChartStyle { get; set; }
    }

    public class ChartDataLabel
    {
        internal ChartDataLabel(int index) { Index = index; }

        // The data point the label belongs to (c:dLbl/c:idx): the order of DataLabels.Add.
        internal int Index { get; }

        public bool LabelValueVisible { get; set; }
        public TextFrame TextProperties { get; } = new TextFrame();
        // False writes NumberFormat unlinked from the source data (c:numFmt sourceLinked="0").
        public bool HasDataSource { get; set; } = true;
        public string NumberFormat { get; set; }
        public ChartDataLabelPosition Position { get; set; }
    }

    public class ChartDataPoint
    {
        // A point is written only once it is passed to its series' DataPoints.Add.
        public ChartDataPoint(ChartSeriesDataFormat series)
        {
        }

        public int Index { get; set; }
        public FillFormat Fill { get; } = new FillFormat();
    }
}

namespace Spire.Presentation.Charts.Data
{
    public class ChartDataCell
    {
        internal ChartDataCell(int row, int column) { Row = row; Column = column; }

        internal int Row { get; }
        internal int Column { get; }

        public object Value { get; set; }

        public string Text
        {
            get { return Value == null ? "" : System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
            set { Value = value; }
        }
    }

    // A block of cells from one sheet, e.g. ChartData["B2", "B52"].
    public class CellRange
    {
        internal CellRange(List<ChartDataCell> cells, string reference) { Cells = cells; Reference = reference; }

        internal List<ChartDataCell> Cells { get; }
        // The sheet reference written in c:f, e.g. Sheet1!$B$2:$B$52.
        internal string Reference { get; }

        public int Count { get { return Cells.Count; } }
    }

    // The chart's data sheet. No workbook is embedded: the values are written as the caches
    // of the series, categories and names that the ranges point at.
    public class ChartData
    {
        private readonly Dictionary<long, ChartDataCell> cells = new Dictionary<long, ChartDataCell>();

        public ChartDataCell this[int row, int column]
        {
            get
            {
                long key = (long)row * 100000 + column;
                ChartDataCell cell;
                if (!cells.TryGetValue(key, out cell))
                {
                    cell = new ChartDataCell(row, column);
                    cells[key] = cell;
                }
                return cell;
            }
        }

        // Cells from the first to the last reference, row by row ("A2", "A52").
        public CellRange this[string first, string last]
        {
            get
            {
                int r1, c1, r2, c2;
                Parse(first, out r1, out c1);
                Parse(last, out r2, out c2);
                var list = new List<ChartDataCell>();
                for (int r = System.Math.Min(r1, r2); r <= System.Math.Max(r1, r2); r++)
                    for (int c = System.Math.Min(c1, c2); c <= System.Math.Max(c1, c2); c++)
                        list.Add(this[r, c]);
                string reference = "Sheet1!" + Absolute(first) + (first == last ? "" : ":" + Absolute(last));
                return new CellRange(list, reference);
            }
        }

        private static void Parse(string a1, out int row, out int column)
        {
            a1 = a1.Trim().ToUpperInvariant();
            int i = 0;
            column = 0;
            while (i < a1.Length && char.IsLetter(a1[i])) column = column * 26 + (a1[i++] - 'A' + 1);
            column -= 1;
            row = int.Parse(a1.Substring(i)) - 1;
        }

        private static string Absolute(string a1)
        {
            a1 = a1.Trim().ToUpperInvariant();
            int i = 0;
            while (i < a1.Length && char.IsLetter(a1[i])) i++;
            return "$" + a1.Substring(0, i) + "$" + a1.Substring(i);
        }
    }
}
