/*
 * Gives WebDAV list entries a public face. WebDAVListEntry holds one WebDavEntryData and forwards
 * each property get and set to that store's matching Get or Set method. WebDavEntryData in Core is
 * the plain store of thirteen values. A wrapper either builds its own empty store or adopts one
 * passed in by library code, and Unwrap returns that same store, so writes on either side show on
 * the other. Clone wraps the store's CloneObject result, and Dispose clears the store reference;
 * after that, property access and Clone end in a NullReferenceException.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Public wrapper over a WebDavEntryData held in obj. Every property forwards to it and
    /// rethrows a library SecureBlackboxErrorBase as SecureBlackboxException, so callers only need
    /// to catch the public exception type.
    /// </summary>
    public class WebDAVListEntry : ICloneable, IDisposable, IDesignerProperties {
		/// <summary>
		/// The single backing store. It is null only after Dispose, and it is shared with whoever
		/// passed it to the internal constructor.
		/// </summary>
		private WebDavEntryData obj;
		/// <summary>
		/// Starts with a store whose strings are empty, whose flags are false and whose Size is 0,
		/// matching the DefaultValue attributes on the properties.
		/// </summary>
		public WebDAVListEntry() {
			obj = new WebDavEntryData();
		}
		/// <summary>
		/// Adopts the given store without copying it, so later changes made through either
		/// reference show in the other. A null argument is kept as is, and then every property
		/// throws NullReferenceException.
		/// </summary>
		internal WebDAVListEntry(WebDavEntryData obj) {
			this.obj = obj;
		}
		
        /// <summary>
        /// Hands library code the same store instance, not a copy, so writes to it change what this
        /// wrapper's properties return.
        /// </summary>
        internal WebDavEntryData Unwrap() {
            return obj;
        }
		/// <summary>
		/// This DefaultValue and the ones below mirror the store's initial field values, so a new
		/// entry reads as unchanged from the defaults in designer tooling.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ATime {
			get {
				// Every accessor follows this pattern: only SecureBlackboxErrorBase is converted,
				// with the original passed to the new SecureBlackboxException. Any other
				// exception, such as NullReferenceException after Dispose, passes through
				// unchanged.
				try {
				return obj.GetATime();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				// The value is stored as given; null is kept, since SetATime only assigns the
				// field.
				obj.SetATime((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string ContentType {
			get {
				try {
				return obj.GetContentType();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetContentType((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string CTime {
			get {
				try {
				return obj.GetCTime();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetCTime((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Directory {
			get {
				try {
				return obj.GetDirectory();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetDirectory((Boolean)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string DisplayName {
			get {
				try {
				return obj.GetDisplayName();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetDisplayName((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string ETag {
			get {
				try {
				return obj.GetETag();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetETag((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string FullURL {
			get {
				try {
				return obj.GetFullURL();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetFullURL((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string MTime {
			get {
				try {
				return obj.GetMTime();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetMTime((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string ParentURL {
			get {
				try {
				return obj.GetParentURL();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetParentURL((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Any long is stored, negative values included, because neither this setter nor SetSize
		/// checks the range.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public long Size {
			get {
				try {
				return obj.GetSize();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetSize((Int64)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool SupportsExclusiveLock {
			get {
				try {
				return obj.GetSupportsExclusiveLock();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetSupportsExclusiveLock((Boolean)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool SupportsSharedLock {
			get {
				try {
				return obj.GetSupportsSharedLock();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetSupportsSharedLock((Boolean)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string URL {
			get {
				try {
				return obj.GetURL();
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
				obj.SetURL((String)value);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Disposes the store only when it implements IDisposable, then drops the reference. A
		/// second call finds obj null and just assigns null again. Because a store passed to the
		/// internal constructor is shared, any disposal here also reaches the code that supplied
		/// it.
		/// </summary>
		public void Dispose() {
            if (obj != null && obj is IDisposable) {
                ((IDisposable) obj).Dispose();
            }
            
            obj = null;
		}
		
		/// <summary>
		/// Wraps whatever CloneObject returns, cast to WebDavEntryData. On a disposed wrapper, obj
		/// is null and this call throws NullReferenceException.
		/// </summary>
		public object Clone() {
            return new WebDAVListEntry((WebDavEntryData) obj.CloneObject());
		}

        /// <summary>
        /// Hidden from IntelliSense. Returns the store's property list for design-time use. When
        /// the store does not implement IDesignerProperties, or obj is null after Dispose, it
        /// returns an empty array, because the is test fails on null.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
			if (obj is IDesignerProperties) {
				return ((IDesignerProperties)obj).GetDescriptiveProps();
			}
			return new string[0];
		}

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
			// The && short-circuits, so a store without IDesignerProperties, or a null store,
			// yields false without any call.
			return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}

namespace Core {
    /// <summary>
    /// Store behind WebDAVListEntry, tied to that public name by the attribute. Its fields are
    /// internal, so other library code can read or fill them directly as well as through the Get
    /// and Set pairs.
    /// </summary>
    [ParamInfoAttribute("WebDAVListEntry", 2050, "")]
    public class WebDavEntryData : CloneableItem {
        internal string DisplayName = "";
        internal string ATime = "";
        internal string CTime = "";
        internal string MTime = "";
        internal string ContentType = "";
        internal bool Directory = false;
        internal string ETag = "";
        internal string FullURL = "";
        internal string ParentURL = "";
        internal long Size = 0;
        internal bool SupportsExclusiveLock = false;
        internal bool SupportsSharedLock = false;
        internal string URL = "";

        /// <summary>
        /// Each getter copies the field into a local and returns it. For strings this is the same
        /// reference, and a string cannot be changed in place.
        /// </summary>
        public string GetDisplayName() {
            String output = DisplayName;
            return output;
        }
        public string GetATime() {
            String output = ATime;
            return output;
        }
        public string GetCTime() {
            String output = CTime;
            return output;
        }
        public string GetMTime() {
            String output = MTime;
            return output;
        }
        public string GetContentType() {
            String output = ContentType;
            return output;
        }
        public bool GetDirectory() {
            Boolean output = Directory;
            return output;
        }
        public string GetETag() {
            String output = ETag;
            return output;
        }
        public string GetFullURL() {
            String output = FullURL;
            return output;
        }
        public string GetParentURL() {
            String output = ParentURL;
            return output;
        }
        public long GetSize() {
            Int64 output = Size;
            return output;
        }
        public bool GetSupportsExclusiveLock() {
            Boolean output = SupportsExclusiveLock;
            return output;
        }
        public bool GetSupportsSharedLock() {
            Boolean output = SupportsSharedLock;
            return output;
        }
        public string GetURL() {
            String output = URL;
            return output;
        }
        /// <summary>
        /// Setters assign without validation, so null strings and any long or bool are kept exactly
        /// as passed.
        /// </summary>
        public void SetDisplayName(string a) {
            DisplayName = a;
        }
        public void SetATime(string a) {
            ATime = a;
        }
        public void SetCTime(string a) {
            CTime = a;
        }
        public void SetMTime(string a) {
            MTime = a;
        }
        public void SetContentType(string a) {
            ContentType = a;
        }
        public void SetDirectory(bool a) {
            Directory = a;
        }
        public void SetETag(string a) {
            ETag = a;
        }
        public void SetFullURL(string a) {
            FullURL = a;
        }
        public void SetParentURL(string a) {
            ParentURL = a;
        }
        public void SetSize(long a) {
            Size = a;
        }
        public void SetSupportsExclusiveLock(bool a) {
            SupportsExclusiveLock = a;
        }
        public void SetSupportsSharedLock(bool a) {
            SupportsSharedLock = a;
        }
        public void SetURL(string a) {
            URL = a;
        }
        /// <summary>
        /// Reassigns the string fields to the same empty values their initializers already gave.
        /// Directory, Size and the two lock flags keep false and 0 from their initializers.
        /// </summary>
        public WebDavEntryData() {
            DisplayName = "";
            ATime = "";
            CTime = "";
            MTime = "";
            ContentType = "";
            ETag = "";
            FullURL = "";
            ParentURL = "";
            URL = "";
        }
        /// <summary>
        /// Fills all thirteen fields in one call. Nulls are stored unchanged, unlike the
        /// parameterless path, which guarantees empty strings.
        /// </summary>
        public WebDavEntryData(string displayname, string aTime, string cTime, string mTime, string contenttype, bool directory, string eTag, string fullURL, string parentURL, long size, bool supportsexclusiveLock, bool supportssharedLock, string uRL) {
            DisplayName = displayname;
            ATime = aTime;
            CTime = cTime;
            MTime = mTime;
            ContentType = contenttype;
            Directory = directory;
            ETag = eTag;
            FullURL = fullURL;
            ParentURL = parentURL;
            Size = size;
            SupportsExclusiveLock = supportsexclusiveLock;
            SupportsSharedLock = supportssharedLock;
            URL = uRL;
        }
        /// <summary>
        /// Adds nothing to the base cleanup; the store holds only strings, a long and bools.
        /// </summary>
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
    }
}
