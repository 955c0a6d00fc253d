/*
 * Holds a typed collection of XmlKeyInfoItem objects on top of ObjectCollection, filled from the
 * X509Data elements of a TElXMLKeyInfo. LoadFromKeyInfo clears the list. For each X509Data
 * element, it then appends one item per issuer-serial pair, then one per subject name, then one
 * per SKI. CopyFrom accepts only another XmlKeyInfoList, and GetItem4 and the indexer cast stored
 * items back to XmlKeyInfoItem.
 */
namespace Core {
    [ClassInfo ("XMLKeyInfoList", "XMLKeyInfoItem")]
    public class XmlKeyInfoList : ObjectCollection, System.Collections.IList {
        /// <summary>
        /// These factory overrides return this list type and its item type, so ObjectCollection
        /// code that goes through them gets XmlKeyInfoList and XmlKeyInfoItem objects.
        /// </summary>
        public override ObjectCollection CreateInstance () {
            ObjectCollection instance = new XmlKeyInfoList ();
            return instance;
        }

        public override CloneableItem CreateItem () {
            CloneableItem item = new XmlKeyInfoItem ();
            return item;
        }

        /// <summary>
        /// Casts the base item at index, so a stored object of any other type throws
        /// InvalidCastException.
        /// </summary>
        public XmlKeyInfoItem GetItem4 (int index) {
            XmlKeyInfoList list = this;
            XmlKeyInfoItem item = (XmlKeyInfoItem)list.GetItem (index);
            return item;
        }

        public XmlKeyInfoList () {

        }

        public override void DisposeManaged () {
            base.DisposeManaged ();
        }

        public override void CopyFrom (ObjectCollection source) {
            // A null source also fails this is test, so it reaches ThrowInvalidObjectType as well.
            if (! (source is XmlKeyInfoList)) {
                ValueUtilities.ThrowInvalidObjectType ();
            }
            base.CopyFrom (source);
        }

        /// <summary>
        /// KeyInfo entries that are not X509Data are skipped. Example: one X509Data with two
        /// issuer-serial pairs, one subject name and no SKIs yields three items.
        /// </summary>
        public void LoadFromKeyInfo (SBXMLSec.TElXMLKeyInfo KeyInfo) {
            XmlKeyInfoList list = this;
            // Clearing first means earlier contents are replaced rather than merged.
            list.Clear ();
            XmlKeyInfoItem item;
            SBXMLSec.TElXMLKeyInfoItem keyInfoItem;
            SBXMLSec.TElXMLKeyInfoX509Data x509Data;

            int i, j;

            int last = KeyInfo.Count - 1;
            for (i = 0; i <= last; i++) {
                keyInfoItem = KeyInfo [i];
                if (keyInfoItem is SBXMLSec.TElXMLKeyInfoX509Data) {
                    x509Data = keyInfoItem as SBXMLSec.TElXMLKeyInfoX509Data;
                    int lastIndex = x509Data.IssuerSerialCount - 1;
                    for (j = 0; j <= lastIndex; j++) {
                        item = new XmlKeyInfoItem ();
                        try {
                            item.SetName (x509Data [j].SaveToDNString ());
                            item.SetKey (x509Data.get_SerialNumbers (j));
                        } catch (System.Exception) {
                            object obj = item;
                            ValueUtilities.DisposeAndNull (ref obj);
                            item = (XmlKeyInfoItem)obj;
                            throw;
                        }
                        list.AppendReference (item);
                    }

                    lastIndex = x509Data.SubjectRDNCount - 1;
                    for (j = 0; j <= lastIndex; j++) {
                        item = new XmlKeyInfoItem ();
                        try {
                            // The subject DN string is stored through SetAlgorithm, not SetName.
                            item.SetAlgorithm (x509Data.get_SubjectRDNs (j).SaveToDNString ());
                        } catch (System.Exception) {
                            object obj = item;
                            ValueUtilities.DisposeAndNull (ref obj);
                            item = (XmlKeyInfoItem)obj;
                            throw;
                        }
                        list.AppendReference (item);
                   }

                    lastIndex = x509Data.SKICount - 1;
                    for (j = 0; j <= lastIndex; j++) {
                        item = new XmlKeyInfoItem ();
                        try {
                            item.SetCertificate (x509Data.get_SKIs (j));
                        } catch (System.Exception) {
                            object obj = item;
                            ValueUtilities.DisposeAndNull (ref obj);
                            item = (XmlKeyInfoItem)obj;
                            throw;
                        }
                        list.AppendReference (item);
                    }
                }
            }
        }


        /// <summary>
        /// IndexerName exposes this indexer as Item to languages that use named properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName ("Item")]
        public XmlKeyInfoItem this [int index] {
            get {
                XmlKeyInfoList list = this;
                return list.GetItem4 (index);
            }
        }
    }
}
