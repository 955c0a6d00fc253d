/*
 * Holds an XML name as local name, prefix, namespace and full name, all empty strings by default,
 * and builds a path from them and matches strings against them.
 */
using System;

using nsoftware.RalnoLor;

namespace Compression.Bzip2{
    internal sealed class QualifiedName
    {
        public String LocalName;
        public String Prefix;
        public String Namespace;
        public String FullName;
        internal static char[] PathSeparators;
        public QualifiedName()
        {
        	LocalName = "";
        	Prefix = "";
        	Namespace = "";
        	FullName = "";
        }
        public QualifiedName(String p)
        {
        	LocalName = p;
        	Prefix = "";
        	Namespace = "";
        	FullName = p;
        }
        public QualifiedName(String s, String pa, String au, String p)
        {
        	LocalName = pa;
        	Prefix = s;
        	Namespace = au;
        	FullName = p;
        }

        public String GetPath()
        {
            String result = LocalName;
            // Joins the namespace and local name with a slash unless the namespace is empty or
            // already ends with one, so "urn:x" and "a" give "urn:x/a", while an empty namespace
            // gives just "a".
            if (Namespace.Length > 0 && !Namespace.EndsWith("/", StringComparison.Ordinal))
            {
                result = "/" + result;
            }
            result = Namespace + result;
            return result;
        }

        // Checks whether the given string matches the full name, the local name or the path.
        public bool Matches(String str)
        {
        	return SNj.U(FullName, str) || SNj.U(LocalName, str) || SNj.U(str, GetPath());
        }
    }
}
