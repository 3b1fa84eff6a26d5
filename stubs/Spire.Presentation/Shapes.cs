// Stands in for Spire.Presentation, which no package registry here serves.
// Shapes on a slide: rectangles with text, pictures, tables and charts. Units are points.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Spire.Presentation.Charts;
using Spire.Presentation.Drawing;

namespace Spire.Presentation
{
    public enum ShapeType
    {
        Rectangle
    }

    // TableStylePreset.None writes no table style; the others name a built-in table style.
    public enum TableStylePreset
    {
        // Not set: the style a new table gets in PowerPoint (Medium Style 2 - Accent 1).
        NotDefined,
        None,
        // "No Style, No Grid".
        None1,
        // "No Style, Table Grid".
        NoStyleTableGrid
    }

    public abstract class Shape
    {
        internal Shape(RectangleF frame) { Frame = frame; }
        internal RectangleF Frame { get; }
    }

    public interface IAutoShape
    {
        TextFrame TextFrame { get; }
        FillFormat Fill { get; }
        LineFormat Line { get; }
    }

    public class AutoShape : Shape, IAutoShape
    {
        internal AutoShape(ShapeType type, RectangleF frame) : base(frame) { ShapeType = type; }

        internal ShapeType ShapeType { get; }
        public TextFrame TextFrame { get; } = new TextFrame();
        public FillFormat Fill { get; } = new FillFormat();
        public LineFormat Line { get; } = new LineFormat();
    }

    public interface IEmbedImage
    {
    }

    // A picture on the slide (p:pic). It is also image data, so a caller may hand it on as a
    // background picture.
    public class EmbedImage : Shape, IEmbedImage, IImageData
    {
        internal EmbedImage(ShapeType type, ImageData image, RectangleF frame) : base(frame)
        {
            ShapeType = type;
            Image = image;
        }

        internal ShapeType ShapeType { get; }
        internal ImageData Image { get; }
    }

    public interface ITable
    {
        // Column first, then row.
        Cell this[int column, int row] { get; }
        TableStylePreset StylePreset { get; set; }
    }

    public class Table : Shape, ITable
    {
        private readonly Cell[,] cells;

        internal Table(float x, float y, double[] widths, double[] heights)
            : base(new RectangleF(x, y, (float)Sum(widths), (float)Sum(heights)))
        {
            Widths = (double[])widths.Clone();
            Heights = (double[])heights.Clone();
            cells = new Cell[widths.Length, heights.Length];
            for (int c = 0; c < widths.Length; c++)
                for (int r = 0; r < heights.Length; r++)
                    cells[c, r] = new Cell();
        }

        internal double[] Widths { get; }
        internal double[] Heights { get; }

        public Cell this[int column, int row] { get { return cells[column, row]; } }
        public TableStylePreset StylePreset { get; set; }

        private static double Sum(double[] values)
        {
            double s = 0;
            foreach (var v in values) s += v;
            return s;
        }
    }

    public class Cell
    {
        public TextFrame TextFrame { get; } = new TextFrame();
        public FillFormat FillFormat { get; } = new FillFormat();
        public TextAnchorType TextAnchorType { get; set; }
    }
}

namespace Spire.Presentation.Collections
{
    public class ShapeCollection
    {
        private readonly Presentation presentation;
        private readonly List<Shape> items = new List<Shape>();

        internal ShapeCollection(Presentation presentation) { this.presentation = presentation; }

        internal List<Shape> Items { get { return items; } }

        public IAutoShape AppendShape(ShapeType shapeType, RectangleF rectangle)
        {
            var shape = new AutoShape(shapeType, rectangle);
            items.Add(shape);
            return shape;
        }

        // The picture is read from the file and kept as PNG.
        public IEmbedImage AppendEmbedImage(ShapeType shapeType, string fileName, RectangleF rectangle)
        {
            byte[] png;
            using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
            using (var image = Image.FromStream(stream))
                png = ImageData.ToPng(image);
            var picture = new EmbedImage(shapeType, presentation.Images.Get(png), rectangle);
            items.Add(picture);
            return picture;
        }

        public ITable AppendTable(float x, float y, double[] widths, double[] heights)
        {
            var table = new Table(x, y, widths, heights);
            items.Add(table);
            return table;
        }

        public IChart AppendChart(ChartType type, RectangleF rectangle, bool init = true)
        {
            var chart = new Chart(type, rectangle, init);
            items.Add(chart);
            return chart;
        }
    }
}

namespace Spire.Presentation.Diagrams
{
    // The preset geometry (a:prstGeom) a ShapeType is drawn with; Rectangle is the one
    // ShapeType there is.
    public static class ShapeGeometry
    {
        public static string PresetName(ShapeType type)
        {
            return "rect";
        }
    }
}
