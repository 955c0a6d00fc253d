/*
 * Same three names and values as nsoftware.RalnoLor.ZipStreamStreamFormats.
 */
namespace nsoftware.async.RalnoLor {
    public enum ZipStreamStreamFormats
    {
        sfDeflate = 0,
		sfZlib = 1,
		sfGzip = 2,
    }
}
