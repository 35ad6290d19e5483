// Stand-in for Syncfusion.Pdf.Portable (Syncfusion.Pdf.Graphics): fonts, brushes, pens, images and drawing, handed on to PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        // Drawing is replayed on the PDFsharp page at save time: (graphics, page number, page count).
        internal readonly List<Action<XGraphics, int, int>> Ops = new List<Action<XGraphics, int, int>>();

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point) =>
            Ops.Add((g, n, c) => g.DrawString(s, font.XFont, brush.XBrush, point.X, point.Y, XStringFormats.TopLeft));

        public void DrawImage(PdfImage image, RectangleF bounds) =>
            Ops.Add((g, n, c) => g.DrawImage(image.XImage, bounds.X, bounds.Y, bounds.Width, bounds.Height));

        internal void Replay(XGraphics g, double x, double y, int pageNumber, int pageCount)
        {
            var state = g.Save();
            g.TranslateTransform(x, y);
            foreach (var op in Ops)
                op(g, pageNumber, pageCount);
            g.Restore(state);
        }
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush XBrush { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        readonly Color color;
        public PdfSolidBrush(Color color) => this.color = color;
        internal override XBrush XBrush => new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
        internal bool IsTransparent => color.A == 0;
    }

    public static class PdfBrushes
    {
        public static PdfBrush AliceBlue => new PdfSolidBrush(new Color(255, 240, 248, 255));
        public static PdfBrush Transparent => new PdfSolidBrush(new Color(0, 255, 255, 255));
        public static PdfBrush White => new PdfSolidBrush(new Color(255, 255, 255, 255));
    }

    public class PdfPen
    {
        internal PdfPen(Color color) => Color = color;
        internal Color Color { get; }
    }

    public static class PdfPens
    {
        public static PdfPen White => new PdfPen(new Color(255, 255, 255, 255));
    }

    public enum PdfFontFamily { Helvetica, Courier, TimesRoman }

    // Same bit values as PDFsharp's XFontStyleEx.
    [Flags]
    public enum PdfFontStyle { Regular = 0, Bold = 1, Underline = 4 }

    public abstract class PdfFont
    {
        static PdfFont() => GlobalFontSettings.FontResolver ??= new FontResolver();
        internal PdfFont(string family, float size, PdfFontStyle style) => XFont = new XFont(family, size, (XFontStyleEx)style);
        internal XFont XFont { get; }
    }

    public class PdfStandardFont : PdfFont
    {
        /// <summary>
        /// Unlike Syncfusion's, which uses the standard PDF fonts without embedding, this maps the
        /// family to a DejaVu TrueType file that PDFsharp embeds.
        /// </summary>
        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style = PdfFontStyle.Regular) : base(fontFamily.ToString(), size, style) { }
    }

    public class PdfTrueTypeFont : PdfFont
    {
        // With no font data from the app, the machine's sans-serif font stands in.
        public PdfTrueTypeFont(Stream fontStream, float size, PdfFontStyle style = PdfFontStyle.Regular)
            : base(fontStream == null ? nameof(PdfFontFamily.Helvetica) : FontResolver.Register(fontStream), size, style) { }
    }

    public class PdfImage
    {
        internal PdfImage(XImage image) => XImage = image;
        internal XImage XImage { get; }

        public static PdfImage FromStream(Stream stream)
        {
            ArgumentNullException.ThrowIfNull(stream);
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return new PdfImage(XImage.FromStream(copy));
        }
    }

    // PDFsharp needs font files on Linux: fonts the app hands in as streams, and for the standard
    // PDF fonts the DejaVu files (Debian fonts-dejavu-core) or else any TrueType file under /usr/share/fonts.
    sealed class FontResolver : IFontResolver
    {
        const string FontFolder = "/usr/share/fonts";
        static readonly Dictionary<string, byte[]> Faces = new Dictionary<string, byte[]>();
        static readonly ConditionalWeakTable<Stream, string> Registered = new ConditionalWeakTable<Stream, string>();
        static readonly Dictionary<string, string> StandardFiles = new Dictionary<string, string>
        {
            [nameof(PdfFontFamily.Helvetica)] = "DejaVuSans",
            [nameof(PdfFontFamily.Courier)] = "DejaVuSansMono",
            [nameof(PdfFontFamily.TimesRoman)] = "DejaVuSerif",
        };

        internal static string Register(Stream stream)
        {
            lock (Faces)
            {
                if (Registered.TryGetValue(stream, out var known))
                    return known;
                if (stream.CanSeek)
                    stream.Position = 0;
                var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                var name = "TrueType" + Faces.Count;
                Faces[name] = bytes.ToArray();
                Registered.Add(stream, name);
                return name;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            lock (Faces)
            {
                if (Faces.ContainsKey(familyName))
                    return new FontResolverInfo(familyName, isBold, isItalic);
                if (!StandardFiles.TryGetValue(familyName, out var baseName))
                    return null;
                var files = Directory.Exists(FontFolder) ? Directory.GetFiles(FontFolder, "*.ttf", SearchOption.AllDirectories) : Array.Empty<string>();
                var bold = files.FirstOrDefault(f => Path.GetFileName(f) == baseName + "-Bold.ttf");
                var file = (isBold ? bold : null) ?? files.FirstOrDefault(f => Path.GetFileName(f) == baseName + ".ttf") ?? files.FirstOrDefault()
                    ?? throw new InvalidOperationException($"No TrueType font under {FontFolder} for the PDF (install fonts-dejavu-core).");
                if (!Faces.ContainsKey(file))
                    Faces[file] = File.ReadAllBytes(file);
                return new FontResolverInfo(file, isBold && file != bold, isItalic);
            }
        }

        public byte[] GetFont(string faceName)
        {
            lock (Faces)
                return Faces[faceName];
        }
    }
}
