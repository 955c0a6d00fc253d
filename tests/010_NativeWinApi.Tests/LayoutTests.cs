using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;
using Xunit;

public class LayoutTests
{
    [Fact]
    public void GuidHasTheNativeSixteenBytes()
    {
        Assert.Equal(16, Marshal.SizeOf(typeof(GUID)));
        Assert.Equal(8, Marshal.SizeOf(typeof(GUIDData)));
    }
}
