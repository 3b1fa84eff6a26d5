// Stands in for Spire.Presentation, which no package registry here serves.
// The presentation, its slides and its images; SaveToFile writes a .pptx through PptxWriter.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Spire.Presentation.Collections;
using Spire.Presentation.Drawing;

namespace Spire.Presentation
{
    // Every value is written the same way: an Office Open XML presentation (.pptx).
    public enum FileFormat
    {
        Pptx2010
    }

    public class Presentation
    {
        // A new presentation has one blank slide, as the cover page expects.
        public Presentation()
        {
            Slides = new SlideCollection(this);
            Slides.Append();
        }

        public SlideCollection Slides { get; }
        public SlideSize SlideSize { get; } = new SlideSize();
        public ImageCollection Images { get; } = new ImageCollection();

        public void SaveToFile(string file, FileFormat fileFormat)
        {
            PptxWriter.Save(this, file);
        }
    }

    public class SlideSize
    {
        // Points (1 pt = 12700 EMU); 720 x 540 until set.
        public SizeF Size { get; set; } = new SizeF(720, 540);
    }

    public class Slide
    {
        internal Slide(Presentation presentation)
        {
            Shapes = new ShapeCollection(presentation);
        }

        public ShapeCollection Shapes { get; }
        public SlideBackground SlideBackground { get; } = new SlideBackground();
    }

    public class SlideBackground
    {
        // Picture (with PictureFill.Picture.EmbedImage) or Solid is written as p:bg; until
        // then the slide shows the master's background.
        public FillFormat Fill { get; } = new FillFormat();
    }

    // PNG bytes of one picture. Equal pictures share one ImageData, so a picture appended to
    // Images and then placed on a slide is one image in the package.
    public class ImageData : IImageData
    {
        internal ImageData(byte[] png) { Png = png; }
        internal byte[] Png { get; }

        internal static byte[] ToPng(Image image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}

namespace Spire.Presentation.Collections
{
    public class SlideCollection
    {
        private readonly Presentation presentation;
        private readonly List<Slide> items = new List<Slide>();

        internal SlideCollection(Presentation presentation) { this.presentation = presentation; }

        internal List<Slide> Items { get { return items; } }

        public Slide this[int index] { get { return items[index]; } }

        public Slide Append()
        {
            var slide = new Slide(presentation);
            items.Add(slide);
            return slide;
        }
    }

    // The presentation's pictures. A picture that no slide shows has no place in a .pptx; it is
    // kept here only.
    public class ImageCollection
    {
        private readonly List<ImageData> items = new List<ImageData>();

        public IImageData Append(Image image)
        {
            return Get(ImageData.ToPng(image));
        }

        internal ImageData Get(byte[] png)
        {
            var found = items.FirstOrDefault(i => i.Png.SequenceEqual(png));
            if (found != null) return found;
            var data = new ImageData(png);
            items.Add(data);
            return data;
        }
    }
}
