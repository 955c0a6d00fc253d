/*
 * Groups several independent helpers: a record of page text, two relative distinguished names and
 * a byte buffer that round-trips through an ASN.1 tag tree, a password-to-key helper, a
 * lock-guarded cache of data buffers keyed by 64-bit integers, and a background thread that pumps
 * a WebSocket client until it is told to stop or its socket state changes from 4. The cache is the
 * part with shared state: its public methods serialize through one write lock, and Remove only
 * marks entries unused while the list is at or under its capacity, leaving Store to recycle them.
 * The receive thread takes over the client it is given and frees it when it ends. The remaining
 * classes are integer constant sets, most tagged with a schema name, giving numeric codes for
 * WebDAV, XML signing and encryption options.
 */
using App.Events;
using System;
using System.Net.Sockets;
namespace App.Events
{
    /// <summary>
    /// Holds page text, two relative distinguished names and a raw byte buffer; SaveToTag and
    /// LoadFromTag carry only the text and the two names, so Bytes does not survive a save and
    /// load.
    /// </summary>
    public class DocumentProperties : ManagedObject
    {
        protected internal String pageText;
        protected internal SBRDN.TElRelativeDistinguishedName FProp;
        protected internal SBRDN.TElRelativeDistinguishedName FEncProp;
        /// <summary>
        /// Not null after construction, because ResetFields sets it from EmptyArray.
        /// </summary>
        protected internal byte[] RawBytes;
        /// <summary>
        /// Returns the stored array itself, so a caller that edits the result edits what this
        /// object holds.
        /// </summary>
        protected internal byte[] GetRawBytes()
        {
            byte[] result = RawBytes;
            return result;
        }

        protected internal void SetRawBytes(byte[] value)
        {
            // Stored through CloneArray rather than assigned directly, unlike the getter, which
            // hands out the field unchanged.
            RawBytes = SBBufferUtils.__Global.CloneArray(value);
        }

        public DocumentProperties()
        {
            // Both name objects must exist before ResetFields runs, because it calls Clear on
            // them.
            FProp = new SBRDN.TElRelativeDistinguishedName();
            FEncProp = new SBRDN.TElRelativeDistinguishedName();
            ResetFields();
        }

        public override void ReleaseManaged()
        {
            // Each field goes through an Object local because FreeAndNil takes its ref parameter
            // as Object; the field then takes back whatever the local holds after the call.
            Object obj = FProp;
            BindingHelper.FreeAndNil(ref obj);
            FProp = (SBRDN.TElRelativeDistinguishedName) obj;
            obj = FEncProp;
            BindingHelper.FreeAndNil(ref obj);
            FEncProp = (SBRDN.TElRelativeDistinguishedName) obj;
            base.ReleaseManaged();
        }

        /// <summary>
        /// Calls Clear on the name objects rather than replacing them, so references already handed
        /// out by Prop and EncProp still point at the objects this instance uses.
        /// </summary>
        public void ResetFields()
        {
            pageText = "";
            RawBytes = SBUtils.__Global.EmptyArray();
            FProp.Clear();
            FEncProp.Clear();
        }

        public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The passed tag is cleared and reused as the root, so anything it held before is
            // lost; it gets id 48 and three constrained children in a fixed order that LoadFromTag
            // checks by position.
            Tag.Clear();
            Tag.TagId = 48;
            // AddField returns the new child's index; the flag true is paired with a cast to a
            // constrained tag, while the text child below uses false and a simple-tag cast.
            SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(Tag.AddField(true));
            sequence.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag textTag = (SBASN1Tree.TElASN1SimpleTag) sequence.GetField(sequence.AddField(false));
            textTag.TagId = 12;
            // The text is stored as UTF-8 bytes under tag id 12, the id LoadFromTag requires for
            // this child.
            textTag.Content = SBStrUtils.__Global.StrToUTF8(pageText);
            sequence = (SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(Tag.AddField(true));
            sequence.TagId = 48;
            // The second and third children are filled by the name objects themselves, Prop first
            // and then EncProp.
            FProp.SaveToTag(sequence);
            sequence = (SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(Tag.AddField(true));
            sequence.TagId = 48;
            FEncProp.SaveToTag(sequence);
        }

        public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The three flags form a chain: once one is true, the later checks are skipped, so
            // GetField is never called with an index the count check has not cleared. Example: a
            // root with two children sets firstInvalid, which forces the other two flags and the
            // error.
            Boolean firstInvalid;
            if (Tag.Count != 3)
            {
                firstInvalid = true;
            }
            else
            {
                // The flag true matches the one SaveToTag passed to AddField for these children.
                firstInvalid = !Tag.GetField(0).CheckType(48, true);
            }
            Boolean secondInvalid;
            if (firstInvalid)
            {
                secondInvalid = true;
            }
            else
            {
                secondInvalid = !Tag.GetField(1).CheckType(48, true);
            }
            Boolean formatInvalid;
            if (secondInvalid)
            {
                formatInvalid = true;
            }
            else
            {
                formatInvalid = !Tag.GetField(2).CheckType(48, true);
            }
            if (formatInvalid)
            {
                // The same error code and message are used for the text check below, so callers
                // cannot tell which part was rejected.
                BindingHelper.RaiseError(51380226, "Unsupported document format");
            }
            // Only the text child's contents are checked here; the two name children are handed to
            // their own LoadFromTag without further checks.
            SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(0);
            Boolean textValid;
            if (sequence.Count == 1)
            {
                // The text child must be the only entry and must pass CheckType for id 12 with
                // flag false, as SaveToTag wrote it.
                textValid = sequence.GetField(0).CheckType(12, false);
            }
            else
            {
                textValid = false;
            }
            if (!textValid)
            {
                BindingHelper.RaiseError(51380226, "Unsupported document format");
            }
            // Fields are overwritten in place rather than reset first; pageText changes before the
            // names load, so if either name load fails the new text sits beside the old names.
            pageText = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag) sequence.GetField(0)).Content);
            sequence = (SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(1);
            FProp.LoadFromTag(sequence, false);
            sequence = (SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(2);
            FEncProp.LoadFromTag(sequence, false);
        }

        public String PageText
        {
            get
            {
                return pageText;
            }
            set
            {
                pageText = value;
            }
        }
        /// <summary>
        /// Returns the owned name object itself; callers change it directly, and ReleaseManaged
        /// frees it.
        /// </summary>
        public SBRDN.TElRelativeDistinguishedName Prop
        {
            get
            {
                return FProp;
            }
        }
        public SBRDN.TElRelativeDistinguishedName EncProp
        {
            get
            {
                return FEncProp;
            }
        }
        public byte[] Bytes
        {
            get
            {
                return GetRawBytes();
            }
            set
            {
                SetRawBytes(value);
            }
        }
    }
    public class KeyDeriver
    {
        /// <summary>
        /// Builds key material with a null crypto provider, has it derive a key from the password
        /// and salt with the argument 128, and returns its Key; the material object is freed in
        /// finally after the return value has been read.
        /// </summary>
        public static byte[] DeriveKeyBytes(String password, String salt)
        {
            SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial;
            SBCryptoProv.TElCustomCryptoProvider provider = null;
            keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(provider);
            try
            {
                keyMaterial.DeriveKey(128, password, salt);
                return keyMaterial.Key;
            }
            finally
            {
                Object obj = keyMaterial;
                BindingHelper.FreeAndNil(ref obj);
                keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial) obj;
            }
        }
    }
    [SchemaName("WebDAVFileOperation")]
    public class WebDavFileOperation
    {
        public const Int32 None = 0;
        public const Int32 Read = 1;
        public const Int32 Write = 2;
        public const Int32 Delete = 3;
    }
    [SchemaName("WebDAVLockScope")]
    public class WebDavLockScope
    {
        public const Int32 Shared = 0;
        public const Int32 Exclusive = 1;
    }
    [SchemaName("WebDAVLockDepth")]
    public class WebDavLockDepth
    {
        public const Int32 Resource = 0;
        public const Int32 Collection = 1;
        public const Int32 Recursive = 2;
    }
    /// <summary>
    /// Consecutive ids counting up from the base value 2048.
    /// </summary>
    public class DavIds
    {
        public const Int32 SB_SA_ID_DAV_BASE = 2048;
        public const Int32 SB_SA_ID_DAV_CLIENT = 2049;
        public const Int32 SB_SA_ID_DAV_LISTENTRY = 2050;
        public const Int32 SB_SA_ID_DAV_USER = 2051;
        public const Int32 SB_SA_ID_DAV_USER_MANAGER = 2052;
        public const Int32 SB_SA_ID_DAV_SERVER = 2053;
    }
    /// <summary>
    /// Target values of WebDavDepthConverter.GetWebDAVDepth.
    /// </summary>
    [SchemaName("WebDAVDepth")]
    public class WebDavDepth
    {
        public const Int32 Zero = 0;
        public const Int32 One = 1;
        public const Int32 Infinity = 2;
    }
    public class WebDavDepthConverter
    {
        /// <summary>
        /// Maps the library depth by its integer value: 0, 1 and 2 become Zero, One and Infinity.
        /// Any other value, for example 5, takes the default branch and becomes Zero rather than
        /// raising an error.
        /// </summary>
        public static Int32 GetWebDAVDepth(SBWebDAVCommon.TSBWebDAVDepth Value)
        {
            Int32 result;
            SBWebDAVCommon.TSBWebDAVDepth depth = Value;
            switch((Int32) depth)
            {
                case 0:
                    result = WebDavDepth.Zero;
                    break;
                case 1:
                    result = WebDavDepth.One;
                    break;
                case 2:
                    result = WebDavDepth.Infinity;
                    break;
                default:
                    result = WebDavDepth.Zero;
                    break;
            }
            return result;
        }
    }
    /// <summary>
    /// Every public operation, Find included, takes the write side of FSharedResource, so cache
    /// calls run one at a time.
    /// </summary>
    public class BufferCache : ManagedObject
    {
        /// <summary>
        /// Holds CacheEntry objects, active or marked unused; an unused entry keeps its key and
        /// possibly its buffer until Store reuses it or it is freed.
        /// </summary>
        protected internal SBLists.ArrayList FAllocatedArrays;
        protected internal SBSharedResource.TElSharedResource FSharedResource;
        /// <summary>
        /// Compared with the full list length, unused entries included; it starts at 100 and the
        /// setter accepts any value.
        /// </summary>
        protected internal Int32 CapacityLimit;
        protected internal void AcquireWrite()
        {
            FSharedResource.WaitToWrite();
        }

        protected internal void ReleaseWrite()
        {
            FSharedResource.Done();
        }

        public BufferCache()
        {
            FAllocatedArrays = new SBLists.ArrayList();
            FSharedResource = new SBSharedResource.TElSharedResource();
            CapacityLimit = 100;
        }

        public override void ReleaseManaged()
        {
            // ClearEntries must run before the list and the lock are freed, since it takes the
            // lock and walks the list.
            this.ClearEntries();
            Object obj = FAllocatedArrays;
            BindingHelper.FreeAndNil(ref obj);
            FAllocatedArrays = (SBLists.ArrayList) obj;
            obj = FSharedResource;
            BindingHelper.FreeAndNil(ref obj);
            FSharedResource = (SBSharedResource.TElSharedResource) obj;
        }

        public void Store(Int64 key, DataBuffer data)
        {
            this.AcquireWrite();
            try
            {
                CacheEntry entry = null;
                DataBuffer oldData;
                Int32 index;
                // Runs index from 0 to Count-1: last is raised to Count and the do-while stops
                // when index reaches it, while the guard skips the loop on an empty list. Find,
                // Remove and ClearEntries use the same shape.
                Int32 last = FAllocatedArrays.Count - 1;
                index = 0;
                if(index <= last)
                {
                    last++;
                    do
                    {
                        // Store reuses an active entry that already has the same key. Otherwise it
                        // takes the first unused entry it finds.
                        if(!(FAllocatedArrays[index] as CacheEntry).Unused && (FAllocatedArrays[index] as CacheEntry).Key == key)
                        {
                            entry = FAllocatedArrays[index] as CacheEntry;
                            break;
                        }
                        // An unused entry is only remembered, not taken, so the scan continues and
                        // a later active entry with the key still wins. Example: entries [unused,
                        // active key 5] and Store(5) ends on the second entry.
                        if((FAllocatedArrays[index] as CacheEntry).Unused && entry == null)
                        {
                            entry = FAllocatedArrays[index] as CacheEntry;
                        }
                        index++;
                    }
                    while(index != last);
                }
                if(entry != null)
                {
                    // A remembered unused entry is reactivated and given the new key here.
                    entry.Unused = false;
                    entry.Key = key;
                    // Storing null keeps the entry active but frees its buffer, so Find for that
                    // key then returns null, the same result as for a missing key.
                    if(data == null)
                    {
                        if(entry.Data != null)
                        {
                            oldData = entry.Data;
                            Object obj = oldData;
                            BindingHelper.FreeAndNil(ref obj);
                            oldData = (DataBuffer) obj;
                            entry.Data = null;
                        }
                    }
                    else
                    {
                        if(entry.Data == null)
                        {
                            entry.Data = new DataBuffer();
                        }
                        // The caller's data object is not kept; Assign is applied to a buffer the
                        // entry owns, and that buffer is reused across later stores.
                        entry.Data.Assign(data);
                    }
                }
                else
                {
                    // With no match and no unused entry the list grows; CapacityLimit is not
                    // checked here, only in Remove.
                    entry = new CacheEntry();
                    entry.Owner = this;
                    entry.Unused = false;
                    entry.Key = key;
                    entry.Data = new DataBuffer();
                    entry.Data.Assign(data);
                    FAllocatedArrays.Add(entry);
                }
            }
            finally
            {
                this.ReleaseWrite();
            }
        }

        /// <summary>
        /// Returns the entry's own buffer object after the lock is released, so a later Store with
        /// that key assigns into the same object, and Remove or ClearEntries can free it while the
        /// caller still holds it.
        /// </summary>
        public DataBuffer Find(Int64 key)
        {
            this.AcquireWrite();
            try
            {
                CacheEntry entry = null;
                Int32 index;
                Int32 last = FAllocatedArrays.Count - 1;
                index = 0;
                if(index <= last)
                {
                    last++;
                    do
                    {
                        // Find returns the first active entry whose key matches.
                        if(!(FAllocatedArrays[index] as CacheEntry).Unused && (FAllocatedArrays[index] as CacheEntry).Key == key)
                        {
                            entry = FAllocatedArrays[index] as CacheEntry;
                            break;
                        }
                        index++;
                    }
                    while(index != last);
                }
                if(entry != null)
                {
                    return entry.Data;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                this.ReleaseWrite();
            }
        }

        /// <summary>
        /// Acts on the first entry whose key matches, active or already unused, and then stops.
        /// </summary>
        public void Remove(Int64 key)
        {
            this.AcquireWrite();
            try
            {
                Int32 index;
                CacheEntry entry;
                DataBuffer oldData;
                Int32 last = FAllocatedArrays.Count - 1;
                index = 0;
                if(index <= last)
                {
                    last++;
                    do
                    {
                        // Unlike Store and Find, this test ignores the Unused flag.
                        if((FAllocatedArrays[index] as CacheEntry).Key == key)
                        {
                            (FAllocatedArrays[index] as CacheEntry).Unused = true;
                            // The entry is freed and taken out only while the list is larger than
                            // CapacityLimit; otherwise it stays as an unused entry with its buffer
                            // kept for reuse. Example: with the default 100, removing from a list
                            // of 101 frees it and leaves 100, while removing from a list of 100
                            // only marks it.
                            if(FAllocatedArrays.Count > CapacityLimit)
                            {
                                Object obj;
                                if((FAllocatedArrays[index] as CacheEntry).Data != null)
                                {
                                    oldData = (FAllocatedArrays[index] as CacheEntry).Data;
                                    obj = oldData;
                                    BindingHelper.FreeAndNil(ref obj);
                                    oldData = (DataBuffer) obj;
                                }
                                entry = FAllocatedArrays[index] as CacheEntry;
                                obj = entry;
                                BindingHelper.FreeAndNil(ref obj);
                                entry = (CacheEntry) obj;
                                // RemoveAt shifts later entries down, which is harmless because
                                // break follows at once.
                                FAllocatedArrays.RemoveAt(index);
                            }
                            break;
                        }
                        index++;
                    }
                    while(index != last);
                }
            }
            finally
            {
                this.ReleaseWrite();
            }
        }

        /// <summary>
        /// Frees the buffer and the entry object for every item, active or unused, then empties the
        /// list in one step after the loop.
        /// </summary>
        public void ClearEntries()
        {
            this.AcquireWrite();
            try
            {
                Int32 index;
                CacheEntry entry;
                DataBuffer oldData;
                Int32 last = FAllocatedArrays.Count - 1;
                index = 0;
                if(index <= last)
                {
                    last++;
                    do
                    {
                        Object obj;
                        if((FAllocatedArrays[index] as CacheEntry).Data != null)
                        {
                            oldData = (FAllocatedArrays[index] as CacheEntry).Data;
                            obj = oldData;
                            BindingHelper.FreeAndNil(ref obj);
                            oldData = (DataBuffer) obj;
                        }
                        entry = FAllocatedArrays[index] as CacheEntry;
                        obj = entry;
                        BindingHelper.FreeAndNil(ref obj);
                        entry = (CacheEntry) obj;
                        index++;
                    }
                    while(index != last);
                }
                FAllocatedArrays.Clear();
            }
            finally
            {
                this.ReleaseWrite();
            }
        }

        /// <summary>
        /// A new limit does not free or drop entries by itself; it only changes what later Remove
        /// calls do.
        /// </summary>
        public Int32 Capacity
        {
            get
            {
                return CapacityLimit;
            }
            set
            {
                CapacityLimit = value;
            }
        }
    }
    /// <summary>
    /// One slot of BufferCache; the cache reads and writes these fields only while it holds its
    /// lock.
    /// </summary>
    internal class CacheEntry
    {
        protected internal BufferCache OwnerCache;
        protected internal Int64 KeyValue;
        protected internal String LabelText;
        protected internal DataBuffer DataStore;
        protected internal Boolean IsUnused;
        public BufferCache Owner
        {
            get
            {
                return OwnerCache;
            }
            set
            {
                OwnerCache = value;
            }
        }
        public Int64 Key
        {
            get
            {
                return KeyValue;
            }
            set
            {
                KeyValue = value;
            }
        }
        public String Label
        {
            get
            {
                return LabelText;
            }
            set
            {
                LabelText = value;
            }
        }
        public DataBuffer Data
        {
            get
            {
                return DataStore;
            }
            set
            {
                DataStore = value;
            }
        }
        public Boolean Unused
        {
            get
            {
                return IsUnused;
            }
            set
            {
                IsUnused = value;
            }
        }
    }
    /// <summary>
    /// Background loop for one WebSocket connection: reports connect, polls the socket for incoming
    /// data, shuts the client down, then frees the client and reports disconnect.
    /// </summary>
    public class WebSocketReceiveThread : SBThreading.TElThread
    {
        /// <summary>
        /// Owned by the thread: Execute frees it in its finally block, so the creator should not
        /// use it after Execute ends.
        /// </summary>
        internal SBWebSocketClient.TElWebSocketClient FWSClient;

        /// <summary>
        /// Execute only closes this socket; it does not free it.
        /// </summary>
        internal SBSocket.TElSocket FSocket;

        /// <summary>
        /// May be null; both uses are guarded.
        /// </summary>
        internal IWebSocketEvents EventSink;

        protected internal override void Execute()
        {
            try
            {
                if(EventSink != null)
                {
                    // Connect is reported inside the try, so even if it throws, the finally block
                    // still frees the client and reports disconnect.
                    EventSink.FireConnect();
                }
                // Runs until Terminated is set or the socket state is no longer 4, the same state
                // the shutdown loop tests.
                while(Terminated ? false : FSocket.State == 4)
                {
                    try
                    {
                        // When CanReceive(0) reports nothing, the thread sleeps 50 ms, so an idle
                        // connection is polled at most about twenty times a second and a stop
                        // request can wait up to that long.
                        if(FSocket.CanReceive(0))
                        {
                            FWSClient.DataAvailable();
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                    catch(Exception)
                    {
                        // Any exception from polling or DataAvailable ends the loop and moves on
                        // to the shutdown steps instead of leaving Execute.
                        break;
                    }
                }
                // Errors during shutdown are swallowed, so the finally block still runs its
                // cleanup and disconnect report.
                try
                {
                    // After Close(false), the client keeps being fed incoming data until it
                    // reports inactive or the socket leaves state 4; only then is the socket
                    // closed.
                    FWSClient.Close(false);
                    while(FWSClient.Active ? FSocket.State == 4 : false)
                    {
                        FWSClient.DataAvailable();
                    }
                    FSocket.Close(false);
                }
                catch(Exception)
                {
                }
            }
            finally
            {
                Object obj = FWSClient;
                BindingHelper.FreeAndNil(ref obj);
                FWSClient = (SBWebSocketClient.TElWebSocketClient) obj;
                if(EventSink != null)
                {
                    EventSink.FireDisconnect();
                }
            }
        }

        /// <summary>
        /// Only stores the client, socket and sink and sets FreeOnTerminate; nothing is checked
        /// here, so a null client or socket shows up only when Execute runs.
        /// </summary>
        public WebSocketReceiveThread(SBWebSocketClient.TElWebSocketClient WSClient, SBSocket.TElSocket Socket, IWebSocketEvents Sink)
            : base(true)
        {
            WebSocketReceiveThread thread = this;
            FWSClient = WSClient;
            FSocket = Socket;
            EventSink = Sink;
            thread.FreeOnTerminate = true;
        }

        /// <summary>
        /// Returns the single ReceiveThreadMetaClass instance built by its static constructor.
        /// </summary>
        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return WebSocketReceiveThread.ReceiveThreadMetaClass.Instance;
        }

        /// <summary>
        /// Companion factory: ActualType reports WebSocketReceiveThread, and Create forwards its
        /// three arguments to the constructor and returns the new thread as Object.
        /// </summary>
        public class ReceiveThreadMetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly WebSocketReceiveThread.ReceiveThreadMetaClass Instance;
            protected internal ReceiveThreadMetaClass()
            {
            }
            static ReceiveThreadMetaClass()
            {
                Instance = new ReceiveThreadMetaClass();
            }
            public override Type ActualType()
            {
                return typeof(WebSocketReceiveThread);
            }

            public Object Create(SBWebSocketClient.TElWebSocketClient WSClient, SBSocket.TElSocket Socket, IWebSocketEvents Sink)
            {
                return new WebSocketReceiveThread(WSClient, Socket, Sink);
            }
        }
    }
    public class Placeholder
    {
    }
    /// <summary>
    /// Consecutive codes counting up from 39845889.
    /// </summary>
    public class XmlErrors
    {
        public const Int32 SB_ERROR_XML_INPUTFILE_NOT_EXISTS = 39845889;
        public const Int32 SB_ERROR_XML_DATAFILE_NOT_EXISTS = 39845890;
        public const Int32 SB_ERROR_XML_UNSUPPORTED_SIGNATURE_METHOD_TYPE = 39845891;
        public const Int32 SB_ERROR_XML_UNSUPPORTED_HASH_ALGORITHM = 39845892;
        public const Int32 SB_ERROR_XML_UNSUPPORTED_KEY_TYPE = 39845893;
        public const Int32 SB_ERROR_XML_INVALID_KEY_TYPE = 39845894;
        public const Int32 SB_ERROR_XML_INVALID_ENCRYPTION_METHOD = 39845895;
        public const Int32 SB_ERROR_XML_NOT_FOUND = 39845896;
        public const Int32 SB_ERROR_XML_NO_ELEMENT_ID = 39845897;
    }
    /// <summary>
    /// Ids counting up from the base value 1792, in the same pattern as DavIds.
    /// </summary>
    public class XmlIds
    {
        public const Int32 SB_SA_ID_XML_BASE = 1792;
        public const Int32 SB_SA_ID_XML_XMLREFERENCE = 1793;
        public const Int32 SB_SA_ID_XML_XMLSIGNER = 1794;
        public const Int32 SB_SA_ID_XML_XADESSIGNER = 1795;
        public const Int32 SB_SA_ID_XML_XMLVERIFIER = 1796;
        public const Int32 SB_SA_ID_XML_XADESVERIFIER = 1797;
        public const Int32 SB_SA_ID_XML_NAMESPACE = 1799;
        public const Int32 SB_SA_ID_XML_ENCRYPTOR = 1800;
        public const Int32 SB_SA_ID_XML_DECRYPTOR = 1801;
        public const Int32 SB_SA_ID_XML_KEYINFOITEM = 1802;
        public const Int32 SB_SA_ID_XML_SIGNATURE = 1803;
        public const Int32 SB_SA_ID_XAdES_SIGNATURE = 1804;
    }
    /// <summary>
    /// Unlike the sequential sets around it, these values are distinct powers of two.
    /// </summary>
    [SchemaName("XMLSignatureType")]
    public class XmlSignatureType
    {
        public const Int32 Enveloped = 1;
        public const Int32 Enveloping = 2;
        public const Int32 Detached = 4;
    }
    [SchemaName("XMLCanonicalizationMethod")]
    public class XmlCanonicalizationMethod
    {
        public const Int32 Canonical = 0;
        public const Int32 CanonicalWithComments = 1;
        public const Int32 Exclusive = 2;
        public const Int32 ExclusiveWithComments = 3;
        public const Int32 Canonical11 = 4;
        public const Int32 Canonical11WithComments = 5;
        public const Int32 Canonical11Exclusive = 6;
        public const Int32 Canonical11ExclusiveWithComments = 7;
    }
    [SchemaName("XMLSignatureMethodType")]
    public class XmlSignatureMethodType
    {
        public const Int32 Symmetric = 0;
        public const Int32 Asymmetric = 1;
    }
    /// <summary>
    /// Unknown is 0, so a zero-initialized field reads as Unknown.
    /// </summary>
    [SchemaName("XAdESVersionEnum")]
    public class XAdesVersion
    {
        public const Int32 Unknown = 0;
        public const Int32 V111 = 1;
        public const Int32 V122 = 2;
        public const Int32 V132 = 3;
        public const Int32 V141 = 4;
    }
    /// <summary>
    /// Sequential values from 0 to 16 with no gaps.
    /// </summary>
    [SchemaName("XAdESFormEnum")]
    public class XAdesForm
    {
        public const Int32 Bes = 0;
        public const Int32 Epes = 1;
        public const Int32 T = 2;
        public const Int32 C = 3;
        public const Int32 X1 = 4;
        public const Int32 X2 = 5;
        public const Int32 XL1 = 6;
        public const Int32 XL2 = 7;
        public const Int32 A = 8;
        public const Int32 Ltv = 9;
        public const Int32 Lta = 10;
        public const Int32 Ts = 11;
        public const Int32 Cades = 12;
        public const Int32 Xades = 13;
        public const Int32 Xl = 14;
        public const Int32 Xa = 15;
        public const Int32 Ext = 16;
    }
    [SchemaName("XMLEncryptedDataType")]
    public class XmlEncryptedDataType
    {
        public const Int32 Element = 0;
        public const Int32 Content = 1;
        public const Int32 External = 2;
    }
    [SchemaName("XMLKeyEncryptionType")]
    public class XmlKeyEncryptionType
    {
        public const Int32 Public = 0;
        public const Int32 Symmetric = 1;
    }
    [SchemaName("XMLKeyTransportMethod")]
    public class XmlKeyTransportMethod
    {
        public const Int32 Rsa = 0;
        public const Int32 Oaep = 1;
    }
    /// <summary>
    /// Valid is 0, so a zero-initialized field reads as Valid rather than Unknown.
    /// </summary>
    [SchemaName("XMLSignatureValidity")]
    public class XmlSignatureValidity
    {
        public const Int32 Valid = 0;
        public const Int32 Invalid = 1;
        public const Int32 Unknown = 2;
        public const Int32 Expired = 3;
        public const Int32 NotYetValid = 4;
        public const Int32 Revoked = 5;
    }
    [SchemaName("XMLReferenceTargetType")]
    public class XmlReferenceTargetType
    {
        public const Int32 ElementTarget = 0;
        public const Int32 ObjectTarget = 1;
        public const Int32 ManifestTarget = 2;
        public const Int32 SignatureTarget = 3;
    }
    [SchemaName("XMLDataType")]
    public class XmlDataType
    {
        public const Int32 Binary = 0;
        public const Int32 Text = 1;
        public const Int32 Xml = 2;
    }
}
