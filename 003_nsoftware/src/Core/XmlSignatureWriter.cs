/*
 * Holds the settings used when writing an XML signature on top of XAdESSignatureHandler: an XML
 * document, an indenting formatter, a list of known namespaces, key info options and serialization
 * options. GetConfig and SetConfig read and write these settings by case-insensitive name and pass
 * any other name to the base class. ResetState disposes and recreates the document and formatter
 * and restores the defaults, and both the constructor and ClearState run it. CurrentReferences is
 * not an owned list: it points either at DataObjects or at one new signature's ExtraSettings, as
 * chosen by ApplyInfoTypes and BindActiveStores. The nested factory builds instances and also
 * serves as the value converter.
 */
using System;

namespace Core
{
    /// <summary>
    /// Signature handler that keeps the XML document, key info, formatting and serialization settings,
    /// the known namespaces and the references of the active signature.
    /// </summary>
    public class XmlSignatureWriter : XAdESSignatureHandler
    {
        /// <summary>
        /// Replaced by a new empty document on each ResetState, after the previous one has been
        /// disposed.
        /// </summary>
        protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;
        protected internal int Flags;
        protected internal string ElementPrefixText;
        protected internal bool WriteBom;
        protected internal bool NormalizeNewLines;
        protected internal bool StripWhitespace;
        /// <summary>
        /// Created once in the constructor, filled by AddKnownNamespace, emptied (not recreated) by
        /// ResetState, and disposed only in DisposeManaged.
        /// </summary>
        protected internal NamespaceCollection Namespaces;
        /// <summary>
        /// Borrowed, never owned: it aliases DataObjects or a signature's ExtraSettings, which is
        /// why DisposeManaged only sets it to null.
        /// </summary>
        protected internal ReferenceCollection CurrentReferences;
        protected internal bool IncludeKey;
        protected internal bool IncludeKeyValue;
        /// <summary>
        /// Stored as a short and converted to and from text by XmlSignatureHelper; ResetState sets
        /// it to 8.
        /// </summary>
        protected internal short KeyInfoDetails;
        protected internal string KeyInfoCustomXml;
        protected internal bool RawTreeMode;
        /// <summary>
        /// Exchanged through configuration as a plain number, formatted with FormatLong and parsed
        /// with ParseIntValue.
        /// </summary>
        protected internal int CanonicalizationMethod;
        /// <summary>
        /// Recreated by ResetState; its option string round-trips through the XMLFormatting
        /// setting.
        /// </summary>
        protected internal XmlIndentFormatter Formatting;

        public XmlSignatureWriter(object owner, object parameter)
            : base(owner, parameter)
        {
            // Both fields start as null so that the first ResetState, which disposes the current
            // document and formatter before creating new ones, starts from null values.
            FXMLDocument = null;
            Formatting = null;
            // Created here rather than in ResetState, because ResetState only clears this
            // collection.
            Namespaces = new NamespaceCollection();
            // DataObjects is the default target, the same one that BindActiveStores and
            // ApplyInfoTypes fall back to.
            CurrentReferences = DataObjects;
            ResetState();
        }

        /// <summary>
        /// Disposes the old document and formatter and creates fresh ones, empties the namespace
        /// list, and restores every option to its default; it runs from the constructor and after
        /// base.ClearState.
        /// </summary>
        internal void ResetState()
        {
            // DisposeAndNull takes a ref object, so the field is copied into a local first; the
            // nulled local is dropped because the field is reassigned on the next line.
            object document = FXMLDocument;
            ValueUtilities.DisposeAndNull(ref document);
            FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
            object formatting = Formatting;
            ValueUtilities.DisposeAndNull(ref formatting);
            Formatting = new XmlIndentFormatter();
            Namespaces.Clear();
            // Defaults: empty prefix and custom key XML, BOM writing and newline normalisation on,
            // whitespace stripping off, key and key value both included, and complete-fragment
            // serialization, since RawTreeMode is false.
            KeyInfoCustomXml = "";
            ElementPrefixText = "";
            WriteBom = true;
            NormalizeNewLines = true;
            StripWhitespace = false;
            IncludeKey = true;
            IncludeKeyValue = true;
            Flags = 0;
            KeyInfoDetails = 8;
            RawTreeMode = false;
            CanonicalizationMethod = 0;
        }

        /// <summary>
        /// Copies each reference from the list into a new SignedXmlReference and appends the copy
        /// to sig.ExtraSettings, in list order.
        /// </summary>
        protected internal void ExtractReferences(XadesSignatureConfig sig, SBXMLSec.TElXMLReferenceList references)
        {
            // A null list adds nothing and is not an error.
            if (!StreamUtils.IsNotNull(references))
            {
                return;
            }

            for (int i = 0; i < references.Count; i++)
            {
                SBXMLSec.TElXMLReference source = references[i];
                SignedXmlReference reference = new SignedXmlReference();
                try
                {
                    reference.AssignReference(source);
                    sig.ExtraSettings.AppendReference(reference);
                }
                catch (Exception)
                {
                    // If copying or appending throws, only the reference that failed is disposed
                    // before the exception is rethrown; copies appended earlier stay in
                    // sig.ExtraSettings.
                    object disposable = reference;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    throw;
                }
            }
        }

        public string GetElementPrefix()
        {
            return ElementPrefixText;
        }

        public void SetElementPrefix(string value)
        {
            ElementPrefixText = value;
        }

        public ReferenceCollection GetReferences()
        {
            return CurrentReferences;
        }

        /// <summary>
        /// Matches the setting name case-insensitively and formats the matching field through the
        /// converter; any unmatched name goes to base.GetConfig.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKey"))
            {
                result = GetConverter().FormatBool(IncludeKey);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKeyValue"))
            {
                result = GetConverter().FormatBool(IncludeKeyValue);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "KeyInfoDetails"))
            {
                // The short value is first turned into text by XmlSignatureHelper and then
                // formatted as a string.
                result = GetConverter().FormatString(XmlSignatureHelper.FormatKeyInfoTypes(KeyInfoDetails));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "KeyInfoCustomXML"))
            {
                result = GetConverter().FormatString(KeyInfoCustomXml);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "XMLFormatting"))
            {
                result = GetConverter().FormatString(Formatting.ToOptionString());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "WriteBOM"))
            {
                result = GetConverter().FormatBool(WriteBom);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "NormalizeNewLine"))
            {
                result = GetConverter().FormatBool(NormalizeNewLines);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "StripWhitespace"))
            {
                result = GetConverter().FormatBool(StripWhitespace);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "XMLSerializationMode"))
            {
                // Maps the flag to one of two words: true gives "rawtree", false gives
                // "completefragment", which is the same pair that SetConfig accepts.
                if (RawTreeMode)
                {
                    result = GetConverter().FormatString("rawtree");
                }
                else
                {
                    result = GetConverter().FormatString("completefragment");
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "XMLSerializationCanonicalizationMethod"))
            {
                result = GetConverter().FormatLong(CanonicalizationMethod);
            }
            else
            {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetConfig: text values pass through FormatRaw or a parse method before they are
        /// stored, and any unmatched name goes to base.SetConfig.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKey"))
            {
                IncludeKey = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKeyValue"))
            {
                IncludeKeyValue = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "KeyInfoDetails"))
            {
                // The parser also receives the current KeyInfoDetails value along with the new
                // text.
                KeyInfoDetails = XmlSignatureHelper.ParseKeyInfoTypes(GetConverter().FormatRaw(value), KeyInfoDetails);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "KeyInfoCustomXML"))
            {
                KeyInfoCustomXml = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "XMLFormatting"))
            {
                // Changes the existing formatter in place instead of replacing it.
                Formatting.ParseOptions(GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "WriteBOM"))
            {
                WriteBom = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "NormalizeNewLine"))
            {
                NormalizeNewLines = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "StripWhitespace"))
            {
                StripWhitespace = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "XMLSerializationMode"))
            {
                // Only "rawtree" and "completefragment" are accepted, in any letter case; any
                // other value goes to ThrowWithCode and leaves RawTreeMode unchanged.
                if (ValueUtilities.EqualsIgnoreCase(value, "rawtree"))
                {
                    RawTreeMode = true;
                }
                else if (ValueUtilities.EqualsIgnoreCase(value, "completefragment"))
                {
                    RawTreeMode = false;
                }
                else
                {
                    ValueUtilities.ThrowWithCode(1048580, "Invalid value");
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "XMLSerializationCanonicalizationMethod"))
            {
                CanonicalizationMethod = GetConverter().ParseIntValue(value);
            }
            else
            {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// The base state is cleared first, and then this class's own settings are reset.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            ResetState();
        }

        /// <summary>
        /// After the base class rebinds its stores, references point back at DataObjects, which
        /// drops any signature-specific target chosen earlier.
        /// </summary>
        protected internal override void BindActiveStores()
        {
            base.BindActiveStores();
            CurrentReferences = DataObjects;
        }

        /// <summary>
        /// Runs the base handling first; this class acts only when bit 131072 is set in infoTypes.
        /// </summary>
        protected internal override void ApplyInfoTypes(string entityLabel, int infoTypes)
        {
            base.ApplyInfoTypes(entityLabel, infoTypes);
            if ((infoTypes & 131072) > 0)
            {
                // An empty label selects DataObjects; any other label is converted to a sequence
                // name and looked up in NewSignatures.
                if (ValueUtilities.IsNullOrEmptyString(entityLabel))
                {
                    CurrentReferences = DataObjects;
                }
                else
                {
                    string sequenceName = TspHelpers.ToSequenceName(entityLabel);
                    int index = NewSignatures.IndexOfName(sequenceName);
                    if (index >= 0)
                    {
                        // A match makes later reference edits go to that signature's
                        // ExtraSettings.
                        XadesSignatureConfig signature = ((ItemList)NewSignatures).ItemAt(index);
                        CurrentReferences = signature.ExtraSettings;
                    }
                    else if (SBStrUtils.__Global.StringEquals(sequenceName, ((XadesSignatureConfig)NewSignature).BaseUri))
                    {
                        CurrentReferences = DataObjects;
                    }
                    else
                    {
                        TspHelpers.RaiseInvalidEntityLabel();
                    }
                }
            }
        }

        /// <summary>
        /// The borrowed reference list is only set to null, while each owned object is disposed
        /// through an object local and the nulled result is cast back into its field; the base
        /// class is disposed last.
        /// </summary>
        public override void DisposeManaged()
        {
            CurrentReferences = null;
            object namespaces = Namespaces;
            ValueUtilities.DisposeAndNull(ref namespaces);
            Namespaces = (NamespaceCollection)namespaces;
            object formatting = Formatting;
            ValueUtilities.DisposeAndNull(ref formatting);
            Formatting = (XmlIndentFormatter)formatting;
            object document = FXMLDocument;
            ValueUtilities.DisposeAndNull(ref document);
            FXMLDocument = (SBXMLCore.TElXMLDOMDocument)document;
            base.DisposeManaged();
        }

        [MethodInfo("AddKnownNamespace")]
        public void AddKnownNamespace(string prefix, string uri)
        {
            // Every call appends a new entry, and this method does not check whether the prefix is
            // already present.
            NamespaceEntry entry = new NamespaceEntry(prefix, uri);
            Namespaces.AppendReference(entry);
        }

        public string ElementPrefix
        {
            get { return GetElementPrefix(); }
            set { SetElementPrefix(value); }
        }

        public ReferenceCollection References
        {
            get { return GetReferences(); }
        }

        /// <summary>
        /// Every instance shares the single factory object as its converter.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return XmlSignatureWriter.Factory2.Instance5;
        }

        public class Factory2 : XAdESSignatureHandler.HandlerFactory
        {
            /// <summary>
            /// Created once by the static constructor.
            /// </summary>
            public static readonly XmlSignatureWriter.Factory2 Instance5;

            /// <summary>
            /// Not public, so instances come from the static constructor or from subclasses.
            /// </summary>
            protected internal Factory2()
            {
            }

            static Factory2()
            {
                Instance5 = new XmlSignatureWriter.Factory2();
            }

            public override Type GetComponentType()
            {
                return typeof(XmlSignatureWriter);
            }

            /// <summary>
            /// Owner and parameter are passed unchanged to the XmlSignatureWriter constructor.
            /// </summary>
            public override object CreateComponent(object owner, object parameter)
            {
                return new XmlSignatureWriter(owner, parameter);
            }
        }
    }
}
