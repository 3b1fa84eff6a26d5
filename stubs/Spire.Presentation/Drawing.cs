// Stands in for Spire.Presentation, which no package registry here serves.
// Fills, colours and lines, as the callers in src/ set them. Units are points.
using System.Drawing;

namespace Spire.Presentation.Drawing
{
    public enum FillFormatType
    {
        // Nothing set: no fill element is written, so the shape has no fill of its own.
        NotDefined,
        None,
        Solid,
        Picture
    }

    public class ColorFormat
    {
        public Color Color { get; set; } = Color.Empty;

        // Sets Color by name: the KnownColors names are System.Drawing colour names.
        private KnownColors knownColor;
        public KnownColors KnownColor
        {
            get { return knownColor; }
            set { knownColor = value; Color = Color.FromName(value.ToString()); }
        }

        internal bool IsSet { get { return !Color.IsEmpty; } }
    }

    public class FillFormat
    {
        // Setting SolidColor does not change FillType: a caller that set None and then a colour
        // keeps None, and the colour stays here unused.
        public FillFormatType FillType { get; set; }
        public ColorFormat SolidColor { get; } = new ColorFormat();
        public PictureFillFormat PictureFill { get; } = new PictureFillFormat();
    }

    public class PictureFillFormat
    {
        public PictureShape Picture { get; } = new PictureShape();
    }

    public class PictureShape
    {
        public IImageData EmbedImage { get; set; }
    }

    // Image data in the presentation: Presentation.Images and picture shapes give these out.
    public interface IImageData
    {
    }

    public class LineFormat
    {
        public FillFormatType FillType { get; set; }
        // Points.
        public float Width { get; set; }
        public ColorFormat SolidFillColor { get; } = new ColorFormat();
    }
}
