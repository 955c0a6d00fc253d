/*
 * Wraps a TlsHandshake.ResourceRecord and exposes it as properties, each of which makes one call
 * into the wrapped object and turns TlsHandshake.MailException into IPWorksException. Other
 * exception types pass out unchanged. FieldIndex is the only setter: according to its summary it
 * selects which field FieldName, FieldValue and FieldValueB describe, so set it first and read
 * those afterwards. Dispose releases and clears the wrapped object, and after that every member
 * dereferences null.
 */
using System;
using System.ComponentModel;
namespace nsoftware.@async.IPWorks {
   public class DNSRecord : ICloneable, IDisposable, TlsHandshake.IDescriptor
   {
      /// <summary>
      /// Set by either constructor and cleared only by Dispose. DNSRecordList stores this object
      /// rather than the wrapper.
      /// </summary>
      private TlsHandshake.ResourceRecord obj;

      public DNSRecord() {
         obj = new TlsHandshake.ResourceRecord();
      }

      /// <summary>
      /// Adopts the given record without copying, so the caller and this wrapper see the same
      /// state.
      /// </summary>
      internal DNSRecord(TlsHandshake.ResourceRecord obj) {
         this.obj = obj;
      }

      /// <summary>
      /// Returns the same instance, not a copy. DNSRecordList relies on this for Contains, IndexOf
      /// and Remove, which compare these inner objects.
      /// </summary>
      internal TlsHandshake.ResourceRecord Unwrap() {
         return obj;
      }

            /// <summary> The domain name of this resource record. </summary>
      [DefaultValue("")]
      public string Domain {
         get {
      try {
            return obj.GetOwnerName();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> Number of fields in this record. </summary>
      [DefaultValue(0)]
      public int FieldCount {
         get {
      try {
            return obj.GetFieldCount();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> Used to index the Field- properties. </summary>
      [DefaultValue(1)]
      public int FieldIndex {
         get {
      try {
            return obj.GetFieldIndex();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
         }
         set {
      try {
            obj.SetFieldIndex(value);
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
         }
      }
            /// <summary> Name of the current field. </summary>
      [DefaultValue("0")]
      public string FieldName {
         get {
      try {
            return obj.GetFieldName();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> Raw value of the current field. </summary>
      public byte[] FieldValueB {
         get {
      try {
            return obj.GetFieldData();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> Value of the current field. </summary>
      public string FieldValue {
         get {
      try {
            // Uses the same bytes as FieldValueB, turned into text by Common.TextCodec.DecodeText
            // with obj.GetName() as its second argument.
            return Common.TextCodec.DecodeText(obj.GetFieldData(), obj.GetName());
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> Raw data for this resource record. </summary>
      public byte[] RecordDataB {
         get {
      try {
            return obj.GetRawData();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> The raw data for this resource record. </summary>
      public string RecordData {
         get {
      try {
            // Applies the same decoding as FieldValue, but to the whole record's bytes from
            // GetRawData instead of one field.
            return Common.TextCodec.DecodeText(obj.GetRawData(), obj.GetName());
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> The type of the resource record. </summary>
      [DefaultValue(DNSRecordTypes.rtAddress)]
      public DNSRecordTypes RecordType {
         get {
      try {
            // Casting an int to an enum never throws, so a code with no named DNSRecordTypes
            // member comes back as a bare numeric value.
            return (DNSRecordTypes)obj.GetRecordType();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> The type of the resource record as a string. </summary>
      [DefaultValue("")]
      public string RecordTypeName {
         get {
      try {
            return obj.GetRecordTypeName();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> Time-to-live for this resource record. </summary>
      [DefaultValue(0)]
      public int TTL {
         get {
      try {
            // Returns the number that obj.GetRecordClass() reports.
            return obj.GetRecordClass();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }

      public void Dispose() {
         // The inner object is disposed only if its runtime type implements IDisposable. Casting
         // through object lets that test compile whatever ResourceRecord's static type is.
         if (obj != null && (object)obj is IDisposable) {
            ((IDisposable)(object)obj).Dispose();
         }
         // Clearing the field makes a second Dispose do nothing, because of the null check above.
         obj = null;
      }
      public object Clone() {
         // Clones the inner record and wraps the copy, so the original and the clone change
         // independently. Calling it after Dispose throws NullReferenceException.
         return new DNSRecord((TlsHandshake.ResourceRecord)obj.Clone());
      }

      [EditorBrowsable(EditorBrowsableState.Advanced)]    
      public string[] GetDescriptiveProps(){
         // Forwards only when the inner object also implements IDescriptor. Otherwise it returns
         // an empty array, never null.
         if ((object)obj is TlsHandshake.IDescriptor) {
            return  ((TlsHandshake.IDescriptor)(object)obj).GetDescriptiveProps();
         }
         return new string[0];
      }

      [EditorBrowsable(EditorBrowsableState.Advanced)]    
      public bool GetShouldSerialize(){
         if ((object)obj is TlsHandshake.IDescriptor) {
            // Returns false when the inner object does not implement IDescriptor.
            return ((TlsHandshake.IDescriptor)(object)obj).GetShouldSerialize();
         }
         return false;
      }
   }
}
