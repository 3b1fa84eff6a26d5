// Stands in for Spire.Presentation, which no package registry here serves.
// Series, categories, data labels and points (Entity); legend, title and axes (Properties).
using System.Collections.Generic;
using Spire.Presentation.Charts.Data;
using Spire.Presentation.Drawing;

namespace Spire.Presentation.Charts.Entity
{
    public class ChartSeriesCollection
    {
        private readonly Chart chart;
        private readonly List<ChartSeriesDataFormat> items = new List<ChartSeriesDataFormat>();
        private CellRange seriesLabel;

        internal ChartSeriesCollection(Chart chart) { this.chart = chart; }

        internal List<ChartSeriesDataFormat> Items { get { return items; } }

        // One series per cell of the range; each cell holds that series' name.
        public CellRange SeriesLabel
        {
            get { return seriesLabel; }
            set
            {
                seriesLabel = value;
                while (items.Count > value.Count) items.RemoveAt(items.Count - 1);
                while (items.Count < value.Count) items.Add(new ChartSeriesDataFormat());
                for (int i = 0; i < value.Count; i++) items[i].NameCell = value.Cells[i];
            }
        }

        public ChartSeriesDataFormat this[int index] { get { return items[index]; } }
    }

    public class ChartSeriesDataFormat
    {
        internal ChartDataCell NameCell { get; set; }

        public CellRange Values { get; set; }
        public ChartDataLabelCollection DataLabels { get; } = new ChartDataLabelCollection();
        public ChartDataPointCollection DataPoints { get; } = new ChartDataPointCollection();
        public LineFormat Line { get; } = new LineFormat();
    }

    public class ChartCategoryCollection
    {
        public CellRange CategoryLabels { get; set; }
    }

    public class ChartDataLabelCollection
    {
        private readonly List<ChartDataLabel> items = new List<ChartDataLabel>();

        internal List<ChartDataLabel> Items { get { return items; } }

        // Settings for the series' labels as a whole (c:dLbls); the labels added below
        // override them point by point (c:dLbl).
        public bool LabelValueVisible { get; set; }
        public bool PercentValueVisible { get; set; }
        public FillFormat Fill { get; } = new FillFormat();

        // Adds the label of the next data point: the n-th Add labels point n.
        public ChartDataLabel Add()
        {
            var label = new ChartDataLabel(items.Count);
            items.Add(label);
            return label;
        }

        public ChartDataLabel this[int index] { get { return items[index]; } }
    }

    public class ChartDataPointCollection
    {
        private readonly List<ChartDataPoint> items = new List<ChartDataPoint>();

        internal List<ChartDataPoint> Items { get { return items; } }

        public void Add(ChartDataPoint point)
        {
            items.Add(point);
        }
    }
}

namespace Spire.Presentation.Charts.Properties
{
    public class ChartLegend
    {
        public ChartLegendPositionType Position { get; set; } = ChartLegendPositionType.Right;
        // Points; 0 leaves the size to the viewer. A size is written as a manual layout
        // placed by Position.
        public float Width { get; set; }
        public float Height { get; set; }
        public LegendEntryTextCollection EntryTextProperties { get; } = new LegendEntryTextCollection();

        internal SortedSet<int> DeletedEntries { get; } = new SortedSet<int>();

        public void DeleteEntry(int index) { DeletedEntries.Add(index); }
    }

    // Text of legend entry n (c:legendEntry/c:txPr); made when first asked for.
    public class LegendEntryTextCollection
    {
        internal SortedDictionary<int, TextCharacterProperties> Items { get; } = new SortedDictionary<int, TextCharacterProperties>();

        public TextCharacterProperties this[int index]
        {
            get
            {
                TextCharacterProperties p;
                if (!Items.TryGetValue(index, out p)) Items[index] = p = new TextCharacterProperties();
                return p;
            }
        }
    }

    public class ChartTitle
    {
        public TextFrame TextProperties { get; } = new TextFrame();
        // Points. A chart title's layout takes a position only (its size follows its text), so
        // the height is kept here and not written.
        public float Height { get; set; }
    }

    public class ChartAxis
    {
        public TextFrame TextProperties { get; } = new TextFrame();
        public bool IsAutomaticTickLabelSpacing { get; set; } = true;
        // Written as c:tickLblSkip when IsAutomaticTickLabelSpacing is false.
        public int TickLabelSpacing { get; set; } = 1;
    }
}
