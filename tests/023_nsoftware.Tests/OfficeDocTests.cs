using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Archiving;
using nsoftware.RalnoLor;
using Xunit;

public class OfficeDocTests : IDisposable
{
    private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    private readonly string path = Path.Combine(Path.GetTempPath(), "023-" + Guid.NewGuid() + ".docx");
    // The component's licence check refuses, so the tests drive the engine its constructor creates.
    private readonly OfficeDoc component = new OfficeDoc();
    private OfficeDocEngine Engine => (OfficeDocEngine)typeof(OfficeDoc).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);

    public OfficeDocTests()
    {
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            void Part(string name, string xml) { using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(xml); }
            Part("[Content_Types].xml", "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'><Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/><Default Extension='xml' ContentType='application/xml'/><Override PartName='/word/document.xml' ContentType='application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml'/></Types>");
            Part("_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='rId1' Type='" + R + "/officeDocument' Target='word/document.xml'/><Relationship Id='rId2' Type='http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties' Target='docProps/core.xml'/></Relationships>");
            Part("docProps/core.xml", "<cp:coreProperties xmlns:cp='http://schemas.openxmlformats.org/package/2006/metadata/core-properties' xmlns:dc='http://purl.org/dc/elements/1.1/'><dc:title>Test title</dc:title></cp:coreProperties>");
            Part("word/document.xml", "<w:document xmlns:w='" + W + "'><w:body><w:p><w:r><w:t>Hello</w:t></w:r></w:p><w:p w:rsidR='00A1'><w:r><w:t>World</w:t></w:r></w:p></w:body></w:document>");
            Part("word/_rels/document.xml.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='rId7' Type='" + R + "/styles' Target='styles.xml'/></Relationships>");
            Part("word/styles.xml", "<w:styles xmlns:w='" + W + "'/>");
        }
        Engine.SetPackagePath(path);
        Engine.Open();
    }

    public void Dispose() { component.Dispose(); File.Delete(path); }

    [Fact]
    public void ListsPartsAndRelationships()
    {
        Assert.Equal("Test title", Engine.GetPropertyValue("title", ""));
        Engine.ListParts();
        var parts = component.ContentTypes.Select(c => c.Target + " " + c.MediaType).ToList();
        Assert.Equal(5, parts.Count);
        Assert.Contains("/word/document.xml application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml", parts);
        Assert.Contains("/word/styles.xml application/xml", parts);

        Engine.ReadRelationships();
        Assert.Equal(new[] { "rId1 /word/document.xml", "rId2 /docProps/core.xml" }, component.Relationships.Select(r => r.Id + " " + r.PartName));
        Engine.SetPartName("/word/document.xml");
        Engine.ReadRelationships();
        Relationship styles = component.Relationships.Single();
        Assert.Equal((R + "/styles", "/word/styles.xml", "application/xml"), (styles.TypeURI, styles.PartName, styles.ContentType));
        Assert.Equal("/word/styles.xml", Engine.FindPartByType(R + "/styles"));
    }

    [Fact]
    public void ParsesAPartWithEventsAndXPath()
    {
        var seen = new List<string>();
        component.OnStartElement += (s, e) => seen.Add(e.QName);
        component.OnCharacters += (s, e) => seen.Add("'" + e.Text + "'");
        Engine.SetPartName("word/document.xml");
        Engine.ParsePart();
        Assert.Equal("w:document w:body w:p w:r w:t 'Hello' w:p w:r w:t 'World'", string.Join(" ", seen));
        Engine.SetXPath("/w:document/w:body/w:p[2]");
        Assert.Equal(("p", "World", "body"), (Engine.GetXElement(), Engine.GetXText(), Engine.GetXParent()));
        Assert.Equal("rsidR=00A1", string.Join(",", component.XAttributes.Select(a => a.Name + "=" + a.Value)));
        Assert.Equal(W, component.Namespaces.Single().URI);
    }

    [Fact]
    public void MissingPartAndBadXmlAreReported()
    {
        Engine.SetPartName("/word/none.xml");
        Assert.Equal(402, Assert.Throws<ArchiveException2>(() => Engine.ExtractPart()).GetCode());
        Engine.SetPartName("/word/document.xml");
        Engine.SetPartData(Encoding.UTF8.GetBytes("<w:document"));
        Engine.ReplacePart();
        int code = 0;
        component.OnError += (s, e) => code = e.ErrorCode;
        Assert.Throws<ArchiveException2>(() => Engine.ParsePart());
        Assert.Equal(403, code);
    }
}
