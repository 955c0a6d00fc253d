using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks
{
    /// <summary>
    /// Details of a DNS record for a domain query.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DNSRecord : ICloneable, IDisposable, IDescriptiveProps
    {
        /// <summary>
        /// Shared with the list slot this record was read from, so state set here is seen by every
        /// wrapper over the same object.
        /// </summary>
        private DnsResourceRecord obj;

        #region Constructors
        public DNSRecord()
        {
            obj = new DnsResourceRecord();                                
        }

        /// <summary>
        /// Takes the object without copying it. A FieldIndex change through one wrapper is
        /// therefore visible through others over the same record.
        /// </summary>
        internal DNSRecord(DnsResourceRecord obj)
        {
            this.obj = obj;
        }
        internal DnsResourceRecord Unwrap()
        {
            return obj;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The domain of interest for the query.
        /// </summary>
        [DefaultValue("")]
        public string Domain
        {
            get { try { return obj.GetName(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// The number of other fields returned with the record.
        /// </summary>
        [DefaultValue(0)]
        public int FieldCount
        {
            get { try { return obj.GetFieldCount(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// Used to index the FieldName and FieldValue properties.
        /// </summary>
        [DefaultValue(1)]
        public int FieldIndex
        {
            get { try { return obj.GetFieldIndex(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
            // Selects which field FieldName, FieldValue and FieldValueB report. The value is
            // stored on the shared inner record.
            set { try { obj.SetFieldIndex(value); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// The name of the field at the specified FieldIndex.
        /// </summary>
        [DefaultValue("0")]
        public string FieldName
        {
            get { try { return obj.GetFieldName(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// The value of the field at the specified FieldIndex.
        /// </summary>
        public byte[] FieldValueB
        {
            get { try { return obj.GetCurrentFieldValue(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }
        /// <summary>
        /// The value of the field at the specified FieldIndex.
        /// </summary>
        public string FieldValue
        {
            // Same bytes as FieldValueB, decoded as text with the record's own charset rather than
            // a fixed encoding.
            get { try { return EncodingHelper.ToText(obj.GetCurrentFieldValue(), obj.GetCharset()); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// Manual access to the raw data in the record. For advanced users.
        /// </summary>
        public byte[] RecordDataB
        {
            get { try { return obj.GetBytes(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }
        /// <summary>
        /// Manual access to the raw data in the record. For advanced users.
        /// </summary>
        public string RecordData
        {
            // Text form of RecordDataB, decoded with the record's charset.
            get { try { return EncodingHelper.ToText(obj.GetBytes(), obj.GetCharset()); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// The type of the record requested.
        /// </summary>
        [DefaultValue(DNSRecordTypes.rtAddress)]
        public DNSRecordTypes RecordType
        {
            // A plain cast of the raw type number, so a type with no named DNSRecordTypes member
            // still comes back as an unnamed enum value.
            get { try { return (DNSRecordTypes)obj.GetRecordType(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// The consise name for this record type.
        /// </summary>
        [DefaultValue("")]
        public string RecordTypeName
        {
            get { try { return obj.GetTypeName(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        /// <summary>
        /// Time-to-Live: the advisory number of seconds before a query for this record should be repeated.
        /// </summary>
        [DefaultValue(0)]
        public int TTL
        {
            get { try { return obj.GetClass(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
        }

        #endregion


        #region IDispose
        /// <summary>
        /// Disposing a record read from a list disposes the object that list still holds. The
        /// reference is dropped whether or not the object was disposable.
        /// </summary>
        public void Dispose()
        {
            if (obj != null && obj is System.IDisposable) {
                ((System.IDisposable)obj).Dispose();
            }
            obj = null;
        }
        #endregion

        #region ICloneable Members    
        public object Clone()
        {
            // Clones the inner record, so FieldIndex on the copy moves independently of this one.
            return new DNSRecord((DnsResourceRecord)obj.Clone());
        }
        #endregion

        #region IDescriptiveProps Members

        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Returns an empty array when the inner object offers no descriptive properties, which
            // includes after Dispose.
            if (this.obj is IDescriptiveProps) {
                return ((IDescriptiveProps)obj).GetDescriptiveProps();
            }
            return new string[0];
        }

        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // False when the inner object does not implement IDescriptiveProps, and also when it
            // is null.
            return this.obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize();
        }
        #endregion
    }
}
