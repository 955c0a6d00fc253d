/*
 * Holds the enveloped-data part of a PKCS#7 message: version, a list of recipient objects it owns,
 * the encrypted content, originator certificate and CRL storages, and unprotected attributes, all
 * created in the constructor. Recipients are created empty by AddRecipient and looked up by index;
 * removing them or calling Clear also frees them. SaveToBuffer leaves the encoding to the owning
 * message, which writes into a temporary ASN.1 tag whose first field is then serialized into the
 * caller's buffer. Destroy clears the contents before freeing each owned object.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBLists;
using SBCustomCertStorage;
using SBCRLStorage;
using SBPKCS7Utils;
using SBUtils;

namespace SBPKCS7
{
	public class TElPKCS7EnvelopedData : TSBDisposableBase
	{
		internal int FVersion;
		internal ArrayList FRecipientList;
		internal TElPKCS7EncryptedContent FEncryptedContent;
		internal TElMemoryCertStorage FOriginatorCertificates;
		internal TElMemoryCRLStorage FOriginatorCRLs;
		internal TElPKCS7Attributes FUnprotectedAttributes;
		internal TElPKCS7Message FOwner;


		internal int GetRecipientCount()
		{
			int Result = default(int);
			try
			{
				Result = FRecipientList.Count;
				return Result;
			}
			finally
			{
			}
		}


		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}


		/// <summary>
		/// Recipients are removed from the front and freed one by one; the originator storages are
		/// emptied only if still alive, and the attribute count is reset to zero.
		/// </summary>
		internal void Clear()
		{
			TElPKCS7Recipient rec = null;
			while (FRecipientList.Count > 0)
			{
				rec = FRecipientList[0] as TElPKCS7Recipient;
				FRecipientList.RemoveAt(0);
				object recObj = rec;
				SBUtils.__Global.FreeAndNil(ref recObj);
				rec = (TElPKCS7Recipient)recObj;
			}
			if (SBUtils.__Global.IsAlive(FOriginatorCertificates))
			{
				FOriginatorCertificates.Clear();
			}
			if (SBUtils.__Global.IsAlive(FOriginatorCRLs))
			{
				FOriginatorCRLs.Clear();
			}
			FUnprotectedAttributes.Count = 0;
		}


		[System.Runtime.CompilerServices.IndexerName("Recipients")]
		public TElPKCS7Recipient this[int Index] { get { return GetRecipient(Index); } }


		/// <summary>
		/// An index at or beyond the count returns null instead of throwing.
		/// </summary>
		public TElPKCS7Recipient GetRecipient(int Index)
		{
			TElPKCS7Recipient Result = default(TElPKCS7Recipient);
			try
			{
				if (Index < FRecipientList.Count)
				{
					Result = FRecipientList[Index] as TElPKCS7Recipient;
				}
				else
				{
					Result = null;
				}
				return Result;
			}
			finally
			{
			}
		}


		public int RecipientCount { get { return GetRecipientCount(); } }


		public TElPKCS7EncryptedContent EncryptedContent { get { return FEncryptedContent; } }


		public TElMemoryCertStorage OriginatorCertificates { get { return FOriginatorCertificates; } }


		public TElMemoryCRLStorage OriginatorCRLs { get { return FOriginatorCRLs; } }


		public TElPKCS7Attributes UnprotectedAttributes { get { return FUnprotectedAttributes; } }


		public TElPKCS7EnvelopedData() : base()
		{
			FEncryptedContent = new TElPKCS7EncryptedContent();
			FRecipientList = new ArrayList();
			FOriginatorCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
			FOriginatorCRLs = new TElMemoryCRLStorage();
			FUnprotectedAttributes = new TElPKCS7Attributes();
		}

		public override void Destroy()
		{
			this.Clear();
			object obj = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRecipientList = (ArrayList)obj;
			obj = FEncryptedContent;
			SBUtils.__Global.FreeAndNil(ref obj);
			FEncryptedContent = (TElPKCS7EncryptedContent)obj;
			obj = FOriginatorCertificates;
			SBUtils.__Global.FreeAndNil(ref obj);
			FOriginatorCertificates = (TElMemoryCertStorage)obj;
			obj = FOriginatorCRLs;
			SBUtils.__Global.FreeAndNil(ref obj);
			FOriginatorCRLs = (TElMemoryCRLStorage)obj;
			obj = FUnprotectedAttributes;
			SBUtils.__Global.FreeAndNil(ref obj);
			FUnprotectedAttributes = (TElPKCS7Attributes)obj;
			base.Destroy();
		}


		/// <summary>
		/// Returns the new recipient's index as given by ArrayList.Add, so the caller can fill it
		/// in through GetRecipient.
		/// </summary>
		public int AddRecipient()
		{
			int Result = default(int);
			try
			{
				Result = FRecipientList.Add(new TElPKCS7Recipient());
				return Result;
			}
			finally
			{
			}
		}


		/// <summary>
		/// Returns false and changes nothing when the index is at or beyond the count; otherwise
		/// the recipient is removed and freed.
		/// </summary>
		public bool RemoveRecipient(int Index)
		{
			TElPKCS7Recipient rec = null;
			bool Result = default(bool);
			try
			{
				if (Index < FRecipientList.Count)
				{
					rec = FRecipientList[Index] as TElPKCS7Recipient;
					FRecipientList.RemoveAt(Index);
					object recObj = rec;
					SBUtils.__Global.FreeAndNil(ref recObj);
					rec = (TElPKCS7Recipient)recObj;
					Result = true;
				}
				else
				{
					Result = false;
				}
				return Result;
			}
			finally
			{
			}
		}



		/// <summary>
		/// Size goes in as the space available at StartIndex and is passed on to the field's
		/// SaveToBuffer, which may change it. FOwner must be set, and when it writes no field the
		/// result is false.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag data = null;
			byte[] buf = null;
			bool Result = default(bool);
			Result = false;
			data = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveEnvelopedData(data);
				if (data.Count > 0)
				{
					SBUtils.__Global.SetLength(ref buf, Size);
					Result = data.GetField(0).SaveToBuffer(ref buf, ref Size);
					if (Result)
					{
						// Buffer is written only after a successful save, so a failed save leaves
						// it untouched.
						SBBufferUtils.__Global.SBMove(buf, 0, Buffer, StartIndex, Size);
					}
					SBUtils.__Global.ReleaseArray(ref buf);
				}
				return Result;
			}
			finally
			{
				object dataObj = data;
				SBUtils.__Global.FreeAndNil(ref dataObj);
				data = (TElASN1ConstrainedTag)dataObj;
			}
		}
	}
}
