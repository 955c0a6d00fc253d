/*
 * PGPKeyring is a component wrapper that forwards its keyring operations to a
 * Core.KeyringComponent held in obj. Every public operation runs a one-time runtime-key check,
 * then delegates to obj. It translates Core.SecureBlackboxErrorBase into a public exception type.
 * The core component calls back through the Fire methods, which build event-args objects, invoke
 * the attached handlers and capture handler exceptions with obj.SetError instead of letting them
 * escape. Keys and SelectedKeys expose native collections through read-only PGPKeyList wrappers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	public class PGPKeyring : IDisposable, Core.IBasicEvents, Core.ISupercoreEvents
	{
		private static System.Object httpCtx = null;

		[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
		public event PGPKeyring.OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnSupercoreInterceptHandler(object sender, PGPKeyringSupercoreInterceptEventArgs e);

		[System.ComponentModel.Description("Information about errors during PGP key management.")]
		public event PGPKeyring.OnErrorHandler OnError;

		public delegate void OnErrorHandler(object sender, PGPKeyringErrorEventArgs e);

		[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
		public event PGPKeyring.OnNotificationHandler OnNotification;

		public delegate void OnNotificationHandler(object sender, PGPKeyringNotificationEventArgs e);

		private Core.KeyringComponent obj;
		private System.Object syncObj;
		private System.ComponentModel.License lob;

		private static System.Object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase, and null if
		/// either throws.
		/// </summary>
		private static System.Object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		public PGPKeyring()
			: this(null, null)
		{
		}
		public PGPKeyring(string rtk)
			: this(null, rtk)
		{
		}
		public PGPKeyring(System.ComponentModel.IContainer container)
			: this(container, null)
		{
		}
		/// <summary>
		/// The other constructors all chain here with null for whatever they omit.
		/// </summary>
		public PGPKeyring(System.ComponentModel.IContainer container, string rtk)
		{
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}

			// Runs before the core component is created.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// A SecureBlackboxErrorBase raised while creating the component is caught, and
			// construction continues.
			try {
				syncObj = new System.Object();
				obj = new Core.KeyringComponent(this, syncObj);
			} catch (Core.SecureBlackboxErrorBase) {
			}
			// When the feature check passes, rtk_pass is set and no runtime key is validated, now
			// or later.
			if (Core.FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}

			// A supplied key is validated at once. Without one, validation is deferred to the
			// first operation, which uses whatever rtk holds by then.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}

		private static object licenseManagerLock = new object();
		private System.String rtk;
		private bool rtk_pass;

		/// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.Category("PGPKeyring")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns a cached non-empty key at once. Otherwise it tries to load one, ignoring any
      // failure, and pushes a non-empty result to the endpoint. Callers get "" when no key is
      // found.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }

        try {
          int rtkVer = 0;
          rtk = Core.RuntimeKeyStore.LoadRuntimeKey(514, typeof(PGPKeyring), ref rtkVer);
        } catch (Exception) { /* Ignoring any problems */ }

        if (!string.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }

        return rtk != null ? rtk : "";
      }
      set {
        // "-" clears the key both here and at the endpoint. Null or empty values are ignored.
        // rtk_pass is not reset, so a key set after validation has passed is not validated again.
        if(value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
        } else if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
			}
		}

    protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}
		
		/// <summary>
		/// lob is disposed and set to null; obj is disposed but keeps its reference.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		  if (OnSupercoreIntercept != null) {
			  PGPKeyringSupercoreInterceptEventArgs e = new PGPKeyringSupercoreInterceptEventArgs();
			  e._opId = opId;
			  e._id = id;
			  e._obj = sbbObj;
			  e.Charset = obj.GetName();
			  try {
				  OnSupercoreIntercept(this, e);
			  } catch (Exception ex) {
				  Core.SecureBlackboxErrorBase sbEx = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

				  // fire Error event
				  if (OnError != null) {
            PGPKeyringErrorEventArgs e1 = new PGPKeyringErrorEventArgs();
            e1._ErrorCode = sbEx.GetErrorCode();
            e1._Description = sbEx.GetDescription();
            OnError(this, e1);
          }

          obj.SetError(sbEx);
        }
      }
    }
		
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
			if (OnError != null) {
			  PGPKeyringErrorEventArgs e = new PGPKeyringErrorEventArgs();
			  e.Charset = obj.GetName();
			  e._ErrorCode = errorCode;
			  e._Description = description;
			  try {
				  OnError(this, e);
			  } catch (Exception ex) {
			    Core.SecureBlackboxErrorBase sbEx = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				  obj.SetError(sbEx);
			  }
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
			  PGPKeyringNotificationEventArgs e = new PGPKeyringNotificationEventArgs();
			  e.Charset = obj.GetName();
			  e._EventID = eventID;
			  e._EventParam = eventParam;
			  try {
				  OnNotification(this, e);
			  } catch (Exception ex) {
			    Core.SecureBlackboxErrorBase sbEx = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);

				  // fire Error event
				  if (OnError != null) {
            PGPKeyringErrorEventArgs e1 = new PGPKeyringErrorEventArgs();
            e1._ErrorCode = sbEx.GetErrorCode();
            e1._Description = sbEx.GetDescription();
            OnError(this, e1);
          }

          obj.SetError(sbEx);
        }
      }
    }






    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public object SyncRoot {
			// Reads and writes the context held by the core component. syncObj is only the object
			// passed to that component when it was built.
			get {
				return obj.GetContext();
			}
			set {
				obj.SetContext(value);
			}
		}

    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("PGPKeyring")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("PGP keys available in the keyring.")]
    public PGPKeyList Keys {
      // Each read returns a new read-only wrapper over the live native collection, or null when
      // the component returns none. Adding or removing through it throws NotSupportedException, so
      // changes go through Remove, RemoveByID and the import methods. Errors surface as
      // SecureBlackboxException, not the keyring-specific type.
      get {
        try {
          Core.PgpKeyCollection m = obj.GetPublicKeys();
          return m != null ? new PGPKeyList(m, true, 0) : null;
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
				}

			}
		}

    /// <summary>
    /// A PGP key that is being manipulated on.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("A PGP key that is being manipulated on.")]
    [System.ComponentModel.Category("PGPKeyring")]
    [System.ComponentModel.Browsable(false)]
    public PGPKey PinnedKey {
      // Wraps the native pinned key in a new PGPKey on every read.
      get {
        try {
          Core.NativePgpKey m = obj.GetPinnedKey();
          return m != null ? new PGPKey(m) : null;
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxPGPKeyringException(e);
				}
      }
      set {
				try {
      		// Setting null passes null down; otherwise the native key inside the PGPKey is passed.
      		obj.SetPinnedKey(value != null ? value.Unwrap() : null);
				} catch (Core.SecureBlackboxErrorBase e) {
					throw new SecureBlackboxPGPKeyringException(e);
				}
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedKey() {
			return PinnedKey != null;
		}

    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("PGPKeyring")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("The keys matching the selection criteria.")]
    public PGPKeyList SelectedKeys {
      // Same wrapping and error mapping as Keys, applied to the component's selected keys.
      get {
        try {
          Core.PgpKeyCollection m = obj.GetSelectedKeys();
          return m != null ? new PGPKeyList(m, true, 0) : null;
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
				}
			}
		}



    /// <summary>
    /// Sets or retrieves a configuration parameter.
    /// </summary>
    public string Config(string configurationString)
    {
      // Validation sets rtk_pass only after ValidateRuntimeKey returns, so a failed check is
      // retried on the next call. The methods below repeat this pattern.
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      // The exact, case-sensitive string "NodeID" is answered locally and never reaches the core
      // component.
      if (configurationString == "NodeID")
        return NodeInfo.NodeIdentity.GetNodeId();
      try {
        return obj.HandleConfig(configurationString);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), rtk);
				rtk_pass = true;
			}
			try {
        return obj.DoAction(actionID, actionParams);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    /// <summary>
    /// Like every operation from here on, this validates once, delegates to obj and rethrows core
    /// errors as SecureBlackboxPGPKeyringException.
    /// </summary>
    public byte[] ExportBytes(bool secret) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        return obj.ExportBytes(secret);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void ExportToFile(string fileName, bool secret) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.ExportToFile(fileName, secret);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void ExportToStream(System.IO.Stream keyringStream, bool secret) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.ExportToStream(keyringStream, secret);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void ImportBytes(byte[] keyring) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.ImportBytes(keyring);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void ImportFromFile(string keyringFile) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.ImportFromFile(keyringFile);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void ImportFromStream(System.IO.Stream keyringStream) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.ImportFromStream(keyringStream);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void ImportPinned() {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.ImportPinned();
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void Remove(int index) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.Remove(index);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void RemoveByID(string keyID) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.RemoveByID(keyID);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void Reset() {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.Reset();
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    /// <summary>
    /// filter, secretOnly and maxCount are forwarded unchanged.
    /// </summary>
    public void Select(string filter, bool secretOnly, int maxCount) {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.Select(filter, secretOnly, maxCount);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }

    public void UpdatePinned() {
      if (!this.rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(514, typeof(PGPKeyring), this.rtk);
        this.rtk_pass = true;
      }
      try {
        obj.UpdatePinned();
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxPGPKeyringException(e);
      }
    }
		
	}
}
