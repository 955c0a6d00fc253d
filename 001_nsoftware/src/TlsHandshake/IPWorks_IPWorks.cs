/*
 * Holds helper types for parsing and carrying protocol data. There are small growable stacks and a
 * character buffer, a tokenizer that splits dotted and bracketed paths, a reader for a binary
 * credential cache file, and a parser for an INI-style Kerberos configuration with libdefaults,
 * realms, domain_realm and capaths sections. The rest are mostly plain field containers for
 * tickets, keys, addresses and errors, and ErrorList gives the lookup by error code that
 * ErrorContext and ErrorResult delegate to. CredentialCache2 needs FileName set, then Load, then
 * Find. Krb5Config.Load resets all parsed state before reading, so loading again replaces earlier
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Text;
using System.Threading;

using Common;

namespace TlsHandshake {
	#region IntStack

	/// <summary>
	/// Last-in-first-out stack of ints over an array that starts at 16 slots and doubles as needed.
	/// Pop and Peek do no bounds check, so callers must check Count first; on an empty stack they
	/// index -1 and throw.
	/// </summary>
	internal class IntStack {
		#region Private Fields

		/// <summary>
		/// Number of stored items, which is also the index the next Push writes to.
		/// </summary>
		private int _count;
private int[] _items = new int[16];
private int _capacity = 16;

		#endregion // Private Fields






		#region Package-Protected Methods

		public void Clear()
		{
			// Only the count is reset; old values stay in the array until later pushes overwrite
			// them.
			_count = 0;
		}

		public void Push( int value)
		{
			// Writes first and grows afterwards, so a free slot is always left for the next push.
			// For example, the 16th push fills index 15, the count reaches 16, and the array is
			// doubled to 32.
			_items [_count ++] = value;
			if ( _count == _capacity ) {
				_capacity *= 2;
				int[] grown = new int[_capacity];
				Array.Copy( _items, 0, grown, 0, _count);
				_items  = grown;
			}
		}

		public int Pop()
		{
			return _items [-- _count];
		}

		public int Peek()
		{
			return _items [_count - 1];
		}

		public int Count()
		{
			return _count;
		}

		#endregion // Package-Protected Methods


	}

	#endregion // IntStack

	#region PathStack

	/// <summary>
	/// Stack of path levels used to build a location string. Each level keeps a name, an int value
	/// the caller can set and bump, and a per-depth counter that numbers entries pushed at that
	/// depth.
	/// </summary>
	internal class PathStack {
		#region Private Fields

		private int _size;
		/// <summary>
		/// Marker is only stored and returned for the caller; nothing in this class reads it or
		/// ties it to the stack contents.
		/// </summary>
		private int _marker;
private string[] _names = new string[16];
private int[] _values = new int[16];
/// <summary>
/// Counters are indexed by depth, not by entry, and Clear leaves them untouched.
/// </summary>
private int[] _counters = new int[16];
private int _capacity = 16;

		#endregion // Private Fields






		#region Package-Protected Methods

		public void Clear()
		{
			_size = 0;
		}

		public void Push( string name)
		{
			// Grows before writing, and all three parallel arrays are doubled together so they
			// keep the same length.
			if ( _size == _capacity ) {
				_capacity *= 2;
				string[] names = new string[_capacity];
				Array.Copy( _names, 0, names, 0, _size);
				_names  = names;
				int[] values = new int[_capacity];
				Array.Copy( _values, 0, values, 0, _size);
				_values  = values;
				int[] counters = new int[_capacity];
				Array.Copy( _counters, 0, counters, 0, _size);
				_counters  = counters;
			}
			// The counter at this depth rises once for every push since the depth was last reset,
			// so siblings are numbered 1, 2, 3 in order.
			_counters [_size]++;
			_names [_size] = name;
			_values [_size] = 0;
			_size ++;
		}

		public void Pop()
		{
			// Resets the counter of the depth just below the popped level, so the children of the
			// next entry at this depth start again at 1. The guard skips the write when the stack
			// is full, where that index would be past the array. Trace: push "a", push "", pop,
			// push "" gives depth 1 the counter 2; popping "a" then zeroes depth 1.
			if ( _size < _capacity ) {
				_counters [_size] = 0;
			}
			_size --;
		}

		public void SetMarker( int value)
		{
			_marker = value;
		}

		public int GetMarker()
		{
			return _marker;
		}

		public string Top()
		{
			// Top, SetTopValue, TopValue and IncrementTop all need a non-empty stack.
			return _names [_size - 1];
		}

		public string NameAt( int index)
		{
			return _names [index];
		}

		public void SetTopValue( int value)
		{
			_values [_size - 1] = value;
		}

		public int TopValue()
		{
			return _values [_size - 1];
		}

		public int ValueAt( int index)
		{
			return _values [index];
		}

		public void IncrementTop()
		{
			_values [_size - 1]++;
		}

		public int Size()
		{
			return _size;
		}

		/// Returns a string representation of everything on the stack.
		public string FormatPath()
		{
			// Named levels print as their name and unnamed levels print as their counter in
			// brackets. For example, names "a", "" (counter 2) and "b" give "/a/[2]/b". An empty
			// stack gives "".
			string path = "";
			for (int i = 0; i < _size; i++) {
				if ( _names [i].Length > 0) {
					path = path + "/" + _names [i];
				}
				else {
					path = path + "/[" + _counters [i].ToString() + "]";
				}
			}
			return path;
		}
		#endregion // Package-Protected Methods


	}

	#endregion // PathStack

	#region CharBuffer

	/// <summary>
	/// Growable character buffer. Append writes before it checks the capacity, so the buffer must
	/// be created with at least one slot.
	/// </summary>
	class CharBuffer {
		#region Private Fields

		private char[] _chars;
		private int _length;
		private int _capacity;
#endregion // Private Fields

		#region Constructors

		public CharBuffer() : this( 16)
		{
		}

		public CharBuffer( int capacity)
		{
			_chars = new char [capacity];
			_capacity = capacity;
		}
		#endregion // Constructors



		#region Private Methods

		private void Grow()
		{
			// Doubling a capacity above int.MaxValue / 2 wraps it to a negative number. It is then
			// clamped to int.MaxValue: for example, 1,500,000,000 doubled wraps negative and
			// becomes 2,147,483,647.
			_capacity *= 2;
			if ( _capacity < 0) {
				_capacity = int.MaxValue;
			}
			char[] grown = new char [_capacity];
			Array.Copy( _chars, 0, grown, 0, _length);
			_chars  = grown;
		}
		#endregion // Private Methods



		#region Package-Protected Methods

		public void Append( char value)
		{
			_chars [_length ++] = value;
			if ( _length == _capacity) {
				Grow();
			}
		}

		public int Length {
			get 
			{
				return _length;
			}
		}

		public void Clear()
		{
			// Only the length is reset; the allocated array is kept for reuse.
			_length = 0;
		}

		public override string ToString()
		{
			return new string ( _chars, 0, _length);
		}

		#endregion // Package-Protected Methods



		#region Private Methods

		/// <summary>
		/// Start is inclusive and end is exclusive. Both are clamped to the filled range, and an
		/// empty or inverted range gives "". With length 5, Substring(-2, 10) returns all five
		/// characters and Substring(3, 3) returns "".
		/// </summary>
		public string Substring( int start, int end)
		{
			if ( start < 0) {
				start = 0;
			}
			if ( end > _length) {
				end = _length;
			}
			if ( end <= start) {
				return "";
			}
			return new string ( _chars, start, end - start);
		}

		#endregion // Private Methods


	}
	#endregion // CharBuffer

	#region PathTokenizer

	/// <summary>
	/// Holds the tokens of the last path given to SetPath and a cursor over them. Before SetPath
	/// the list is null, so NextToken returns null and HasMore returns false.
	/// </summary>
	internal class PathTokenizer {
		#region Private Fields

		private List<string> _tokens;
private int _position;

		#endregion // Private Fields





		#region Package-Protected Methods

		public void Reset()
		{
			// Needs SetPath to have been called first, since the token list starts out null.
			_tokens.Clear();
			_position = 0;
		}

		public void SetPath( string path)
		{
			// Parsing again replaces the whole token list and rewinds the cursor.
			_tokens = Parse( path);
			_position = 0;
		}

		/// Returns the next element in the path, or <c>null</c> if there are
		/// no elements remaining.
		public string NextToken()
		{
			if ( _tokens == null || !HasMore()) {
				return null;
			}
			return _tokens [_position ++];
		}

		/// Returns whether or not elements remain in the path.
		public bool HasMore()
		{
			return ( _tokens != null && _position < _tokens.Count);
		}

		/// Returns whether or not the path is uri, implying that it needs expansion.
		public static bool IsSpecifier( string path)
		{
			if ( StringUtil.IsNullOrEmpty( path)) {
				return false;
			}
			// If it begins with a $, it is implied that it is uri
			if ( path [0] == '$') {
				return true;
			}
			// If it *begins* with a '/', it is not uri
			if ( path [0] == '/') {
				return false;
			}
			// At least check for [''] in the path
			if ( path.IndexOf ( "['", StringComparison.Ordinal) >= 0 && path.IndexOf ( "']", StringComparison.Ordinal) > 0) {
				return true;
			}
			// If there is a '.' in the path, and is something other than the first or last character,
			// and either side of the '.' are not another '.' or '/', then it is implied that this
			// is uri
			int dot = path.IndexOf ( '.');
			// The dot must not be first, must have a character after it, and that character must
			// not be another dot or a slash.
			if ( dot > 0 && path.Length  > dot + 1 && path [dot + 1] != '.' && path [dot + 1] != '/') {
				return true;
			}
			// Seems not to be uri
			return false;
		}

		#endregion // Package-Protected Methods



		#region Private Methods

		/// Parses a string into segments
		private static List<string> Parse( string path)
		{
			List<string> tokens = new List<string>();
			int start = 0;
			int length = path.Length ;
			if ( length <= 0) {
				return tokens;
			}
			// Go character by character
			char current;
			// Starts as a character that no case matches, so the first character is never seen as
			// following a dot or a quote.
			char previous = '0';
			for (int i = 0; i < length; i++) {
				current = path [i];
				switch ( current) {
				case '.':
				// A second dot in a row yields a ".." token. A lone dot adds nothing when the
				// segment before it is empty, as with a leading dot.
				if ( previous == '.') {
					tokens.Add ( "..");
				}
				else if ( i - start > 0) {
					tokens.Add ( StringUtil.Substring( path, start, i));
				}
				start = i + 1;
				break;
				case '[':
				if ( i - start > 0) {
					tokens.Add ( StringUtil.Substring( path, start, i));
				}
				// Start is set on the '[' itself, so a plain index token keeps its brackets.
				start = i;
				break;
				case ']':
				// Name abstraction
				if ( previous == '\'') {
					tokens.Add ( StringUtil.Substring( path, start + 2, i - 1));
				}
				else {
					tokens.Add ( StringUtil.Substring( path, start, i + 1));
				}
				start = i + 1;
				break;
				case '\'':
				// Jumps to the closing quote so that dots and brackets inside quotes do not split
				// the path. The loop's increment then moves past the quote, and the quote left in
				// previous is what the ']' case checks. Without a closing quote, i is unchanged
				// and the text after it is scanned normally.
				for (int j = i + 1; j < length; j++) {
					if ( path [j] == '\'') {
						i = j;
						break;
					}
				}
				break;
				}
				previous = current;
			}
			// Leftovers
			if ( start < length) {
				tokens.Add ( StringUtil.Substring( path, start));
			}
			return tokens;
		}

		#endregion // Private Methods


	}

	#endregion // PathTokenizer

	#region CredentialEntry

	/// <summary>
	/// One record of the binary credential cache read by CredentialCache2.
	/// </summary>
	class CredentialEntry {
		#region Package-Protected Fields

		public int EntrySize;
		public int ComponentCount;
		public int NameType;
		public int AuthTime;
		public int TicketFlags;
		public int AuthFlags;
		public int EncryptionType;
public TextBuffer Realm = new TextBuffer ();
public StringList Components = new StringList ();
public BinaryBuffer Ticket = new BinaryBuffer ();

		#endregion // Package-Protected Fields





		#region Constructors

		public CredentialEntry()
		{
			EntrySize = 0;
			ComponentCount = 0;
			NameType = 0;
			AuthTime = 0;
			TicketFlags = 0;
			AuthFlags = 0;
			EncryptionType = 0;
		}
		#endregion // Constructors





		#region Package-Protected Methods

		/// Initializes this entry with the content of the specified
		/// buffer, at its current position.
		public void Read( int version, ByteBuffer2 buffer)
		{
			// The size is read before the start position is taken, so EntrySize counts the bytes
			// after the size field.
			EntrySize = buffer.ReadInt32 ();
			int start = buffer.Position();
			ComponentCount = buffer.ReadUInt16 ();
			// The realm and each component are prefixed by a 16-bit length.
			Realm.SetBytes ( buffer.ReadBytes( buffer.ReadUInt16())) ;
			for (int i = 0; i < ComponentCount; i++) {
				Components.Add( StringUtil.BytesToString( buffer.ReadBytes( buffer.ReadUInt16())));
			}
			// NameType is present only when the version is not 1; Load passes the header-length
			// byte from the file as the version.
			if ( version != 1) {
				NameType = buffer.ReadInt32 ();
			}
			AuthTime = buffer.ReadInt32 ();
			// The ticket flags take a single byte.
			TicketFlags = buffer.ReadByte ();
			EncryptionType = buffer.ReadUInt16 ();
			int ticketLength = buffer.ReadUInt16 ();
			Ticket.Set ( buffer.ReadBytes( ticketLength), ticketLength) ;
			// The AuthFlags field is optional and is read only if the entry has at least 4 bytes
			// left. For example, with EntrySize 40 and 36 bytes consumed, 4 remain and AuthFlags
			// is read.
			if ( EntrySize - (buffer.Position () - start) >= 4 ) {
				AuthFlags = buffer.ReadInt32 ();
			}
		}

		#endregion // Package-Protected Methods


	}

	#endregion // CredentialEntry

	#region CredentialCache2

	/// <summary>
	/// Loads credential entries from the file named by FileName. Find then picks one entry and
	/// fills TicketData, ServerRealm and ServerPath from it.
	/// </summary>
	class CredentialCache2 {
		#region Package-Protected Fields

		public int FileVersion;
		public int HeaderLength;
public ObjectList Entries = new ObjectList ();

		#endregion // Package-Protected Fields







		#region Fields

		public TextBuffer FileName = new TextBuffer();
public TextBuffer TicketData = new TextBuffer();
public TextBuffer ServerRealm = new TextBuffer();
public TextBuffer ServerPath = new TextBuffer();

		#endregion Fields






		#region Package-Protected Methods

		public void Load()
		{
			// The first two bytes are the file version and the header length. After that, entries
			// are read back to back until the buffer is used up.
			ByteBuffer2 buffer = new ByteBuffer2 ( CertificateHelper.ReadFileBytes( FileName.GetString()));
			FileVersion =  buffer.ReadByte();
			HeaderLength = buffer.ReadByte();
			while ( buffer.Remaining() > 0) {
				CredentialEntry entry = new CredentialEntry ();
				entry.Read( HeaderLength, buffer);
				// Entries are appended without clearing, so call Reset before loading another
				// file.
				Entries.Add ( entry);
			}
		}

		/// Returns whether or not a matching entry was selected from the
		/// loaded entries.
		public bool Find( int encryptionType, string name, int count)
		{
			if (FileName.Length() > 0) {
				ObjectList matches = new ObjectList ();
				for (int i = 0; i < Entries.Count; i++) {
					CredentialEntry entry = ( CredentialEntry )Entries [i];
					if ( encryptionType == entry.EncryptionType) {
						// Indices into Entries are stored, not the entries themselves, so later
						// lookups cast back to int.
						matches.Add ( i);
					}
				}
				// If we have more than one result, and name is empty, return
				// an arbitrary selection.  If we have more than one result
				// and name is not empty, eliminate results for which the
				// name does not match.
				if ( matches.Count  > 1 && !StringUtil.IsNullOrEmpty(name)) {
					// Walks backward so that RemoveAt does not shift indices still to be visited.
					// The Count > 1 condition stops at one survivor, so this filter never empties
					// the list. Trace: with three matches and no realm equal to the name, indices
					// 2 and 1 are removed and the remaining one is kept.
					for (int i = matches.Count  - 1; i >= 0 && matches.Count  > 1; i--) {
						if (!((CredentialEntry) Entries.GetAt((int) matches [i])).Realm.EqualsString( name)) {
							matches.RemoveAt( i);
						}
					}
				}
				// Select matching member count
				if ( matches.Count  > 1 && count > 0) {
					for (int i = matches.Count  - 1; i >= 0 && matches.Count  > 1; i--) {
						CredentialEntry entry = ( CredentialEntry )Entries.GetAt( (int) matches [i]);
						// AuthFlags is preferred when positive; otherwise TicketFlags is compared
						// with the requested count.
						int value = entry.AuthFlags > 0 ? entry.AuthFlags  : entry.TicketFlags ;
						if (value <= 0 || value != count) {
							matches.RemoveAt( i);
						}
					}
				}
				if ( matches.Count  > 0) {
					CredentialEntry selected = ( CredentialEntry )Entries.GetAt( (int) matches [0]);
					TicketData.Set ( selected.Ticket.GetBytes(), selected.Ticket.Length());
					ServerRealm.CopyFrom ( selected.Realm);
					ServerPath.Clear();
					for (int i = 0; i < selected.ComponentCount; i++) {
						if ( i != 0) {
							ServerPath.Append( "/");
						}
						// Components are joined with "/": for example, "HTTP" and "host" become
						// "HTTP/host".
						ServerPath.Append( selected.Components.GetAt(i));
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears both the loaded entries and the results of the last Find, as well as FileName.
		/// </summary>
		public void Reset()
		{
			FileVersion = 0;
			HeaderLength = 0;
			Entries.Clear();
			FileName.Clear();
			TicketData.Clear();
			ServerRealm.Clear();
			ServerPath.Clear();
		}

		#endregion // Package-Protected Methods


	}

	#endregion // CredentialCache2

	#region EntryList

	class EntryList {
		#region Package-Protected Fields

public ObjectList Entries = new ObjectList ();

		#endregion // Package-Protected Fields
	}

	#endregion // EntryList

	#region KeyMaterial

	class KeyMaterial {
		#region Public Fields

		public int Type;
		public byte[] Key;
public byte[] Salt;

		#endregion // Public Fields
	}
	#endregion // KeyMaterial

	#region TicketRecord

	/// <summary>
	/// Ticket data and times for one credential.
	/// </summary>
	class TicketRecord : CancellableBase {
		#region Fields

		public long AuthTime;
		public long StartTime;
		public long EndTime;
		public long RenewTill;
		public bool IsRenewable;
		public int Flags;
		#endregion Fields  



		#region Public Methods

		public override object Clone()
		{ 
			// MemberwiseClone is shallow, so the clone shares Client, Server, SessionKey, both
			// lists and both byte arrays with the original.
			return MemberwiseClone();
		}

		#endregion // Public Methods


		#region Fields

		public PrincipalName Client = new PrincipalName();
public PrincipalName Server = new PrincipalName();
public KeyValue2 SessionKey = new KeyValue2();
public ObjectList Addresses = new ObjectList();
public ObjectList AuthData = new ObjectList();
public byte[] Ticket = EnvironmentInfo.EmptyBytes;
public byte[] SecondTicket = EnvironmentInfo.EmptyBytes;

		#endregion Fields
	}
	#endregion // TicketRecord

	#region PrincipalName

	class PrincipalName {
		#region Public Fields

		public int NameType = -1;
public string Realm = "";
public string[] Components = new string[0];
		#endregion // Public Fields
	}
	#endregion // PrincipalName

	#region CredentialSet

	class CredentialSet {
		#region Package-Protected Fields

		public PrincipalName Principal = new PrincipalName();
public List<TicketRecord> Tickets = new List<TicketRecord>();
		#endregion // Package-Protected Fields
	}
	#endregion // CredentialSet

	#region RealmConfig

	class RealmConfig {
		#region Public Fields

		public string Name = "";
public string DefaultDomain = "";
public string AdminServer = "";
public List<string> KdcServers = new List<string>();
		#endregion // Public Fields
	}
	#endregion // RealmConfig

	#region CapathEntry

	class CapathEntry {
		#region Public Fields

		public string ClientRealm = "";
public List<string> TargetRealms = new List<string>();
public List<string> IntermediateRealms = new List<string>();
		#endregion // Public Fields
	}
	#endregion // CapathEntry

	#region Krb5Config

	/// <summary>
	/// Parses a Kerberos configuration file into the default realm, a KDC lookup flag, realm
	/// definitions, domain-to-realm pairs and capath entries.
	/// </summary>
	class Krb5Config {
		#region Public Methods

		public bool DnsLookupKdc;
		public void Load( string path)
		{
			// Reset runs first, so a failed or empty load leaves no data from a previous file.
			Reset();
			FilePath = path;
			if ( StringUtil.IsNullOrEmpty(path)) {
				return;
			}
			// Read the file into a list of strings, where each string is a line.
			// Ignore the comment lines
			List<string> lines = ReadLines(path);
			// ----------------------------------
			List<string> defaults = GetSection( lines, "libdefaults");
			for (int i = 0; i < defaults.Count ; i++) {
				string[] pair = SplitKeyValue( defaults [i]);
				// Keys are compared without regard to case, and a later duplicate overwrites an
				// earlier value.
				if ( StringUtil.EqualsIgnoreCase(pair [0], "default_realm")) {
					DefaultRealm = pair [1];
				}
				else if ( StringUtil.EqualsIgnoreCase(pair [0], "dns_lookup_kdc")) {
					// Only the exact lowercase text "true" sets the flag; "TRUE" or "yes" leave it
					// false.
					DnsLookupKdc = pair [1].Equals("true");
				}
			}
			// ----------------------------------
			List<string> realmLines = GetSection( lines, "realms");
			RealmConfig realm = null;
			// Counts brace blocks opened inside a realm (a key whose value is "{"), so that their
			// closing "}" does not end the realm itself.
			int nested = 0;
			for (int i = 0; i < realmLines.Count ; i++) {
				string line = realmLines [i];
				// Only a line that is exactly "}" closes a block. Any other line goes to
				// SplitKeyValue, which throws if it has no '='.
				if ( line.Equals("}")) {
					if (nested > 0) {
						nested--;
					}
					else {
						realm = null;
					}
				}
				else {
					string[] pair = SplitKeyValue( line);
					if ( StringUtil.EqualsIgnoreCase(pair[1], "{") && realm != null) {
						nested++;
					}
					else if ( StringUtil.EqualsIgnoreCase(pair[1], "{")) {
						realm = new RealmConfig ();
						realm.Name = pair[0];
						Realms.Add ( realm);
					}
					else if ( StringUtil.EqualsIgnoreCase(pair[0], "default_domain")) {
						realm.DefaultDomain = pair[1];
					}
					else if ( StringUtil.EqualsIgnoreCase(pair[0], "kdc")) {
						realm.KdcServers.Add ( pair[1]);
					}
					else if ( StringUtil.EqualsIgnoreCase(pair[0], "admin_server")) {
						realm.AdminServer = pair[1];
					}
				}
			}
			// ----------------------------------
			List<string> domainLines = GetSection( lines, "domain_realm");
			for (int i = 0; i < domainLines.Count ; i++) {
				string[] pair = SplitKeyValue( domainLines [i]);
				// Stored flattened: even indices hold domains and the following odd index holds
				// the realm. For example, ".corp = CORP.REALM" adds ".corp" and then "CORP.REALM".
				DomainRealmMap.Add ( pair[0]);
				DomainRealmMap.Add ( pair[1]);
			}
			// ----------------------------------
			List<string> capathLines = GetSection( lines, "capaths");
			// Capath blocks have one level: each "{" opens a client realm and each line inside
			// adds a target and intermediate realm pair to two parallel lists.
			CapathEntry capath = null;
			for (int i = 0; i < capathLines.Count ; i++) {
				string line = capathLines [i];
				if ( line.Equals("}")) {
					capath = null;
				}
				else {
					string[] pair = SplitKeyValue( line);
					if ( StringUtil.EqualsIgnoreCase(pair[1], "{")) {
						capath = new CapathEntry ();
						capath.ClientRealm = pair[0];
						CapathEntries.Add ( capath);
					}
					else {
						capath.TargetRealms.Add ( pair[0]);
						capath.IntermediateRealms.Add ( pair[1]);
					}
				}
			}
		}

		/// <summary>
		/// The realm name is matched without regard to case. The stored list itself is returned, so
		/// changes made by the caller change the configuration; an unknown realm gets a new empty
		/// list.
		/// </summary>
		public List<string> GetKdcs( string realm)
		{
			for (int i = 0; i < Realms.Count ; i++) {
				if ( StringUtil.EqualsIgnoreCase(realm, Realms [i].Name)) {
					return Realms [i].KdcServers ;
				}
			}
			return new List<string>();
		}

		public string GetAdminServer( string realm)
		{
			for (int i = 0; i < Realms.Count ; i++) {
				if ( StringUtil.EqualsIgnoreCase(realm, Realms [i].Name)) {
					return Realms [i].AdminServer ;
				}
			}
			// An empty string means the realm was not found.
			return "";
		}

		public void Reset()
		{
			FilePath = "";
			DefaultRealm = "";
			Realms.Clear();
			DomainRealmMap.Clear();
			CapathEntries.Clear();
		}

		#endregion // Public Methods


		#region Public Fields

		public string FilePath = "";
public string DefaultRealm = "";
public List<RealmConfig> Realms = new List<RealmConfig>();
public List<string> DomainRealmMap = new List<string>();
public List<CapathEntry> CapathEntries = new List<CapathEntry>();
		#endregion



		#region Private Methods

		/// Reads the file, one line at a time, into a list of strings.
		/// Ignores empty lines and comment lines (which are lines the start with ";" or "#").
		/// The strings are trimmed.
		private List<string> ReadLines( string path)
		{
			byte[] data = null;
			try {
				data = CertificateHelper.ReadFileBytes( path); // Read the bytes
			}
			catch ( Exception ex) {
				// Any read failure is rethrown as a MailException that wraps the original
				// exception.
				throw new MailException( ex);
			}
			// Converts CRLF and lone CR to LF so that every line-ending style splits the same way.
			string text = StringUtil.GetString( data).Replace( "\r\n", "\n").Replace( "\r", "\n");
			string[] rawLines = StringUtil.Split( text, "\n", true, false);
			List<string> lines = new List<string>();
			// Go through the file contents, line by line
			for (int i = 0; i < rawLines.Length ; i++) {
				string line = rawLines [i].Trim();
				// Ignore if empty line or comment line
				if ( line.StartsWith(";", StringComparison.Ordinal) || line.StartsWith("#", StringComparison.Ordinal) || line.Length == 0) {
					continue;
				}
				lines.Add ( line);
			}
			return lines;
		}

		/// Returns a new list with the input list's members which fall within the given section.
		/// E.g. if section=="libdefaults", then return only those elements found from '[libdefaults]' to the next '['.
		private List<string> GetSection( List<string> lines, string section)
		{
			List<string> result = new List<string>();
			bool inSection = false;
			for (int i = 0; i < lines.Count ; i++) {
				string line = lines [i];
				if ( line.StartsWith("[", StringComparison.Ordinal)) {
					if ( inSection) {
						break;
					}
					inSection = line.Equals("[" +  section + "]");
					if ( inSection) {
						continue;
					}
				}
				if ( inSection) {
					result.Add ( line);
				}
			}
			return result;
		}

		/// Returns an array of 2 strings: [0]=the Key, and [1]=the Value
		private string[] SplitKeyValue( string line)
		{
			char[] trimChars = {' ', '\t'};
			int separator = line.IndexOf ( "=", StringComparison.Ordinal);
			if ( separator < 0) {
				// A line with no '=' is rejected with error code 202.
				throw new MailException( 202, "Invalid Krb5 config file: " + line);
			}
			string[] pair = new string[2];
			pair[0] = StringUtil.Trim( StringUtil.Substring( line, 0, separator), trimChars);
			pair[1] = StringUtil.Trim( StringUtil.Substring( line, separator + 1), trimChars);
			// Look to see if the "value" has a comment at the end (which we won't want)
			for (int i = 0; i < pair[1].Length ; i++) {
				if ( pair[1][i] == '#' || pair[1][i] == ';') {
					pair[1] = StringUtil.Trim ( StringUtil.Substring( pair[1], 0, i), trimChars);
					break;
				}
			}
			return pair;
		}

		#endregion Private Methods
	}
	#endregion // Krb5Config

	#region StringSequence

	class StringSequence {
		#region Fields

		public int Count;
		public string[] Strings = new string[0];
		#endregion Fields
	}
	#endregion // StringSequence

	#region CountedBytes

	class CountedBytes {
		#region Fields

		public int Length;
		public byte[] Data;
		#endregion Fields
	}
	#endregion // CountedBytes

	#region EncryptedKdcPart

	class EncryptedKdcPart {
		#region Public Fields

		public string ClientRealm = "";
public byte[] Ciphertext;
public byte[] Plaintext;
public byte[] Mac;
public StringSequence ClientNames = new StringSequence();
public byte[] Nonce = new byte[0];
public int KeyVersion = -1;
public byte[] Checksum = new byte[0];
public string ServerRealm = "";
public StringSequence ServerNames = new StringSequence();
public string AuthzData = "";
public string Addresses = "";
public string Label = "";
public string Message = "";
		#endregion // Public Fields
	}

	#endregion // EncryptedKdcPart

	#region KdcRequest

	class KdcRequest {
		#region Public Fields

		public long ValidFrom;
		public int Nonce;
		public long ValidUntil;
		public string Realm = "";
		public StringSequence Names = new StringSequence();
		public byte[] Key = LicenseChecker.Empty;
		public string Comment = "";
		public byte[] Ticket = LicenseChecker.Empty;
		public byte[] Authenticator = LicenseChecker.Empty;
		#endregion // Public Fields
	}
	#endregion // KdcRequest

	#region PaDataSet

	/// <summary>
	/// Pre-authentication data held as two parallel lists: Types[i] describes Values[i], so both
	/// must be added to together.
	/// </summary>
	class PaDataSet { 
		#region Constants

		public const int PaTypeOne = 1;
		public const int PaTypeFour = 4;
		public const int PaTypeFive = 5;
		public const int PaTypeEight = 8;
		public const int PaTypeOneTwentyNine = 129;
		#endregion // Constants



		#region Package-Protected Fields

		public List<int> Types = new List<int>();
public List<byte[]> Values = new List<byte[]>();

		#endregion // Package-Protected Fields




		#region Package-Protected Methods

		/// <summary>
		/// Returns the value of the first entry with the given type, or null if there is none.
		/// </summary>
		public byte[] FindValue( int type)
		{
			for (int i = 0; i < Types.Count ; i++) {
				if ( Types [i] == type) {
					return Values [i];
				}
			}
			return null;
		}

		#endregion // Package-Protected Methods


	}
	#endregion // PaDataSet

	#region KeyBlock

	class KeyBlock {
		#region Package-Protected Fields

		public int KeyType = -1;
		public int KeyVersion = -1;
		public TextBuffer KeyBytes = new TextBuffer();
public byte[] Data = LicenseChecker.Empty;

		#endregion // Package-Protected Fields





		#region Constructors

		public KeyBlock()
		{
		}

		/// <summary>
		/// The key bytes are stored in the KeyBytes text buffer; Data is left empty.
		/// </summary>
		public KeyBlock( int keyType, byte[] keyBytes)
		{
			KeyType = keyType;
			KeyBytes.SetBytes( keyBytes);
		}
		#endregion // Constructors


	}
	#endregion // KeyBlock

	#region KeyValue2

	class KeyValue2 {
		#region Public Fields

		public int KeyType = -1;
public byte[] KeyBytes = LicenseChecker.Empty;

		#endregion // Public Fields





		#region Constructors

		public KeyValue2()
		{
		}

		/// <summary>
		/// Keeps a reference to the caller's array, so later changes to that array show up in this
		/// key.
		/// </summary>
		public KeyValue2( int keyType, byte[] keyBytes)
		{
			KeyType = keyType;
			KeyBytes = keyBytes;
		}
		#endregion // Constructors


	}

	#endregion // KeyValue2

	#region KeyHolder

	class KeyHolder {
		#region Fields

		public KeyValue2 Key;
		#endregion Fields
	}
	#endregion // KeyHolder

	#region HostAddress

	class HostAddress {
		#region Package-Protected Fields

		public int AddressType;
public byte[] AddressBytes = LicenseChecker.Empty;

		#endregion // Package-Protected Fields
	}


	#endregion // HostAddress

	#region AddressList

	class AddressList {
		#region Public Fields

		public List<HostAddress> Addresses = new List<HostAddress>();

		#endregion // Public Fields
	}
	#endregion // AddressList

	#region BoolFlag

	class BoolFlag {
		#region Public Fields

		public bool Value;
		#endregion // Public Fields






		#region Constructors

		public BoolFlag( bool value)
		{
			Value = value;
		}
		#endregion // Constructors


	}
	#endregion // BoolFlag

	#region CipherParams

	class CipherParams {
		#region Fields

		public byte[] Salt;
public byte[] Iv;
public byte[] Data;
		#endregion Fields
	}
	#endregion // CipherParams

	#region Header2

	class Header2 {
		#region Public Fields

		public string Tag = "";
public int MajorVersion;
public int MinorVersion;
public byte[] Payload;

		#endregion // Public Fields
	}
	#endregion // Header2

	#region Message

	class Message {
		#region Public Fields

		public byte[] Raw;
public Header2 Header = new Header2();
public PaddingScheme Tail = new PaddingScheme();
public List<EncryptionParameters> Records = new List<EncryptionParameters>();

		#endregion // Public Fields
	}
	#endregion // Message

	#region CipherBlockSet

	class CipherBlockSet {
		#region Public Fields

		public DigestState2 Cipher = new DigestState2();
public List<CipherParams> Blocks = new List<CipherParams>();

		#endregion // Public Fields
	}
	#endregion // CipherBlockSet

	#region Chunk

	class Chunk {
		#region Public Fields

		public string Name = "";
public byte[] Buffer;
public int Offset;

		#endregion // Public Fields
	}
	#endregion // Chunk

	#region Transform

	class Transform {
		#region Public Fields

		public byte[] Input;
public Chunk Output;
public DigestState2 Hasher = new DigestState2();

		#endregion // Public Fields
	}
	#endregion // Transform

	#region TransformHolder

	class TransformHolder {
		#region Public Fields

		public Transform Transform;
		#endregion // Public Fields
	}
	#endregion // TransformHolder

	#region KeyRecord

	class KeyRecord {
		#region Public Fields

		public byte[] Key;
public int Count = 1;

		#endregion // Public Fields
	}
	#endregion // KeyRecord

	#region ProtocolState

	class ProtocolState {
		#region Public Fields

		public int Version;
public ErrorList Cache = new ErrorList ();
public CredentialInfo Info = new CredentialInfo();
		#endregion // Public Fields
	}
	#endregion // ProtocolState

	#region PayloadHolder

	class PayloadHolder {
		#region Public Fields

		public KeyRecord Record;
public CountedBytes Data = new CountedBytes();
public KeyBlock Key = new KeyBlock();
		#endregion // Public Fields
	}
	#endregion // PayloadHolder

	#region Wrapper

	class Wrapper {
		#region Public Fields

		public PayloadHolder Payload = new PayloadHolder();
		#endregion // Public Fields
	}
	#endregion // Wrapper

	#region Endpoint

	class Endpoint {
		#region Public Fields

		public int Id;
public string Realm = "";
public string Host = "";
public StringSequence Names;
public CountedBytes Value;
		#endregion // Public Fields
	}
	#endregion // Endpoint

	#region Authenticator

	class Authenticator {
		#region Public Fields

		public int Level;
public KeyValue2 Key;
public Endpoint Principal;
public ErrorList Entries = new ErrorList();
		#endregion // Public Fields
	}
	#endregion // Authenticator

	#region Credentials2

	class Credentials2 {
		#region Public Fields

		public KeyBlock Ticket = new KeyBlock ();
public Authenticator Auth = new Authenticator();
		#endregion // Public Fields
	}
	#endregion // Credentials2

	#region CredentialsHolder

	class CredentialsHolder {
		#region Public Fields

		public Credentials2 Credentials;

		#endregion // Public Fields
	}
	#endregion // CredentialsHolder

	#region Annotation

	 class Annotation {
		#region Public Fields

		public string Text = "";
public string Label = "";

		#endregion // Public Fields
	}
	#endregion // Annotation

	#region ProtocolError
	 /// <summary>
	 /// Error record made of a numeric code, an optional payload, and optional references to
	 /// related context objects that start out null.
	 /// </summary>
	 class ProtocolError { 
		 #region Package-Protected Fields

		public int Code;
public byte[] Payload;

		public AddressList Addresses ;
public EntryList Cache ;
public BoolFlag Flag ;
public KeyBlock Key ;
public CipherBlockSet Cipher ;
public TransformHolder Transform ;
public KeyBlock SecondKey ;
public Wrapper Wrapper ;
public CredentialsHolder Credentials ;
public ErrorContext Config ;
public Annotation Note ;
public NetworkOptions Options ;
		#endregion // Package-Protected Fields

		 #region Constructors

		public ProtocolError()
		{ 
		}

		public ProtocolError( int code, byte[] payload)
		{
			this.Code = code;
			this.Payload = payload;
		}
		#endregion // Constructors

		#region Public Methods

		public override string ToString()
		{
			// The message comes from the error code, and "[Empty]" is appended when the payload is
			// null or has no bytes.
			string text = ErrorText.GetText ( this.Code);
			if ( this.Payload == null || this.Payload.Length == 0) {
				text += "[Empty]";
			}
			return text;
		}
		#endregion // Public Methods



		}

	#endregion // ProtocolError

	#region ErrorList

	class ErrorList {
		#region Public Methods

		/// <summary>
		/// Creates an empty error, appends it and returns it, so the caller can fill in its fields
		/// after it is already in the list.
		/// </summary>
		public ProtocolError AddNew()
		{
			ProtocolError error = new ProtocolError();
			_items.Add ( error);
			return error;
		}

		public void Add( ProtocolError error)
		{
			this._items.Add ( error);
		}

		#endregion // Public Methods



		#region Private Fields

		private List<ProtocolError> _items = new List<ProtocolError>();

		#endregion Private Fields



		#region Internal Methods
		internal int Count()
		{
			return _items.Count;
		}

		internal ProtocolError GetAt(int index)
		{
			return _items [index];
		}

		public bool Contains( int code)
		{
			return Find( code) != null;
		}

		/// <summary>
		/// A linear search that returns the first error with the code, or null. Duplicate codes are
		/// allowed, but only the earliest one is ever found.
		/// </summary>
		public ProtocolError Find( int code)
		{
			for (int i = 0; i < _items.Count ; i++) {
				if ( _items [i].Code == code) {
					return _items [i];
				}
			}
			return null;
		}
		#endregion Internal Methods
	}
	#endregion // ErrorList

	#region CredentialInfo

	class CredentialInfo {
		#region Public Fields

		public int Flags;
public StringSequence Realms;
public StringSequence Hosts;
public int Version;
public object Value;
public byte[] Nonce;
public string Host = "";
public string Domain = "";
public string Realm = "";
public string Path = "";
public List<int> Numbers = new List<int>();
public List<byte[]> Blobs = new List<byte[]>();

		#endregion // Public Fields
	}
	#endregion // CredentialInfo

	#region RequestState

	class RequestState {
		#region Public Fields

		public int Offset;
public CredentialInfo Info;
public int Retries = 5;
public ErrorList Errors = new ErrorList();

		#endregion // Public Fields
	}
	#endregion // RequestState

	#region ErrorContext

	class ErrorContext {
		#region Package-Protected Fields

		public int Flags;
public int Offset;
public int Length;
public StringSequence ClientNames;
public StringSequence ServerNames;
public byte[] Buffer;

		#endregion // Package-Protected Fields







		#region Fields
		public int Retries = 5;
public int TimeoutSeconds = 30;
public string Realm = "";
public string Host = "";
public string Path = "";
public string Label = "";
public string Note = "";
public ErrorList Errors = new ErrorList ();

		#endregion Fields




		#region Package-Protected Methods

		/// <summary>
		/// Delegates to the error list; GetError likewise returns the first error with that code.
		/// </summary>
		public bool HasError( int code)
		{
			return (Errors.Contains ( code));
		}

		public ProtocolError GetError( int code)
		{
			return (Errors.Find ( code));
		}

		#endregion // Package-Protected Methods


	}
	#endregion // ErrorContext

	#region ErrorResult

	class ErrorResult {
		#region Package-Protected Fields

		public int Flags;
public StringSequence Names;
public byte[] Buffer;
public KeyBlock Key;
public DataPart Part;

		#endregion // Package-Protected Fields







		#region Fields
		public int Retries = 5;
public ErrorList Errors = new ErrorList ();
public string Realm = "";

		#endregion Fields




		#region Package-Protected Methods

		public bool HasError( int code)
		{
			return (Errors.Contains ( code));
		}

		public ProtocolError GetError( int code)
		{
			return (Errors.Find ( code));
		}

		#endregion // Package-Protected Methods


	}
	#endregion // ErrorResult

	#region DataPart

	class DataPart {
		#region Package-Protected Fields

		public KeyValue2 Key;
public byte[] Data;
public int Count;
public byte[] Iv;
public StringSequence Names;
public byte[] Checksum;

		#endregion // Package-Protected Fields







		#region Fields
		public string Realm = "";
public string Host = "";
public string Path = "";
public string Label = "";
public string Message = "";
public string Detail = "";

		#endregion Fields
	}
	#endregion // DataPart

	#region NetworkOptions

	class NetworkOptions {
		#region Package-Protected Fields

		public int Code;
public byte[] Data;
public KeyBlock Key;

		#endregion // Package-Protected Fields







		#region Fields

		public int Retries = 5;
public int Timeout = 14;

		#endregion Fields
	}

	#endregion // NetworkOptions

	#region Segment
	/// <summary>
	/// A start and end range over a text buffer. Both default to -1 when not set through the
	/// constructor.
	/// </summary>
	class Segment {
		#region Package-Protected Fields

		public TextBuffer Buffer ;
public CryptoProvider Parent;
public int Start = -1;
public int End = -1;
public TextBuffer Cache = new TextBuffer ();

		#endregion // Package-Protected Fields



		#region Constructors

		public Segment( int start, int end, TextBuffer buffer)
		{
			Start = start;
			End = end;
			Buffer = buffer;
		}
		#endregion // Constructors


	}
	#endregion // Segment

	#region ChainedSegment
	class ChainedSegment : Segment { 
		#region Constants

		/// <summary>
		/// The three values 0, 1 and 2 are declared next to the Mode field.
		/// </summary>
		public const int StateNone = 0;
		public const int StateOpen = 1;
		public const int StateClosed = 2;

		#endregion // Constants



		#region Package-Protected Fields

		public CryptoProvider Owner;
		public int Mode;
public TextBuffer Primary = new TextBuffer ();
public TextBuffer Secondary = new TextBuffer ();

		#endregion // Package-Protected Fields



		#region Constructors

		public ChainedSegment( int start, int end, TextBuffer buffer)
			: base ( start, end, buffer)
		{ 
		}
		#endregion // Constructors



		}
	#endregion // ChainedSegment
}
