/*
 * One relationship from a .rels part: the Id, Type and Target attributes are read from the node,
 * and relative targets are prefixed with the base directory that OfficePackage passes in.
 * OfficePackage fills in the content type later, and c returns a field-by-field copy.
 */
using System;

namespace nsoftware.core {
using j2cs;
internal class Relationship {
    private String id;
    private String type;
    private String target;
    private String contentType;
    
    public Relationship() { }

    /// <summary>
    /// Attribute names are matched case-sensitively; a missing attribute leaves its field null, and
    /// any other attribute is ignored.
    /// </summary>
    internal Relationship(ipz82ct node, String baseDirectory) {
        for (int i = 0; i < node.hw.a(); i++) {
            ipz82az attribute = (ipz82az) node.hw.c(i);
            if (attribute.hm.Equals("Id")) {
                id = attribute.hp;
            }
            else {
                if (attribute.hm.Equals("Type")) {
                    type = attribute.hp;
                }
                else {
                        if (attribute.hm.Equals("Target")) {
                            // A relative Target is appended straight to the base directory, so
                            // "../" segments are not resolved; a Target starting with "/" is kept.
                            target = (attribute.hp.StartsWith("/") ? "" : baseDirectory) + attribute.hp;
                        }
                }
            }
        }
    }

    public  String a() { return contentType; }
    public  void c(String text) { contentType = text; }
    public  String e() { return id; }
    public  void a(String text) { id = text; }
    public  String b() { return target; }
    public  void b(String text) { target = text; }
    public  String d() { return type; }
    public  void d(String text) { type = text; }

    public  Object c() {
        Relationship copy = new Relationship();
        copy.c(contentType);
        copy.a(id);
        copy.b(target);
        copy.d(type);
        return copy;
    }
}
}
