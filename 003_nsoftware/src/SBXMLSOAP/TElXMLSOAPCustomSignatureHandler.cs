/*
 * Provides the shared state and metaclass plumbing for SOAP signature handlers. Each handler holds
 * a message, an XML element, a flag for whether the signature is calculated, and a crypto provider
 * manager. Derived handlers supply LoadFromXML, which receives the signature element and the
 * message. Reset and Destroy both drop the message and element references. A nested MetaClass
 * singleton stands for the handler type, and static queries such as the name and signature support
 * go through it.
 */
using System;
using System.Runtime.CompilerServices;
using SBDC;
using SBConstants;
using SBMath;
using SBMD;
using SBAES;
using SBDES;
using SBSHA;
using SBRC4;
using SBCustomCertStorage;
using SBCryptoProv;
using SBRandom;
using SBX509;
using SBPEM;
using SBASN1Tree;
using SBPKCS12;
using SBASN1;
using SBXMLDefs;
using SBXMLUtils;

namespace SBXMLSOAP{
public abstract class TElXMLSOAPCustomSignatureHandler : SBBaseClasses.TSBControlBase
{
    /// <summary>
    /// These fields are protected internal so that derived handlers can set them. This class only
    /// exposes them through properties and clears them.
    /// </summary>
    protected internal TElXMLSOAPMessage FSOAPMessage;
    protected internal SBXMLCore.TElXMLDOMElement FXMLElement;
    protected internal bool FCalculated;
    protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

    public abstract void LoadFromXML(SBXMLCore.TElXMLDOMElement SignatureElement, TElXMLSOAPMessage Msg);
    /// <summary>
    /// Asks the virtual GetMetaClass rather than the static instance, so a subclass that overrides
    /// it reports its own name.
    /// </summary>
    protected internal string GetHandlerName()
    {
        string Result = GetMetaClass().GetName();
        return Result;
    }

    /// <summary>
    /// The static form always checks against the base metaclass, and in this class
    /// CheckSignatureSupport returns false.
    /// </summary>
    protected internal static bool IsSignatureSupported(SBXMLCore.TElXMLDOMElement SignatureElement)
    {
        return CheckSignatureSupport(TElXMLSOAPCustomSignatureHandler.MetaClass.Instance, SignatureElement);
    }

    protected internal virtual void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
    {
        FCryptoProviderManager = Value;
    }

    public static string GetName()
    {
        return GetMetaClassName(TElXMLSOAPCustomSignatureHandler.MetaClass.Instance);
    }


    public TElXMLSOAPCustomSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base()
    {
        FSOAPMessage = null;
        FXMLElement = null;
        FCalculated = false;
    }

    public TElXMLSOAPCustomSignatureHandler() : this((SBBaseClasses.TSBComponentBase)null)
    {
    }

    public override void Destroy()
    {
        FSOAPMessage = null;
        FXMLElement = null;
        base.Destroy();
    }

    /// <summary>
    /// Unlike Destroy, Reset also clears FCalculated and does not call the base Destroy, so the
    /// handler stays usable.
    /// </summary>
    public virtual void Reset()
    {
        FSOAPMessage = null;
        FXMLElement = null;
        FCalculated = false;
    }

    /// <summary>
    /// This class has no asynchronous signing and throws a security error with code 729090.
    /// </summary>
    public virtual void CompleteAsyncSign(SBDC.TElDCAsyncState State)
    {
        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729090, "Not implemented");
    }

    public string HandlerName
    {
        get
        {
            TElXMLSOAPCustomSignatureHandler handler = this;
            return handler.GetHandlerName();
        }
    }

    public TElXMLSOAPMessage SOAPMessage
    {
        get
        {
            return FSOAPMessage;
        }
    }

    public SBXMLCore.TElXMLDOMElement XMLElement
    {
        get
        {
            return FXMLElement;
        }
    }

    public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
    {
        get
        {
            return FCryptoProviderManager;
        }
        set
        {
            SetCryptoProviderManager(value);
        }
    }

    public bool IsCalculated
    {
        get
        {
            return FCalculated;
        }
    }

    public virtual TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
    {
        return TElXMLSOAPCustomSignatureHandler.MetaClass.Instance;
    }

    /// <summary>
    /// Returns false here. The metaclass argument lets MetaClass.IsSignatureSupported pass its own
    /// instance.
    /// </summary>
    protected internal static bool CheckSignatureSupport(TElXMLSOAPCustomSignatureHandler.MetaClass metaClass, SBXMLCore.TElXMLDOMElement SignatureElement)
    {
        bool Result = false;
        return Result;
    }

    public static string GetMetaClassName(TElXMLSOAPCustomSignatureHandler.MetaClass metaClass)
    {
        string Result = SBStrUtils.__Global.EmptyString;
        return Result;
    }

    public class MetaClass
    {
        public static readonly SBXMLSOAP.TElXMLSOAPCustomSignatureHandler.MetaClass Instance;
        protected internal MetaClass()
        {
        }

        /// <summary>
        /// The static constructor creates the single Instance before MetaClass is first used.
        /// </summary>
        static MetaClass()
        {
            Instance = new TElXMLSOAPCustomSignatureHandler.MetaClass();
        }

        public virtual System.Type ActualType()
        {
            return typeof(TElXMLSOAPCustomSignatureHandler);
        }

        /// <summary>
        /// Lets a metaclass be passed wherever a System.Type is expected, by way of the virtual
        /// ActualType.
        /// </summary>
        public static implicit operator System.Type(TElXMLSOAPCustomSignatureHandler.MetaClass aInst)
        {
            return aInst.ActualType();
        }

        protected internal virtual bool IsSignatureSupported(SBXMLCore.TElXMLDOMElement SignatureElement)
        {
            return TElXMLSOAPCustomSignatureHandler.CheckSignatureSupport(this, SignatureElement);
        }

        public virtual string GetName()
        {
            return TElXMLSOAPCustomSignatureHandler.GetMetaClassName(this);
        }

        /// <summary>
        /// Both factory methods throw in this base metaclass, so creating a handler through a
        /// metaclass needs one that overrides them.
        /// </summary>
        public virtual object CreateWithOwner(SBBaseClasses.TSBComponentBase Owner)
        {
            throw new System.Exception("abstract method");
        }

        public virtual object Create()
        {
            throw new System.Exception("abstract method");
        }

    }
}
}
