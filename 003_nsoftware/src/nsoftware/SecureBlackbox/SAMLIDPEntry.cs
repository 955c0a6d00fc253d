/*
 * Exposes an identity provider entry to callers as a public object that holds one
 * Core.SamlIdpEntryCore and forwards every property read and write to it. A core
 * SecureBlackboxErrorBase is rethrown as SecureBlackboxException. Clone wraps a cloned core entry,
 * and Dispose releases the core entry and drops the reference.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Represents an Identity Provider entry.
    /// </summary>
    public class SAMLIDPEntry : System.ICloneable, System.IDisposable, Core.IDesignerProperties
    {
        /// <summary>
        /// This is either created fresh by the public constructor or handed in by the internal one;
        /// in the second case the wrapper shares the caller's core entry rather than copying it.
        /// </summary>
        private Core.SamlIdpEntryCore obj;

        public SAMLIDPEntry()
        {
            this.obj = new Core.SamlIdpEntryCore();
        }


        internal SAMLIDPEntry(Core.SamlIdpEntryCore obj)
        {
            this.obj = obj;
        }


        /// <summary>
        /// Returns the core entry itself, not a copy, so changes made through it show up in this
        /// wrapper's properties.
        /// </summary>
        internal Core.SamlIdpEntryCore Unwrap()
        {
            return obj;
        }

        /// <summary>
        /// The location property of an IDPEntry element.
        /// </summary>
        [DefaultValue("")]
        public string Loc
        {
            // Any SecureBlackboxErrorBase from the core call is converted into the public
            // exception type; other exceptions pass through unchanged.
            get { try { return obj.GetLocation(); } catch (Core.SecureBlackboxErrorBase ex) { throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex); } }
            set { try { obj.SetLocation(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex); } }
        }

        /// <summary>
        /// The name property of an IDPEntry element.
        /// </summary>
        [DefaultValue("")]
        public string Name
        {
            get { try { return obj.GetName(); } catch (Core.SecureBlackboxErrorBase ex) { throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex); } }
            set { try { obj.SetName(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex); } }
        }

        /// <summary>
        /// The provider identifier property of an IDPEntry element.
        /// </summary>
        [DefaultValue("")]
        public string ProviderID
        {
            get { try { return obj.GetProviderId(); } catch (Core.SecureBlackboxErrorBase ex) { throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex); } }
            set { try { obj.SetProviderId(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex); } }
        }

        /// <summary>
        /// Releases resources occupied by this SAMLIDPEntry instance.
        /// </summary>
        public void Dispose()
        {
            if (obj != null && obj is IDisposable)
                ((IDisposable)obj).Dispose();
            // After this, obj is null: properties and Clone then throw NullReferenceException,
            // while the two designer methods fall back to an empty array and false.
            obj = null;
        }

        public object Clone()
        {
            return new SAMLIDPEntry((Core.SamlIdpEntryCore)obj.CloneObject());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        { return obj is Core.IDesignerProperties ? ((Core.IDesignerProperties)obj).GetDescriptiveProps() : new string[0]; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        { 
            return obj is Core.IDesignerProperties ? ((Core.IDesignerProperties)obj).GetShouldSerialize() : false; 
        }
    }
}
