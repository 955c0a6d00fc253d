/*
 * Exposes a ConnectionOptions object as a public type that designers can expand. Each constructor
 * either builds one inner instance or adopts an existing one. Every property getter and setter
 * forwards to that instance and turns NativeException into ZenviRioException. Dispose, Clone and
 * the descriptive-property methods act on the same inner object, which is the only state the class
 * holds.
 */
using System;
using System.ComponentModel;
using App.Transactions;

namespace nsoftware.ZenviRio {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AuthorizedUser : ICloneable, IDisposable, IDescriptiveProps {

		/// <summary>
		/// The inner object that every member reads and writes; it is null only after Dispose. From
		/// then on, property access throws NullReferenceException, which the catch blocks do not
		/// convert because they catch only NativeException.
		/// </summary>
		private ConnectionOptions obj = null;
		public AuthorizedUser() {
			obj = new ConnectionOptions();
		}
		public AuthorizedUser(string user, string password) {
			obj = new ConnectionOptions(user, password);
		}
		public AuthorizedUser(string user, string password, string QBConnectionString) {
			obj = new ConnectionOptions(user, password, QBConnectionString);
		}
		public AuthorizedUser(string user, string password, string QBConnectionString, int authMode) {
			obj = new ConnectionOptions(user, password, QBConnectionString, authMode);
		}
		/// <summary>
		/// Adopts an existing ConnectionOptions by reference without copying it, so changes made
		/// through this wrapper are seen by anyone else holding that object.
		/// </summary>
		internal AuthorizedUser(ConnectionOptions obj) {
			this.obj = obj;
		}
		internal ConnectionOptions Unwrap() {
			return obj;
		}

		[DefaultValue(AuthModes.amNormal)]
		public AuthModes AuthMode {
			get {
				try {
					return (AuthModes) obj.GetAuthMode();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetAuthMode((int) value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string QBConnectionString {
			// The connection string is stored in the inner object's token and read back from it.
			get {
				try {
					return obj.GetToken();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetToken(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string User {
			get {
				try {
					return obj.GetUserName();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetUserName(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		public void Dispose() {
			// A second call finds obj null, skips the inner dispose and only reassigns null.
			if (obj != null && obj is IDisposable) {
				((IDisposable)(object) obj).Dispose();
			}
			obj = null;
		}

		public object Clone() {
			// Wraps whatever the inner object's Clone returns in a new AuthorizedUser; after
			// Dispose, the null inner object makes this throw NullReferenceException.
			return new AuthorizedUser((ConnectionOptions) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The is-check fails for a null obj, so a disposed user reports an empty array here
			// and false from GetShouldSerialize.
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)(object) obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)(object) obj).GetShouldSerialize();
			}
			return false;
		}
	}
}
