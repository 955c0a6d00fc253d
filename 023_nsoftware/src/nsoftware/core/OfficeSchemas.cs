/*
 * Namespace and relationship-type URIs for Office Open XML property parts. a, b and c are the
 * relationship types that OfficePackage loads as property parts, and f is the namespace that
 * OfficeProperty checks to detect custom properties.
 */
namespace nsoftware.core {
using System;

using nsoftware.core.j2cs;

internal class OfficeSchemas {
    public static String a = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
    public static String b = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
    public static String c = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
    public static String d = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
    public static String e = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
    public static String f = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
}
}
