// Stands in for Spire.Presentation, which no package registry here serves.
// Text of shapes, table cells and chart elements: frame, paragraphs, runs, character properties.
using Spire.Presentation.Collections;
using Spire.Presentation.Drawing;

namespace Spire.Presentation
{
    public enum TextAlignmentType
    {
        NotDefined,
        Left,
        Center,
        Right
    }

    public enum TextAnchorType
    {
        NotDefined,
        Top,
        Center,
        // Written the same as Center (a:tcPr anchor="ctr").
        Middle,
        Bottom
    }

    public enum KnownColors
    {
        Black,
        CadetBlue
    }

    public class TextFont
    {
        public TextFont(string fontName) { FontName = fontName; }
        public string FontName { get; }
    }

    // Character properties: a run's a:rPr, or a paragraph's a:defRPr in chart text.
    public class TextCharacterProperties
    {
        // Points; 0 means not set (the size then comes from the master or the chart defaults).
        public float FontHeight { get; set; }
        public TextFont LatinFont { get; set; }
        public FillFormat Fill { get; } = new FillFormat();
    }

    public class TextRange : TextCharacterProperties
    {
        public string Text { get; set; } = "";
    }

    public class TextParagraph
    {
        public TextAlignmentType Alignment { get; set; }
        public TextRangeCollection TextRanges { get; } = new TextRangeCollection();
        // Used by chart text (data labels, axes), written as a:pPr/a:defRPr.
        public TextCharacterProperties DefaultCharacterProperties { get; } = new TextCharacterProperties();
    }

    // One text body. A frame always holds at least one paragraph with one run, so callers may
    // style Paragraphs[0], TextRanges[0] or TextRange before or after they set Text.
    public class TextFrame
    {
        public ParagraphCollection Paragraphs { get; } = new ParagraphCollection();

        // Setting Text keeps the first paragraph (its alignment) and its first run (its
        // character properties) and puts the whole text in that run; line breaks in the text
        // are written as a:br inside the paragraph.
        public string Text
        {
            get { return TextRange.Text; }
            set
            {
                Paragraphs.KeepFirst();
                Paragraphs[0].TextRanges.KeepFirst();
                Paragraphs[0].TextRanges[0].Text = value ?? "";
            }
        }

        // The run that holds the text: setting its properties styles the text as a whole.
        public TextRange TextRange { get { return Paragraphs[0].TextRanges[0]; } }

        // Points; NaN means not set. In a table cell these are a:tcPr marT/marB, in a shape
        // a:bodyPr tIns/bIns.
        public double MarginTop { get; set; } = double.NaN;
        public double MarginBottom { get; set; } = double.NaN;

        // Centres the text block horizontally in its box (a:bodyPr anchorCtr); the chart title
        // callers set it.
        public bool IsCentered { get; set; }
    }
}

namespace Spire.Presentation.Collections
{
    using System.Collections.Generic;

    public class ParagraphCollection
    {
        private readonly List<TextParagraph> items = new List<TextParagraph> { new TextParagraph() };

        public TextParagraph this[int index]
        {
            get
            {
                while (items.Count <= index) items.Add(new TextParagraph());
                return items[index];
            }
        }

        internal List<TextParagraph> Items { get { return items; } }

        internal void KeepFirst() { items.RemoveRange(1, items.Count - 1); }
    }

    public class TextRangeCollection
    {
        private readonly List<TextRange> items = new List<TextRange> { new TextRange() };

        public TextRange this[int index]
        {
            get
            {
                while (items.Count <= index) items.Add(new TextRange());
                return items[index];
            }
        }

        internal List<TextRange> Items { get { return items; } }

        internal void KeepFirst() { items.RemoveRange(1, items.Count - 1); }
    }
}
