/*
 * Holds a SAML subject confirmation: the method, a JrN name identifier, and the confirmation data
 * fields (recipient, in-response-to, address type, address and two validity times kept as
 * strings). ReadFrom copies these out of a confirmation element, turning the times into text
 * through aT.U. StoreTo clears a target element and rebuilds it, choosing between a base ID and a
 * name ID element, and adds the confirmation data only when some data field is set. ES copies
 * another Jrr, and the Reserved accessors hold no state.
 */
using System.Reflection;

namespace velsaNo
{
    /// <summary>
    /// Holds the SAML subject confirmation record.
    /// </summary>
    public class Jrr : aw
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public Jrr() : base()
        {
            // There is no Clear method; the fields start empty here, and nameID starts as a fresh
            // JrN.
            this.notOnOrAfter = "";
            this.inResponseTo = "";
            this.notBefore = "";
            this.recipient = "";
            this.method = "";
            this.addressType = "";
            this.address = "";
            this.nameID = new JrN();
        }
        protected internal string notOnOrAfter;
        protected internal string inResponseTo;
        protected internal string notBefore;
        protected internal string recipient;
        protected internal string method;
        protected internal string addressType;
        protected internal string address;
        protected internal JrN nameID;
        public override aw xV() { return new Jrr(); }
        public override void ES(aw source)
        {
            if (!(source is Jrr))
                aT.c();

            // The source's name identifier goes into this object's existing JrN through ES.
            this.nameID.ES(((Jrr)source).nameID);
            this.notOnOrAfter = ((Jrr)source).NotOnOrAfter();
            this.inResponseTo = ((Jrr)source).InResponseTo();
            this.notBefore = ((Jrr)source).NotBefore();
            this.recipient = ((Jrr)source).Recipient();
            this.method = ((Jrr)source).Method();
            this.addressType = ((Jrr)source).AddressType();
            this.address = ((Jrr)source).Address();
        }
        /// <summary>
        /// Fields absent from source are not reset. A null ID leaves nameID as it was, and missing
        /// confirmation data returns early, keeping the previous recipient, address type, address
        /// and times.
        /// </summary>
        public void ReadFrom(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement source, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            if (!(source is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement))
                aT.c();

            this.method = source._Method;
            if (source.ID != null)
                this.nameID.K(source.ID, handler);

            if (source.SubjectConfirmationData == null)
                return;
            this.recipient = source.SubjectConfirmationData.Recipient;
            this.inResponseTo = source.SubjectConfirmationData.InResponseTo;
            this.addressType = source.SubjectConfirmationData.AType;
            this.address = source.SubjectConfirmationData.Address;

            this.notBefore = aT.U(source.SubjectConfirmationData.NotBefore);
            this.notOnOrAfter = aT.U(source.SubjectConfirmationData.NotOnOrAfter);
        }
        public void StoreTo(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            // The target is cleared first, so anything it held before is dropped, even if the
            // method check below then throws.
            confirmation.Clear();
            // A null or empty method throws aY with code 1048580.
            if (!string.IsNullOrEmpty(this.method))
                confirmation._Method = this.method;
            else
                throw new aY(1048580, "Invalid value : SubjectConfirmation.Method");

            // The name identifier is written only when nameID.M() returns false.
            if (this.nameID.M() == false)
            {
                // A base ID element is chosen when aT.a is false for L() and v() and true for X(),
                // h(), kf() and c(). Every other combination gets a full name ID element.
                if (!aT.a(this.nameID.L()) && !aT.a(this.nameID.v()) && aT.a(this.nameID.X()) && aT.a(this.nameID.h()) && aT.a(this.nameID.kf()) && aT.a(this.nameID.c()))
                    confirmation.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement();
                else
                    confirmation.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();

                nameID.q(confirmation.ID, handler);
            }

            // The confirmation data element is created only when aT.a returns false for at least
            // one of the six data fields.
            if ((!aT.a(this.recipient)) || (!aT.a(this.inResponseTo)) || (!aT.a(this.addressType)) || (!aT.a(this.address)) || (!aT.a(notBefore)) || (!aT.a(notOnOrAfter)))
            {
                confirmation.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
                confirmation.SubjectConfirmationData.Recipient = this.recipient;
                confirmation.SubjectConfirmationData.InResponseTo = this.inResponseTo;
                confirmation.SubjectConfirmationData.AType = this.addressType;
                confirmation.SubjectConfirmationData.Address = this.address;

                // Each time goes through aT.e only when it is non-empty; otherwise the element's
                // own default is left in place.
                if (!string.IsNullOrEmpty(notBefore))
                    confirmation.SubjectConfirmationData.NotBefore = aT.e(notBefore);

                if (!string.IsNullOrEmpty(notOnOrAfter))
                    confirmation.SubjectConfirmationData.NotOnOrAfter = aT.e(notOnOrAfter);
            }
        }
        public string GetNameID()
        {
            return nameID.ToString();
        }
        public void SetNameID(string value)
        {
            JMM.HG.L().U(value, nameID);
        }
        public string GetNotOnOrAfter()
        {
            return notOnOrAfter;
        }
        public void SetNotOnOrAfter(string value)
        {
            this.notOnOrAfter = value;
        }
        public string GetInResponseTo()
        {
            return inResponseTo;
        }
        public void SetInResponseTo(string value)
        {
            this.inResponseTo = value;
        }
        public string GetNotBefore()
        {
            return notBefore;
        }
        public void SetNotBefore(string value)
        {
            this.notBefore = value;
        }
        public string GetRecipient()
        {
            return recipient;
        }
        public void SetRecipient(string value)
        {
            this.recipient = value;
        }
        public string GetMethod()
        {
            return method;
        }
        public void SetMethod(string value)
        {
            this.method = value;
        }
        public string GetAddressType()
        {
            return addressType;
        }
        public void SetAddressType(string value)
        {
            this.addressType = value;
        }
        public string GetAddress()
        {
            return address;
        }
        public void SetAddress(string value)
        {
            this.address = value;
        }
        /// <summary>
        /// Always reads as an empty string, and SetReserved discards what it is given.
        /// </summary>
        public string GetReserved()
        {
            return "";
        }
        public void SetReserved(string value)
        {
        }
        public override void xC()
        {
            object temp = nameID;
            aT.j(ref temp);
            nameID = (JrN)temp;

            base.xC();
        }
        /// <summary>
        /// NameID has only a setter wrapper; its text form is read through GetNameID.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public void NameID(string value) { var d = this; d.SetNameID(value); }
        [System.Runtime.CompilerServices.SpecialName] public string NotOnOrAfter() { var d = this; return d.GetNotOnOrAfter(); }
        [System.Runtime.CompilerServices.SpecialName] public void NotOnOrAfter(string value) { var d = this; d.SetNotOnOrAfter(value); }
        [System.Runtime.CompilerServices.SpecialName] public string InResponseTo() { var d = this; return d.GetInResponseTo(); }
        [System.Runtime.CompilerServices.SpecialName] public void InResponseTo(string value) { var d = this; d.SetInResponseTo(value); }
        [System.Runtime.CompilerServices.SpecialName] public string NotBefore() { var d = this; return d.GetNotBefore(); }
        [System.Runtime.CompilerServices.SpecialName] public void NotBefore(string value) { var d = this; d.SetNotBefore(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Recipient() { var d = this; return d.GetRecipient(); }
        [System.Runtime.CompilerServices.SpecialName] public void Recipient(string value) { var d = this; d.SetRecipient(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Method() { var d = this; return d.GetMethod(); }
        [System.Runtime.CompilerServices.SpecialName] public void Method(string value) { var d = this; d.SetMethod(value); }
        [System.Runtime.CompilerServices.SpecialName] public string AddressType() { var d = this; return d.GetAddressType(); }
        [System.Runtime.CompilerServices.SpecialName] public void AddressType(string value) { var d = this; d.SetAddressType(value); }
        [System.Runtime.CompilerServices.SpecialName] public void Reserved(string value) { var d = this; d.SetReserved(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Address() { var d = this; return d.GetAddress(); }
        [System.Runtime.CompilerServices.SpecialName] public void Address(string value) { var d = this; d.SetAddress(value); }
    }
}
