/*
 * Zip stream output formats, numbered explicitly from 0 to 2.
 */
namespace nsoftware.RalnoLor {
    public enum ZipStreamStreamFormats
    {
        sfDeflate = 0,
		sfZlib = 1,
		sfGzip = 2,
    }
}
