/*
 * Holds the parts of an encrypted PKCS#7 content as a list of ASN1DataSource objects, together
 * with the content type, the encryption algorithm identifier and its parameters. Parts are
 * appended one at a time, or replaced all at once by a single buffer. Reading EncryptedContent
 * joins every part in list order into one array. The object owns the parts: ClearContentParts and
 * Destroy free each part before emptying or freeing the list.
 */
using System;
using SBASN1Tree;

namespace SBPKCS7
{

	public class TElPKCS7EncryptedContent : SBBaseClasses.TSBDisposableBase
	{
		internal byte[] FContentType;
		internal byte[] FContentEncryptionAlgorithm;
		internal byte[] FContentEncryptionAlgorithmParams;
		internal bool FUseImplicitContentEncoding;
		internal SBLists.ArrayList FEncryptedContentParts;
		/// <summary>
		/// Adds a copy of DataSource rather than the caller's instance, so the list owns every part
		/// it later frees. Returns the new part's index.
		/// </summary>
		internal int AddContentPart(ASN1DataSource DataSource)
		{
			int result = 0;
			ASN1DataSource NDataSource = new ASN1DataSource();
			DataSource.Clone(NDataSource);
			result = FEncryptedContentParts.Add(NDataSource);
			return result;
		}

		/// <summary>
		/// Wraps Value in a new source and appends it, returning its index.
		/// </summary>
		internal int AddContentPart(byte[] Value)
		{
			int result = 0;
			ASN1DataSource NDataSource = new ASN1DataSource();
			NDataSource.Init(Value);
			result = FEncryptedContentParts.Add(NDataSource);
			return result;
		}

		public int AddContentPart()
		{
			int result = 0;
			result = FEncryptedContentParts.Add(new ASN1DataSource());
			return result;
		}

		internal int GetEncryptedContentPartCount()
		{
			int result = 0;
			result = FEncryptedContentParts.Count;
			return result;
		}

		internal byte[] GetEncryptedContent()
		{
			int I = 0;
			byte[] result = SBUtils.__Global.EmptyArray();
			int stopVar_I = FEncryptedContentParts.Count - 1;
			I = 0;
			if (I <= stopVar_I)
			{
				stopVar_I++;
				do
				{
					result = SBBufferUtils.__Global.SBConcatArrays(result, (FEncryptedContentParts[I] as ASN1DataSource).ToBuffer());
					checked 
					{
						I++;
					}
				}
				while (I != stopVar_I);
			}
			return result;
		}

		/// <summary>
		/// Frees all existing parts first, so the whole content becomes exactly one part holding
		/// Value.
		/// </summary>
		internal void SetEncryptedContent(byte[] Value)
		{
			ClearContentParts();
			AddContentPart(Value);
		}

		/// <summary>
		/// Creates an empty first part on demand, so it never returns a part from an empty list;
		/// later parts are ignored here.
		/// </summary>
		internal ASN1DataSource GetDataSource()
		{
			ASN1DataSource result;
			if (GetEncryptedContentPartCount() == 0)
			{
				FEncryptedContentParts.Add(new ASN1DataSource());
			}
			
			result = GetEncryptedContentPart(0);
			return result;
		}

		/// <summary>
		/// Each setter of this kind stores a copy of V, while the matching property getter returns
		/// the stored array itself.
		/// </summary>
		internal void SetContentType(byte[] V)
		{
			FContentType = SBBufferUtils.__Global.CloneArray(V);
		}

		internal void SetContentEncryptionAlgorithm(byte[] V)
		{
			FContentEncryptionAlgorithm = SBBufferUtils.__Global.CloneArray(V);
		}

		internal void SetContentEncryptionAlgorithmParams(byte[] V)
		{
			FContentEncryptionAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
		}

		public ASN1DataSource GetEncryptedContentPart(int Index)
		{
			ASN1DataSource result = FEncryptedContentParts[Index] as ASN1DataSource;
			return result;
		}


		public TElPKCS7EncryptedContent() : base()
		{
			FEncryptedContentParts = new SBLists.ArrayList();
			FUseImplicitContentEncoding = false;
		}

		public override void Destroy()
		{
			ClearContentParts();
			object Parts = FEncryptedContentParts;
			SBUtils.__Global.FreeAndNil(ref Parts);
			FEncryptedContentParts = null;
			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentEncryptionAlgorithm, ref FContentEncryptionAlgorithmParams);
			base.Destroy();
		}

		/// <summary>
		/// Frees each part before emptying the list, since the list owns them; clearing alone would
		/// drop them without freeing.
		/// </summary>
		public void ClearContentParts()
		{
			ASN1DataSource Part;
			int I = 0;
			int stopVar_I = FEncryptedContentParts.Count - 1;
			I = 0;
			if (I <= stopVar_I)
			{
				stopVar_I++;
				do
				{
					Part = FEncryptedContentParts[I] as ASN1DataSource;
					object PartRef = Part;
					SBUtils.__Global.FreeAndNil(ref PartRef);
					checked 
					{
						I++;
					}
				}
				while (I != stopVar_I);
			}
			FEncryptedContentParts.Clear();
		}

		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				SetContentType(value);
			}
		}

		public byte[] ContentEncryptionAlgorithm
		{
			get
			{
				return FContentEncryptionAlgorithm;
			}
			set
			{
				SetContentEncryptionAlgorithm(value);
			}
		}

		public byte[] ContentEncryptionAlgorithmParams
		{
			get
			{
				return FContentEncryptionAlgorithmParams;
			}
			set
			{
				SetContentEncryptionAlgorithmParams(value);
			}
		}

		public byte[] EncryptedContent
		{
			get
			{
				return GetEncryptedContent();
			}
			set
			{
				SetEncryptedContent(value);
			}
		}

		/// <summary>
		/// Read-only access by position; parts are added only through the AddContentPart overloads.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("EncryptedContentParts")]
		public ASN1DataSource this[int Index]
		{
			get
			{
				return GetEncryptedContentPart(Index);
			}
		}

		public int EncryptedContentPartCount
		{
			get
			{
				return GetEncryptedContentPartCount();
			}
		}

		public ASN1DataSource DataSource
		{
			get
			{
				return GetDataSource();
			}
		}

		public bool UseImplicitContentEncoding
		{
			get
			{
				return FUseImplicitContentEncoding;
			}
			set
			{
				FUseImplicitContentEncoding = value;
			}
		}

	} // class TElPKCS7EncryptedContent

}
