namespace CertificateTools {
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The absent half of Pkcs11Provider, written from its callers: loading the module and binding the
	/// Cryptoki calls the other half invokes, the slot list, object search and attribute reading over
	/// native templates, a token certificate loaded back from its store attributes, and signing.
	/// </summary>
	internal partial class Pkcs11Provider {

		/// <summary>Re-reads the slot list (loading the module first if needed).</summary>
		public void Initialize()
		{
			RefreshSlots ();
		}

		/// <summary>Applies "Name=Value" settings, as Config does.</summary>
		public string Configure(string e)
		{
			return Config (e);
		}

		/// <summary>Logs out if needed, finalizes and unloads the module.</summary>
		public void Release()
		{
			Shutdown ();
		}

		public void _s9g() { Release (); }

		/// <summary>Signs GetKeyId() with the current key; the signature is read by GetWrappedKeyBytes.</summary>
		public void _ri() { Sign (); }

		public void Sign()
		{
			EnsureLibraryPath ();
			if (!_loggedIn) {
				throw new NativeException (202, "Please login first.");
			}
			ulong key = GetPrivateKeyHandle (_currentKeyIndex < 0 ? 0 : _currentKeyIndex);
			// The mechanism is CK_MECHANISM: type, parameter pointer, parameter length.
			AttributeBuffer mechanism = CreateAttributeBuffer (_certificateMode, _algorithmParameter);
			IntPtr mechanismPtr = Marshal.AllocHGlobal (Marshal.SizeOf<AttributeBuffer> ());
			IntPtr signature = IntPtr.Zero;
			try {
				Marshal.StructureToPtr (mechanism, mechanismPtr, false);
				int e = _signInit.Invoke (_session, mechanismPtr, new IntPtr ((long) key));
				CheckResult (e, "C_SignInit");
				byte[] data = _selectedKeyId ?? ByteConstants.Empty;
				// The first call only asks for the signature length.
				IntPtr length = IntPtr.Zero;
				e = _sign.Invoke (_session, data, new IntPtr (data.Length), IntPtr.Zero, ref length);
				CheckResult (e, "C_Sign");
				signature = Marshal.AllocHGlobal (Math.Max (1, (int) length));
				e = _sign.Invoke (_session, data, new IntPtr (data.Length), signature, ref length);
				CheckResult (e, "C_Sign");
				_wrappedKey = new byte[(int) length];
				Marshal.Copy (signature, _wrappedKey, 0, _wrappedKey.Length);
			} finally {
				if (signature != IntPtr.Zero)
					Marshal.FreeHGlobal (signature);
				if (mechanism.ValuePointer != IntPtr.Zero)
					Marshal.FreeHGlobal (mechanism.ValuePointer);
				Marshal.FreeHGlobal (mechanismPtr);
			}
		}

		/// <summary>
		/// Loads the module named by the library path, binds the calls and runs C_Initialize. A module
		/// already initialized by this process (CKR_CRYPTOKI_ALREADY_INITIALIZED) is accepted.
		/// </summary>
		private void LoadLibrary()
		{
			Shutdown ();
			if (StringUtil.IsEmpty (_libraryPath))
				return;
			_libraryHandle = LoadNativeLibrary (_libraryPath);
			_initialize = Bind<InitializeDelegate> ("C_Initialize");
			_finalize = Bind<FinalizeDelegate> ("C_Finalize");
			_getSlotList = Bind<GetSlotListDelegate> ("C_GetSlotList");
			_getSlotInfo = Bind<GetSlotInfoDelegate> ("C_GetSlotInfo");
			_getTokenInfo = Bind<GetTokenInfoDelegate> ("C_GetTokenInfo");
			_openSession = Bind<OpenSessionDelegate> ("C_OpenSession");
			_closeSession = Bind<CloseSessionDelegate> ("C_CloseSession");
			_login = Bind<LoginDelegate> ("C_Login");
			_logout = Bind<LogoutDelegate> ("C_Logout");
			_findObjectsInit = Bind<FindObjectsInitDelegate> ("C_FindObjectsInit");
			_findObjects = Bind<FindObjectsDelegate> ("C_FindObjects");
			_cancelOperation = Bind<CancelOperationDelegate> ("C_FindObjectsFinal");
			_getAttributeValue = Bind<GetAttributeDelegate> ("C_GetAttributeValue");
			_signInit = Bind<SignInitDelegate> ("C_SignInit");
			_sign = Bind<SignDelegate> ("C_Sign");
			_destroyObject = Bind<DestroyObjectDelegate> ("C_DestroyObject");
			_waitForSlotEvent = Bind<WaitForSlotEventDelegate> ("C_WaitForSlotEvent");
			if (_initialize == null) {
				Shutdown ();
				throw new NativeException (202, "The library (" + _libraryPath + ") is not a PKCS#11 module.");
			}
			int e = _initialize.Invoke (IntPtr.Zero);
			if (e != ResultAlreadyInitialized)
				CheckResult (e, "C_Initialize");
		}

		private T Bind<T>(string name) where T : class
		{
			IntPtr address = GetExport (_libraryHandle, name);
			if (address == IntPtr.Zero)
				return null;
			return (T) (object) Marshal.GetDelegateForFunctionPointer (address, typeof (T));
		}

		/// <summary>Stops slot monitoring, logs out, finalizes and unloads the module.</summary>
		private void Shutdown()
		{
			if (IsListening ())
				SetListening (false);
			if (_loggedIn) {
				try {
					Logout ();
				} catch (NativeException) {
				}
			}
			if (_libraryHandle != IntPtr.Zero) {
				if (_finalize != null)
					_finalize.Invoke (IntPtr.Zero);
				FreeNativeLibrary (_libraryHandle);
				_libraryHandle = IntPtr.Zero;
			}
			_session = IntPtr.Zero;
			_slots.Clear ();
		}

		/// <summary>
		/// One record per slot: Index is the slot id, Title the token label, Location the slot
		/// description, IsActive whether a token is present, and Id the token flags Login tests.
		/// </summary>
		private void RefreshSlots()
		{
			EnsureLibraryPath ();
			if (_libraryHandle == IntPtr.Zero)
				LoadLibrary ();
			_slots.Clear ();
			IntPtr count = IntPtr.Zero;
			int e = _getSlotList.Invoke (false, null, ref count);
			CheckResult (e, "C_GetSlotList");
			if ((int) count == 0)
				return;
			// CK_SLOT_ID is a C long: where it is 8 bytes each id takes two uints, the low one first
			// (little-endian).
			int step = IsLongEightBytes () ? 2 : 1;
			uint[] ids = new uint[(int) count * step];
			e = _getSlotList.Invoke (false, ids, ref count);
			CheckResult (e, "C_GetSlotList");
			// The blocks get some room beyond the packed size for the native alignment.
			IntPtr slotBuf = Marshal.AllocHGlobal (Marshal.SizeOf<SlotInfo> () + 64);
			IntPtr tokenBuf = Marshal.AllocHGlobal (Marshal.SizeOf<TokenInfo> () + 64);
			try {
				for (int i = 0; i < (int) count; i++) {
					uint id = ids [i * step];
					IntPtr slotId = new IntPtr (id);
					e = _getSlotInfo.Invoke (slotId, slotBuf);
					CheckResult (e, "C_GetSlotInfo");
					SlotInfo slot = (SlotInfo) Marshal.PtrToStructure (slotBuf, typeof (SlotInfo));
					bool present = (slot.Flags & SlotFlagTokenPresent) != 0;
					string title = "", model = "", vendor = "", serial = "";
					long flags = 0;
					if (present && _getTokenInfo.Invoke (slotId, tokenBuf) == ResultOk) {
						TokenInfo token = (TokenInfo) Marshal.PtrToStructure (tokenBuf, typeof (TokenInfo));
						title = PaddedText (token.Label);
						model = PaddedText (token.Model);
						vendor = PaddedText (token.ManufacturerId);
						serial = PaddedText (token.SerialNumber);
						flags = (uint) token.Flags;
					}
					_slots.Add (new DeviceRecord ((int) id, title, PaddedText (slot.SlotDescription), present, model, vendor, serial, flags));
				}
			} finally {
				Marshal.FreeHGlobal (slotBuf);
				Marshal.FreeHGlobal (tokenBuf);
			}
		}

		// Cryptoki text fields are blank-padded, not terminated.
		private static string PaddedText(byte[] e)
		{
			return e == null ? "" : System.Text.Encoding.UTF8.GetString (e).TrimEnd (' ', '\0');
		}

		/// <summary>The handles of all objects matching the template.</summary>
		private ulong[] FindObjects(TemplateAttribute[] e)
		{
			EnsureLibraryPath ();
			if (!_loggedIn) {
				throw new NativeException (202, "Please login first.");
			}
			IntPtr template = MarshalTemplate (e);
			ArrayList found = new ArrayList ();
			try {
				int r = _findObjectsInit.Invoke (_session, template, new IntPtr (e.Length));
				CheckResult (r, "C_FindObjectsInit");
				try {
					IntPtr[] batch = new IntPtr[32];
					while (true) {
						IntPtr got = IntPtr.Zero;
						r = _findObjects.Invoke (_session, batch, new IntPtr (batch.Length), ref got);
						CheckResult (r, "C_FindObjects");
						if ((long) got <= 0)
							break;
						for (int i = 0; i < (int) got; i++)
							found.Add ((ulong) batch [i].ToInt64 ());
					}
				} finally {
					_cancelOperation.Invoke (_session);
				}
			} finally {
				Marshal.FreeHGlobal (template);
			}
			return (ulong[]) found.ToArray (typeof (ulong));
		}

		/// <summary>
		/// Reads the given attributes of an object. The first call asks for the lengths, the second
		/// fills buffers of those lengths; an attribute the token does not give keeps a length of 0 or
		/// -1 and no buffer. The values are freed by FreeTemplate.
		/// </summary>
		private TemplateAttribute[] GetAttributes(ulong e, int[] o)
		{
			TemplateAttribute[] tmpl = new TemplateAttribute[o.Length];
			for (int i = 0; i < o.Length; i++)
				tmpl [i] = CreateAttribute (o [i], null);
			IntPtr block = MarshalTemplate (tmpl);
			try {
				int r = _getAttributeValue.Invoke (_session, new IntPtr ((long) e), block, new IntPtr (o.Length));
				CheckResult (r, "C_GetAttributeValue");
				tmpl = ReadTemplate (block, o.Length);
				for (int i = 0; i < tmpl.Length; i++) {
					if (tmpl [i].ValueLength > 0)
						tmpl [i].ValuePointer = Marshal.AllocHGlobal (tmpl [i].ValueLength);
				}
				Marshal.FreeHGlobal (block);
				block = MarshalTemplate (tmpl);
				r = _getAttributeValue.Invoke (_session, new IntPtr ((long) e), block, new IntPtr (o.Length));
				if (r != ResultOk)
					FreeTemplate (tmpl);
				CheckResult (r, "C_GetAttributeValue");
				return tmpl;
			} finally {
				Marshal.FreeHGlobal (block);
			}
		}

		private void FreeTemplate(TemplateAttribute[] e)
		{
			for (int i = 0; i < e.Length; i++) {
				if (e [i].ValuePointer != IntPtr.Zero) {
					Marshal.FreeHGlobal (e [i].ValuePointer);
					e [i].ValuePointer = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// The first token object of the class (a native-long value) that matches by id, else by
		/// subject, else by label; 0 when none does.
		/// </summary>
		private ulong FindMatchingObject(byte[] e, byte[] o, byte[] s, byte[] b)
		{
			byte[][] keys = new byte[][] { o, s, b };
			int[] types = new int[] { AttributeId, AttributeSubject, AttributeLabel };
			for (int i = 0; i < keys.Length; i++) {
				if (keys [i] == null || keys [i].Length == 0)
					continue;
				TemplateAttribute[] tmpl = null;
				try {
					tmpl = new TemplateAttribute[] { CreateAttribute (AttributeClass, e), CreateAttribute (AttributeToken, new byte[] { 1 }), CreateAttribute (types [i], keys [i]) };
					ulong[] found = FindObjects (tmpl);
					if (found.Length > 0)
						return found [0];
				} finally {
					if (tmpl != null)
						FreeTemplate (tmpl);
				}
			}
			return 0;
		}

		/// <summary>Adds what reopens the token: the module path and the slot id.</summary>
		private void InitAttributes(Hashtable e)
		{
			ThreadWaiter.Put (e, "PKCS11_DLL_PATH", _libraryPath);
			ThreadWaiter.Put (e, "PKCS11_SLOT_ID", GetSlotId ());
		}

		/// <summary>
		/// Opens the token a certificate's store attributes name, logs in with its password and makes
		/// its key the current one. The handles are looked up again, as they belong to a session.
		/// </summary>
		private void LoadCertificate(Hashtable e, string o)
		{
			string path = (string) ThreadWaiter.Get (e, "PKCS11_DLL_PATH");
			if (path == null || !path.Equals (_libraryPath) || _libraryHandle == IntPtr.Zero)
				SetLibraryPath (path);
			object slot = ThreadWaiter.Get (e, "PKCS11_SLOT_ID");
			SetSlotId (slot == null ? -1 : (int) slot);
			Login (o);
			byte[] keyId = ThreadWaiter.Get (e, "PKCS11_KEY_ID") as byte[];
			byte[] subject = ThreadWaiter.Get (e, "PKCS11_CERT_SUBJECT") as byte[];
			string name = ThreadWaiter.Get (e, "PKCS11_CERT_NAME") as string;
			ulong[] pair = new ulong[2];
			FindKeyPair (keyId, subject, StringUtil.GetBytes (name ?? ""), pair);
			Hashtable keymap = new Hashtable ();
			foreach (DictionaryEntry entry in e)
				ThreadWaiter.Put (keymap, entry.Key, entry.Value);
			ThreadWaiter.Put (keymap, "PKCS11_PRIVATE_KEY_HANDLE", pair [1]);
			ulong cert = FindCertificateHandle (keyId, subject, StringUtil.GetBytes (name ?? ""));
			ThreadWaiter.Put (keymap, "PKCS11_PUBLIC_KEY_HANDLE", cert != 0 ? cert : pair [0]);
			_keys.Clear ();
			_keys.Add (new Certificate2 (20, BuildPemFromAttributes (keymap), _pin, "*"));
			_currentKeyIndex = 0;
		}
	}

	/// <summary>
	/// The C long of the platform in native structures (what CK_ULONG fields are): pointer-sized,
	/// which is the C long of 64-bit Linux/macOS and of 32-bit systems. 64-bit Windows, whose C long
	/// stays 4 bytes, is not covered.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
	internal struct CLong {
		private IntPtr value;

		public CLong(long value)
		{
			this.value = new IntPtr (value);
		}

		public long Value {
			get { return value.ToInt64 (); }
		}
	}
}
