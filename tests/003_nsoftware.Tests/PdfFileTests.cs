using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SBPDFCore;
using Xunit;

namespace Tests003
{
    /// <summary>SBPDFCore's file unit (what the PDF document loads and saves through) on a one-page PDF the test writes.</summary>
    public class PdfFileTests
    {
        static byte[] MinimalPdf()
        {
            var objs = new[] {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R >>",
                "<< /Length 33 >>\nstream\nBT /F1 12 Tf 72 712 Td (Hi) Tj ET\nendstream" };
            var sb = new StringBuilder("%PDF-1.4\n");
            var offs = new List<int>();
            for (int i = 0; i < objs.Length; i++) { offs.Add(sb.Length); sb.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n"); }
            int xref = sb.Length;
            sb.Append("xref\n0 5\n0000000000 65535 f\r\n");
            foreach (int o in offs) sb.Append(o.ToString("D10")).Append(" 00000 n\r\n");
            sb.Append("trailer\n<< /Size 5 /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        static TElPDFFile Load(Stream s)
        {
            var f = new TElPDFFile(null);
            f.Stream = s;
            f.Load();
            return f;
        }

        static TElPDFDictionary Deref(TElPDFObject o) => (TElPDFDictionary)((TElPDFRef)o).Obj.Obj;

        [Fact]
        public void LoadsUpdatesIncrementallyAndReloads()
        {
            var ms = new MemoryStream();
            var pdf = MinimalPdf();
            ms.Write(pdf, 0, pdf.Length);
            var f = Load(ms);
            Assert.Equal(140, f.Version);
            Assert.Equal(4, f.Root.Count);
            var pages = Deref(Deref(f.Trailer.GetItemByName("Root")).GetItemByName("Pages"));
            Assert.Equal(1, ((TElPDFReal)pages.GetItemByName("Count")).IntValue);
            var content = (TElPDFStream)f.FindObj(4, 0).Obj;
            Assert.Equal("BT /F1 12 Tf 72 712 Td (Hi) Tj ET", Encoding.ASCII.GetString(content.Stream));

            var info = new TElPDFDictionary(f);
            info.AddString("Producer", "test (1)");
            var ind = new TElPDFIndirect(f) { ObjNumber = f.GetLastObjectNum() + 1, Obj = info };
            f.Add(ind);
            ind.XrefAdd();
            var r = new TElPDFRef(f);
            r.SetNumbers(ind.ObjNumber, 0);
            f.Trailer.Add("Info", r);
            f.Save();

            Assert.Equal(pdf, System.Linq.Enumerable.Take(ms.ToArray(), pdf.Length));
            var g = Load(ms);
            Assert.Equal(5, g.Root.Count);
            Assert.Equal("test (1)", ((TElPDFString)Deref(g.Trailer.GetItemByName("Info")).GetItemByName("Producer")).Str);
            Assert.Equal(6, ((TElPDFReal)g.Trailer.GetItemByName("Size")).IntValue);
            Assert.Equal("Page", ((TElPDFName)Deref(((TElPDFArray)Deref(Deref(g.Trailer.GetItemByName("Root")).GetItemByName("Pages")).GetItemByName("Kids"))[0]).GetItemByName("Type")).Name);
        }

        [Fact]
        public void RejectsNonPdfAndBrokenXref()
        {
            Assert.Throws<EElPDFError>(() => Load(new MemoryStream(Encoding.ASCII.GetBytes("<html>not a pdf</html>"))));
            var pdf = MinimalPdf();
            var s = Encoding.ASCII.GetString(pdf);
            var bad = Encoding.ASCII.GetBytes(s.Replace("\n0000000009 00000 n", "\n0000000019 00000 n"));
            Assert.Throws<EElPDFError>(() => Load(new MemoryStream(bad)));
        }
    }
}
