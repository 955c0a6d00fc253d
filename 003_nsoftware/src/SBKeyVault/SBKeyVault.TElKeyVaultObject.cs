/*
 * Base for vault objects that mirrors the server's attributes locally. Data arrives as JSON
 * through LoadData, either from Load, which fetches the object's URL, or from LoadFromList;
 * subclasses supply GetId to pick the identifier. Every attribute setter follows one order. It
 * skips an unchanged value and refuses managed objects. It then re-fetches to confirm nothing
 * changed on the server, patches only that attribute, reloads from the reply, and raises if the
 * value did not take. Requests go through FOwner.Owner with an api-version query appended to FUrl.
 */
using System;
using SBBaseClasses;
using SBJSON;
using SBStrUtils;
using SBUtils;
using SBDateUtils;

namespace SBKeyVault
{
	public abstract class TElKeyVaultObject : TSBDisposableBase
	{
		/// <summary>
		/// An empty DateTime marks an unset activation or expiration, and GetActive then ignores
		/// that bound.
		/// </summary>
		protected internal DateTime FActivation;

		protected internal DateTime FCreated;

		protected internal bool FEnabled;

		protected internal DateTime FExpiration;

		/// <summary>
		/// Set by LoadData; LoadFromList clears it again so that CheckLoaded will still fetch the
		/// object.
		/// </summary>
		protected internal bool FLoaded;

		/// <summary>
		/// When true, CheckNotManaged blocks every attribute change.
		/// </summary>
		protected internal bool FManaged;

		protected internal string FName;

		/// <summary>
		/// Its Owner provides the GET and PATCH request methods used here.
		/// </summary>
		protected internal TElKeyVaultObjects FOwner;

		protected internal DateTime FUpdated;

		/// <summary>
		/// Built by Init or taken from the loaded id; it is the address of every request.
		/// </summary>
		protected internal string FUrl;

		protected internal string FVersion;

		protected internal abstract string GetId(TElJsonObject Data);

		/// <summary>
		/// Fetches only when no full load has happened. For a disabled object Load returns without
		/// a request, so the object stays unloaded.
		/// </summary>
		protected internal void CheckLoaded()
		{
			if (!FLoaded)
			{
				Load();
			}
		}

		protected internal void CheckNotManaged()
		{
			if (FManaged)
			{
				throw new EElKeyVaultError(28679, "Object \"{0}\" is managed by Key Vault and no changes are allowed to the object", FName);
			}
		}

		/// <summary>
		/// Disabled objects skip the check. Otherwise the current server copy is fetched, and the
		/// change is refused if that copy's attributes.updated is later than FUpdated, or if
		/// FUpdated is empty. If not, the fresh copy is loaded before the change goes on, and the
		/// response is freed either way.
		/// </summary>
		protected internal void CheckNotUpdated()
		{
			TElKeyVaultObject self = this;
			if (!FEnabled)
			{
				return;
			}
			TElKeyVaultResponse tElKeyVaultResponse;
			TElJsonObject body;
			string components = FUrl + "?api-version=7.1";
			tElKeyVaultResponse = FOwner.Owner.PerformGet(components, 200, false, true, false);
			try
			{
				SBUtils.__Global.ReleaseString(ref components);
				body = tElKeyVaultResponse.Body as TElJsonObject;
				if (self.IsDataNewer(body))
				{
					throw new EElKeyVaultError(28678, "Cannot update the object \"{0}\" already updated on the server; please refresh local data first", FName);
				}
				LoadData(body);
			}
			finally
			{
				object obj;
				obj = tElKeyVaultResponse;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElKeyVaultResponse = (TElKeyVaultResponse)obj;
			}
		}

		/// <summary>
		/// Resets every field to its empty state; FOwner is left in place so the object can reload.
		/// </summary>
		protected internal virtual void Clear()
		{
			FActivation = SBDateUtils.__Global.EmptyDateTime();
			FCreated = SBDateUtils.__Global.EmptyDateTime();
			FEnabled = false;
			FExpiration = SBDateUtils.__Global.EmptyDateTime();
			FLoaded = false;
			FManaged = false;
			SBUtils.__Global.ReleaseString(ref FName);
			FUpdated = SBDateUtils.__Global.EmptyDateTime();
			SBUtils.__Global.ReleaseString(ref FUrl);
			SBUtils.__Global.ReleaseString(ref FVersion);
		}

		/// <summary>
		/// An object is active only when it is enabled and the current UTC time is neither before a
		/// set activation nor after a set expiration. For example, an enabled object with both
		/// times unset is active, and one that expired an hour ago is not.
		/// </summary>
		protected internal bool GetActive()
		{
			DateTime now;
			bool result = false;
			if (!FEnabled)
			{
				return result;
			}
			now = SBDateUtils.__Global.DateTimeUtcNow();
			if (!SBDateUtils.__Global.IsEmptyDateTime(FActivation) && SBDateUtils.__Global.DateTimeBefore(now, FActivation))
			{
				return result;
			}
			if (!SBDateUtils.__Global.IsEmptyDateTime(FExpiration) && SBDateUtils.__Global.DateTimeAfter(now, FExpiration))
			{
				return result;
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Example: BaseUrl "B" and Name "k" give the URL "B/k".
		/// </summary>
		protected internal void Init(string Name, string BaseUrl)
		{
			FName = Name;
			FUrl = BaseUrl + "/" + Name;
		}

		/// <summary>
		/// An object with no Updated time yet treats any incoming data as newer; otherwise the
		/// data's attributes.updated Unix time is compared with FUpdated.
		/// </summary>
		protected internal bool IsDataNewer(TElJsonObject Data)
		{
			DateTime updated;
			bool result;
			if (SBDateUtils.__Global.IsEmptyDateTime(FUpdated))
			{
				result = true;
			}
			else
			{
				updated = SBDateUtils.__Global.UnixTimeToDateTime(Data.GetObject("attributes").GetIntegerValue("updated"));
				result = SBDateUtils.__Global.DateTimeAfter(updated, FUpdated);
			}
			return result;
		}

		/// <summary>
		/// Absent keys keep the current values: enabled falls back to FEnabled, created and updated
		/// to 0, and nbf and exp to -1. For nbf and exp, 0 clears the time and a positive value
		/// sets it; created and updated ignore 0.
		/// </summary>
		protected internal virtual void LoadAttributes(TElJsonObject Attrs)
		{
			FEnabled = Attrs.GetBooleanValue("enabled", FEnabled);
			long value = Attrs.GetIntegerValue("created", 0);
			if (value != 0L)
			{
				FCreated = SBDateUtils.__Global.UnixTimeToDateTime(value);
			}
			value = Attrs.GetIntegerValue("updated", 0);
			if (value != 0L)
			{
				FUpdated = SBDateUtils.__Global.UnixTimeToDateTime(value);
			}
			value = Attrs.GetIntegerValue("nbf", -1);
			if (value == 0L)
			{
				FActivation = SBDateUtils.__Global.EmptyDateTime();
			}
			else if (value > 0L)
			{
				FActivation = SBDateUtils.__Global.UnixTimeToDateTime(value);
			}
			value = Attrs.GetIntegerValue("exp", -1);
			if (value == 0L)
			{
				FExpiration = SBDateUtils.__Global.EmptyDateTime();
			}
			else if (value > 0L)
			{
				FExpiration = SBDateUtils.__Global.UnixTimeToDateTime(value);
			}
		}

		/// <summary>
		/// The id from GetId is split into name and version. The id becomes the URL only when no
		/// URL is set, as after Clear. A missing "managed" key keeps the current flag.
		/// </summary>
		protected internal virtual void LoadData(TElJsonObject Data)
		{
			TElJsonObject attrs;
			string id = GetId(Data);
			TElKeyVaultUtils.SplitRawId(id, "", out FName, out FVersion);
			if (SBStrUtils.__Global.StringIsEmpty(FUrl))
			{
				FUrl = id;
			}
			FManaged = Data.GetBooleanValue("managed", FManaged);
			attrs = Data.GetObjectIfExists("attributes");
			if (attrs != null)
			{
				LoadAttributes(attrs);
			}
			FLoaded = true;
		}

		/// <summary>
		/// List entries that are not newer than the data held are ignored. Otherwise the fields are
		/// cleared, so the URL is taken from the entry's id. FLoaded is then reset so that
		/// CheckLoaded still fetches the object later.
		/// </summary>
		protected internal virtual void LoadFromList(TElJsonObject Data)
		{
			TElKeyVaultObject self = this;
			if (!self.IsDataNewer(Data))
			{
				return;
			}
			Clear();
			LoadData(Data);
			FLoaded = false;
		}

		/// <summary>
		/// Sends the attribute change and loads the server's reply into this object; the response
		/// is freed even when loading throws.
		/// </summary>
		protected internal void PatchAndLoad(TElJsonObject Data)
		{
			string components = FUrl + "?api-version=7.1";
			TElKeyVaultResponse tElKeyVaultResponse = FOwner.Owner.PerformPatch(components, Data, 200, false);
			try
			{
				SBUtils.__Global.ReleaseString(ref components);
				LoadData(tElKeyVaultResponse.Body as TElJsonObject);
			}
			finally
			{
				object obj;
				obj = tElKeyVaultResponse;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElKeyVaultResponse = (TElKeyVaultResponse)obj;
			}
		}

		/// <summary>
		/// Adds an attributes object to Data: enabled always, and exp and nbf as Unix times only
		/// when they are set.
		/// </summary>
		protected internal virtual void Save(TElJsonObject Data)
		{
			TElJsonObject attrs = new TElJsonObject();
			Data.SetValue("attributes", attrs);
			attrs.SetBooleanValue("enabled", FEnabled);
			if (!SBDateUtils.__Global.IsEmptyDateTime(FExpiration))
			{
				attrs.SetIntegerValue("exp", SBDateUtils.__Global.DateTimeToUnixTime(FExpiration));
			}
			if (!SBDateUtils.__Global.IsEmptyDateTime(FActivation))
			{
				attrs.SetIntegerValue("nbf", SBDateUtils.__Global.DateTimeToUnixTime(FActivation));
			}
		}

		/// <summary>
		/// An empty value is sent as nbf 0, which LoadAttributes reads back as empty. After the
		/// reload the stored activation is compared with Value, and a mismatch raises an error.
		/// </summary>
		protected internal void SetActivation(DateTime Value)
		{
			TElKeyVaultObject self = this;
			if (SBDateUtils.__Global.DateTimeEquals(FActivation, Value))
			{
				return;
			}
			self.CheckNotManaged();
			self.CheckNotUpdated();
			TElJsonObject request = new TElJsonObject();
			try
			{
				TElJsonObject attrs = new TElJsonObject();
				request.SetValue("attributes", attrs);
				if (SBDateUtils.__Global.IsEmptyDateTime(Value))
				{
					attrs.SetIntegerValue("nbf", 0);
				}
				else
				{
					attrs.SetIntegerValue("nbf", SBDateUtils.__Global.DateTimeToUnixTime(Value));
				}
				self.PatchAndLoad(request);
			}
			finally
			{
				object obj;
				obj = request;
				SBUtils.__Global.FreeAndNil(ref obj);
				request = (TElJsonObject)obj;
			}
			if (!SBDateUtils.__Global.DateTimeEquals(FActivation, Value))
			{
				throw new EElKeyVaultError(28678, "Failed to perform operation due to unknown reason");
			}
		}

		/// <summary>
		/// Follows the same check, patch, reload and verify order as SetActivation, for the enabled
		/// flag.
		/// </summary>
		protected internal void SetEnabled(bool Value)
		{
			TElKeyVaultObject self = this;
			if (FEnabled == Value)
			{
				return;
			}
			self.CheckNotManaged();
			self.CheckNotUpdated();
			TElJsonObject request = new TElJsonObject();
			try
			{
				TElJsonObject attrs = new TElJsonObject();
				request.SetValue("attributes", attrs);
				attrs.SetBooleanValue("enabled", Value);
				self.PatchAndLoad(request);
			}
			finally
			{
				object obj;
				obj = request;
				SBUtils.__Global.FreeAndNil(ref obj);
				request = (TElJsonObject)obj;
			}
			if (FEnabled != Value)
			{
				throw new EElKeyVaultError(28678, "Failed to perform operation due to unknown reason");
			}
		}

		/// <summary>
		/// An empty value is sent as exp 0; after the reload, a stored expiration that differs from
		/// Value raises an error.
		/// </summary>
		protected internal void SetExpiration(DateTime Value)
		{
			TElKeyVaultObject self = this;
			if (SBDateUtils.__Global.DateTimeEquals(FExpiration, Value))
			{
				return;
			}
			self.CheckNotManaged();
			self.CheckNotUpdated();
			TElJsonObject request = new TElJsonObject();
			try
			{
				TElJsonObject attrs = new TElJsonObject();
				request.SetValue("attributes", attrs);
				if (SBDateUtils.__Global.IsEmptyDateTime(Value))
				{
					attrs.SetIntegerValue("exp", 0);
				}
				else
				{
					attrs.SetIntegerValue("exp", SBDateUtils.__Global.DateTimeToUnixTime(Value));
				}
				self.PatchAndLoad(request);
			}
			finally
			{
				object obj;
				obj = request;
				SBUtils.__Global.FreeAndNil(ref obj);
				request = (TElJsonObject)obj;
			}
			if (!SBDateUtils.__Global.DateTimeEquals(FExpiration, Value))
			{
				throw new EElKeyVaultError(28678, "Failed to perform operation due to unknown reason");
			}
		}

		/// <summary>
		/// Every other field starts empty or false. FUrl is not assigned here; Init or LoadData
		/// sets it.
		/// </summary>
		public TElKeyVaultObject(TElKeyVaultObjects AOwner)
		{
			FOwner = AOwner;
			FActivation = SBDateUtils.__Global.EmptyDateTime();
			FCreated = SBDateUtils.__Global.EmptyDateTime();
			FEnabled = false;
			FExpiration = SBDateUtils.__Global.EmptyDateTime();
			FLoaded = false;
			FManaged = false;
			FName = SBStrUtils.__Global.EmptyString;
			FUpdated = SBDateUtils.__Global.EmptyDateTime();
			FVersion = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			Clear();
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Disabled objects are not fetched, so their details stay as they were last loaded.
		/// </summary>
		public virtual void Load()
		{
			if (!FEnabled)
			{
				return;
			}
			TElKeyVaultResponse tElKeyVaultResponse;
			string components = FUrl + "?api-version=7.1";
			tElKeyVaultResponse = FOwner.Owner.PerformGet(components, 200, false, true, false);
			try
			{
				LoadData(tElKeyVaultResponse.Body as TElJsonObject);
			}
			finally
			{
				object obj;
				obj = tElKeyVaultResponse;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElKeyVaultResponse = (TElKeyVaultResponse)obj;
			}
		}

		public DateTime Activation
		{
			get
			{
				return FActivation;
			}
			set
			{
				TElKeyVaultObject self = this;
				self.SetActivation(value);
			}
		}

		/// <summary>
		/// Computed on each read by GetActive from the current UTC time.
		/// </summary>
		public bool Active
		{
			get
			{
				TElKeyVaultObject self = this;
				return self.GetActive();
			}
		}

		public DateTime Created
		{
			get
			{
				return FCreated;
			}
		}

		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				TElKeyVaultObject self = this;
				self.SetEnabled(value);
			}
		}

		public DateTime Expiration
		{
			get
			{
				return FExpiration;
			}
			set
			{
				TElKeyVaultObject self = this;
				self.SetExpiration(value);
			}
		}

		public bool Managed
		{
			get
			{
				return FManaged;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		public DateTime Updated
		{
			get
			{
				return FUpdated;
			}
		}

		public string Version
		{
			get
			{
				return FVersion;
			}
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Class reference used to create objects by type; this base version has no concrete type
		/// to build, and CreateInstance throws.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}
			public virtual Type ActualType()
			{
				return typeof(TElKeyVaultObject);
			}

			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}

			public virtual object CreateInstance(TElKeyVaultObjects AOwner)
			{
				throw new Exception("abstract method");
			}
		}
	}
}
