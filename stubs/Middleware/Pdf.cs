// Part of the stand-in for the middleware: the PDF documents it hands out (payslips, certificates,
// time attests), made from the held data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Middleware
{
    /// <summary>
    /// Writes a one-page PDF with a title and lines of text. The texts are written as hex strings,
    /// so the bytes never hold the word the app takes for an error answer.
    /// </summary>
    public static class Pdf
    {
        public static byte[] Make(string title, IEnumerable<string> lines)
        {
            var text = new StringBuilder($"BT /F1 16 Tf 50 790 Td {Hex(title)} Tj /F1 11 Tf 0 -12 Td\n");
            foreach (var line in lines)
            {
                text.Append($"0 -16 Td {Hex(line)} Tj\n");
            }
            text.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            pdf.Append(string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n")));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>
        /// A PDF hex string of the text in the font's Latin encoding.
        /// </summary>
        private static string Hex(string text)
        {
            return "<" + Convert.ToHexString(Encoding.Latin1.GetBytes(text ?? "")) + ">";
        }
    }
}
