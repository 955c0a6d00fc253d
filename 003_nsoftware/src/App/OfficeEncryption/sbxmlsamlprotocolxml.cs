/*
 * Holds the editable state of several SAML protocol elements: logout, name-ID management, name-ID
 * mapping and authentication requests, plus a response record, a generic element record and a
 * typed list, all derived from CryptoKeyBase or ItemCollectionBase. Each state class creates its
 * NameIdHolder members in its constructor before calling ResetDefaults, because ResetDefaults
 * calls _IjB on them. CopyFrom checks the source's runtime type, then copies every field through
 * the source's public properties, and copies nested holders into this object's own holders rather
 * than sharing them. The request classes load from an SBXMLSAMLProtocol element with AssignNative
 * and write back with ExportNative, passing the security handler on to their name-ID holders.
 * Cleanup hands each holder to EncryptionHelpers._HHA by reference before the base cleanup runs.
 */
using System;
using System.Collections.Generic;

namespace App.OfficeEncryption
{
	/// <summary>
	/// A flat record of an element's name, type, level, prefix, suffix, separator, comment, three
	/// flags, ordinal and version, kept in protected internal fields and reached through Get/Set
	/// pairs and matching properties.
	/// </summary>
	public class ElementState : CryptoKeyBase
	{

		protected internal string NameValue;

		protected internal string TypeValue;

		protected internal int LevelValue;

		protected internal string PrefixValue;

		protected internal string SuffixValue;

		protected internal string SeparatorValue;

		protected internal string CommentValue;

		protected internal bool EnabledValue;

		protected internal bool HiddenValue;

		protected internal bool ReadOnlyValue;

		protected internal int OrdinalValue;

		protected internal int VersionValue;

		/// <summary>
		/// Factory override returning a fresh ElementState with constructor defaults, so code
		/// holding only a CryptoKeyBase can get a blank instance of the same concrete type.
		/// </summary>
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase instance = new ElementState();
			return instance;
		}

		/// <summary>
		/// Copies all twelve stored values. For any other type the check calls
		/// EncryptionHelpers._06B, and every read below casts source with as, so the copy depends
		/// on source really being an ElementState. Version is read through GetVersion because this
		/// class exposes no Version property.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is ElementState))
			{
				EncryptionHelpers._06B();
			}
			NameValue = (source as ElementState).Name;
			TypeValue = (source as ElementState).Type;
			LevelValue = (source as ElementState).Level;
			PrefixValue = (source as ElementState).Prefix;
			SuffixValue = (source as ElementState).Suffix;
			SeparatorValue = (source as ElementState).Separator;
			CommentValue = (source as ElementState).Comment;
			EnabledValue = (source as ElementState).Enabled;
			HiddenValue = (source as ElementState).Hidden;
			ReadOnlyValue = (source as ElementState).ReadOnly;
			OrdinalValue = (source as ElementState).Ordinal;
			VersionValue = (source as ElementState).GetVersion();
		}
		/// <summary>
		/// Sets the name, affixes, separator and comment back to empty strings, clears Enabled,
		/// sets Ordinal to 0 and sets Version back to 1.
		/// </summary>
		public void ResetDefaults()
		{
			NameValue = "";
			SuffixValue = "";
			PrefixValue = "";
			SeparatorValue = "";
			CommentValue = "";
			EnabledValue = false;
			OrdinalValue = 0;
			VersionValue = 1;
		}


		public string GetName()
		{
			string value = NameValue;
			return value;
		}
		public void SetName(string value)
		{
			NameValue = value;
		}

		public string GetTypeName()
		{
			string value = TypeValue;
			return value;
		}
		public void SetTypeName(string value)
		{
			TypeValue = value;
		}

		public int GetLevel()
		{
			int value = LevelValue;
			return value;
		}
		public void SetLevel(int value)
		{
			LevelValue = value;
		}

		public string GetPrefix()
		{
			string value = PrefixValue;
			return value;
		}
		public void SetPrefix(string value)
		{
			PrefixValue = value;
		}

		public string GetSuffix()
		{
			string value = SuffixValue;
			return value;
		}
		public void SetSuffix(string value)
		{
			SuffixValue = value;
		}

		public string GetSeparator()
		{
			string value = SeparatorValue;
			return value;
		}
		public void SetSeparator(string value)
		{
			SeparatorValue = value;
		}

		public string GetComment()
		{
			string value = CommentValue;
			return value;
		}
		public void SetComment(string value)
		{
			CommentValue = value;
		}

		public bool GetEnabled()
		{
			bool value = EnabledValue;
			return value;
		}
		public void SetEnabled(bool value)
		{
			EnabledValue = value;
		}

		public bool GetReadOnly()
		{
			bool value = ReadOnlyValue;
			return value;
		}
		public void SetReadOnly(bool value)
		{
			ReadOnlyValue = value;
		}

		public bool GetHidden()
		{
			bool value = HiddenValue;
			return value;
		}
		public void SetHidden(bool value)
		{
			HiddenValue = value;
		}

		public int GetVersion()
		{
			int value = VersionValue;
			return value;
		}
		public void SetVersion(int value)
		{
			VersionValue = value;
		}

		public int GetOrdinal()
		{
			int value = OrdinalValue;
			return value;
		}
		public void SetOrdinal(int value)
		{
			OrdinalValue = value;
		}

		/// <summary>
		/// Strings start as empty rather than null, so a new instance hands "" to readers.
		/// LevelValue is not assigned here and keeps the int default 0, while VersionValue starts
		/// at 1.
		/// </summary>
		public ElementState()
		{
			NameValue = "";
			TypeValue = "";
			PrefixValue = "";
			SuffixValue = "";
			SeparatorValue = "";
			CommentValue = "";
			EnabledValue = false;
			HiddenValue = false;
			ReadOnlyValue = false;
			OrdinalValue = 0;
			VersionValue = 1;
		}
		/// <summary>
		/// Only forwards to the base cleanup; this class owns no nested holders.
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
		}

		/// <summary>
		/// The properties from here on are thin wrappers over the Get/Set methods, and CopyFrom
		/// reads a source object through them.
		/// </summary>
		public string Name
		{
			get
			{
				ElementState state = this;
				return state.GetName();
			}
			set
			{
				ElementState state = this;
				state.SetName(value);
			}
		}

		public string Type
		{
			get
			{
				ElementState state = this;
				return state.GetTypeName();
			}
			set
			{
				ElementState state = this;
				state.SetTypeName(value);
			}
		}

		public int Level
		{
			get
			{
				ElementState state = this;
				return state.GetLevel();
			}
			set
			{
				ElementState state = this;
				state.SetLevel(value);
			}
		}

		public string Prefix
		{
			get
			{
				ElementState state = this;
				return state.GetPrefix();
			}
			set
			{
				ElementState state = this;
				state.SetPrefix(value);
			}
		}

		public string Suffix
		{
			get
			{
				ElementState state = this;
				return state.GetSuffix();
			}
			set
			{
				ElementState state = this;
				state.SetSuffix(value);
			}
		}

		public string Separator
		{
			get
			{
				ElementState state = this;
				return state.GetSeparator();
			}
			set
			{
				ElementState state = this;
				state.SetSeparator(value);
			}
		}

		public string Comment
		{
			get
			{
				ElementState state = this;
				return state.GetComment();
			}
			set
			{
				ElementState state = this;
				state.SetComment(value);
			}
		}

		public bool Enabled
		{
			get
			{
				ElementState state = this;
				return state.GetEnabled();
			}
			set
			{
				ElementState state = this;
				state.SetEnabled(value);
			}
		}

		public bool ReadOnly
		{
			get
			{
				ElementState state = this;
				return state.GetReadOnly();
			}
			set
			{
				ElementState state = this;
				state.SetReadOnly(value);
			}
		}

		public bool Hidden
		{
			get
			{
				ElementState state = this;
				return state.GetHidden();
			}
			set
			{
				ElementState state = this;
				state.SetHidden(value);
			}
		}

		public int Ordinal
		{
			get
			{
				ElementState state = this;
				return state.GetOrdinal();
			}
			set
			{
				ElementState state = this;
				state.SetOrdinal(value);
			}
		}
	}




	/// <summary>
	/// A list of EntryItem objects. The factory overrides tell ItemCollectionBase which list and
	/// item types to build, and GetItemAt and the indexer give typed read access.
	/// </summary>
	public class EntryList2 : ItemCollectionBase, System.Collections.IList
	{
		/// <summary>
		/// Returns an empty EntryList2, so base-class code that asks for a new list gets this
		/// concrete type and not the base type.
		/// </summary>
		public override ItemCollectionBase CreateList()
		{
			ItemCollectionBase list = new EntryList2();
			return list;
		}

		/// <summary>
		/// Supplies EntryItem as the element type whenever the base creates an item.
		/// </summary>
		public override CryptoKeyBase CreateItem()
		{
			CryptoKeyBase item = new EntryItem();
			return item;
		}


		/// <summary>
		/// Fetches the element through the base's _DmA and casts it directly to EntryItem; the cast
		/// throws InvalidCastException if the stored object is a non-null value of another type.
		/// </summary>
		public EntryItem GetItemAt(int index)
		{
			EntryList2 list = this;
			EntryItem item = (EntryItem)list._DmA(index);
			return item;
		}

		public EntryList2()
		{
		}
		public override void Cleanup()
		{
			base.Cleanup();
		}

		/// <summary>
		/// Accepts only another EntryList2. Once the type check has run, the base class does the
		/// actual element copy.
		/// </summary>
		public override void CopyFrom(ItemCollectionBase source)
		{
			if (!(source is EntryList2))
			{
				EncryptionHelpers._06B();
			}
			base.CopyFrom(source);
		}

		/// <summary>
		/// The IndexerName attribute gives the indexer the emitted property name _Rr instead of
		/// Item. The indexer has only a getter and delegates to GetItemAt.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("_Rr")]
		public EntryItem this[int index]
		{
			get
			{
				EntryList2 list = this;
				return list.GetItemAt(index);
			}
		}
	}


	/// <summary>
	/// Represents the LogoutRequest element for XML SAML based SSO solutions.
	/// </summary>

	public class LogoutRequestState : CryptoKeyBase
	{

		protected internal NameIdHolder NameIdState; // Contains the information on the name of the principal.

		protected internal string SessionIndexesValue; // Specifies a set of identifying indices of particular sessions of a subject which should be terminated during the processing of this message.

		protected internal string ReasonValue; // The reason of logout.

		protected internal string NotOnOrAfterValue; // Specifies the time after which the logout request must not be processed.

		/// <summary>
		/// Factory override; the new instance gets its own holder and defaults from the
		/// constructor.
		/// </summary>
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase instance = new LogoutRequestState();
			return instance;
		}

		/// <summary>
		/// Clears the name-ID holder through _IjB and empties the three strings. The holder must
		/// already exist, which the constructor ensures by creating it first.
		/// </summary>
		public void ResetDefaults()
		{
			NameIdState._IjB();
			SessionIndexesValue = "";
			ReasonValue = "";
			NotOnOrAfterValue = "";
		}

		/// <summary>
		/// After the type check, the name-ID is copied into this object's existing holder, so the
		/// two objects never share a NameIdHolder. The three strings are read through the source's
		/// properties.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is LogoutRequestState))
			{
				EncryptionHelpers._06B();
			}
			NameIdState.CopyFrom((source as LogoutRequestState).NameIdState);
			SessionIndexesValue = (source as LogoutRequestState).SessionIndexes;
			ReasonValue = (source as LogoutRequestState).Reason;
			NotOnOrAfterValue = (source as LogoutRequestState).NotOnOrAfter;
		}

		/// <summary>
		/// Loads state from a parsed logout request. NameID goes to the holder together with the
		/// handler, Reason is taken as is, NotOnOrAfter is passed through EncryptionHelpers._1T,
		/// and the session index list is flattened into one CRLF-separated string.
		/// </summary>
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if (!(Source is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement))
			{
				EncryptionHelpers._06B();
			}
			NameIdState.AssignNative(Source.NameID, Handler);
			// Emptied first because the loop below appends to it; without this, indexes from an
			// earlier assignment would stay in front of the new ones.
			SessionIndexesValue = "";
			ReasonValue = Source.Reason;
			NotOnOrAfterValue = EncryptionHelpers._1T(Source.NotOnOrAfter);
			int i;
			// stop is the last valid index. For an empty list it is -1, so the if test fails and
			// SessionIndexesValue stays "".
			int stop = Source.SessionIndexes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				// Turning the inclusive bound into an exclusive one lets the do-while run exactly
				// Count times, with indexes 0 to Count-1.
				stop++;
				do
				{
					SessionIndexesValue += Source.SessionIndexes[i];
					// A separator goes between entries but not after the last one. For example,
					// indexes "s1", "s2" and "s3" become "s1\r\ns2\r\ns3".
					if (i != Source.SessionIndexes.Count - 1)
					{
						SessionIndexesValue += "\r\n";
					}
					i++;
				} while (i != stop);
			}
		}

		/// <summary>
		/// Writes state into a logout request. NameID is exported only when the holder's _Gfb
		/// returns false; in that case an existing Dest.NameID is reused, and a new element is
		/// created only if it is null.
		/// </summary>
		public void ExportNative(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if (!NameIdState._Gfb())
			{
				if (Dest.NameID == null)
				{
					Dest.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
				}
				NameIdState.ExportNative(Dest.NameID, Handler);
			}
			// Assigned even when empty, so an empty ReasonValue replaces whatever reason Dest
			// already had.
			Dest.Reason = ReasonValue;
			// The stored string is passed through EncryptionHelpers._WM before it is assigned, not
			// copied as is.
			Dest.NotOnOrAfter = EncryptionHelpers._WM(NotOnOrAfterValue);
			// SessionIndexParser._FBc turns the stored text back into separate entries. Dest's
			// list is cleared first so the result replaces what it held, and a null result leaves
			// the list empty.
			string[] sessionIndexes = SessionIndexParser._FBc(SessionIndexesValue);
			Dest.SessionIndexes.Clear();
			if (sessionIndexes != null)
			{
				for (int i = 0; i < sessionIndexes.Length; i++)
				{
					Dest.SessionIndexes.Add(sessionIndexes[i]);
				}
			}
		}

		/// <summary>
		/// The text comes from the holder's _rw on each call rather than from a stored string, so
		/// it always reflects the holder's current content.
		/// </summary>
		public string GetNameIdText()
		{
			string value = NameIdState._rw();
			return value;
		}
		/// <summary>
		/// Parsing the text is delegated to NameIdBinder._bhA._aF._aNc, which is handed the
		/// existing holder rather than creating a new one.
		/// </summary>
		public void SetNameIdText(string value)
		{
			NameIdBinder._bhA._aF._aNc(value, NameIdState);
		}

		public string GetSessionIndexes()
		{
			string value = SessionIndexesValue;
			return value;
		}
		public void SetSessionIndexes(string value)
		{
			SessionIndexesValue = value;
		}

		public string GetReason()
		{
			string value = ReasonValue;
			return value;
		}
		public void SetReason(string value)
		{
			ReasonValue = value;
		}

		public string GetNotOnOrAfter()
		{
			string value = NotOnOrAfterValue;
			return value;
		}
		public void SetNotOnOrAfter(string value)
		{
			NotOnOrAfterValue = value;
		}

		/// <summary>
		/// The holder must be created before ResetDefaults runs; ResetDefaults calls _IjB on it and
		/// would throw NullReferenceException on a null field.
		/// </summary>
		public LogoutRequestState()
		{
			LogoutRequestState state = this;
			NameIdState = new NameIdHolder();
			state.ResetDefaults();
		}
		/// <summary>
		/// The holder reaches EncryptionHelpers._HHA through a local object variable because a ref
		/// argument must match the parameter type exactly. Whatever _HHA leaves there is cast back
		/// and stored, and the cast throws unless it is a NameIdHolder or null. Base cleanup runs
		/// last.
		/// </summary>
		public override void Cleanup()
		{
			object holder = NameIdState;
			EncryptionHelpers._HHA(ref holder);
			NameIdState = (NameIdHolder)holder;
			base.Cleanup();
		}

		/// <summary>
		/// Contains the information on the name of the principal.
		/// 	</summary>
		public string NameIdText
		{
			get
			{
				LogoutRequestState state = this;
				return state.GetNameIdText();
			}
			set
			{
				LogoutRequestState state = this;
				state.SetNameIdText(value);
			}
		}

		/// <summary>
		/// Specifies a set of identifying indices of particular sessions of a subject which should be terminated during the processing of this message.
		/// 	</summary>
		public string SessionIndexes
		{
			get
			{
				LogoutRequestState state = this;
				return state.GetSessionIndexes();
			}
			set
			{
				LogoutRequestState state = this;
				state.SetSessionIndexes(value);
			}
		}

		/// <summary>
		/// The reason of logout.
		/// 	</summary>
		public string Reason
		{
			get
			{
				LogoutRequestState state = this;
				return state.GetReason();
			}
			set
			{
				LogoutRequestState state = this;
				state.SetReason(value);
			}
		}

		/// <summary>
		/// Specifies the time after which the logout request must not be processed.
		/// 	</summary>
		public string NotOnOrAfter
		{
			get
			{
				LogoutRequestState state = this;
				return state.GetNotOnOrAfter();
			}
			set
			{
				LogoutRequestState state = this;
				state.SetNotOnOrAfter(value);
			}
		}
	}




	/// <summary>
	/// Represents the ManageNameIDRequest element for XML SAML based SSO solutions.
	/// </summary>

	public class ManageNameIdRequestState : CryptoKeyBase
	{

		protected internal string NewIdValue; // Contains new identifier of the principal.

		protected internal NameIdHolder NameIdState; // Contains the information on the name of the principal.

		protected internal string NewEncryptedIdValue; // Contains the new encrypted identifier of the principal.

		protected internal string TerminateValue; // Makes the identifier non-usable in future.

		/// <summary>
		/// Factory override returning a new instance with its own holder.
		/// </summary>
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase instance = new ManageNameIdRequestState();
			return instance;
		}

		/// <summary>
		/// Same order requirement as the other request states: NameIdState must exist before _IjB
		/// is called on it.
		/// </summary>
		public void ResetDefaults()
		{
			NameIdState._IjB();
			NewIdValue = "";
			NewEncryptedIdValue = "";
			TerminateValue = "";
		}

		/// <summary>
		/// Copies the three strings through the source's properties and copies the name-ID into
		/// this object's own holder.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is ManageNameIdRequestState))
			{
				EncryptionHelpers._06B();
			}
			NameIdState.CopyFrom((source as ManageNameIdRequestState).NameIdState);
			NewIdValue = (source as ManageNameIdRequestState).NewId;
			NewEncryptedIdValue = (source as ManageNameIdRequestState).NewEncryptedId;
			TerminateValue = (source as ManageNameIdRequestState).Terminate;
		}

		/// <summary>
		/// Reads NameID through the holder with the handler, takes NewID directly, and reads the
		/// encrypted-ID and terminate children by their TextValue.
		/// </summary>
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if (!(Source is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement))
			{
				EncryptionHelpers._06B();
			}
			NameIdState.AssignNative(Source.NameID, Handler);
			NewIdValue = Source.NewID;
			// When the element is absent, NewEncryptedIdValue is cleared.
			if (Source.NewEncryptedID != null)
			{
				NewEncryptedIdValue = Source.NewEncryptedID.TextValue;
			}
			else
			{
				NewEncryptedIdValue = "";
			}
			// When the element is absent, TerminateValue is cleared.
			if (Source.Terminate != null)
			{
				TerminateValue = Source.Terminate.TextValue;
			}
			else
			{
				TerminateValue = "";
			}
		}

		/// <summary>
		/// Exports a ManageNameIDRequest. Dest.NameID is always replaced by a new element before
		/// the holder writes into it. At most one of NewID, NewEncryptedID and Terminate is
		/// written: the first non-empty one in that order, with null counted as empty.
		/// </summary>
		public void ExportNative(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler, bool Relaxed)
		{
			Dest.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			NameIdState.ExportNative(Dest.NameID, Handler);
			string newId = NewIdValue;
			int newIdLength;
			// A null value is treated as length 0, so an unset field falls through to the next
			// choice instead of throwing.
			if (newId != null)
			{
				newIdLength = newId.Length;
			}
			else
			{
				newIdLength = 0;
			}
			if (newIdLength > 0)
			{
				Dest.NewID = NewIdValue;
			}
			else
			{
				string newEncryptedId = NewEncryptedIdValue;
				int newEncryptedIdLength;
				if (newEncryptedId != null)
				{
					newEncryptedIdLength = newEncryptedId.Length;
				}
				else
				{
					newEncryptedIdLength = 0;
				}
				// Example: NewId "" and NewEncryptedId "abc" produce a new encrypted element with
				// TextValue "abc", and Terminate is then not looked at even if it is set.
				if (newEncryptedIdLength > 0)
				{
					Dest.NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
					Dest.NewEncryptedID.TextValue = NewEncryptedIdValue;
				}
				else
				{
					string terminate = TerminateValue;
					int terminateLength;
					if (terminate != null)
					{
						terminateLength = terminate.Length;
					}
					else
					{
						terminateLength = 0;
					}
					if (terminateLength > 0)
					{
						// A fresh plain element carries the terminate text; any Terminate element
						// Dest already had is replaced.
						Dest.Terminate = new SBXMLSAMLCore.TElSAMLElement();
						Dest.Terminate.TextValue = TerminateValue;
					}
					else if (!Relaxed)
					{
						// Reached only when all three values are empty and Relaxed is false. With
						// Relaxed true, the method returns without setting any of the three.
						throw new SamlException(1048580, "Invalid value");
					}
				}
			}
		}

		public string GetNewId()
		{
			string value = NewIdValue;
			return value;
		}
		public void SetNewId(string value)
		{
			NewIdValue = value;
		}

		public string GetNameIdText()
		{
			string value = NameIdState._rw();
			return value;
		}
		/// <summary>
		/// Parses the text into the existing holder through the same NameIdBinder path that
		/// LogoutRequestState uses.
		/// </summary>
		public void SetNameIdText(string value)
		{
			NameIdBinder._bhA._aF._aNc(value, NameIdState);
		}

		public string GetNewEncryptedId()
		{
			string value = NewEncryptedIdValue;
			return value;
		}
		public void SetNewEncryptedId(string value)
		{
			NewEncryptedIdValue = value;
		}

		public string GetTerminate()
		{
			string value = TerminateValue;
			return value;
		}
		public void SetTerminate(string value)
		{
			TerminateValue = value;
		}

		/// <summary>
		/// The holder is created before ResetDefaults, which clears it through _IjB.
		/// </summary>
		public ManageNameIdRequestState()
		{
			ManageNameIdRequestState state = this;
			NameIdState = new NameIdHolder();
			state.ResetDefaults();
		}
		/// <summary>
		/// Sends the single holder through _HHA by reference and stores the result back before the
		/// base cleanup runs.
		/// </summary>
		public override void Cleanup()
		{
			object holder = NameIdState;
			EncryptionHelpers._HHA(ref holder);
			NameIdState = (NameIdHolder)holder;
			base.Cleanup();
		}

		/// <summary>
		/// Contains new identifier of the principal.
		/// 	</summary>
		public string NewId
		{
			get
			{
				ManageNameIdRequestState state = this;
				return state.GetNewId();
			}
			set
			{
				ManageNameIdRequestState state = this;
				state.SetNewId(value);
			}
		}

		/// <summary>
		/// Contains the information on the name of the principal.
		/// 	</summary>
		public string NameIdText
		{
			get
			{
				ManageNameIdRequestState state = this;
				return state.GetNameIdText();
			}
			set
			{
				ManageNameIdRequestState state = this;
				state.SetNameIdText(value);
			}
		}

		/// <summary>
		/// Contains the new encrypted identifier of the principal.
		/// 	</summary>
		public string NewEncryptedId
		{
			get
			{
				ManageNameIdRequestState state = this;
				return state.GetNewEncryptedId();
			}
			set
			{
				ManageNameIdRequestState state = this;
				state.SetNewEncryptedId(value);
			}
		}

		/// <summary>
		/// Makes the identifier non-usable in future.
		/// 	</summary>
		public string Terminate
		{
			get
			{
				ManageNameIdRequestState state = this;
				return state.GetTerminate();
			}
			set
			{
				ManageNameIdRequestState state = this;
				state.SetTerminate(value);
			}
		}
	}




	/// <summary>
	/// A response record holding version, ID, signing flag, issue instant, duration, consumer URL,
	/// audience, in-response-to, status, count and validity, plus issuer and subject holders.
	/// Unlike the request classes, it has no AssignNative or ExportNative.
	/// </summary>
	public class ResponseState : CryptoKeyBase
	{

		protected internal string VersionValue; // The version of SAML being used (currently 2.0)

		protected internal string IdValue;

		protected internal bool SignedValue;

		protected internal string IssueInstantValue;

		protected internal int DurationValue;

		protected internal string ConsumerUrlValue;

		protected internal NameIdHolder IssuerState;

		protected internal NameIdHolder SubjectState;

		protected internal string AudienceValue;

		protected internal string InResponseToValue;

		protected internal string StatusValue;

		protected internal int CountValue;

		protected internal bool IsValidValue;

		/// <summary>
		/// Factory override; the new instance gets both holders and the defaults.
		/// </summary>
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase instance = new ResponseState();
			return instance;
		}

		/// <summary>
		/// Sets Version to "2.0", every other string to "", the numbers to 0 and the flags to
		/// false, and clears both holders through _IjB.
		/// </summary>
		public void ResetDefaults()
		{
			VersionValue = "2.0";
			IdValue = "";
			SignedValue = false;
			IssueInstantValue = "";
			DurationValue = 0;
			ConsumerUrlValue = "";
			IssuerState._IjB();
			SubjectState._IjB();
			AudienceValue = "";
			InResponseToValue = "";
			StatusValue = "";
			CountValue = 0;
			IsValidValue = false;
		}

		/// <summary>
		/// Issuer and Subject are read through the source's holder properties and copied into this
		/// object's own holders, so the two responses stay independent.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is ResponseState))
			{
				EncryptionHelpers._06B();
			}
			VersionValue = (source as ResponseState).Version;
			IdValue = (source as ResponseState).Id;
			SignedValue = (source as ResponseState).Signed;
			IssueInstantValue = (source as ResponseState).IssueInstant;
			AudienceValue = (source as ResponseState).Audience;
			DurationValue = (source as ResponseState).Duration;
			ConsumerUrlValue = (source as ResponseState).ConsumerUrl;
			IssuerState.CopyFrom((source as ResponseState).Issuer);
			SubjectState.CopyFrom((source as ResponseState).Subject);
			InResponseToValue = (source as ResponseState).InResponseTo;
			StatusValue = (source as ResponseState).Status;
			CountValue = (source as ResponseState).Count;
			IsValidValue = (source as ResponseState).IsValid;
		}

		public string GetVersion()
		{
			string value = VersionValue;
			return value;
		}
		public void SetVersion(string value)
		{
			VersionValue = value;
		}

		public string GetId()
		{
			string value = IdValue;
			return value;
		}
		public void SetId(string value)
		{
			IdValue = value;
		}

		public bool GetSigned()
		{
			bool value = SignedValue;
			return value;
		}
		public void SetSigned(bool value)
		{
			SignedValue = value;
		}

		public string GetIssueInstant()
		{
			string value = IssueInstantValue;
			return value;
		}
		public void SetIssueInstant(string value)
		{
			IssueInstantValue = value;
		}

		public int GetDuration()
		{
			int value = DurationValue;
			return value;
		}
		public void SetDuration(int value)
		{
			DurationValue = value;
		}

		public string GetConsumerUrl()
		{
			string value = ConsumerUrlValue;
			return value;
		}
		public void SetConsumerUrl(string value)
		{
			ConsumerUrlValue = value;
		}

		/// <summary>
		/// The issuer text comes from the holder's _rw each time and is not cached.
		/// </summary>
		public string GetIssuerText()
		{
			string value = IssuerState._rw();
			return value;
		}
		/// <summary>
		/// Parses the text into the existing IssuerState through NameIdBinder. There is no matching
		/// IssuerText property, so this pair is reached only through the methods.
		/// </summary>
		public void SetIssuerText(string value)
		{
			NameIdBinder._bhA._aF._aNc(value, IssuerState);
		}

		public string GetSubjectText()
		{
			string value = SubjectState._rw();
			return value;
		}
		/// <summary>
		/// Same binder call as for the issuer, but it targets SubjectState.
		/// </summary>
		public void SetSubjectText(string value)
		{
			NameIdBinder._bhA._aF._aNc(value, SubjectState);
		}

		public string GetAudience()
		{
			string value = AudienceValue;
			return value;
		}
		public void SetAudience(string value)
		{
			AudienceValue = value;
		}

		public string GetInResponseTo()
		{
			string value = InResponseToValue;
			return value;
		}
		public void SetInResponseTo(string value)
		{
			InResponseToValue = value;
		}

		public string GetStatus()
		{
			string value = StatusValue;
			return value;
		}
		public void SetStatus(string value)
		{
			StatusValue = value;
		}

		public int GetCount()
		{
			int value = CountValue;
			return value;
		}
		public void SetCount(int value)
		{
			CountValue = value;
		}

		public bool GetIsValid()
		{
			bool value = IsValidValue;
			return value;
		}
		public void SetIsValid(bool value)
		{
			IsValidValue = value;
		}

		/// <summary>
		/// Both holders are created before ResetDefaults, which calls _IjB on each.
		/// </summary>
		public ResponseState()
		{
			ResponseState state = this;
			IssuerState = new NameIdHolder();
			SubjectState = new NameIdHolder();
			state.ResetDefaults();
		}
		/// <summary>
		/// Each holder goes through _HHA separately, and the same local variable is reused for
		/// both. Base cleanup runs only after both have been handled.
		/// </summary>
		public override void Cleanup()
		{
			object holder = IssuerState;
			EncryptionHelpers._HHA(ref holder);
			IssuerState = (NameIdHolder)holder;
			holder = SubjectState;
			EncryptionHelpers._HHA(ref holder);
			SubjectState = (NameIdHolder)holder;
			base.Cleanup();
		}

		public bool Signed
		{
			get
			{
				ResponseState state = this;
				return state.GetSigned();
			}
			set
			{
				ResponseState state = this;
				state.SetSigned(value);
			}
		}

		public string Status
		{
			get
			{
				ResponseState state = this;
				return state.GetStatus();
			}
			set
			{
				ResponseState state = this;
				state.SetStatus(value);
			}
		}

		/// <summary>
		/// The version of SAML being used (currently 2.0)
		/// 	</summary>
		public string Version
		{
			get
			{
				ResponseState state = this;
				return state.GetVersion();
			}
			set
			{
				ResponseState state = this;
				state.SetVersion(value);
			}
		}

		public string Id
		{
			get
			{
				ResponseState state = this;
				return state.GetId();
			}
			set
			{
				ResponseState state = this;
				state.SetId(value);
			}
		}

		public string IssueInstant
		{
			get
			{
				ResponseState state = this;
				return state.GetIssueInstant();
			}
			set
			{
				ResponseState state = this;
				state.SetIssueInstant(value);
			}
		}

		public int Duration
		{
			get
			{
				ResponseState state = this;
				return state.GetDuration();
			}
			set
			{
				ResponseState state = this;
				state.SetDuration(value);
			}
		}

		public string ConsumerUrl
		{
			get
			{
				ResponseState state = this;
				return state.GetConsumerUrl();
			}
			set
			{
				ResponseState state = this;
				state.SetConsumerUrl(value);
			}
		}

		public int Count
		{
			get
			{
				ResponseState state = this;
				return state.GetCount();
			}
			set
			{
				ResponseState state = this;
				state.SetCount(value);
			}
		}

		public string SubjectText
		{
			get
			{
				ResponseState state = this;
				return state.GetSubjectText();
			}
			set
			{
				ResponseState state = this;
				state.SetSubjectText(value);
			}
		}

		/// <summary>
		/// Returns the live holder, not a copy, so a caller's changes through it change this
		/// response. With no setter, the holder instance itself cannot be replaced.
		/// </summary>
		public NameIdHolder Issuer
		{
			get
			{
				return IssuerState;
			}
		}

		/// <summary>
		/// Same as Issuer: this exposes the live subject holder that SubjectText reads and writes.
		/// </summary>
		public NameIdHolder Subject
		{
			get
			{
				return SubjectState;
			}
		}

		public string Audience
		{
			get
			{
				ResponseState state = this;
				return state.GetAudience();
			}
			set
			{
				ResponseState state = this;
				state.SetAudience(value);
			}
		}

		public string InResponseTo
		{
			get
			{
				ResponseState state = this;
				return state.GetInResponseTo();
			}
			set
			{
				ResponseState state = this;
				state.SetInResponseTo(value);
			}
		}

		public bool IsValid
		{
			get
			{
				ResponseState state = this;
				return state.GetIsValid();
			}
			set
			{
				ResponseState state = this;
				state.SetIsValid(value);
			}
		}
	}




	/// <summary>
	/// Represents the NameIDMappingRequest element for XML SAML based SSO solutions.
	/// </summary>

	public class NameIdMappingRequestState : CryptoKeyBase
	{

		protected internal string FormatValue; // Contains the format of NameID which must be returned.

		protected internal string SpNameQualifierValue; // Contains the mapping namespace.

		protected internal bool UseAllowCreateValue; // Specifies if the SP is using the AllowCreate flag.

		protected internal bool AllowCreateValue; // Specifies if it is possible for the IDP to create a new identifier for the principal if no existing identifier can be found.

		protected internal NameIdHolder NameIdState; // Contains the principal's name identifier.

		/// <summary>
		/// Factory override returning a new instance with its own holder.
		/// </summary>
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase instance = new NameIdMappingRequestState();
			return instance;
		}

		/// <summary>
		/// Clears the holder and resets Format and SpNameQualifier to "" and both AllowCreate flags
		/// to false.
		/// </summary>
		public void ResetDefaults()
		{
			NameIdState._IjB();
			FormatValue = "";
			SpNameQualifierValue = "";
			UseAllowCreateValue = false;
			AllowCreateValue = false;
		}

		/// <summary>
		/// Copies the four policy values through the source's properties and copies the name-ID
		/// into this object's holder.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is NameIdMappingRequestState))
			{
				EncryptionHelpers._06B();
			}
			NameIdState.CopyFrom((source as NameIdMappingRequestState).NameIdState);
			FormatValue = (source as NameIdMappingRequestState).Format;
			SpNameQualifierValue = (source as NameIdMappingRequestState).SpNameQualifier;
			UseAllowCreateValue = (source as NameIdMappingRequestState).UseAllowCreate;
			AllowCreateValue = (source as NameIdMappingRequestState).AllowCreate;
		}

		/// <summary>
		/// Reads the principal's name through the holder, then copies format, AllowCreate,
		/// UseAllowCreate and SP name qualifier from Source.NameIDPolicy. Its members are read
		/// directly, so Source.NameIDPolicy must be non-null.
		/// </summary>
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if (!(Source is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement))
			{
				EncryptionHelpers._06B();
			}
			NameIdState.AssignNative(Source.NameID, Handler);
			FormatValue = Source.NameIDPolicy.Format;
			AllowCreateValue = Source.NameIDPolicy.AllowCreate;
			UseAllowCreateValue = Source.NameIDPolicy.UseAllowCreate;
			SpNameQualifierValue = Source.NameIDPolicy.SPNameQualifier;
		}

		/// <summary>
		/// Replaces both NameID and NameIDPolicy on Dest with new elements on every export, so
		/// anything that was previously attached to them is no longer referenced from Dest.
		/// </summary>
		public void ExportNative(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			Dest.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			NameIdState.ExportNative(Dest.NameID, Handler);
			Dest.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
			Dest.NameIDPolicy.Format = FormatValue;
			Dest.NameIDPolicy.AllowCreate = AllowCreateValue;
			Dest.NameIDPolicy.UseAllowCreate = UseAllowCreateValue;
			Dest.NameIDPolicy.SPNameQualifier = SpNameQualifierValue;
		}

		public string GetFormat()
		{
			string value = FormatValue;
			return value;
		}
		public void SetFormat(string value)
		{
			FormatValue = value;
		}

		public string GetNameIdText()
		{
			string value = NameIdState._rw();
			return value;
		}
		/// <summary>
		/// Parses the text into the existing NameIdState through NameIdBinder.
		/// </summary>
		public void SetNameIdText(string value)
		{
			NameIdBinder._bhA._aF._aNc(value, NameIdState);
		}

		public string GetSpNameQualifier()
		{
			string value = SpNameQualifierValue;
			return value;
		}
		public void SetSpNameQualifier(string value)
		{
			SpNameQualifierValue = value;
		}

		public bool GetUseAllowCreate()
		{
			bool value = UseAllowCreateValue;
			return value;
		}
		public void SetUseAllowCreate(bool value)
		{
			UseAllowCreateValue = value;
		}

		public bool GetAllowCreate()
		{
			bool value = AllowCreateValue;
			return value;
		}
		public void SetAllowCreate(bool value)
		{
			AllowCreateValue = value;
		}

		/// <summary>
		/// The holder is created before ResetDefaults clears it.
		/// </summary>
		public NameIdMappingRequestState()
		{
			NameIdMappingRequestState state = this;
			NameIdState = new NameIdHolder();
			state.ResetDefaults();
		}
		/// <summary>
		/// Sends the holder through _HHA by reference, stores the result back, then runs the base
		/// cleanup.
		/// </summary>
		public override void Cleanup()
		{
			object holder = NameIdState;
			EncryptionHelpers._HHA(ref holder);
			NameIdState = (NameIdHolder)holder;
			base.Cleanup();
		}

		/// <summary>
		/// Contains the format of NameID which must be returned.
		/// 	</summary>
		public string Format
		{
			get
			{
				NameIdMappingRequestState state = this;
				return state.GetFormat();
			}
			set
			{
				NameIdMappingRequestState state = this;
				state.SetFormat(value);
			}
		}

		/// <summary>
		/// Contains the principal's name identifier.
		/// 	</summary>
		public string NameIdText
		{
			get
			{
				NameIdMappingRequestState state = this;
				return state.GetNameIdText();
			}
			set
			{
				NameIdMappingRequestState state = this;
				state.SetNameIdText(value);
			}
		}

		/// <summary>
		/// Contains the mapping namespace.
		/// 	</summary>
		public string SpNameQualifier
		{
			get
			{
				NameIdMappingRequestState state = this;
				return state.GetSpNameQualifier();
			}
			set
			{
				NameIdMappingRequestState state = this;
				state.SetSpNameQualifier(value);
			}
		}

		/// <summary>
		/// Specifies if the SP is using the AllowCreate flag.
		/// 	</summary>
		public bool UseAllowCreate
		{
			get
			{
				NameIdMappingRequestState state = this;
				return state.GetUseAllowCreate();
			}
			set
			{
				NameIdMappingRequestState state = this;
				state.SetUseAllowCreate(value);
			}
		}

		/// <summary>
		/// Specifies if it is possible for the IDP to create a new identifier for the principal if no existing identifier can be found.
		/// 	</summary>
		public bool AllowCreate
		{
			get
			{
				NameIdMappingRequestState state = this;
				return state.GetAllowCreate();
			}
			set
			{
				NameIdMappingRequestState state = this;
				state.SetAllowCreate(value);
			}
		}
	}




	/// <summary>
	/// Represents the AuthnRequest element for XML SAML based SSO solutions.
	/// </summary>

	public class AuthnRequestState : CryptoKeyBase
	{

		protected internal string VersionValue; // Contains the SAML authentication request version number this request conforms to.

		protected internal string IdValue; // Contains the unique request identifier.

		protected internal bool ForceAuthnValue; // Specifies that the user must be forcibly re-authenticated regardless of the SSO sessions.

		protected internal int ModeValue;

		protected internal string DestinationValue; // Contains the destination of the request.

		protected internal string RelayStateValue; // Contains the relay state.

		protected internal string AssertionConsumerUrlValue; // Contains the URL of the assertion consumer service.

		protected internal string ProviderNameValue; // Contains the name of the SAML entity.

		protected internal int IndexValue;

		protected internal NameIdHolder NameIdState;

		protected internal NameIdHolder ArtifactState;

		protected internal int LimitValue;

		/// <summary>
		/// Factory override; the new instance gets both holders and the defaults.
		/// </summary>
		public override CryptoKeyBase CreateInstance()
		{
			CryptoKeyBase instance = new AuthnRequestState();
			return instance;
		}

		/// <summary>
		/// Sets Version to "2.0", Index to 0, Limit to -1 and Mode to 2, the remaining strings to
		/// "" and ForceAuthn to false, and clears both holders. Limit and Mode are the only numeric
		/// fields whose default is not 0.
		/// </summary>
		public void ResetDefaults()
		{
			VersionValue = "2.0";
			ForceAuthnValue = false;
			DestinationValue = "";
			AssertionConsumerUrlValue = "";
			ProviderNameValue = "";
			IdValue = "";
			RelayStateValue = "";
			IndexValue = 0;
			LimitValue = -1;
			ArtifactState._IjB();
			NameIdState._IjB();
			ModeValue = 2;
		}

		/// <summary>
		/// Reaches the source's ArtifactState and NameIdState fields directly, which protected
		/// internal access allows, and copies them into this object's own holders. The scalars are
		/// read through properties.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if (!(source is AuthnRequestState))
			{
				EncryptionHelpers._06B();
			}
			VersionValue = (source as AuthnRequestState).Version;
			ForceAuthnValue = (source as AuthnRequestState).ForceAuthn;
			DestinationValue = (source as AuthnRequestState).Destination;
			AssertionConsumerUrlValue = (source as AuthnRequestState).AssertionConsumerUrl;
			ProviderNameValue = (source as AuthnRequestState).ProviderName;
			IdValue = (source as AuthnRequestState).Id;
			RelayStateValue = (source as AuthnRequestState).RelayState;
			ArtifactState.CopyFrom((source as AuthnRequestState).ArtifactState);
			NameIdState.CopyFrom((source as AuthnRequestState).NameIdState);
			IndexValue = (source as AuthnRequestState).Index;
			ModeValue = (source as AuthnRequestState).Mode;
			LimitValue = (source as AuthnRequestState).Limit;
		}

		public string GetVersion()
		{
			string value = VersionValue;
			return value;
		}
		public void SetVersion(string value)
		{
			VersionValue = value;
		}

		public string GetId()
		{
			string value = IdValue;
			return value;
		}
		public void SetId(string value)
		{
			IdValue = value;
		}

		public bool GetForceAuthn()
		{
			bool value = ForceAuthnValue;
			return value;
		}
		public void SetForceAuthn(bool value)
		{
			ForceAuthnValue = value;
		}

		public int GetMode()
		{
			int value = ModeValue;
			return value;
		}
		public void SetMode(int value)
		{
			ModeValue = value;
		}

		public string GetDestination()
		{
			string value = DestinationValue;
			return value;
		}
		public void SetDestination(string value)
		{
			DestinationValue = value;
		}

		public string GetRelayState()
		{
			string value = RelayStateValue;
			return value;
		}
		public void SetRelayState(string value)
		{
			RelayStateValue = value;
		}

		public string GetAssertionConsumerUrl()
		{
			string value = AssertionConsumerUrlValue;
			return value;
		}
		public void SetAssertionConsumerUrl(string value)
		{
			AssertionConsumerUrlValue = value;
		}

		public string GetProviderName()
		{
			string value = ProviderNameValue;
			return value;
		}
		public void SetProviderName(string value)
		{
			ProviderNameValue = value;
		}

		public int GetIndex()
		{
			int value = IndexValue;
			return value;
		}
		public void SetIndex(int value)
		{
			IndexValue = value;
		}

		/// <summary>
		/// Computed from the holder on each read, so it follows any change made through the NameId
		/// property.
		/// </summary>
		public string GetNameIdText()
		{
			string value = NameIdState._rw();
			return value;
		}
		/// <summary>
		/// Both text setters parse through ArtifactBinder._e0B._cTB._aNc, each into its own holder,
		/// so setting one leaves the other unchanged.
		/// </summary>
		public void SetNameIdText(string value)
		{
			ArtifactBinder._e0B._cTB._aNc(value, NameIdState);
		}

		public string GetArtifactText()
		{
			string value = ArtifactState._rw();
			return value;
		}
		public void SetArtifactText(string value)
		{
			ArtifactBinder._e0B._cTB._aNc(value, ArtifactState);
		}

		public int GetLimit()
		{
			int value = LimitValue;
			return value;
		}
		public void SetLimit(int value)
		{
			LimitValue = value;
		}

		/// <summary>
		/// Both holders are created before ResetDefaults, which calls _IjB on each of them.
		/// </summary>
		public AuthnRequestState()
		{
			AuthnRequestState state = this;
			NameIdState = new NameIdHolder();
			ArtifactState = new NameIdHolder();
			state.ResetDefaults();
		}
		/// <summary>
		/// Handles NameIdState and then ArtifactState through _HHA, reusing one local variable, and
		/// runs the base cleanup last.
		/// </summary>
		public override void Cleanup()
		{
			object holder = NameIdState;
			EncryptionHelpers._HHA(ref holder);
			NameIdState = (NameIdHolder)holder;
			holder = ArtifactState;
			EncryptionHelpers._HHA(ref holder);
			ArtifactState = (NameIdHolder)holder;
			base.Cleanup();
		}

		/// <summary>
		/// Specifies that the user must be forcibly re-authenticated regardless of the SSO sessions.
		/// 	</summary>
		public bool ForceAuthn
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetForceAuthn();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetForceAuthn(value);
			}
		}

		public int Mode
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetMode();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetMode(value);
			}
		}

		/// <summary>
		/// Contains the name of the SAML entity.
		/// 	</summary>
		public string ProviderName
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetProviderName();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetProviderName(value);
			}
		}

		/// <summary>
		/// Contains the SAML authentication request version number this request conforms to.
		/// 	</summary>
		public string Version
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetVersion();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetVersion(value);
			}
		}

		/// <summary>
		/// Contains the unique request identifier.
		/// 	</summary>
		public string Id
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetId();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetId(value);
			}
		}

		/// <summary>
		/// Contains the destination of the request.
		/// 	</summary>
		public string Destination
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetDestination();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetDestination(value);
			}
		}

		public int Index
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetIndex();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetIndex(value);
			}
		}

		/// <summary>
		/// Contains the relay state.
		/// 	</summary>
		public string RelayState
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetRelayState();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetRelayState(value);
			}
		}

		/// <summary>
		/// Contains the URL of the assertion consumer service.
		/// 	</summary>
		public string AssertionConsumerUrl
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetAssertionConsumerUrl();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetAssertionConsumerUrl(value);
			}
		}

		/// <summary>
		/// Get and set pass through the holder, so the value is never stored as a plain string on
		/// this object.
		/// </summary>
		public string NameIdText
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetNameIdText();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetNameIdText(value);
			}
		}

		public string ArtifactText
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetArtifactText();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetArtifactText(value);
			}
		}

		public int Limit
		{
			get
			{
				AuthnRequestState state = this;
				return state.GetLimit();
			}
			set
			{
				AuthnRequestState state = this;
				state.SetLimit(value);
			}
		}

		/// <summary>
		/// NameId and Artifact expose the live holders, so callers can edit them directly alongside
		/// the text properties. Neither has a setter.
		/// </summary>
		public NameIdHolder NameId
		{
			get
			{
				return NameIdState;
			}
		}

		public NameIdHolder Artifact
		{
			get
			{
				return ArtifactState;
			}
		}
	}
}
