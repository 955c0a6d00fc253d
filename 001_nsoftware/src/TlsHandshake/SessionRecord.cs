using System.Net.Cache;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using Common;

namespace TlsHandshake
{
    internal class SessionRecord : LicenseChecker
    {

        // Constructor
        public SessionRecord() : base(new object()) {}

        // Constructor
        public SessionRecord(string label, string title, int sequence, string userName, StreamAdapter primaryKey, StreamAdapter secondaryKey, string domain, string identifier, bool enabled, int bufferSize, int revision, int generation) : base(new object())
        {
            this.title = title;
            this.sequence = sequence;
            this.userName = userName;
            this.domain = domain;
            this.identifier = identifier;
            this.primaryKey = primaryKey;
            this.secondaryKey = secondaryKey;
            this.enabled = enabled;
            this.bufferSize = bufferSize;
            this.label = label;
            Revision = revision;
            Generation = generation;
        }	
		
        public string GetLabel()
        {
            return this.label;
        }

        public string GetUserName()
        {
            return this.userName;
        }

        public string GetIdentifier()
        {
            return this.identifier;
        }

        public string GetDomain()
        {
            return this.domain;
        }

        public string GetTitle()
        {
            return this.title;
        }

        public int GetSequence()
        {
            return this.sequence;
        }

        public StreamAdapter GetPrimaryKey()
        {
            return this.primaryKey;
        }

        public StreamAdapter GetSecondaryKey()
        {
            return this.secondaryKey;
        }

        public bool IsEnabled()
        {
            return this.enabled;
        }
        
        public int GetBufferSize()
        {
            return this.bufferSize;
        }

        public byte[] GetData()
        {
            // Returns the stored array itself, so writes into it change this record.
            return this.data;
        }

        public void SetPrimaryKey(StreamAdapter key)
        {
            this.primaryKey = key;
        }

        public void SetSecondaryKey(StreamAdapter key)
        {
            this.secondaryKey = key;
        }

        public void SetUserName(string name)
        {
            this.userName = name;
        }

        /// <summary>
        /// Keeps the caller's array, so later changes the caller makes to it show through here.
        /// </summary>
        public void SetData(byte[] value)
        {
            this.data = value;
        }

        public void SetDataRange(byte[] value, int offset, int count)
        {
            // Replaces data as a whole; nothing of the previous content is kept.
            this.data = StringUtil._z0j(value, offset, count);
        }

        /// <summary>
        /// Copies only what the full constructor takes. Data, Notes, Payload, Offset, Inbound,
        /// Outbound and the timing, channel, priority and retry fields start at their defaults in
        /// the copy. The key objects are handed over as they are.
        /// </summary>
        public object Clone()
        {
          return new SessionRecord(label, title, sequence, userName, primaryKey, secondaryKey, domain, identifier, enabled, bufferSize, Revision, Generation);
        }

        public const int KindPlain = 0;
        
        public const int KindEncrypted = 1;


        private int sequence;
        
        private StreamAdapter secondaryKey;
        
        private StreamAdapter primaryKey;
        
        private bool enabled;

        public int Revision;

        public int Offset;

        public long StartTicks;

        public long EndTicks;

        public int Channel;

        public int Priority;

        public int Retries;

        public byte[] Payload;

        public StreamAdapter Inbound;

        public StreamAdapter Outbound;
    
        private string title = "";
		
        private string userName = "";

        private string domain = "";
		
        private string identifier = "";
        
        /// <summary>
        /// Used for records made with the parameterless constructor. The full constructor always
        /// replaces it with its argument.
        /// </summary>
        private int bufferSize = 512; // default to 512

        private byte[] data = LicenseChecker.Empty;

        public string label = "";
		
		/// <summary>
		/// Stays -1 on records built with the parameterless constructor. The full constructor and
		/// Clone always overwrite it.
		/// </summary>
		public int Generation = -1;

		public string Notes = "";
    }
}
