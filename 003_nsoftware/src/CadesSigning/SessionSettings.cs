/*
 * Holds one record of session settings as public fields that callers may read or write directly,
 * plus Get methods and read-only properties that return those fields unchanged. The constructor
 * runs InitDefaults, so a new instance, including one handed out by CreateEmpty, starts with most
 * strings empty and the arrays empty rather than null. CopyFrom pulls field values from another
 * SessionSettings into this one. GetPayloadText and GetCodesList derive text from the payload
 * bytes and the integer codes.
 */
namespace CadesSigning
{
	using System;
	public class SessionSettings : SettingsItem
	{
		public byte[] PrimaryBytes;

		public string Label;

		public byte[] SecondaryBytes;

		public byte[] TertiaryBytes;

		/// <summary>
		/// Revision, Level and Mode start at 1, 3 and 0 in InitDefaults and are exposed through
		/// RevisionNumber, MaxLevel and ModeValue.
		/// </summary>
		public int Revision;

		public int Level;

		public int Mode;

		public string Host;

		public string Alias;

		public string Owner;

		public string Realm;

		public string Tag;

		public string Subject;

		/// <summary>
		/// Strength is kept as a number and only turned into text by GetStrengthName through
		/// AlgorithmMapper.
		/// </summary>
		public int Strength;

		public string Comment;

		public string Location;

		public byte[] Payload;

		public string Prefix;

		public string Suffix;

		public string Token;

		public string Scope;

		/// <summary>
		/// Codes is read by GetCodesList, which treats a null array the same as an empty one.
		/// </summary>
		public int[] Codes;

		public string Notes;

		public int Retries;

		public bool IsLocked2;

		public bool IsEnabled2;

		public int Offset;

		public int Index;

		public bool IsHidden;

		/// <summary>
		/// CreateEmpty lets code holding a SettingsItem make a fresh object of this concrete type,
		/// already carrying the defaults set by the constructor.
		/// </summary>
		public override SettingsItem CreateEmpty()
		{
			SettingsItem result;
			result = new SessionSettings();
			return result;
		}
		/// <summary>
		/// CopyFrom refuses any source that is not a SessionSettings by calling
		/// ErrorUtils.RaiseInvalidArgument before any field is assigned.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is SessionSettings))
			{
				ErrorUtils.RaiseInvalidArgument();
			}
			// Fields are assigned one by one. The array fields (Payload, Codes and the three byte
			// fields) are copied by reference, so afterwards both objects share those arrays, and
			// an element changed in one shows in the other.
			Strength = (source as SessionSettings).Strength;
			Subject = (source as SessionSettings).Subject;
			IsEnabled2 = (source as SessionSettings).IsEnabled2;
			IsLocked2 = (source as SessionSettings).IsLocked2;
			IsHidden = (source as SessionSettings).IsHidden;
			Owner = (source as SessionSettings).Owner;
			Comment = (source as SessionSettings).Comment;
			Revision = (source as SessionSettings).Revision;
			Offset = (source as SessionSettings).Offset;
			Retries = (source as SessionSettings).Retries;
			Location = (source as SessionSettings).Location;
			Suffix = (source as SessionSettings).Suffix;
			Payload = (source as SessionSettings).Payload;
			Prefix = (source as SessionSettings).Prefix;
			Token = (source as SessionSettings).Token;
			Scope = (source as SessionSettings).Scope;
			Codes = (source as SessionSettings).Codes;
			Notes = (source as SessionSettings).Notes;
			Index = (source as SessionSettings).Index;
			PrimaryBytes = (source as SessionSettings).PrimaryBytes;
			Label = (source as SessionSettings).Label;
			SecondaryBytes = (source as SessionSettings).SecondaryBytes;
			TertiaryBytes = (source as SessionSettings).TertiaryBytes;
			Level = (source as SessionSettings).Level;
			Mode = (source as SessionSettings).Mode;
			Host = (source as SessionSettings).Host;
			Realm = (source as SessionSettings).Realm;
			Tag = (source as SessionSettings).Tag;
		}
		public int GetIndex()
		{
			int result;
			result = Index;
			return result;
		}
		public byte[] GetPrimaryBytes()
		{
			byte[] result;
			result = PrimaryBytes;
			return result;
		}
		public string GetTitle()
		{
			string result;
			result = Label;
			return result;
		}
		public byte[] GetSecondaryBytes()
		{
			byte[] result;
			result = SecondaryBytes;
			return result;
		}
		public byte[] GetTertiaryBytes()
		{
			byte[] result;
			result = TertiaryBytes;
			return result;
		}
		public int GetMode()
		{
			int result;
			result = Mode;
			return result;
		}
		public int GetLevel()
		{
			int result;
			result = Level;
			return result;
		}
		public int GetRevision()
		{
			int result;
			result = Revision;
			return result;
		}
		public string GetHost()
		{
			string result;
			result = Host;
			return result;
		}
		public string GetOwner()
		{
			string result;
			result = Owner;
			return result;
		}
		/// <summary>
		/// Owner, Realm, Retries and Location are the only fields with Set methods. Other fields
		/// are written through the public fields.
		/// </summary>
		public void SetOwner(string value)
		{
			Owner = value;
		}
		public string GetRealm()
		{
			string result;
			result = Realm;
			return result;
		}
		public void SetRealm(string value)
		{
			Realm = value;
		}
		public string GetSubject()
		{
			string result;
			result = Subject;
			return result;
		}
		/// <summary>
		/// GetPayloadText converts the whole Payload array with ErrorUtils.BytesToString.
		/// </summary>
		public string GetPayloadText()
		{
			string result;
			var payload = Payload;
			var start = 0;
			var source = Payload;
			var length = 0;
			// A null Payload is passed on with length 0 instead of being dereferenced.
			if (source == null)
			{
				length = 0;
			}
			else
			{
				length = source.Length;
			}
			result = ErrorUtils.BytesToString(payload, start, length);
			return result;
		}
		public string GetPrefix()
		{
			string result;
			result = Prefix;
			return result;
		}
		public string GetSuffix()
		{
			string result;
			result = Suffix;
			return result;
		}
		public string GetToken()
		{
			string result;
			result = Token;
			return result;
		}
		public string GetScope()
		{
			string result;
			result = Scope;
			return result;
		}
		/// <summary>
		/// GetCodesList gives each code a leading comma. For Codes {4, 7}, the loop builds ",4,7".
		/// </summary>
		public string GetCodesList()
		{
			int i;
			string list = "";
			var codes = Codes;
			var count = 0;
			if (codes == null)
			{
				count = 0;
			}
			else
			{
				count = codes.Length;
			}
			{
				// With no codes, last is -1, so the loop body never runs and the list stays empty.
				int last = count - 1;
				for (i = 0; (i <= last); i++)
				{
					list += "," + ErrorUtils.IntToString(Codes[i]);
				}
			}
			var text = list;
			var textLength = 0;
			if (text == null)
			{
				textLength = 0;
			}
			else
			{
				textLength = text.Length;
			}
			// The trim runs only on a non-empty list, so no codes gives an empty string.
			if (textLength > 0)
			{
				string current = list;
				int startIndex = ErrorUtils.StringStartIndex();
				string measured = list;
				var currentLength = 0;
				if (measured == null)
				{
					currentLength = 0;
				}
				else
				{
					currentLength = measured.Length;
				}
				// Copy keeps one character fewer than the whole string, starting at the index
				// ErrorUtils.StringStartIndex returns. This shortens ",4,7" by one character, the
				// single leading separator.
				list = ErrorUtils.Copy(current, startIndex, currentLength - 1);
			}
			return list;
		}
		public string GetNotes()
		{
			string result;
			result = Notes;
			return result;
		}
		public int GetRetries()
		{
			int result;
			result = Retries;
			return result;
		}
		public void SetRetries(int value)
		{
			Retries = value;
		}
		public string GetAlias()
		{
			string result;
			result = Alias;
			return result;
		}
		public bool IsLocked()
		{
			bool result;
			result = IsLocked2;
			return result;
		}
		public bool IsEnabled()
		{
			bool result;
			result = IsEnabled2;
			return result;
		}
		public string GetLocation()
		{
			string result;
			result = Location;
			return result;
		}
		public void SetLocation(string value)
		{
			Location = value;
		}
		public int GetOffset()
		{
			int result;
			result = Offset;
			return result;
		}
		public string GetTag()
		{
			string result;
			result = Tag;
			return result;
		}
		public string GetComment()
		{
			string result;
			result = Comment;
			return result;
		}
		/// <summary>
		/// GetStrengthName gives whatever name AlgorithmMapper.GetName returns for the current
		/// Strength value.
		/// </summary>
		public string GetStrengthName()
		{
			string result;
			result = AlgorithmMapper.GetName(Strength);
			return result;
		}
		/// <summary>
		/// The constructor calls InitDefaults, so no field set there is left at the language
		/// default.
		/// </summary>
		public SessionSettings()
		{
			SessionSettings self = this;
			self.InitDefaults();
		}
		/// <summary>
		/// Reset only defers to the base class and does not call InitDefaults here.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
		}
		/// <summary>
		/// InitDefaults sets string fields to "" and arrays to empty arrays, so callers can read
		/// lengths without null checks. The exceptions are Subject, set to "Unknown", and Alias,
		/// which it does not assign.
		/// </summary>
		public void InitDefaults()
		{
			Strength = 32767;
			Subject = "Unknown";
			IsEnabled2 = false;
			IsLocked2 = false;
			IsHidden = false;
			Owner = "";
			Comment = "";
			Revision = 1;
			Offset = 0;
			Retries = 0;
			Location = "";
			Suffix = "";
			Payload = ErrorUtils.EmptyBytes();
			Prefix = "";
			Token = "";
			Scope = "";
			Codes = new int[0];
			Notes = "";
			Index = 0;
			PrimaryBytes = ErrorUtils.EmptyBytes();
			Label = "";
			SecondaryBytes = ErrorUtils.EmptyBytes();
			TertiaryBytes = ErrorUtils.EmptyBytes();
			Level = 3;
			Mode = 0;
			Host = "";
			Realm = "";
			Tag = "";
		}
		/// <summary>
		/// The read-only properties each go through the matching Get method, so they return the
		/// field's current value.
		/// </summary>
		public int CurrentIndex
		{
			get
			{
				SessionSettings self = this;
				return self.GetIndex();
			}
		}
		public byte[] PrimaryKey
		{
			get
			{
				SessionSettings self = this;
				return self.GetPrimaryBytes();
			}
		}
		public string Title
		{
			get
			{
				SessionSettings self = this;
				return self.GetTitle();
			}
		}
		public byte[] SecondaryKey
		{
			get
			{
				SessionSettings self = this;
				return self.GetSecondaryBytes();
			}
		}
		public byte[] TertiaryKey
		{
			get
			{
				SessionSettings self = this;
				return self.GetTertiaryBytes();
			}
		}
		public int RevisionNumber
		{
			get
			{
				SessionSettings self = this;
				return self.GetRevision();
			}
		}
		public string HostName
		{
			get
			{
				SessionSettings self = this;
				return self.GetHost();
			}
		}
		public int MaxLevel
		{
			get
			{
				SessionSettings self = this;
				return self.GetLevel();
			}
		}
		public int ModeValue
		{
			get
			{
				SessionSettings self = this;
				return self.GetMode();
			}
		}
	}
}
