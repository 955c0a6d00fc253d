/*
 * Defines eleven typed list classes. Each pairs one collection type with one element type from the
 * Exchange request or response model, for example ExchangeRequestCSRCollection with
 * ExchangeRequestCSR. Every class derives from CollectionItem and declares IList without adding
 * any list members, so storage, indexing and enumeration come from the base. The overrides in each
 * class only fix type identity. Clone and FromCreator return new objects of the matching types,
 * and CopyFrom turns away a source of another collection type before handing the copy to the base.
 * ClearData adds nothing to the base reset.
 */
using System.Collections;
using sbx220x.NET;

namespace sbx220x
{
    /// <summary>
    /// A strongly typed collection of Request objects.
    /// </summary>
    public class ExchangeRequestRecipientCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        /// <summary>
        /// Builds a new instance through the parameterless constructor instead of copying items.
        /// The result therefore has the same runtime type that CopyFrom tests for, but starts with
        /// no data of its own.
        /// </summary>
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeRequestRecipientCollection(); }

        /// <summary>
        /// Returns a new ExchangeRequestRecipient each call, which is the element type this list is
        /// paired with.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeRequestRecipient(); }

        public ExchangeRequestRecipientCollection() { }

        /// <summary>
        /// Calls only the base reset, because this class holds no fields of its own that would need
        /// clearing.
        /// </summary>
        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // Only an ExchangeRequestRecipientCollection, or a subclass of it, passes this test. A
            // null instance also fails the is test and reaches the error call. For example, an
            // ExchangeRequestCertificateCollection is rejected even though both classes share the
            // same base.
            if (!(instance is ExchangeRequestRecipientCollection))
                Exceptions.ThrowSecureBlackboxError();

            // The base copy is reached here once the source has passed the type test above.
            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Response objects.
    /// </summary>
    public class ExchangeResponseCertificateCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        /// <summary>
        /// Like each collection in this file, returns an empty new object of its own type rather
        /// than a copy of the current items.
        /// </summary>
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeResponseCertificateCollection(); }

        /// <summary>
        /// Elements are ExchangeResponseCertificate objects, the response-side counterpart of
        /// ExchangeRequestCertificateCollection below.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeResponseCertificate(); }

        public ExchangeResponseCertificateCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // A request-side certificate collection fails this test, so request and response
            // certificate lists cannot be copied into each other through this method.
            if (!(instance is ExchangeResponseCertificateCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Request objects.
    /// </summary>
    public class ExchangeRequestCertificateCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeRequestCertificateCollection(); }

        /// <summary>
        /// Supplies ExchangeRequestCertificate elements, the request-side type, which keeps this
        /// list distinct from the response certificate list above.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeRequestCertificate(); }

        public ExchangeRequestCertificateCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // Same guard as in the other classes, keyed here to
            // ExchangeRequestCertificateCollection.
            if (!(instance is ExchangeRequestCertificateCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Response objects.
    /// </summary>
    public class ExchangeResponseRevocationInfoCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeResponseRevocationInfoCollection(); }

        /// <summary>
        /// Returns a fresh ExchangeResponseRevocationInfo on every call, and nothing is cached
        /// between calls.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeResponseRevocationInfo(); }

        public ExchangeResponseRevocationInfoCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // The is test also admits derived types, so a subclass of this collection is accepted
            // as a source.
            if (!(instance is ExchangeResponseRevocationInfoCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Request objects.
    /// </summary>
    public class ExchangeRequestRevocationInfoCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeRequestRevocationInfoCollection(); }

        /// <summary>
        /// Request-side revocation info elements. The response-side list above uses a different
        /// element type under a similar name.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeRequestRevocationInfo(); }

        public ExchangeRequestRevocationInfoCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // ExchangeResponseRevocationInfoCollection is rejected here even though its name
            // differs only in Request versus Response.
            if (!(instance is ExchangeRequestRevocationInfoCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Response objects.
    /// </summary>
    public class ExchangeResponseOCSPResponseCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeResponseOCSPResponseCollection(); }

        /// <summary>
        /// Supplies ExchangeResponseOCSPResponse as the element object for this response-side list.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeResponseOCSPResponse(); }

        public ExchangeResponseOCSPResponseCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // Only this OCSP response collection type is accepted. Sources of the other ten types
            // take the error path.
            if (!(instance is ExchangeResponseOCSPResponseCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Response objects.
    /// </summary>
    public class ExchangeResponseCBORCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeResponseCBORCollection(); }

        /// <summary>
        /// Elements are ExchangeResponseCBOR objects, created new on each call.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeResponseCBOR(); }

        public ExchangeResponseCBORCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // The guard is keyed to ExchangeResponseCBORCollection, so a list with any other
            // element type cannot be copied in.
            if (!(instance is ExchangeResponseCBORCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Response objects.
    /// </summary>
    public class ExchangeResponseTSPResponseCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeResponseTSPResponseCollection(); }

        /// <summary>
        /// Supplies ExchangeResponseTSPResponse elements for this response-side list.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeResponseTSPResponse(); }

        public ExchangeResponseTSPResponseCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // Matches only ExchangeResponseTSPResponseCollection and its subclasses.
            if (!(instance is ExchangeResponseTSPResponseCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Request objects.
    /// </summary>
    public class ExchangeRequestSSHKeyCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeRequestSSHKeyCollection(); }

        /// <summary>
        /// Request-side SSH key elements. ExchangeResponseSSHKeyCollection at the end of the file
        /// pairs with a different type.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeRequestSSHKey(); }

        public ExchangeRequestSSHKeyCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // An ExchangeResponseSSHKeyCollection source fails this test despite the similar name.
            if (!(instance is ExchangeRequestSSHKeyCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Request objects.
    /// </summary>
    public class ExchangeRequestCSRCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeRequestCSRCollection(); }

        /// <summary>
        /// Returns ExchangeRequestCSR, the only element type this collection is paired with.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeRequestCSR(); }

        public ExchangeRequestCSRCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // Accepts only ExchangeRequestCSRCollection sources before the base copy.
            if (!(instance is ExchangeRequestCSRCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }

    /// <summary>
    /// A strongly typed collection of Response objects.
    /// </summary>
    public class ExchangeResponseSSHKeyCollection : sbx220x.NET.CollectionItem, System.Collections.IList
    {
        public override sbx220x.NET.CollectionItem Clone()
         { return new ExchangeResponseSSHKeyCollection(); }

        /// <summary>
        /// Shares the SSH key naming with ExchangeRequestSSHKeyCollection but returns the
        /// response-side type, so the two lists are not interchangeable.
        /// </summary>
        public override sbx220x.NET.Component FromCreator() { return new ExchangeResponseSSHKey(); }

        public ExchangeResponseSSHKeyCollection() { }

        public override void ClearData() { base.ClearData(); }

        public override void CopyFrom(sbx220x.NET.CollectionItem instance)
        {
            // Mirrors the request-side SSH key guard from the opposite direction. A request SSH
            // key list is refused as a source here.
            if (!(instance is ExchangeResponseSSHKeyCollection))
                Exceptions.ThrowSecureBlackboxError();

            base.CopyFrom(instance);
        }
    }
}
