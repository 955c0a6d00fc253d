/*
 * Declares two SAML protocol request elements: a subject query that only sets its element name,
 * and an artifact-resolve request that carries one artifact string. Loading reads the base fields
 * first, then requires an Artifact child in the SAML 2.0 protocol namespace and throws if it is
 * absent. Saving builds the base element, appends Artifact only when it is non-empty, runs the
 * after-save hook, and traces the resulting XML when a dumper is active. Clear and Destroy both
 * release the artifact before delegating to the base.
 */
namespace SBXMLSAMLProtocol
{
    public class TElSAMLSubjectQueryElement : TElSAMLSubjectQueryAbstractType
    {

        public TElSAMLSubjectQueryElement() : base ()
        {
            FElementName = "SubjectQuery";
        }

    } // class TElSAMLSubjectQueryElement
}

/* SBXMLSAMLProtocol_Elements.inc.cs */

namespace SBXMLSAMLProtocol
{
    using SBXMLSAMLCore;

    public class TElSAMLArtifactResolveElement : TElSAMLRequestAbstractType
    {
        /// <summary>
        /// Starts as the empty string and stays out of saved XML while empty.
        /// </summary>
        protected internal string FArtifact;

        internal void Cleanup()
        {
            SBUtils.__Global.ReleaseString(ref FArtifact);
        } // Cleanup

        public TElSAMLArtifactResolveElement() : base ()
        {
            FElementName = "ArtifactResolve";
            FArtifact = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            Cleanup();
            base.Destroy();
        } // Destroy

        public override void Clear()
        {
            Cleanup();
            base.Clear();
        }

        public override  void LoadFromXML(SBXMLCore.TElXMLDOMElement  Element)
        {
            // Base fields are read first, so a missing Artifact throws only after they have been
            // loaded.
            base.LoadFromXML(Element);

            SBXMLCore.TElXMLDOMElement Child = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Artifact", "urn:oasis:names:tc:SAML:2.0:protocol");
            if (Child != null)
            {
                FArtifact = Child.TextContent;
            }
            else
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.: Artifact element not found");
        }

        public override SBXMLCore.TElXMLDOMElement  SaveToXML(SBXMLCore.TElXMLDOMDocument  Document,
			SBXMLCore.TElXMLCustomFormatter  Formatter)
        {
            SBXMLCore.TElXMLDOMElement Child;
            SBXMLCore.TElXMLDOMElement tempResult = base.SaveToXML(Document, Formatter);

            // With an empty artifact no child is written, so loading that saved output again
            // throws error 725009.
            if (FArtifact != SBStrUtils.__Global.EmptyString)
            {
                Child = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "Artifact", FCustomPrefix);
                Child.TextContent = FArtifact;
                tempResult.AppendChild(Child);
            }

            // Runs after Artifact is appended, so the hook sees the finished element.
            DoAfterSave(Document, tempResult);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (tempResult != null))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLArtifactResolveElement", "SaveToXML", "Result: " + tempResult.InnerXML);
            return tempResult;
        }

        public string Artifact
        {
            get { return FArtifact; }
            set { FArtifact = value; }
        }
    } // class TElSAMLArtifactResolveElement
}
