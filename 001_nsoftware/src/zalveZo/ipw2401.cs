/*
 * Builds two records from parsed XML nodes. CustomProperty takes name, prefix and namespace from
 * the node. For a property element in the custom-properties namespace, it reads fmtid, pid and
 * name attributes and takes type and value from the node's e() child. For any other element, type
 * comes from a type attribute. Relationship reads the Id, Type, Target and TargetMode attributes
 * and prefixes relative internal targets with a base path.
 */
using System;

namespace zalveZo {
    /// <summary>
    /// A single parsed Custom.Property
    /// </summary>
    internal sealed class CustomProperty {
        private string name;
        private string prefix;
        private string type;
        private string namespaceUri;
        private string value;
        private string formatId;
        private string propertyId;

        public CustomProperty() {
        }

        internal CustomProperty(CbC node) {
            name = node.y();
            prefix = node.B();
            namespaceUri = node.H();
            // These start empty, so they are never null on the paths that leave them unset.
            type = "";
            propertyId = "";
            formatId = "";
            // For this element the namespace is cleared, and the name is replaced by the name
            // attribute when one is present.
            if (name.Equals("property") && "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties".Equals(namespaceUri)) {
                namespaceUri = "";
                // A repeated attribute overwrites the earlier value.
                for (int index = 0; index < node.kli.Count; index++) {
                    Cdr attr = (Cdr)node.kli[index];
                    if (attr.V().Equals("fmtid")) {
                        formatId = attr.Q();
                    }
                    else if (attr.V().Equals("pid")) {
                        propertyId = attr.Q();
                    }
                    else if (attr.V().Equals("name")) {
                        name = attr.Q();
                    }
                }
                CbC child = node.e();
                type = child.y();
                value = ReadValue(child);
            }
            else {
                // If there is no type attribute, type stays empty.
                for (int index = 0; index < node.kli.Count; index++) {
                    Cdr attr = (Cdr)node.kli[index];
                    if (attr.V().Equals("type")) {
                        type = attr.Q();
                    }
                }
                value = ReadValue(node);
            }
        }

        public string GetName() {
            return name;
        }

        public string GetNamespace() {
            return namespaceUri;
        }

        public string GetValue() {
            return value;
        }

        private static string ReadValue(CbC node) {
            string ret = node.aa();
            // Falls back to Chd.D on e() only when aa() gives null or empty. Any exception from it
            // is swallowed, leaving ret null or empty.
            if (ret == null || ret.Length == 0) {
                try {
                    ret = Chd.D(node.e());
                }
                catch (Exception) {
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Single .rels entry
    /// </summary>
    internal sealed class Relationship {
        private string id;

        private string relationshipType;

        private string target;

        private string part;

        private bool external;

        public Relationship() {
        }

        internal Relationship(CbC node, string basePath) {
            // Attribute names match case-sensitively, and a missing attribute leaves its field
            // unset. external is true only when TargetMode is exactly External.
            for (int x = 0; x < node.kli.Count; x++) {
                Cdr attr = (Cdr)node.kli[x];
                if (attr.x.Equals("Id")) {
                    id = attr.t;
                }
                else if (attr.x.Equals("Type")) {
                    relationshipType = attr.t;
                }
                else if (attr.x.Equals("Target")) {
                    target = attr.t;
                }
                else if (attr.x.Equals("TargetMode")) {
                    external = attr.t.Equals("External");
                }
            }

            // only concat for non-abs paths
            if (!CpX.kB(target)) {
                // An internal relative target gets basePath in front, so word/ plus media/a.png
                // gives word/media/a.png. An external target is left as written.
                target = (external ? "" : basePath) + target;
            }
        }

        public void SetPart(string value) {
            part = value;
        }

        public string GetTarget() {
            return target;
        }

        public void SetTarget(string value) {
            target = value;
        }

        public string GetRelationshipType() {
            return relationshipType;
        }

        public bool IsExternal() {
            return external;
        }
    }
}
