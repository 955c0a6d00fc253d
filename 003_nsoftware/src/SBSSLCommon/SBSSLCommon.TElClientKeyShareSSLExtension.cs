/*
 * Builds the TLS 1.3 key_share extension body sent in a ClientHello from a list of key shares that
 * the extension owns. Shares are added with AddShare, read through the indexer and Count, and
 * serialized by GetExtensionData, which joins each share's own encoding behind a two-byte length.
 * The extension frees its shares when they are removed or cleared, when Assign replaces them, or
 * when Destroy runs.
 */
namespace SBSSLCommon {
using System;
using SBUtils;
using SBSSLConstants;
using SBTypes;
#pragma warning disable 1591
using SBBaseClasses;
using SBLists;

#pragma warning restore 1591

	/// <summary>
    /// A custom TLS extension that contains the Client Key Share.
    /// </summary>
    public class TElClientKeyShareSSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// Holds only TElSSLKeyShare objects, and every access casts with as. The list owns them,
        /// so each removal frees the share before dropping it.
        /// </summary>
        protected internal SBLists.ArrayList FShares; // of TElSSLKeyShare

        /// <summary>
        /// Left empty because GetExtensionType fixes the type, so setting it has no effect.
        /// </summary>
        protected internal override void SetExtensionType(int Value)
        {
        }

        protected internal override int GetExtensionType()
        {
            // 51 is the key_share extension number in TLS 1.3.
            int result = 51;
            return result;
        }

        protected internal override byte[] GetExtensionData()
        {
            int Data_Len;
            // Starts empty, so with no shares the result is just two zero length bytes.
            byte[] result = SBUtils.__Global.EmptyArray();
            {
                int stop41 = FShares.Count - 1;
                for (int i = 0; i <= stop41; i++)
                    result = SBBufferUtils.__Global.SBConcatArrays(result, (FShares[i] as TElSSLKeyShare).EncodeForExtension());
            }
            byte[] srcData = result;
            int val43;
            if (result != null)
                val43 = ((System.Array)srcData).Length;
            else
                val43 = 0;
            Data_Len = val43;
            // Prefixes the total length as two bytes, high byte first. For shares encoding to 36
            // and 69 bytes, Data_Len is 105 and the prefix is 0x00 0x69.
            result = SBBufferUtils.__Global.SBConcatArrays((byte)((Data_Len >> 8) & 0xFF), (byte)(Data_Len & 0xFF), result);
            return result;
        }

        /// <summary>
        /// The extension is reported as unsupported for TLS 1.0 and supported for TLS 1.3, where it
        /// goes in the ClientHello.
        /// </summary>
        protected internal override bool GetSupportedByTLS10()
        {
            bool result = false;
            return result;
        }

        protected internal override bool GetSupportedByTLS13()
        {
            bool result = true;
            return result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool result = false;
            return result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedClientHello;
            return result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int result = 33;
            return result;
        }

        protected internal TElSSLKeyShare GetShare(int Index)
        {
            TElSSLKeyShare result = FShares[Index] as TElSSLKeyShare;
            return result;
        }

        protected internal int GetCount()
        {
            int result = FShares.Count;
            return result;
        }

        public TElClientKeyShareSSLExtension()
        {
            FShares = new SBLists.ArrayList();
        }

        /// <summary>
        /// Shares are freed before the list itself is released and set to null.
        /// </summary>
        public override void Destroy()
        {
            TElClientKeyShareSSLExtension _this = this;
            _this.ClearShares();
            object temp = FShares;
            SBUtils.__Global.FreeAndNil(ref temp);
            FShares = (SBLists.ArrayList)temp;
            base.Destroy();
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            TElClientKeyShareSSLExtension _this = this;
            // Only another client key share extension can be copied. Any other type raises
            // EConvertError before anything changes.
            if (!(Source is TElClientKeyShareSSLExtension))
            {
                throw new SBBaseClasses.EConvertError("Invalid object type");
            }
            base.Assign(Source);
            // Existing shares are freed first, so Assign replaces the list instead of appending to
            // it.
            _this.ClearShares();
            {
                int stop46 = ((Source as TElClientKeyShareSSLExtension).FShares.Count) - 1;
                // AddShare clones each share's bytes, so the copy does not share buffers with
                // Source.
                for (int i = 0; i <= stop46; i++)
                    _this.AddShare((Source as TElClientKeyShareSSLExtension)[i].NamedGroup, (Source as TElClientKeyShareSSLExtension)[i].Share);
            }
        }

        public int AddShare()
        {
            // Returns the list index of a new share whose group and data are left for the caller
            // to fill.
            int result = FShares.Add(new TElSSLKeyShare());
            return result;
        }

        public int AddShare(int NamedGroup, byte[] Share)
        {
            int result = FShares.Add(new TElSSLKeyShare());
            (FShares[result] as TElSSLKeyShare).NamedGroup = NamedGroup;
            (FShares[result] as TElSSLKeyShare).Share = SBBufferUtils.__Global.CloneArray(Share);
            return result;
        }

        public void RemoveShare(int Index)
        {
            try
            {
                (FShares[Index] as TElSSLKeyShare).Free();
            }
            finally
            {
                // Removal sits in finally, so the slot is dropped even if freeing the share
                // throws.
                FShares.RemoveAt(Index);
            }
        }

        public void ClearShares()
        {
            try
            {
                {
                    int stop47 = FShares.Count - 1;
                    for (int i = 0; i <= stop47; i++)
                        (FShares[i] as TElSSLKeyShare).Free();
                }
            }
            finally
            {
                // The list is emptied even if freeing one of the shares throws partway through.
                FShares.Clear();
            }
        }

        /// <summary>
        /// IndexerName exposes the indexer as Shares to languages that use named indexed
        /// properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Shares")]
        public TElSSLKeyShare this[int Index]
        {
            get
            {
                TElClientKeyShareSSLExtension _this = this;
                return _this.GetShare(Index);
            }
        }

        public int Count
        {
            get
            {
                TElClientKeyShareSSLExtension _this = this;
                return _this.GetCount();
            }
        }
    }
}
