using System;

namespace nsoftware.IPWorks {
  /// <summary>The IpinfoDNSCacheEntry event is fired once for each DNS record found in the cache (IsLocal is true), or in response to a DNS query.</summary>
  public class IpinfoDNSCacheEntryEventArgs : EventArgs {
    internal String Charset = null;

    /// <summary>
    /// Backing fields are internal so the component can fill them before raising the event.
    /// Handlers only get read-only access.
    /// </summary>
    internal String _RecordName = null;
    /// <summary>The name of the DNS record.</summary>
    public String RecordName {
      get { return _RecordName; }
    }

    /// <summary>
    /// This stays 0 when unset, so a zero type can also mean no value was assigned.
    /// </summary>
    internal Int32 _RecordType = 0;
    /// <summary>The type of the DNS record.</summary>
    public Int32 RecordType {
      get { return _RecordType; }
    }

    internal Int32 _TimeToLive = 0;
    /// <summary>The TTL (Time To Live) value in seconds for the record.</summary>
    public Int32 TimeToLive {
      get { return _TimeToLive; }
    }

    internal Int32 _DataLength = 0;
    /// <summary>The number of bytes in the RecordValue.</summary>
    public Int32 DataLength {
      // This counts bytes, so it can differ from RecordValue.Length when the text holds multi-byte
      // characters.
      get { return _DataLength; }
    }

    internal String _Section = null;
    /// <summary>Identifies which section of the DNS response the record came from (Answer, Authority, or Additional).</summary>
    public String Section {
      get { return _Section; }
    }

    internal String _RecordValue = null;
    /// <summary>The value for the DNS record. The format of the value is dependent on the RecordType (e.g. for an 'A' record, it will be an IP Address).</summary>
    public String RecordValue {
      get { return _RecordValue; }
    }

    /// <summary>
    /// RecordInfo may hold more than RecordValue, so parse this one when the full record is needed.
    /// </summary>
    internal String _RecordInfo = null;
    /// <summary>The contents of the complete DNS record, which may be a superset of RecordValue (e.g. for Zone of Authority records, RecordInfo contains a complete ZOA record).</summary>
    public String RecordInfo {
      get { return _RecordInfo; }
    }

  }
}
