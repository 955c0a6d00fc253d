using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>Represents an OCSP Response.</summary>
    public class OCSPResponse : ICloneable, IDisposable, Core.IDesignerProperties {
        private Core.OcspResponseHolder obj;

        /// <summary>Creates a new OCSPResponse from the specified value.</summary>
        /// <param name="bytes">The value from which to create OCSPResponse.</param>
        /// <param name="startIndex">The index in the value at which to begin reading.</param>
        /// <param name="count">The number of bytes to read.</param>
        public OCSPResponse(byte[] bytes, int startIndex, int count) {
            // The caller's array is cloned, so later changes to it cannot affect the parsed
            // response. Null is passed through unchanged for the loader to handle.
            try {
                this.obj = new Core.OcspResponseHolder(bytes != null ? (byte[])bytes.Clone() : null, startIndex, count);
            } catch(Core.SecureBlackboxErrorBase e) {
		// Core errors are rethrown as the public exception type so callers only need to catch one
		// kind.
		throw new SecureBlackboxException(e);
	    }
        }

        /// <summary>Creates a new OCSPResponse defined by the specified data.</summary>
        /// <param name="location">The path to an OCSP Response.</param>
        public OCSPResponse(string location) {
	    try {
            	this.obj = new Core.OcspResponseHolder(location);
	    } catch(Core.SecureBlackboxErrorBase e) {
		throw new SecureBlackboxException(e);
	    }
        }

        /// <summary>Creates a new OCSPResponse from the specified stream.</summary>
        /// <param name="stream">A stream from which to create OCSPResponse.</param>
        public OCSPResponse(System.IO.Stream stream) {
	    try {
            	this.obj = new Core.OcspResponseHolder(stream);
	    } catch(Core.SecureBlackboxErrorBase e) {
		throw new SecureBlackboxException(e);
	    }
        }
        
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public OCSPResponse() {
            // An empty response with no location and an empty override algorithm.
            this.obj = new Core.OcspResponseHolder();
        }

        internal
        OCSPResponse(Core.OcspResponseHolder obj) {
            // Wraps an existing holder without copying it, so the two share the same state.
            this.obj = obj;
        }

        internal
        Core.OcspResponseHolder Unwrap() {
            return obj;
        }

        /// <summary>Represents the value of the OCSP Response as an array of bytes.</summary>
        public byte[] Bytes {
            get {
                try {
                return this.obj.GetBytes();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Represents the number of entries included in the current OCSP Response.</summary>
        [System.ComponentModel.DefaultValue(0)]
        public int EntryCount {
            get {
                try {
            return this.obj.GetResponseCount();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Specifies the issuer of the OCSP Response.</summary>
        [System.ComponentModel.DefaultValue("")]
        public string Issuer {
            get {
                try {
            return this.obj.GetIssuer();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Specifies the Distinguished Name (RDN) of the issuer of the specified OCSP Response.</summary>
        [System.ComponentModel.DefaultValue("")]
        public string IssuerRDN {
            get {
                try {
            return this.obj.GetIssuerRdn();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Specifies the path to the OCSP Response.</summary>
        [System.ComponentModel.DefaultValue("")]
        public string Location{
            get {
                try {
            return this.obj.GetLocation();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Specifies the date on which the OCSP Response was produced.</summary>
        [System.ComponentModel.DefaultValue("")]
        public string ProducedAt {
            get {
                try {
            return this.obj.GetProducedAt();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
            set {
                try {
            this.obj.SetProducedAt(value);
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Specifies the signature algorithm of the signed message.</summary>
        /// <remarks>Use this property to choose a signature algorithm of a signed message.</remarks>
        [System.ComponentModel.DefaultValue("0")]
        public string SigAlgorithm {
            get {
                try {
            return this.obj.GetSigAlgorithm();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
            set {
                try {
            this.obj.SetSigAlgorithm(value);
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>Specifies the source of an OCSPResponse.</summary>
        [System.ComponentModel.DefaultValue(PKISources.pksUnknown)]
        public PKISources Source {
            get {
                try {
            return (PKISources)this.obj.GetSource();
                } catch(Core.SecureBlackboxErrorBase e) {
			throw new SecureBlackboxException(e);
		}
            }
        }

        /// <summary>
        /// Releases resources associated with this object.
        /// </summary>
        public void
        Dispose() {
            // Dispose can be called more than once, because obj is set to null after the first
            // call.
            if (obj != null && obj != null) ((IDisposable)obj).Dispose(); obj = null;
        }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        public object
        Clone() {
            // Clone deep-copies through the holder, so the copy does not share the native
            // response.
            return new OCSPResponse((Core.OcspResponseHolder)obj.CloneObject());
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[]
        GetDescriptiveProps() {
            // Holders that do not implement the designer interface report no properties and are
            // never serialized.
            if (obj is Core.IDesignerProperties)
                return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
            return new string[0];
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool
        GetShouldSerialize() {
            return obj is Core.IDesignerProperties ? ((Core.IDesignerProperties)obj).GetShouldSerialize() : false;
        }

    }
}
