// Stand-in for Syncfusion.Pdf.Portable (Syncfusion.Pdf, .Xmp, Syncfusion.Drawing): a document of pages and header/footer templates, written as a real PDF by PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Xmp;

namespace Syncfusion.Pdf
{
    public class PdfDocumentBase
    {
        public PdfDocumentInformation DocumentInformation { get; } = new PdfDocumentInformation();
    }

    public class PdfDocument : PdfDocumentBase
    {
        internal const float Margin = 40;

        public PdfDocument() => Pages = new PdfPageCollection(this);
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
        public PdfPageCollection Pages { get; }
        public PdfDocumentTemplate Template { get; } = new PdfDocumentTemplate();

        internal float TopHeight => Template.Top?.Bounds.Height ?? 0;
        internal float BottomHeight => Template.Bottom?.Bounds.Height ?? 0;

        public void Save(Stream stream)
        {
            var document = new PdfSharp.Pdf.PdfDocument();
            // Of the metadata, only Author, CreatorTool, CreateDate and ModifyDate reach the PDF's
            // info. The other XMP fields are stored but never written.
            var basic = DocumentInformation.XmpMetadata.BasicSchema;
            if (DocumentInformation.Author != null)
                document.Info.Author = DocumentInformation.Author;
            if (basic.CreatorTool != null)
                document.Info.Creator = basic.CreatorTool;
            if (basic.CreateDate != default)
                document.Info.CreationDate = basic.CreateDate;
            if (basic.ModifyDate != default)
                document.Info.ModificationDate = basic.ModifyDate;

            var size = PageSettings.Size;
            for (int i = 0; i < Pages.Count; i++)
            {
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(size.Width);
                page.Height = XUnit.FromPoint(size.Height);
                using var g = XGraphics.FromPdfPage(page);
                Template.Top?.Graphics.Replay(g, Margin, Margin, i + 1, Pages.Count);
                Pages[i].Graphics.Replay(g, Margin, Margin + TopHeight, i + 1, Pages.Count);
                Template.Bottom?.Graphics.Replay(g, Margin, size.Height - Margin - BottomHeight, i + 1, Pages.Count);
            }
            document.Save(stream, false);
        }

        /// <summary>
        /// This does nothing, so the document stays usable, unlike Syncfusion's, which releases it.
        /// </summary>
        public void Close(bool completely) { }
    }

    public class PdfDocumentInformation
    {
        public string Author { get; set; }
        public XmpMetadata XmpMetadata { get; } = new XmpMetadata();
    }

    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = new SizeF(595, 842);
    }

    public static class PdfPageSize
    {
        public static readonly SizeF Letter = new SizeF(612, 792);
    }

    public class PdfPageCollection
    {
        readonly PdfDocument document;
        readonly List<PdfPage> pages = new List<PdfPage>();
        internal PdfPageCollection(PdfDocument document) => this.document = document;

        public int Count => pages.Count;
        public PdfPage this[int index] => pages[index];

        public PdfPage Add()
        {
            var page = new PdfPage(document);
            pages.Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal PdfPage(PdfDocument document) => Document = document;
        internal PdfDocument Document { get; }
        internal PdfGraphics Graphics { get; } = new PdfGraphics();

        public SizeF GetClientSize()
        {
            var size = Document.PageSettings.Size;
            return new SizeF(size.Width - 2 * PdfDocument.Margin, size.Height - 2 * PdfDocument.Margin - Document.TopHeight - Document.BottomHeight);
        }
    }

    public class PdfDocumentTemplate
    {
        public PdfPageTemplateElement Top { get; set; }
        public PdfPageTemplateElement Bottom { get; set; }
    }

    public enum PdfAlignmentStyle { TopCenter }

    public class PdfPageTemplateElement
    {
        public PdfPageTemplateElement(RectangleF bounds) => Bounds = bounds;
        public RectangleF Bounds { get; }
        /// <summary>
        /// Alignment and the X and Y of Bounds are ignored: templates are drawn at the left margin,
        /// unlike Syncfusion's, which aligns them.
        /// </summary>
        public PdfAlignmentStyle Alignment { get; set; }
        public PdfGraphics Graphics { get; } = new PdfGraphics();
    }

    public abstract class PdfAutomaticField
    {
        internal abstract string Text(int pageNumber, int pageCount);
    }

    public class PdfPageNumberField : PdfAutomaticField
    {
        public PdfPageNumberField(PdfFont font, PdfBrush brush) { }
        internal override string Text(int pageNumber, int pageCount) => pageNumber.ToString();
    }

    public class PdfPageCountField : PdfAutomaticField
    {
        public PdfPageCountField(PdfFont font, PdfBrush brush) { }
        internal override string Text(int pageNumber, int pageCount) => pageCount.ToString();
    }

    public class PdfCompositeField
    {
        readonly PdfFont font;
        readonly PdfBrush brush;
        readonly string text;
        readonly PdfAutomaticField[] fields;

        public PdfCompositeField(PdfFont font, PdfBrush brush, string text, params PdfAutomaticField[] list) =>
            (this.font, this.brush, this.text, fields) = (font, brush, text, list);

        public RectangleF Bounds { get; set; }

        public void Draw(PdfGraphics graphics, PointF location) =>
            graphics.Ops.Add((g, n, c) => g.DrawString(string.Format(text, fields.Select(f => (object)f.Text(n, c)).ToArray()),
                font.XFont, brush.XBrush, location.X, location.Y, XStringFormats.TopLeft));
    }
}

namespace Syncfusion.Pdf.Xmp
{
    public class XmpMetadata
    {
        public BasicSchema BasicSchema { get; } = new BasicSchema();
    }

    public class BasicSchema
    {
        public XmpArray Advisory { get; } = new XmpArray();
        public XmpArray Identifier { get; } = new XmpArray();
        public XmpArray Rating { get; } = new XmpArray();
        public Uri BaseURL { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime MetadataDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public string CreatorTool { get; set; }
        public string Label { get; set; }
        public string Nickname { get; set; }
    }

    public class XmpArray
    {
        readonly List<object> items = new List<object>();
        public void Add(object item) => items.Add(item);
    }
}

namespace Syncfusion.Drawing
{
    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; }
        public float Y { get; }
    }

    public struct SizeF
    {
        public SizeF(float width, float height) { Width = width; Height = height; }
        public float Width { get; }
        public float Height { get; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }

    public struct Color
    {
        internal Color(byte a, byte r, byte g, byte b) { A = a; R = r; G = g; B = b; }
        internal byte A { get; }
        internal byte R { get; }
        internal byte G { get; }
        internal byte B { get; }

        public static Color Black => new Color(255, 0, 0, 0);
        public static Color Blue => new Color(255, 0, 0, 255);
        public static Color Gray => new Color(255, 128, 128, 128);
        public static Color LightGray => new Color(255, 211, 211, 211);
    }
}

namespace Syncfusion.Compression.Pdf
{
    // Only imported by the app (nothing used); the namespace must exist.
    internal class NamespaceMarker { }
}
