/*
 * Maps XML namespace prefixes to URIs using two parallel string lists, where index i of FPrefixes
 * pairs with index i of FURIs. Every add and remove changes both lists so they stay aligned.
 * Unless FNoDefaultPrefixes is set, the constructors and Clear seed the empty default prefix and
 * the xml prefix. AddNamespace is the single insertion path for the constructors, Clear and Add.
 * Lookups in either direction return the first matching index.
 */
using System;

using SBBaseClasses;
using SBXMLDefs;
using SBStringList;
namespace SBXMLCore
{
    public class TElXMLNamespaceMap : TSBDisposableBase
    {
        protected internal TElStringList FPrefixes;
        protected internal TElStringList FURIs;
        protected internal bool FAllowDefaultPrefixOverride;
        /// <summary>
        /// When true, construction and Clear leave the map empty instead of adding the '' and xml
        /// entries.
        /// </summary>
        protected internal bool FNoDefaultPrefixes;
        protected internal int GetCount()
        {
            int count = FPrefixes.Count;
            return count;
        }
        public string GetPrefix(int Index)
        {
            string prefix;
            if ((Index >= 0) && (Index < FPrefixes.Count))
            {
                prefix = FPrefixes[Index];
            }
            else
            {
                throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
            }
            return prefix;
        }
        public string GetURI(int Index)
        {
            string uRI;
            if ((Index >= 0) && (Index < FURIs.Count))
            {
                uRI = FURIs[Index];
            }
            else
            {
                throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
            }
            return uRI;
        }
        public TElXMLNamespaceMap()
        {
            TElXMLNamespaceMap tmpThis = this;
            FPrefixes = new TElStringList();
            FURIs = new TElStringList();
            FAllowDefaultPrefixOverride = false;
            FNoDefaultPrefixes = false;
            // The default prefix is bound to an empty URI, which passes the override check in
            // AddNamespace even though FAllowDefaultPrefixOverride is false.
            tmpThis.AddNamespace("", "");
            tmpThis.AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
        }

        public TElXMLNamespaceMap(bool ANoDefaultPrefixes, bool AAllowDefaultPrefixOverride)
        {
            TElXMLNamespaceMap tmpThis = this;
            FPrefixes = new TElStringList();
            FURIs = new TElStringList();
            FNoDefaultPrefixes = ANoDefaultPrefixes;
            FAllowDefaultPrefixOverride = AAllowDefaultPrefixOverride;
            if (!FNoDefaultPrefixes)
            {
                tmpThis.AddNamespace("", "");
                tmpThis.AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
            }
        }
        
        public override void Destroy()
        {
            object tempObject = FPrefixes;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FPrefixes = (TElStringList)tempObject;
            tempObject = FURIs;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FURIs = (TElStringList)tempObject;
            base.Destroy();
        }
        
        public void Clear()
        {
            TElXMLNamespaceMap tmpThis = this;
            FPrefixes.Clear();
            FURIs.Clear();
            if (!FNoDefaultPrefixes)
            {
                tmpThis.AddNamespace("", "");
                tmpThis.AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
            }
        }

        /// <summary>
        /// Merges entries from NSMap but skips those with an empty prefix, so the source's default
        /// binding never raises the override error. The loop turns lastIndex into an exclusive
        /// bound: with 3 entries it becomes 3 and i runs 0, 1, 2. An empty map gives -1, and the
        /// loop is skipped.
        /// </summary>
        public void Add(TElXMLNamespaceMap NSMap, bool OverwriteIfExists)
        {
            TElXMLNamespaceMap tmpThis = this;
            int i;
            int lastIndex = NSMap.Count - 1;
            i = 0;
            if (i <= lastIndex)
            {
                lastIndex++;
                do
                {
                    string iPrefix = NSMap[i];
                    if ((iPrefix != null ? iPrefix.Length : 0) > 0)
                    {
                        tmpThis.AddNamespace(NSMap[i], NSMap.get_URI(i), OverwriteIfExists);
                    }
                    i++;
                } while (i != lastIndex);
            }
        }
        
        public void AddNamespace(string Prefix, string URI)
        {
            TElXMLNamespaceMap tmpThis = this;
            tmpThis.AddNamespace(Prefix, URI, true);
        }
        
        /// <summary>
        /// Binding the empty prefix to a non-empty URI throws 725056 unless overriding is allowed.
        /// With OverwriteIfExists false, an existing prefix is appended again instead of replaced;
        /// lookups still find the first copy, so the new URI stays hidden until the earlier entry
        /// is removed.
        /// </summary>
        public void AddNamespace(string Prefix, string URI, bool OverwriteIfExists)
        {
            if ((Prefix != null ? Prefix.Length : 0) == 0 && (URI != null ? URI.Length : 0) > 0 && !FAllowDefaultPrefixOverride)
            {
                throw new EElXMLError(725056, "Cannot override default prefix");
            }
            int i = FPrefixes.IndexOf(Prefix);
            if ((i >= 0) && OverwriteIfExists)
            {
                FURIs[i] = URI;
            }
            else
            {
                FPrefixes.Add(Prefix);
                FURIs.Add(URI);
            }
        }
        
        /// <summary>
        /// Removes only the first entry with this prefix, and the default prefix can be removed as
        /// well.
        /// </summary>
        public void RemoveNamespace(string Prefix)
        {
            int i = FPrefixes.IndexOf(Prefix);
            if (i >= 0)
            {
                FPrefixes.RemoveAt(i);
                FURIs.RemoveAt(i);
            }
        }
        
        /// <summary>
        /// Returns '' both for an unknown prefix and for the default prefix bound to '', so the
        /// result alone cannot tell them apart.
        /// </summary>
        public string FindNamespace(string Prefix)
        {
            string result;
            int i = FPrefixes.IndexOf(Prefix);
            if (i >= 0)
            {
                result = FURIs[i];
            }
            else
            {
                result = "";
            }
            return result;
        }
        
        /// <summary>
        /// Likewise returns '' when no prefix maps to URI, which matches the result for finding the
        /// default prefix.
        /// </summary>
        public string FindPrefix(string URI)
        {
            string result;
            int i = FURIs.IndexOf(URI);
            if (i >= 0)
            {
                result = FPrefixes[i];
            }
            else
            {
                result = "";
            }
            return result;
        }
        public int Count
        {
            get
            {
                TElXMLNamespaceMap tmpThis = this;
                return tmpThis.GetCount();
            }

        }

        /// <summary>
        /// The indexer yields prefixes under the name Prefix, and get_URI gives the URI at the same
        /// index. Both throw 724995 when the index is out of range.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Prefix")]
        public string this[int Index]
        {
            get
            {
                TElXMLNamespaceMap tmpThis = this;
                return tmpThis.GetPrefix(Index);
            }

        }
        [System.Runtime.CompilerServices.SpecialName]
        public string get_URI(int Index)
        {
            TElXMLNamespaceMap tmpThis = this;
            return tmpThis.GetURI(Index);
        }
    }
}
