using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Archiving;
using nsoftware.RalnoLor;
using Xunit;

public class ZipStreamTests
{
    // The component's licence check refuses, so the tests drive the engine its constructor creates.
    private readonly ZipStream component = new ZipStream();
    private ZipStreamEngine Engine => (ZipStreamEngine)typeof(ZipStream).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
    private static readonly byte[] Text = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("The quick brown fox jumps over the lazy dog. ", 200)));

    [Theory]
    [InlineData(ZipStreamStreamFormats.sfDeflate)]
    [InlineData(ZipStreamStreamFormats.sfZlib)]
    [InlineData(ZipStreamStreamFormats.sfGzip)]
    public void CompressesAndDecompressesABuffer(ZipStreamStreamFormats format)
    {
        byte[] fired = null;
        component.OnCompressedData += (s, e) => fired = e.DataB;
        component.StreamFormat = format;
        Engine.SetInputData(Text);
        Engine.CompressData();
        byte[] packed = component.OutputDataB;
        Assert.Same(packed, fired);
        Assert.True(packed.Length < Text.Length / 10);
        Engine.SetInputData(packed);
        Engine.DecompressData();
        Assert.Equal(Text, component.OutputDataB);
    }

    [Fact]
    public void BlocksMakeOneGzipStreamTheFrameworkReads()
    {
        component.StreamFormat = ZipStreamStreamFormats.sfGzip;
        var packed = new MemoryStream();
        component.OnCompressedData += (s, e) => packed.Write(e.DataB, 0, e.DataB.Length);
        Engine.SetInputData(PathHelper.CopyRange(Text, 0, 1000));
        Engine.CompressBlock(false);
        Engine.SetInputData(PathHelper.CopyRange(Text, 1000, Text.Length - 1000));
        Engine.CompressBlock(true);
        var back = new MemoryStream();
        new GZipStream(new MemoryStream(packed.ToArray()), CompressionMode.Decompress).CopyTo(back);
        Assert.Equal(Text, back.ToArray());
    }

    [Fact]
    public void CorruptInputIsReported()
    {
        component.StreamFormat = ZipStreamStreamFormats.sfZlib;
        Engine.SetInputData(Encoding.ASCII.GetBytes("this is not compressed data"));
        Assert.Equal(301, Assert.Throws<ArchiveException2>(() => Engine.DecompressData()).GetCode());
        component.StreamFormat = ZipStreamStreamFormats.sfGzip;
        Assert.Equal(301, Assert.Throws<ArchiveException2>(() => Engine.DecompressData()).GetCode());
    }

    [Fact]
    public void ComponentRefusesWithoutLicence()
    {
        Assert.Throws<LicenseException>(() => component.CompressData());
        Assert.Throws<LicenseException>(() => new ZipStream("any key"));
    }
}
