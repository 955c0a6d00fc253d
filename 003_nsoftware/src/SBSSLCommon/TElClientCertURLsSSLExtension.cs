using System;

namespace SBSSLCommon
{
	/// <summary>
	/// Represents the Client Certificate URLs SSL extension.
	/// </summary>
	public class TElClientCertURLsSSLExtension : TElCustomSSLExtension {
		
		public TElClientCertURLsSSLExtension() : base() {
			FURLs = new SBLists.ArrayList();
			FChainType = TSBCertChainType.cctIndividualCerts;
		}

		/// <summary>
		/// Entries are freed by Clear before the list itself is freed, so none of them is left
		/// behind.
		/// </summary>
		public override void Destroy() {
			object TempObj;
			this.Clear();
			TempObj = FURLs;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FURLs = (SBLists.ArrayList)TempObj;
			base.Destroy();
		}
		
		internal SBLists.ArrayList FURLs;
		
		internal TSBCertChainType FChainType;
		
		internal int GetCount() {
			int Result;
			Result = FURLs.Count;
			return Result;
		}
		
		/// <summary>
		/// Assigns the source to itself.
		/// </summary>
		/// <param name="Source"> a specified TElClientCertURLsSSLExtension.
		/// </param>
		public override void Assign(TElCustomSSLExtension Source) {
			int i;
			int id;
			// The type is checked before anything changes, so a wrong source leaves this instance
			// untouched.
			if (!(Source is TElClientCertURLsSSLExtension)) {
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			this.FChainType = (Source as TElClientCertURLsSSLExtension).FChainType;
			// Each source entry is added as a new entry here, and its URL, hash and private key
			// fields are copied across.
			for (
			i = 0; i <= (Source as TElClientCertURLsSSLExtension).Count - 1; i++) {
				id = this.Add();
				this[id].FURL = (Source as TElClientCertURLsSSLExtension)[i].FURL;
				this[id].Hash = (Source as TElClientCertURLsSSLExtension)[i].Hash;
				this[id].FPrivateKey = (Source as TElClientCertURLsSSLExtension)[i].FPrivateKey;
			}
		}
		/// <summary>
		/// ArrayList.Add returns the position of the new entry, which equals Count before the call.
		/// </summary>
		public int Add() {
			int Result;
			TElSSLCertURL q;

			q = new TElSSLCertURL();
			Result = FURLs.Add(q);
			return Result;
		}
		/// <summary>
		/// The entry is freed and then removed, so the entries after it move down one index.
		/// </summary>
		public void  Remove(int Index) {
			((TElSSLCertURL)FURLs[Index]).Free();
			FURLs.RemoveAt(Index);
		}
		/// <summary>
		/// The base data is cleared first, then every URL entry is freed before the list is
		/// emptied.
		/// </summary>
		public override void  Clear() {
			int i;
			base.Clear();
			for (
			i = 0; i <= FURLs.Count - 1; i++) {
				((TElSSLCertURL)FURLs[i]).Free();
			}
			FURLs.Clear();
		}
		/// <summary>
		/// Returns the URL with the specified index.
		/// <para>
		/// Use Count to find out the actual number of available URLs.
		/// </para>
		/// </summary>
		/// <param name="Index"> the index of the URL to return.
		/// </param>
		/// <returns><para>
		/// An instance of TElSSLCertURL containing information about the requested URL.
		/// </para>
		/// </returns>
		public TElSSLCertURL GetURL(int Index) {
			TElSSLCertURL Result;
			TElSSLCertURL q;

			q = FURLs[Index] as TElSSLCertURL;
			Result = q;
			return Result;
		}
		
		/// <summary>
		/// The value is ignored, so the extension type always stays the fixed value returned below.
		/// </summary>
		protected internal override void  SetExtensionType(int Value) {
		}
		
		protected internal override int GetExtensionType() {
			int Result;

			Result = 2;
			return Result;
		}
		
		protected internal override void  SetExtensionData(byte[] Value) {
			base.SetExtensionData(Value);
		}
		
		/// <summary>
		/// This always returns an empty array, whatever URLs are held.
		/// </summary>
		protected internal override byte[] GetExtensionData() {
			byte[] Result;
			Result = SBUtils.__Global.EmptyArray();
			return Result;
		}
		
		protected internal override bool GetSupportedByTLS10() {
			bool Result;
			Result = true;
			return Result;
		}
		
		protected internal override bool GetSupportedByTLS13() {
			bool Result;
			Result = true;
			return Result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest() {
			bool Result;
			Result = false;
			return Result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition() {
			TSBSSLExtensionDisposition Result;
			Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}
		
		protected internal override int GetTLS13SupportedDispositions() {
			int Result;
			Result = 0;
			return Result;
		}
		/// <summary>
		/// Type of the certificate chains to return in certificate URLs extension.
		/// </summary>
		public TSBCertChainType ChainType {
			get {
				return FChainType;
			}
			set {
				FChainType = value;
			}
		}
		[System.Runtime.CompilerServices.IndexerName("URLs")]
		public TElSSLCertURL this[ int Index ] {
			get {
				return GetURL(Index);
			}
		}
		/// <summary>
		/// The number of URLs in the Client Certificate URLs extension.
		/// <para>
		/// To add and remove URLs, use the methods Add and Remove.
		/// </para>
		/// </summary>
		public int Count {
			get {
				int Result;
				Result = GetCount();
				return Result;
			}
		}
	}
}
