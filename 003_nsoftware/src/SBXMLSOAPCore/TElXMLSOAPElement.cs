/*
 * Models a SOAP element that wraps an XML DOM element and carries a SOAP version, a namespace URI
 * and an element name. When no namespace URI is given, the constructors take the default for the
 * version. One constructor only stores these values; another also creates the DOM element in the
 * parent's document and links it under the parent. LoadFromXML binds to an existing element only
 * if its local name and namespace match the stored ones, while SaveToXML always throws. A nested
 * metaclass reports the type and has factory methods that throw here.
 */
using System;

using SBUtils;
using SBXMLCore;

namespace SBXMLSOAPCore
{
    public abstract class TElXMLSOAPElement : TElXMLCustomElement
    {
        protected internal string FName; //the name of the XML element specific to a concrete SOAP version
        /// <summary>
        /// Holds either the caller's non-empty URI or the version's default, and is the namespace
        /// that loaded elements must match.
        /// </summary>
        protected internal string FNamespaceURI;
        protected internal Int16 FVersion;

        /// <summary>
        /// Passes an empty name, so LoadFromXML accepts only an element with an empty local name
        /// unless FName is set later.
        /// </summary>
        public TElXMLSOAPElement(Int16 AVersion, String ANamespaceURI)
            : this(AVersion, ANamespaceURI, "")
        {
        }

        public TElXMLSOAPElement(Int16 AVersion, String ANamespaceURI, String AName)
        {
            FVersion = AVersion;
            FName = AName;

            // Null and empty both fall back to the SOAP namespace looked up for FVersion.
            if (ANamespaceURI == null || ANamespaceURI.Length == 0)
                FNamespaceURI = __Global.GetSOAPNamespaceURI(FVersion);
            else
                FNamespaceURI = ANamespaceURI;
        }

        /// <summary>
        /// Always throws, whatever the arguments.
        /// </summary>
        public TElXMLSOAPElement(TElXMLDOMElement ParentElement, Int16 AVersion, String ANamespaceURI)
        {
            throw new EElXMLSOAPError(729093, "This operation is not supported");
        }

        public TElXMLSOAPElement(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, Int16 AVersion, String ANamespaceURI, String AName)
        {
            if (ParentElement == null)
                throw new EElXMLSOAPError(725003, "No XML element available.");

            FVersion = AVersion;
            FName = AName;

            if ((ANamespaceURI == null) || (ANamespaceURI.Length == 0))
                FNamespaceURI = __Global.GetSOAPNamespaceURI(FVersion);
            else
                FNamespaceURI = ANamespaceURI;

            // FNamespaceURI and FName must already be set here, because the new element is created
            // in the parent's owning document with exactly these values.
            FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);

            // With a null BeforeChild the element becomes the parent's last child; otherwise it
            // sits directly before BeforeChild.
            if (BeforeChild == null)
                ParentElement.AppendChild(FXMLElement);
            else
                ParentElement.InsertBefore(FXMLElement, BeforeChild);
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref this.FName);
            SBUtils.__Global.ReleaseString(ref this.FNamespaceURI);
            base.Destroy();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            // Clear runs before any check, so a rejected or null element still leaves this object
            // cleared.
            Clear();

            if (Element == null)
                throw new EElXMLSOAPError(725003, "No XML element available.");

            // Both the local name and the namespace must match exactly, so an element with the
            // right name in another namespace is rejected.
            if ((Element.LocalName != FName) || (Element.NamespaceURI != FNamespaceURI))
                throw new EElXMLSOAPError(725009, "Invalid XML element.");

            FXMLElement = Element;
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            throw new EElXMLSOAPError(729093, "This operation is not supported");
        }

        public Int16 SOAPVersion
        {
            get
            {
                return FVersion;
            }
        }

        public String NamespaceURI
        {
            get
            {
                return FNamespaceURI;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can return its own metaclass instead of this one.
        /// </summary>
        public virtual TElXMLSOAPElement.MetaClass GetMetaClass()
        {
            return TElXMLSOAPElement.MetaClass.Instance;
        }
        public class MetaClass
        {
            public static readonly TElXMLSOAPElement.MetaClass Instance = new TElXMLSOAPElement.MetaClass();
            protected internal MetaClass() {}
            public virtual Type ActualType() { return typeof(TElXMLSOAPElement); }
            /// <summary>
            /// Lets Instance be used wherever a Type is expected, giving the result of ActualType.
            /// </summary>
            public static implicit operator Type(MetaClass aInst) { return aInst.ActualType(); }
            /// <summary>
            /// In this base metaclass all four factory methods throw; two of them are virtual.
            /// </summary>
            public Object CreateElement(Int16 AVersion, String ANamespaceURI) { throw new Exception("abstract method"); }
            public virtual Object CreateNamedElement(Int16 AVersion, String ANamespaceURI, String AName) { throw new Exception("abstract method"); }
            public Object CreateChildElement(TElXMLDOMElement ParentElement, Int16 AVersion, String ANamespaceURI) { throw new Exception("abstract method"); }
            public virtual Object CreateChildElementBefore(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, Int16 AVersion, String ANamespaceURI, String AName) { throw new Exception("abstract method"); }
        }
    }
}
