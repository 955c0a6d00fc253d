/*
 * Holds the common header data of a SAML message (version, ID, destination, timestamps, consent,
 * content type, status and signing state) plus issuer and subject identifiers. The two
 * SamlIdentifier objects are created once in the constructor. Reset and Dv change their contents
 * in place, and av passes each to Ol.f by reference before calling base.av(). Issuer and subject
 * can also be read and set as text, using the SamlIdentifier string form.
 */
namespace talvilin
{
    using System;

    /// <summary>
    /// OT subclass; see the constructor for why the identifiers must exist before Reset runs.
    /// </summary>
    public class SamlMessageSettings : OT
    {
        protected internal string version;
        protected internal string id;
        protected internal bool signed;
        /// <summary>
        /// Reset sets it to 2; this class never derives it, and callers store it through the
        /// setters.
        /// </summary>
        protected internal int validationResult;
        protected internal string destination;
        protected internal string inResponseTo;
        protected internal string issueInstant;
        protected internal string consent;
        protected internal int contentType;
        /// <summary>
        /// Created in the constructor; Issuer() returns this same instance, so changes made through
        /// it affect this object.
        /// </summary>
        protected internal SamlIdentifier issuer;
        protected internal SamlIdentifier subject;
        /// <summary>
        /// It is -1 after Reset.
        /// </summary>
        protected internal int status;

        public override OT aQ() => new SamlMessageSettings();
        
        /// <summary>
        /// Defaults are version 2.0, status -1, validation result 2, content type 0, other strings
        /// empty and signed false. The nested identifiers are reset in place, so references already
        /// returned by Issuer() and Subject() stay linked to this object.
        /// </summary>
        public void Reset()
        {
            this.version = "2.0";
            this.signed = false;
            this.destination = "";
            this.issueInstant = "";
            this.consent = "";
            this.id = "";
            this.inResponseTo = "";
            this.contentType = 0;
            this.status = -1;
            this.subject.Reset();
            this.issuer.Reset();
            this.validationResult = 2;
        }

        /// <summary>
        /// Copies scalar fields through the source's accessors and the identifiers through
        /// SamlIdentifier.Dv. This object therefore keeps its own identifier instances rather than
        /// sharing the source's.
        /// </summary>
        public override void Dv(OT source)
        {
            if (!(source is SamlMessageSettings))
            {
                Ol.x();
            }
            this.version = (source as SamlMessageSettings).Version();
            this.signed = (source as SamlMessageSettings).Signed();
            this.destination = (source as SamlMessageSettings).Destination();
            this.issueInstant = (source as SamlMessageSettings).IssueInstant();
            this.consent = (source as SamlMessageSettings).Consent();
            this.id = (source as SamlMessageSettings).Id();
            this.inResponseTo = (source as SamlMessageSettings).InResponseTo();
            this.subject.Dv((source as SamlMessageSettings).subject);
            this.issuer.Dv((source as SamlMessageSettings).issuer);
            this.contentType = (source as SamlMessageSettings).ContentType();
        }

        public string GetVersion() => 
            this.version;

        public void SetVersion(string value)
        {
            this.version = value;
        }

        public string GetId() => 
            this.id;

        public void SetId(string value)
        {
            this.id = value;
        }

        public bool GetSigned() => 
            this.signed;

        public void SetSigned(bool value)
        {
            this.signed = value;
        }

        public int GetValidationResult() => 
            this.validationResult;

        public void SetValidationResult(int value)
        {
            this.validationResult = value;
        }

        public string GetDestination() => 
            this.destination;

        public void SetDestination(string value)
        {
            this.destination = value;
        }

        public string GetInResponseTo() => 
            this.inResponseTo;

        public void SetInResponseTo(string value)
        {
            this.inResponseTo = value;
        }

        public string GetIssueInstant() => 
            this.issueInstant;

        public void SetIssueInstant(string value)
        {
            this.issueInstant = value;
        }

        public string GetConsent() => 
            this.consent;

        public void SetConsent(string value)
        {
            this.consent = value;
        }

        public int GetContentType() => 
            this.contentType;

        public void SetContentType(int value)
        {
            this.contentType = value;
        }

        /// <summary>
        /// Returns the issuer as SamlIdentifier.ToString renders it.
        /// </summary>
        public string GetIssuerText() => 
            this.issuer.ToString();

        public void SetIssuerText(string value)
        {
            // The text and the existing issuer instance are passed to IjN.hF.P().P; the issuer
            // field itself is not reassigned here.
            IjN.hF.P().P(value, this.issuer);
        }

        public string GetSubjectText() => 
            this.subject.ToString();

        public void SetSubjectText(string value)
        {
            IjN.hF.P().P(value, this.subject);
        }

        public int GetStatus() => 
            this.status;

        public void SetStatus(int value)
        {
            this.status = value;
        }

        /// <summary>
        /// The identifiers must be created before Reset, which calls Reset on both and would
        /// otherwise meet null references.
        /// </summary>
        public SamlMessageSettings()
        {
            SamlMessageSettings self = this;
            this.issuer = new SamlIdentifier();
            this.subject = new SamlIdentifier();
            self.Reset();
        }

        /// <summary>
        /// Each identifier goes through Ol.f by reference, and the result is stored back before
        /// base.av() runs.
        /// </summary>
        public override void av()
        {
            object c = this.issuer;
            Ol.f(ref c);
            this.issuer = (SamlIdentifier) c;
            c = this.subject;
            Ol.f(ref c);
            this.subject = (SamlIdentifier) c;
            base.av();
        }
        
        /// <summary>
        /// Parameterless accessors return the field via its Get method, and one-argument overloads
        /// set it. Status has only the read form here, though SetStatus writes the field.
        /// </summary>
        public bool Signed()
        {
            SamlMessageSettings self = this;
            return self.GetSigned();
        }

        public void Signed(bool value)
        {
            SamlMessageSettings self = this;
            self.SetSigned(value);
        }
        
        public int ValidationResult()
        {
            SamlMessageSettings self = this;
            return self.GetValidationResult();
        }

        public void ValidationResult(int value)
        {
            SamlMessageSettings self = this;
            self.SetValidationResult(value);
        }

        public string Consent()
        {
            SamlMessageSettings self = this;
            return self.GetConsent();
        }

        public void Consent(string value)
        {
            SamlMessageSettings self = this;
            self.SetConsent(value);
        }

        public string Version()
        {
            SamlMessageSettings self = this;
            return self.GetVersion();
        }

        public void Version(string value)
        {
            SamlMessageSettings self = this;
            self.SetVersion(value);
        }

        public string Id()
        {
            SamlMessageSettings self = this;
            return self.GetId();
        }

        public void Id(string value)
        {
            SamlMessageSettings self = this;
            self.SetId(value);
        }

        public string Destination()
        {
            SamlMessageSettings self = this;
            return self.GetDestination();
        }

        public void Destination(string value)
        {
            SamlMessageSettings self = this;
            self.SetDestination(value);
        }

        public int ContentType()
        {
            SamlMessageSettings self = this;
            return self.GetContentType();
        }

        public void ContentType(int value)
        {
            SamlMessageSettings self = this;
            self.SetContentType(value);
        }

        public string InResponseTo()
        {
            SamlMessageSettings self = this;
            return self.GetInResponseTo();
        }

        public void InResponseTo(string value)
        {
            SamlMessageSettings self = this;
            self.SetInResponseTo(value);
        }

        public string IssueInstant()
        {
            SamlMessageSettings self = this;
            return self.GetIssueInstant();
        }

        public void IssueInstant(string value)
        {
            SamlMessageSettings self = this;
            self.SetIssueInstant(value);
        }

        public int Status()
        {
            SamlMessageSettings self = this;
            return self.GetStatus();
        }
        
        /// <summary>
        /// Returns the live nested identifier, not a copy, so edits through it change this
        /// message's issuer.
        /// </summary>
        public SamlIdentifier Issuer() => 
            this.issuer;

        public SamlIdentifier Subject() => 
            this.subject;
    }
}
