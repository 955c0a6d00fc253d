/*
 * Provides the containers and data types for a Kerberos client. Growable stacks and a char buffer
 * hold parser state, and a tokenizer splits dotted or bracketed path expressions. A reader loads
 * length-prefixed credential records from a binary cache file, and a parser reads an INI-style
 * krb5 configuration. CredentialCache2.Load reads the file named through Principal and must run
 * before FindCredential, which filters the loaded records and fills Realm, Client and ServicePath.
 * Krb5Config.Load resets all parsed state, then pulls four named sections and splits each line
 * into a key and a value.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using IPWorks.KeyChecks;

namespace KerberosClient {
  /// <summary>
  /// Int stack on a doubling array. Pop and Peek do not check for emptiness, so callers must test
  /// Count() first; on an empty stack the access at index -1 throws IndexOutOfRangeException.
  /// </summary>
  internal class IntStack {
    private int _count;
    /// <summary>
    /// Only the count is reset; the array and its grown capacity are kept for reuse.
    /// </summary>
    public void Clear() {
      _count = 0;
    }
    public void Push(int value) {
      _items[_count++] = value;
      // Growth happens right after a push fills the last slot, so the next Push always has room.
      // For example, the 16th push makes _count 16, equal to the capacity, and the array doubles
      // to 32.
      if (_count == _capacity) {
        _capacity *= 2;
        int[] grown = new int[_capacity];
        ArrayHelper._R3B(_items, 0, grown, 0, _count);
        _items = grown;
      }
    }
    public int Pop() {
      int[] items = _items;
      IntStack stack = this;
      // Pop only moves the count down and returns the old top; the slot is not cleared, and the
      // next Push overwrites it.
      int index = _count - 1;
      stack._count = index;
      return items[index];
    }
    public int Peek() {
      return _items[_count - 1];
    }
    public int Count() {
      return _count;
    }
    private int[] _items = new int[16];
    private int _capacity = 16;
  }

  /// <summary>
  /// Stack of path levels kept in three parallel arrays indexed by depth: a name, a per-level
  /// value, and a sibling counter. All three arrays grow together so they stay the same length.
  /// </summary>
  internal class PathStack {
    private string[] _names = new string[16];
    private int[] _values = new int[16];
    /// <summary>
    /// _counters[d] counts the pushes made at depth d since the level above was last popped, which
    /// gives a 1-based position among siblings for BuildPath.
    /// </summary>
    private int[] _counters = new int[16];
    private int _depth;
    /// <summary>
    /// Only stored and returned by SetMarker and GetMarker; nothing else in the class reads it.
    /// </summary>
    private int _marker;
    private int _capacity = 16;
    public void Clear() {
      _depth = 0;
    }
    public void Push(string name) {
      // Unlike IntStack, the capacity check runs before writing, so the slot at _depth always
      // exists when the new level is filled in.
      if (_depth == _capacity) {
        _capacity *= 2;
        string[] names = new string[_capacity];
        ArrayHelper._R3B(_names, 0, names, 0, _depth);
        _names = names;
        int[] values = new int[_capacity];
        ArrayHelper._R3B(_values, 0, values, 0, _depth);
        _values = values;
        int[] counters = new int[_capacity];
        ArrayHelper._R3B(_counters, 0, counters, 0, _depth);
        _counters = counters;
      }
      // The counter is incremented rather than set, so repeated pushes at the same depth number
      // the siblings 1, 2, 3 and so on.
      _counters[_depth]++;
      _names[_depth] = name;
      // A new level's value starts at 0; SetTopValue, TopValue and IncrementTopValue act only on
      // this top level.
      _values[_depth] = 0;
      _depth++;
    }
    public void Pop() {
      // Zeroes the sibling counter for the children of the level being popped, so the next child
      // pushed under a new parent starts again at 1. The guard is needed because no child slot
      // exists when the stack is full.
      if (_depth < _capacity) {
        _counters[_depth] = 0;
      }
      _depth--;
    }
    public void SetMarker(int marker) {
      _marker = marker;
    }
    public int GetMarker() {
      return _marker;
    }
    public string Top() {
      return _names[_depth - 1];
    }
    public string At(int index) {
      return _names[index];
    }
    public void SetTopValue(int value) {
      _values[_depth - 1] = value;
    }
    public int TopValue() {
      return _values[_depth - 1];
    }
    public int ValueAt(int index) {
      return _values[index];
    }
    public void IncrementTopValue() {
      var current = _values[_depth - 1];
      _values[_depth - 1] = current + 1;
    }
    public int Depth() {
      return _depth;
    }
    /// <summary>
    /// Joins the names with "/"; an empty name is written as its sibling number in brackets. For
    /// example, push "a", push "", pop, push "" gives "/a/[2]".
    /// </summary>
    public string BuildPath() {
      string path = "";
      for (int i = 0; i < _depth; i++) {
        if (_names[i].Length > 0) {
          path = path + "/" + _names[i];
        } else {
          path = path + "/[" + _counters[i].ToString() + "]";
        }
      }
      return path;
    }
  }

  /// <summary>
  /// Growable char array used as a simple string builder. The capacity passed to the constructor
  /// must be at least 1, or the first Append writes past a zero-length array.
  /// </summary>
  internal class CharBuffer {
    private char[] _chars;
    private int _length;
    private int _capacity;
    public CharBuffer() : this(16) {
    }
    public CharBuffer(int capacity) {
      _chars = new char[capacity];
      _capacity = capacity;
    }
    private void Grow() {
      _capacity *= 2;
      // Doubling can overflow into a negative int. For example, 2^30 doubled wraps to
      // int.MinValue, so the capacity is clamped to int.MaxValue instead.
      if (_capacity < 0) {
        _capacity = 0x7FFFFFFF;
      }
      char[] grown = new char[_capacity];
      ArrayHelper._R3B(_chars, 0, grown, 0, _length);
      _chars = grown;
    }
    public void Append(char c) {
      _chars[_length++] = c;
      // As in IntStack, growth follows the write that fills the buffer, which keeps one free slot
      // for the next Append.
      if (_length == _capacity) {
        Grow();
      }
    }
    public int Length {
      get {
        return _length;
      }
    }
    public void Clear() {
      _length = 0;
    }
    public override string ToString() {
      return new string(_chars, 0, _length);
    }
    /// <summary>
    /// Returns the chars from start up to, but not including, end, after clamping both ends. On
    /// "abc", Substring(-3, 100) gives "abc" and Substring(2, 1) gives "".
    /// </summary>
    public string Substring(int start, int end) {
      if (start < 0) {
        start = 0;
      }
      if (end > _length) {
        end = _length;
      }
      if (end <= start) {
        return "";
      }
      return new string(_chars, start, end - start);
    }
  }

  /// <summary>
  /// Splits path expressions such as a.b['x.y'][0] into name, bracket and ".." tokens, then hands
  /// them out one at a time through Next.
  /// </summary>
  internal class PathTokenizer {
    private List<string> _tokens;
    private int _position;
    /// <summary>
    /// _tokens exists only after Parse has run, so calling Reset first throws a
    /// NullReferenceException.
    /// </summary>
    public void Reset() {
      _tokens.Clear();
      _position = 0;
    }
    public void Parse(string path) {
      _tokens = Tokenize(path);
      _position = 0;
    }
    /// <summary>
    /// Returns null both before any Parse and after the last token, so callers cannot tell those
    /// two cases apart by the result.
    /// </summary>
    public string Next() {
      if (_tokens == null || !HasNext()) {
        return null;
      }
      return _tokens[_position++];
    }
    public bool HasNext() {
      return (_tokens != null && _position < _tokens.Count);
    }
    /// <summary>
    /// Decides by heuristics whether a string uses this dotted or bracket syntax rather than a
    /// slash path. "$..." is accepted and "/..." is rejected. Otherwise the string needs a [' ...
    /// '] pair, or a dot that is neither first nor last and is not followed by "." or "/". For
    /// example, "a.b" is true while "../x" and "a..b" are false.
    /// </summary>
    public static bool IsPathExpression(string path) {
      if (TextUtil._6TA(path)) {
        return false;
      }
      if (path[0] == '$') {
        return true;
      }
      if (path[0] == '/') {
        return false;
      }
      if (path.IndexOf("['", StringComparison.OrdinalIgnoreCase) >= 0 && path.IndexOf("']", StringComparison.OrdinalIgnoreCase) > 0) {
        return true;
      }
      int dot = path.IndexOf('.');
      if (dot > 0 && path.Length > dot + 1 && path[dot + 1] != '.' && path[dot + 1] != '/') {
        return true;
      }
      return false;
    }
    private static List<string> Tokenize(string path) {
      List<string> tokens = new List<string>();
      int start = 0;
      int length = path.Length;
      char current;
      // Starts as a character with no special meaning, so a leading "." or "]" is not mistaken for
      // part of ".." or "']".
      char previous = '0';
      if (length <= 0) {
        return tokens;
      }
      for (int i = 0; i < length; i++) {
        current = path[i];
        switch (current) {
          case '.':
            // A second consecutive dot emits a ".." token. For "a..b", the first dot ends "a", the
            // second adds "..", and the tail "b" is added after the loop, giving a, .., b.
            if (previous == '.') {
              tokens.Add("..");
            } else if (i - start > 0) {
              tokens.Add(TextUtil._2QC(path, start, i));
            }
            start = i + 1;
            break;
          case '[':
            if (i - start > 0) {
              tokens.Add(TextUtil._2QC(path, start, i));
            }
            // start is left on the "[" itself, so the span for a plain bracket, such as [0], runs
            // from the "[" to i + 1 and keeps both brackets.
            start = i;
            break;
          case ']':
            // When the bracket closes a quoted name, the bounds start + 2 and i - 1 leave out the
            // leading [' and the trailing '.
            if (previous == '\'') {
              tokens.Add(TextUtil._2QC(path, start + 2, i - 1));
            } else {
              tokens.Add(TextUtil._2QC(path, start, i + 1));
            }
            start = i + 1;
            break;
          case '\'':
            // Jumps i to the closing quote so that dots and brackets inside quotes do not split a
            // token. previous then becomes the quote character, so the "]" that follows takes the
            // quoted branch.
            for (int j = i + 1; j < length; j++) {
              if (path[j] == '\'') {
                i = j;
                break;
              }
            }
            break;
        }
        previous = current;
      }
      // Whatever follows the last separator becomes the final token; a trailing "." or "]" leaves
      // nothing to add.
      if (start < length) {
        tokens.Add(TextUtil._0aD(path, start));
      }
      return tokens;
    }
  }

  /// <summary>
  /// One length-prefixed credential record from the cache file. String and ticket fields are each
  /// preceded by a 16-bit length.
  /// </summary>
  internal class CacheCredential {
    public ParseLogger ClientName = new ParseLogger();
    public IndexList ServiceName = new IndexList();
    public int Length;
    public int ComponentCount;
    public TicketBlob Ticket = new TicketBlob();
    public int NameType;
    public int Flags;
    public int Lifetime;
    public int RenewLifetime;
    public int ServiceType;
    public CacheCredential() {
      Length = 0;
      ComponentCount = 0;
      NameType = 0;
      Flags = 0;
      Lifetime = 0;
      RenewLifetime = 0;
      ServiceType = 0;
    }
    public void ReadFrom(int version, PacketBuffer buffer) {
      Length = buffer.ReadInt32();
      // The position is taken after the 32-bit Length is read, so Length counts only the bytes
      // that follow it.
      int start = buffer.GetPosition();
      ComponentCount = buffer.ReadInt16();
      ClientName._Pw(buffer.ReadBytes(buffer.ReadInt16()));
      for (int i = 0; i < ComponentCount; i++) {
        ServiceName._Urh(TextUtil._YE(buffer.ReadBytes(buffer.ReadInt16())));
      }
      // Version 1 records have no NameType field, so for them it stays 0.
      if (version != 1) {
        NameType = buffer.ReadInt32();
      }
      Flags = buffer.ReadInt32();
      Lifetime = buffer.ReadByte();
      ServiceType = buffer.ReadInt16();
      int ticketLength = buffer.ReadInt16();
      Ticket._rTA(buffer.ReadBytes(ticketLength), ticketLength);
      // Length minus the bytes consumed gives the bytes left in the record; RenewLifetime is read
      // only if at least 4 remain. For example, Length 60 with 56 consumed reads it, while 58
      // consumed returns early.
      if ((Length - buffer.GetPosition() + start) < 4) {
        return;
      }
      RenewLifetime = buffer.ReadInt32();
    }
  }

  internal class CredentialCache2 {
    public int Format;
    public int Version;
    public ObjectList Credentials = new ObjectList();
    public ParseLogger Principal = new ParseLogger();
    public ParseLogger Realm = new ParseLogger();
    public ParseLogger Client = new ParseLogger();
    public ParseLogger ServicePath = new ParseLogger();
    /// <summary>
    /// Two header bytes, then records until the buffer is exhausted. Each record is parsed with the
    /// header Version, which decides whether it has a NameType.
    /// </summary>
    public void Load() {
      byte[] data = CertificateHelper.ReadAllBytesFromFile(Principal._M4C());
      PacketBuffer buffer = new PacketBuffer(data);
      Format = buffer.ReadByte();
      Version = buffer.ReadByte();
      while (buffer.GetRemaining() > 0) {
        CacheCredential credential = new CacheCredential();
        credential.ReadFrom(Version, buffer);
        Credentials.Add(credential);
      }
    }
    /// <summary>
    /// Picks the first credential whose ServiceType matches, then narrows the list by client name
    /// and by lifetime. On success it fills Realm from the ticket, Client from the client name, and
    /// ServicePath from the service components joined with "/".
    /// </summary>
    public bool FindCredential(int serviceType, string clientName, int lifetime) {
      if (Principal._mkB() > 0) {
        List<int> matches = new List<int>();
        for (int i = 0; i < Credentials.Count; i++) {
          CacheCredential credential = (CacheCredential)Credentials[i];
          if (serviceType != credential.ServiceType) {
            continue;
          }
          matches.Add(i);
        }
        if (matches.Count > 1 && !TextUtil._6TA(clientName)) {
          // The loop walks backward so that RemoveAt does not shift entries it has not yet
          // visited, and it stops once one match is left. If no entry matches, the earliest one
          // survives: matches [2,5,7] lose 7 and then 5, leaving 2.
          for (int i = matches.Count - 1; i >= 0 && matches.Count > 1; i--) {
            if (!((CacheCredential)Credentials._jOc(matches[i])).ClientName._4ci(clientName)) {
              matches.RemoveAt(i);
            }
          }
        }
        if (matches.Count > 1 && lifetime > 0) {
          for (int i = matches.Count - 1; i >= 0 && matches.Count > 1; i--) {
            CacheCredential candidate = (CacheCredential)Credentials._jOc(matches[i]);
            // RenewLifetime is preferred when it is positive; otherwise Lifetime is compared with
            // the requested lifetime.
            int candidateLifetime = candidate.RenewLifetime > 0 ? candidate.RenewLifetime : candidate.Lifetime;
            if (candidateLifetime <= 0 || candidateLifetime != lifetime) {
              matches.RemoveAt(i);
            }
          }
        }
        if (matches.Count > 0) {
          CacheCredential found = (CacheCredential)Credentials._jOc(matches[0]);
          Realm._BHe(found.Ticket._NZi(), found.Ticket._3pH());
          Client._rmB(found.ClientName);
          ServicePath._vQh();
          for (int i = 0; i < found.ComponentCount; i++) {
            if (i != 0) {
              ServicePath._QPh("/");
            }
            ServicePath._QPh(found.ServiceName._f8g(i));
          }
          return true;
        }
      }
      return false;
    }
    public void Reset() {
      Format = 0;
      Version = 0;
      Credentials.Clear();
      Principal._vQh();
      Realm._vQh();
      Client._vQh();
      ServicePath._vQh();
    }
  }

  internal class AddressSet {
    public ObjectList Addresses = new ObjectList();
  }

  internal class KeyMaterial {
    public int Type;
    public byte[] Data;
    public byte[] Signature;
  }

  internal class TicketInfo : MailEntity {
    public Principal Client = new Principal();
    public Principal Server = new Principal();
    public KeyBlock SessionKey = new KeyBlock();
    public ObjectList HostAddresses = new ObjectList();
    public ObjectList AuthData = new ObjectList();
    public long AuthTime;
    public long StartTime;
    public long EndTime;
    public long RenewTill;
    public bool Forwardable;
    public byte[] TicketBytes = EnvironmentInfo.EmptyBytes;
    public byte[] EncPart = EnvironmentInfo.EmptyBytes;
    public int Flags;
    /// <summary>
    /// MemberwiseClone is shallow: the clone shares the Principal, KeyBlock and list objects and
    /// the byte arrays with the original.
    /// </summary>
    public override object Clone() {
      return base.MemberwiseClone();
    }
  }

  internal class Principal {
    public string Realm = "";
    public int NameType = -1;
    public string[] Components = new string[0];
  }

  internal class CredentialSet {
    public Principal Principal = new Principal();
    public List<TicketInfo> Tickets = new List<TicketInfo>();
  }

  internal class RealmConfig {
    public string Name = "";
    public string DefaultDomain = "";
    public List<string> KdcServers = new List<string>();
    public string AdminServer = "";
  }

  internal class CapathEntry {
    public string FromRealm = "";
    public List<string> Intermediates = new List<string>();
    public List<string> ToRealms = new List<string>();
  }

  internal class Krb5Config {
    public string FilePath = "";
    public bool DnsLookupKdc;
    public string DefaultRealm = "";
    public List<RealmConfig> Realms = new List<RealmConfig>();
    public List<string> DomainRealmMap = new List<string>();
    public List<CapathEntry> CapathEntries = new List<CapathEntry>();
    /// <summary>
    /// A path rejected by TextUtil._6TA leaves the object in its just-reset state. Each section is
    /// parsed independently from the filtered line list.
    /// </summary>
    public void Load(string path) {
      Reset();
      FilePath = path;
      if (TextUtil._6TA(path)) {
        return;
      }
      List<string> lines = ReadLines(path);
      List<string> defaults = GetSection(lines, "libdefaults");
      for (int i = 0; i < defaults.Count; i++) {
        string[] parts = SplitKeyValue(defaults[i]);
        if (TextUtil._Ifb(parts[0], "default_realm")) {
          DefaultRealm = parts[1];
          continue;
        }
        if (TextUtil._Ifb(parts[0], "dns_lookup_kdc")) {
          // Compared with Equals, which is case-sensitive, so only the exact text "true" enables
          // DNS lookup.
          DnsLookupKdc = parts[1].Equals("true");
        }
      }
      List<string> realmLines = GetSection(lines, "realms");
      RealmConfig realm = null;
      int nested = 0;
      for (int i = 0; i < realmLines.Count; i++) {
        string line = realmLines[i];
        // A lone "}" closes the innermost open block; closing the realm block itself ends the
        // realm. Keys after it are attached to the next block that opens.
        if (line.Equals("}")) {
          if (nested > 0) {
            nested--;
          } else {
            realm = null;
          }
          continue;
        }
        string[] parts = SplitKeyValue(line);
        // A "{" opened while inside a realm only raises the nesting depth. Recognized keys inside
        // that nested block are still attached to the current realm.
        if (TextUtil._Ifb(parts[1], "{")) {
          if (realm != null) {
            nested++;
            continue;
          }
          realm = new RealmConfig();
          realm.Name = parts[0];
          Realms.Add(realm);
          continue;
        }
        if (TextUtil._Ifb(parts[0], "default_domain")) {
          realm.DefaultDomain = parts[1];
          continue;
        }
        // Each kdc line adds another server, so one realm can list several KDCs in file order.
        if (TextUtil._Ifb(parts[0], "kdc")) {
          realm.KdcServers.Add(parts[1]);
          continue;
        }
        if (TextUtil._Ifb(parts[0], "admin_server")) {
          realm.AdminServer = parts[1];
        }
      }
      List<string> domainLines = GetSection(lines, "domain_realm");
      for (int i = 0; i < domainLines.Count; i++) {
        string[] parts = SplitKeyValue(domainLines[i]);
        // Stored as a flat list of pairs: even indices hold the domain key and odd indices hold
        // the realm. For example, ".lab = LAB.REALM" adds ".lab" followed by "LAB.REALM".
        DomainRealmMap.Add(parts[0]);
        DomainRealmMap.Add(parts[1]);
      }
      List<string> capathLines = GetSection(lines, "capaths");
      CapathEntry entry = null;
      for (int i = 0; i < capathLines.Count; i++) {
        string line = capathLines[i];
        // Capath blocks are single-level, so any "}" ends the current entry.
        if (line.Equals("}")) {
          entry = null;
          continue;
        }
        string[] parts = SplitKeyValue(line);
        if (TextUtil._Ifb(parts[1], "{")) {
          entry = new CapathEntry();
          entry.FromRealm = parts[0];
          CapathEntries.Add(entry);
          continue;
        }
        // Each key = value line inside a block adds to Intermediates and ToRealms at the same
        // index, keeping the two lists parallel.
        entry.Intermediates.Add(parts[0]);
        entry.ToRealms.Add(parts[1]);
      }
    }
    /// <summary>
    /// Returns the realm's own list, not a copy, so changes made by the caller alter the loaded
    /// configuration. An unknown realm gets a new empty list.
    /// </summary>
    public List<string> GetKdcs(string realm) {
      for (int i = 0; i < Realms.Count; i++) {
        if (!TextUtil._Ifb(realm, Realms[i].Name)) {
          continue;
        }
        return Realms[i].KdcServers;
      }
      return new List<string>();
    }
    public string GetAdminServer(string realm) {
      for (int i = 0; i < Realms.Count; i++) {
        if (!TextUtil._Ifb(realm, Realms[i].Name)) {
          continue;
        }
        return Realms[i].AdminServer;
      }
      return "";
    }
    public void Reset() {
      FilePath = "";
      DefaultRealm = "";
      Realms.Clear();
      DomainRealmMap.Clear();
      CapathEntries.Clear();
    }
    private List<string> ReadLines(string path) {
      byte[] data = null;
      try {
        data = CertificateHelper.ReadAllBytesFromFile(path);
      } catch (Exception ex) {
        // Any failure reading the file is rethrown as a MailException that wraps the original
        // exception.
        throw new MailException(ex);
      }
      // CRLF and lone CR are both turned into LF before splitting, so files with any line ending
      // give the same lines.
      string[] rawLines = TextUtil._mlh(TextUtil._duH(data).Replace("\r\n", "\n").Replace("\r", "\n"), "\n", true, false);
      List<string> lines = new List<string>();
      for (int i = 0; i < rawLines.Length; i++) {
        string line = rawLines[i].Trim();
        // Only whole-line ";" and "#" comments and blank lines are dropped here; comments after a
        // value are cut in SplitKeyValue.
        if (line.StartsWith(";", StringComparison.OrdinalIgnoreCase) || line.StartsWith("#", StringComparison.OrdinalIgnoreCase) || line.Length == 0) {
          continue;
        }
        lines.Add(line);
      }
      return lines;
    }
    /// <summary>
    /// Collects the lines after the exact header "[name]" up to the next line that starts with "[".
    /// The header match is case-sensitive, and if the section appears twice only its first
    /// occurrence is read.
    /// </summary>
    private List<string> GetSection(List<string> lines, string section) {
      List<string> result = new List<string>();
      bool inSection = false;
      for (int i = 0; i < lines.Count; i++) {
        string line = lines[i];
        if (line.StartsWith("[", StringComparison.OrdinalIgnoreCase)) {
          if (inSection) {
            break;
          }
          inSection = line.Equals("[" + section + "]");
          if (inSection) {
            continue;
          }
        }
        if (inSection) {
          result.Add(line);
        }
      }
      return result;
    }
    private string[] SplitKeyValue(string line) {
      char[] whitespace = new char[]{ ' ', '\t' };
      // The split is at the first "=", so later "=" characters stay in the value. A line with no
      // "=" throws error 202, which is why Load handles lone "}" lines before calling this.
      int separator = line.IndexOf("=", StringComparison.OrdinalIgnoreCase);
      if (separator < 0) {
        throw new MailException(202, "Invalid Krb5 config file: " + line);
      }
      string[] parts = new string[2];
      parts[0] = TextUtil._7vG(TextUtil._2QC(line, 0, separator), whitespace);
      parts[1] = TextUtil._7vG(TextUtil._0aD(line, separator + 1), whitespace);
      // The value is cut at its first "#" or ";". For example, "kdc = host:88 # main" keeps only
      // the part before the "#".
      for (int i = 0; i < parts[1].Length; i++) {
        if (parts[1][i] != '#' && parts[1][i] != ';') {
          continue;
        }
        parts[1] = TextUtil._7vG(TextUtil._2QC(parts[1], 0, i), whitespace);
        break;
      }
      return parts;
    }
  }
  internal class StringArray {
    public int Number;
    public string[] Values = new string[0];
  }

  internal class CountedBytes {
    public int Count;
    public byte[] Bytes;
  }

  internal class KerberosRequest {
    public string Hostname = "";
    public string Domain = "";
    public string PrincipalName = "";
    public string ServiceRealm = "";
    public string Salt = "";
    public byte[] Padding = new byte[0];
    public int KeyVersion = -1;
    public byte[] Nonce = new byte[0];
    public string Password = "";
    public byte[] Ticket;
    public byte[] SessionKeyBytes;
    public byte[] Authenticator;
    public StringArray ExtraData = new StringArray();
    public StringArray Addresses = new StringArray();
  }

  internal class AuthenticatorInfo {
    public string ClientRealm = "";
    public int Microseconds;
    public long SubkeyTime;
    public StringArray HostAddresses = new StringArray();
    public byte[] AuthData = PlatformInfo._XJD;
    public byte[] Checksum = PlatformInfo._XJD;
    public long Timestamp;
    public string ServiceName = "";
    public byte[] CipherText = PlatformInfo._XJD;
  }

  /// <summary>
  /// Types and Values are parallel lists matched by index.
  /// </summary>
  internal class PreAuthTable {
    public List<int> Types = new List<int>();
    public List<byte[]> Values = new List<byte[]>();


    public const int TypeOne = 1;
    
    public const int TypeFour = 4;

    public const int TypeFive = 5;

    public const int TypeEight = 8;

    public const int TypeOneTwentyNine = 129;

    /// <summary>
    /// Returns the value of the first entry with the given type, or null if there is none.
    /// </summary>
    public byte[] FindValue(int type) {
      for (int i = 0; i < Types.Count; i++) {
        if (Types[i] != type) {
          continue;
        }
        return Values[i];
      }
      return null;
    }
  }

  internal class EncryptionKey {
    public int KeyType = -1;
    public ParseLogger Data = new ParseLogger();
    public int KeyVersion = -1;
    public byte[] Key = PlatformInfo._XJD;
    public EncryptionKey() {

    }
    public EncryptionKey(int keyType, byte[] data) {
      KeyType = keyType;
      Data._Pw(data);
    }
  }

  internal class KeyBlock {
    public byte[] Bytes = PlatformInfo._XJD;
    public int KeyType = -1;
    public KeyBlock() {
      
    }
    /// <summary>
    /// Keeps the caller's array reference rather than a copy, so later changes to that array show
    /// through in Bytes.
    /// </summary>
    public KeyBlock(int keyType, byte[] bytes) {
      KeyType = keyType;
      Bytes = bytes;
    }
  }

  internal class KeyHolder {
    public KeyBlock Key;
  }

  internal class TypedData {
    public int DataType;
    public byte[] Data = PlatformInfo._XJD;
  }

  internal class TypedDataList {
    public List<TypedData> Items = new List<TypedData>();
  }

  internal class Flag {
    public bool Enabled;
    public Flag(bool enabled) {
      Enabled = enabled;
    }
  }

  internal class KeySet {
    public byte[] Key;
    public byte[] Iv;
    public byte[] Mac;
  }

  internal class ChecksumInfo {
    public string Name = "";
    public int ChecksumType;
    public int Length;
    public byte[] Bytes;
  }

  internal class PacketPart {
    public byte[] Header;
    public ChecksumInfo Checksum = new ChecksumInfo();
    public PacketBody Body = new PacketBody();
    public List<PacketSegment> Segments = new List<PacketSegment>();
  }

  internal class AuthenticationData {
    public KeyBag2 KeyInfo = new KeyBag2();
    public List<KeySet> KeySets = new List<KeySet>();
  }

  internal class ReplyData {
    public byte[] Payload;
    public int PayloadLength;
    public string Text = "";
  }

  internal class ReplyEnvelope {
    public byte[] Bytes;
    public KeyBag2 Info = new KeyBag2();
    public ReplyData Data;
  }

  internal class ReplyHolder {
    public ReplyEnvelope Envelope;
  }

  internal class BufferSequence {
    public byte[] Buffer;
    public int Position = 1;
  }

  internal class ClientContext {
    public int State;
    public ElementList Elements = new ElementList();
    public TicketMessage Message = new TicketMessage();
  }

  internal class SessionState {
    public BufferSequence Sequence;
    public CountedBytes Counter = new CountedBytes();
    public EncryptionKey SessionKey = new EncryptionKey();
  }

  internal class SessionHolder {
    public SessionState State = new SessionState();
  }

  internal class TicketRequest {
    public int Flags;
    public string Principal = "";
    public StringArray Realms;
    public CountedBytes Counted;
    public string Realm = "";
  }

  internal class TicketContext {
    public KeyBlock Key;
    public TicketRequest Request;
    public int Sequence;
    public ElementList Elements = new ElementList();
  }

  internal class SecurityContext {
    public EncryptionKey Key = new EncryptionKey();
    public TicketContext Ticket = new TicketContext();
  }

  internal class ContextHolder {
    public SecurityContext Context;
  }

  internal class LoginInfo {
    public string UserName = "";
    public string Password = "";
  }

  internal class DataElement {
    public int Tag;
    public byte[] Value;
    public TypedDataList TypedItems;
    public AddressSet AddressList;
    public Flag Flag;
    public EncryptionKey Key;
    public AuthenticationData AuthData;
    public ReplyHolder Reply;
    public EncryptionKey SessionKey;
    public SessionHolder Session;
    public ContextHolder Context;
    public ClientSettings Settings;
    public LoginInfo Login;
    public EncryptionParams Parameters;
    public DataElement() {
      
    }
    public DataElement(int tag, byte[] value) {
      Tag = tag;
      Value = value;
    }
    /// <summary>
    /// Uses the display name for Tag and appends "[Empty]" when Value is null or has no bytes.
    /// </summary>
    public override string ToString() {
      string text = CredentialCache3.GetPaDataTypeName(Tag);
      if (Value == null || Value.Length == 0) {
        text = text + "[Empty]";
      }
      return text;
    }
  }

  internal class ElementList {
    private List<DataElement> _elements = new List<DataElement>();
    public DataElement AddNew() {
      DataElement element = new DataElement();
      _elements.Add(element);
      return element;
    }
    public void Add(DataElement element) {
      _elements.Add(element);
    }
    internal int Count() {
      return _elements.Count;
    }
    internal DataElement GetAt(int index) {
      return _elements[index];
    }
    public bool Contains(int tag) {
      return (Find(tag) != null);
    }
    /// <summary>
    /// Linear search that returns the first element with the tag, so with duplicate tags the
    /// earliest one added wins; returns null when none matches.
    /// </summary>
    public DataElement Find(int tag) {
      for (int i = 0; i < _elements.Count; i++) {
        if (_elements[i].Tag != tag) {
          continue;
        }
        return _elements[i];
      }
      return null;
    }
  }

  internal class TicketMessage {
    public StringArray Addresses;
    public List<int> Codes = new List<int>();
    public List<byte[]> Chunks = new List<byte[]>();
    public StringArray ExtraValues;
    public int Version;
    public object Payload;
    public string ClientRealm = "";
    public string ServiceName = "";
    public string ServiceRealm = "";
    public string Comment = "";
    public byte[] Signature;
    public int MessageType;
  }

  internal class ApRequest {
    public int Options;
    public TicketMessage Message;
    public int Attempts = 5;
    public ElementList Elements = new ElementList();
  }

  internal class ClientSettings {
    public int Mode;
    public int MaxAttempts = 5;
    public int Timeout;
    public int Port;
    public int TimeoutSeconds = 30;
    public StringArray Realms;
    public StringArray Hosts;
    public string Realm = "";
    public string Hostname = "";
    public string ServiceName = "";
    public string UserName = "";
    public string Password = "";
    public byte[] Secret;
    public ElementList Elements = new ElementList();
    /// <summary>
    /// Delegates to Elements, so duplicate tags follow the same first-match rule as
    /// ElementList.Find.
    /// </summary>
    public bool HasElement(int tag) {
      return Elements.Contains(tag);
    }
    public DataElement GetElement(int tag) {
      return Elements.Find(tag);
    }
  }

  internal class ServerSettings {
    public int Flags;
    public StringArray Names;
    public int RetryLimit = 5;
    public byte[] Nonce;
    public string Hostname = "";
    public EncryptionKey Key;
    public ElementList Elements = new ElementList();
    public KrbMessage Message;
    /// <summary>
    /// Same first-match lookup by tag as in ClientSettings.
    /// </summary>
    public bool HasElement(int tag) {
      return Elements.Contains(tag);
    }
    public DataElement GetElement(int tag) {
      return Elements.Find(tag);
    }
  }

  internal class KrbMessage {
    public KeyBlock Key;
    public byte[] Ticket;
    public int Length;
    public byte[] Authenticator;
    public StringArray Values;
    public byte[] Checksum;
    public string ClientName = "";
    public string ServiceName = "";
    public string Realm = "";
    public string Hostname = "";
    public string Domain = "";
    public string Comment = "";
  }

  internal class EncryptionParams {
    public int Type;
    public int DefaultCount = 5;
    public int DefaultWidth = 14;
    public byte[] Iv;
    public EncryptionKey Key;
  }

  internal class TreeNode {
    public ParseLogger Path;
    public CertificateSigner Parent;
    public int Index = -1;
    public int Depth = -1;
    public ParseLogger Names = new ParseLogger();
    public TreeNode(int index, int depth, ParseLogger path) {
      Index = index;
      Depth = depth;
      Path = path;
    }
  }

  internal class ExtendedNode : TreeNode {
    public const int ModeNone = 0;
    
    public const int ModeRead = 1;

    public const int ModeWrite = 2;
    public CertificateSigner Next;
    public int Weight;
    public ParseLogger Inputs = new ParseLogger();
    public ParseLogger Outputs = new ParseLogger();
    public ExtendedNode(int index, int depth, ParseLogger path) : base(index, depth, path) {
      
    }
  }
}
