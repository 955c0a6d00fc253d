/*
 * Holds one document property read from a property part: name, prefix, namespace, type and value,
 * plus the format and property ids for custom properties. OfficePackage builds one for each node
 * and looks them up by name and namespace, and e returns a field-by-field copy.
 */
using System;

namespace nsoftware.core {
using j2cs;

internal class OfficeProperty {
    private String name;
    private String prefix;
    private String type;
    private String namespaceUri;
    private String value;
    private String formatId;
    private String propertyId;

    public OfficeProperty() {
    }

    /// <summary>
    /// A "property" element in the custom-properties namespace takes its name, fmtid and pid from
    /// attributes, its type from the element name of node.a() and its value from that child, and
    /// its namespace is cleared to "". Any other element keeps its own name and namespace, takes
    /// its type from a type attribute and its value from itself.
    /// </summary>
    internal OfficeProperty(ipz82ct node) {
        name = node.g();
        prefix = node.i();
        namespaceUri = node.d();
		type = "";
		propertyId = "";
		formatId = "";

        if (name.Equals("property") && OfficeSchemas.f.Equals(namespaceUri)) {
            namespaceUri = "";
            for (int i = 0; i < node.hw.a(); i++) {
                ipz82az attribute = (ipz82az) node.hw.c(i);
                if (attribute.c().Equals("fmtid")) {
                    formatId = attribute.a();
                }
                else {
                        if (attribute.c().Equals("pid")) {
                            propertyId = attribute.a();
                        }
                        else {
                                if (attribute.c().Equals("name")) {
                                    name = attribute.a();
                                }
                        }
                }
            }
            ipz82ct child = node.a();
            type = child.g();
            value = ReadValue(child);
        }
        else {
                for (int i = 0; i < node.hw.a(); i++) {
                    ipz82az attribute = (ipz82az) node.hw.c(i);
                    if (attribute.c().Equals("type")) {
                        type = attribute.a();
                    }
                }
                value = ReadValue(node);
        }
    }

    public  String b() { return type; }
    public  void c(String text) { type = text; }
    public  String f() { return name; }
    public  void e(String text) { name = text; }
    public  void a(String text) { prefix = text; }
    public  String g() { return namespaceUri; }
    public  void d(String text) { namespaceUri = text; }
    public  String c() { return value; }
    public  void b(String text) { value = text; }
    public  String a() { return formatId; }
    public  void f(String text) { formatId = text; }
    public  String d() { return propertyId; }
    public  void g(String text) { propertyId = text; }

    public  Object e() {
        OfficeProperty copy = new OfficeProperty();
        copy.c(type);
        copy.e(name);
        copy.a(prefix);
        copy.d(namespaceUri);
        copy.b(value);
        copy.g(propertyId);
        copy.f(formatId);
        return copy;
    }

    /// <summary>
    /// Uses the node's text; when that is null or empty, ipz82d1.a is applied to node.a(), and any
    /// exception there leaves the original text, which may be null.
    /// </summary>
    private static String ReadValue(ipz82ct node) {
        String text = node.c();
        if (text == null || text.Length == 0) {
            try {
                text = ipz82d1.a(node.a());
            }
            catch (Exception) {
            }
        }
        return text;
    }
}
}
