/*
 * Trusted-CA extension (type 3) that keeps an owned list of TElSSLTrustedCA entries and, on the
 * client side, encodes them as a two-byte total length followed by the entries. Callers create
 * entries with Add, fill them through the indexer, and free them with Remove, Clear or Destroy.
 * Each entry is written as a one-byte identifier type and its payload: nothing for minimal (0),
 * the raw hash for SHA-1 (1) or SHA-256 (3), or a length-prefixed encoded subject name (2). When
 * Server is set, the body is empty.
 */
using System;

using System.Collections;
using System.Linq;
using SBUtils;
using SBBufferUtils;
using SBConstants;
using SBSSLCommon;
using SBRDN;
using SBASN1Tree;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;

namespace SBSSLCommon
{
	public class TElTrustedCAsSSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Owns its items: each one is freed before it leaves the list.
		/// </summary>
		internal SBLists.ArrayList FTrustedCAs;

 		internal int GetCount()
		{
			int Result = FTrustedCAs.Count;
			return Result;
		}

		public TElSSLTrustedCA GetTrustedCA(int  Index)
		{
			// The 'as' cast yields null for an item that is not a TElSSLTrustedCA.
			TElSSLTrustedCA Result = FTrustedCAs[Index] as TElSSLTrustedCA;
			return Result;
		}

		protected internal override void SetExtensionType( int  Value)
		{
		}

		protected internal override int GetExtensionType()
		{
			int Result = 3;
			return Result;
		}

		protected internal override Byte[] GetExtensionData()
		{
			Byte[] Result = default(Byte[]);
			TElTrustedCAsSSLExtension This = this;
			int i = 0;
			int Len = 0;
			Byte[] B = null;
			Byte IdType = 0x0;
			TElASN1ConstrainedTag Tag = null;
			int I = 0;
			Byte[] T = null;
			try
			{
				// On the server side the extension is sent with an empty body.
				if (This.Server)
				{
					Result = EmptyArray();
				}
				else
				{
					// Reserves two bytes for the overall length, which is filled in after all
					// entries are appended.
					SetLength( ref Result, 2);
					for (i = 0; i < This.Count; i++)
					{
						switch ((int)(This[i].IdentifierType))
						{
							case (int)ITrustAnchorChoice.anchorMinimal:
								// Minimal anchors contribute only their type byte.
								SetLength( ref B, 0);
								IdType = 0;
								break;
							case (int)ITrustAnchorChoice.anchorSha1Hash:
								// Hash values are copied raw, with no length prefix of their own.
								B = CloneArray( This[i].Value);
								IdType = 1;
								break;
							case (int)ITrustAnchorChoice.anchorSha256Hash:
								B = CloneArray( This[i].Value);
								IdType = 3;
								break;
							case (int)ITrustAnchorChoice.anchorSubject:
								Tag = TElASN1ConstrainedTag.CreateInstance();
								try
								{
									This[i].RDN.SaveToTag( Tag);
									I = 0;
									Tag.SaveToBuffer( ref B, ref I);
									SetLength( ref B, I + 2);

									SetLength( ref T, I);
									Tag.SaveToBuffer( ref T, ref I);
									SetLength( ref B, I + 2);

									// The subject entry is the big-endian two-byte length of the
									// encoded name followed by the encoding; a 300-byte name gives
									// 0x01 0x2C and then 300 bytes.
									B[0] = ( Byte)(( I >> 8) & 0xFF);
									B[1] = ( Byte)(I & 0xFF);
									SBMove(T, 0, B, 2, I);
								}
								finally
								{
									object TagRef = Tag;
									FreeAndNil( ref TagRef);
									Tag = TagRef as TElASN1ConstrainedTag;
								}

								IdType = 2;
								break;
							default:
								IdType = 0;
								// Unknown identifier types are skipped, and continue bypasses the
								// append below, so they add no bytes at all.
								continue;
						}

						Len = Result == null ? 0 : Result.Length;
						// Grows the result by one type byte plus the payload; a SHA-1 entry with a
						// 20-byte hash adds 21 bytes.
						SetLength( ref Result, Len + (B == null ? 0 : B.Length) + 1);
						Result[Len] = IdType;
						SBMove( B, 0, Result, Len + 1, B == null ? 0 : B.Length);
					}
					// The length excludes its own two bytes, so with no entries the body is just
					// 0x00 0x00.
					Len = Result == null ? 0 : Result.Length - 2;
					Result[0] = ( Byte)(( Len >> 8) & 0xFF);
					Result[1] = ( Byte)(Len & 0xFF);
				}
			}
			finally
			{
				// The scratch buffers are released even if encoding throws.
				ReleaseArray( ref T);
				ReleaseArray( ref B);
			}

			return Result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}
		
		protected internal override int GetTLS13SupportedDispositions() 
		{
			int Result = default(int);
			return Result;
		}
		
		public TElTrustedCAsSSLExtension() 
		 : base()
		{
			FTrustedCAs = new SBLists.ArrayList();
		}
		
		public override void  Destroy()
		{
			// Frees every entry before the list object itself is freed.
			Clear();
	    	object ObjectRef;
			ObjectRef = FTrustedCAs; FreeAndNil( ref ObjectRef); FTrustedCAs = ObjectRef as SBLists.ArrayList;
			base.Destroy();
		}

		public override void  Assign( TElCustomSSLExtension Source)
		{
			TElTrustedCAsSSLExtension This = this;
			if (!(Source is TElTrustedCAsSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign( Source);
			int i = 0;
			int I = 0;
			// This guard keeps the do-while from reading index 0 of an empty source.
			if ((Source as TElTrustedCAsSSLExtension).Count > 0)
			{
		    	do
				{
					I = This.Add();
					This[I].FIdentifierType = (Source as TElTrustedCAsSSLExtension)[i].FIdentifierType;
					This[I].Value = (Source as TElTrustedCAsSSLExtension)[i].Value;
					// Each field is copied onto the newly added entry, and the RDN is copied
					// through Assign rather than by sharing the source's object.
					This[I].FRDN.Assign((Source as TElTrustedCAsSSLExtension)[i].FRDN);
		    		i++;
		    	} while (i != (Source as TElTrustedCAsSSLExtension).Count);
			}
		}

		public int Add()
		{
			int Result = default(int);
			// Returns the new entry's index, which callers pass to the indexer to fill the entry
			// in.
			Result = FTrustedCAs.Add(new TElSSLTrustedCA());
			return Result;
		}

		public void  Remove(int  Index)
		{
			(FTrustedCAs[Index] as TElSSLTrustedCA).Free();
			// The entry has already been freed at this point; removing it shifts every later index
			// down by one.
			FTrustedCAs.RemoveAt(Index);
		}

		public override void  Clear()
		{
			int i = 0;
			// This guard keeps the do-while from freeing index 0 of an empty list.
			if (FTrustedCAs.Count > 0)
			{
				do
				{
					(FTrustedCAs[i] as TElSSLTrustedCA).Free();
					i++;
				} while (i != FTrustedCAs.Count);
			}
			FTrustedCAs.Clear();
			base.Clear();
		}

		[System.Runtime.CompilerServices.IndexerName("TrustedCAs")]
		public TElSSLTrustedCA this[int Index]
		{
			get { return GetTrustedCA(Index); }
		}

		public int Count
		{
			get { return GetCount(); }
		}
	}
}
