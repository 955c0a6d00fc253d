/*
 * Tracks the smart cards now inserted in the system's readers and exposes each PIV card as a
 * reader object that can hand out key and certificate storage. TElCryptoCardManager keeps a live
 * list and an obsolete list of TElCryptoCardReader entries, guarded by a pooled reader/writer
 * resource. Refresh takes the write lock, rescans the readers, keeps entries whose card ID and
 * reader name still match, and moves vanished ones out, while Count and the indexer take the read
 * lock. Each reader entry owns the card context and handle it was created with and builds its PIV
 * crypto provider lazily on the first storage request, which Login relies on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security;

using SBSCWin;
using SBUtils;

using SBStreams;
using SBConstants;
using SBASN1Tree;
using SBSharedResource;
using SBSCTypes;

using SBTypes;

namespace SBCardManager
{
    [PopulateAsyncMethodsAttribute(true)]
	[ToolboxItem(false)]
	public class TElCryptoCardManager : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Entries dropped by Refresh whose crypto provider already existed; they stay alive here,
		/// with the provider flagged obsolete, until DiscardReader or Destroy frees them.
		/// </summary>
		protected internal ArrayList FObsoleteReaders;
		
		/// <summary>
		/// Entries for the cards matched or found by the latest Refresh, read through Count and the
		/// indexer.
		/// </summary>
		protected internal ArrayList FCardReaders;
		
		/// <summary>
		/// Reader/writer lock taken from the shared pool in the constructor and returned to it in
		/// Destroy or DestroyUnmanaged; Refresh, ClearInfo, GetCount and GetReaders hold it while
		/// touching the lists.
		/// </summary>
		protected internal TElSharedResource FSharedResource;
		
		/// <summary>
		/// Frees every TElCryptoCardReader in List under the write lock; the list still holds the
		/// freed references afterwards, so the caller must free or clear it, as Destroy does.
		/// </summary>
		protected internal void ClearInfo(ArrayList List)
		{
			FSharedResource.WaitToWrite();
			try
			{
				int tmpStep = 1;
				int tmpTo = List.Count - 1;
				if (tmpTo >= 0)
				{
					tmpTo++;
					for (int i = 0; i != tmpTo; i += tmpStep)
					{
						TElCryptoCardReader Reader = List[i] as TElCryptoCardReader;
                        if (Reader != null)
						{
							object tmpObj = Reader;
							SBUtils.__Global.FreeAndNil(ref tmpObj);
							Reader = (TElCryptoCardReader)tmpObj;
						}
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		protected internal int GetCount()
		{
			FSharedResource.WaitToRead();
			try
			{
				return FCardReaders.Count;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCryptoCardReader GetReaders(int Index)
		{
			FSharedResource.WaitToRead();
			try
			{
				// An out-of-range Index throws from ArrayList, and the finally block still
				// releases the read lock.
				TElCryptoCardReader tmpResult = FCardReaders[Index] as TElCryptoCardReader;
				return tmpResult;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		public TElCryptoCardManager(SBBaseClasses.TSBComponentBase AOwner)
		{
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			
			FCardReaders = new ArrayList();
			FObsoleteReaders = new ArrayList();
		}
		public TElCryptoCardManager() : this((SBBaseClasses.TSBComponentBase)null)
		{
		}
		
		/// <summary>
		/// Order matters: readers are freed while the lock still exists, then the two lists, and
		/// only then is the lock returned to the pool.
		/// </summary>
		public override void Destroy()
		{
			
			ClearInfo(FCardReaders);
			ClearInfo(FObsoleteReaders);
			object tmpObj = FCardReaders;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FCardReaders = (ArrayList)tmpObj;
			tmpObj = FObsoleteReaders;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FObsoleteReaders = (ArrayList)tmpObj;
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FSharedResource);
			base.Destroy();
		}
		
		/// <summary>
		/// Releases only the pooled lock and leaves the reader lists alone; an exception goes to
		/// the default handler and is rethrown only when the handler returns true.
		/// </summary>
		public override void DestroyUnmanaged()
		{
			try
			{
				SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FSharedResource);
				GC.SuppressFinalize(this);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw ;
			}
		}
		
		/// <summary>
		/// Rescans under the write lock in three passes: mark all entries obsolete, revive or
		/// create entries for inserted PIV cards, then sweep what is still obsolete. For example,
		/// if a card moves from reader A to reader B, the A entry stays obsolete and is swept, and
		/// a new entry is made for B, because a match needs both card ID and reader name.
		/// </summary>
		[SecuritySafeCritical]
		public void  Refresh()
		{
			IntPtr CardCtx = new IntPtr(0);
			
			byte[] BytesCardID = null;
			byte[] BytesData = null;
			byte[] BytesAID = null;
			byte[] BytesModulus = null;
			byte[] BytesExponent = null;
			IntPtr CardHandle = new IntPtr(0);
			SBSCWin.SCARD_READERSTATE ReaderState = new SBSCWin.SCARD_READERSTATE();
			
			FSharedResource.WaitToWrite();
			SBStringList.TElStringList ReadersList = null;
			object tmpObj;
			try
			{
				// Assume every known card is gone; the scan below clears the flag on each match.
				int tmpStep = 1;
				int tmpTo = FCardReaders.Count - 1;
				if (tmpTo >= 0)
				{
					tmpTo++;
					for (int i = 0; i != tmpTo; i += tmpStep)
					{
						TElCryptoCardReader Reader = FCardReaders[i] as TElCryptoCardReader;
						Reader.FObsolete = true;
					}
				}
				bool NewCtxRequired = false;
				bool CtxInUse = false;
				// One context serves the whole scan; it is handed to every entry created in this
				// pass, or released at the end if none was created.
				if (SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCEstablishContext(ref CardCtx)))
				{
					if (SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCListReaders(CardCtx, ref ReadersList)))
					{
						tmpStep = 1;
						tmpTo = ReadersList.Count - 1;
						if (tmpTo >= 0)
						{
							tmpTo++;
							for (int i = 0; i != tmpTo; i += tmpStep)
							{
								string ReaderName = ReadersList[i];
								// A reader whose status cannot be read is skipped, as is one with
								// no card inserted.
								if (!SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCGetReaderStatus(CardCtx, ReadersList[i], ref ReaderState)))
								{
								}
								else
								{
									if (!SBSCWin.__Global.SCIsCardInserted(ref ReaderState))
										continue;
									if (SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCCardConnect(CardCtx, ref ReaderState, ref CardHandle)))
									{
										//Don't trust ATR: it may not be unique for all cards.
										//Instead, try to select PIV application - if it fails, then we surely know that this is not a PIV card.
										if (SBSCWin.__Global.SCSuccess((uint)SBPIVKey.__Global.PivSelectDefaultApplication(CardHandle)))
										{
										}
										else
										{
											SBSCWin.__Global.SCCardDisconnect(CardHandle);
											continue;
										}
										if (SBSCWin.__Global.SCSuccess(SBPIVKey.__Global.PivGetCHUID(CardHandle, ref BytesCardID)))
										{
										}
										else
										{
											SBSCWin.__Global.SCCardDisconnect(CardHandle);
											continue;
										}
										// Looks for a still-obsolete entry with the same CHUID
										// bytes and reader name; since only obsolete entries
										// match, an entry is revived at most once per pass.
										int Reader = 0;
										TElCryptoCardReader CardReader = null;
										while (true)
										{
											if (Reader == FCardReaders.Count)
											{
												break;
											}
											CardReader = FCardReaders[Reader] as TElCryptoCardReader;
											if ((CardReader.FObsolete && SBBufferUtils.__Global.CompareMem(CardReader.FCardID, BytesCardID)) && (CardReader.FReaderName == ReaderName))
											{
												CardReader.FObsolete = false;
												break;
											}
											Reader++;
											CardReader = null;
										}
                                        // No match, so the new entry takes ownership of this
                                        // context and handle; on a match the fresh buffers are
                                        // released instead and the old entry keeps its own handle.
                                        if (CardReader == null)
										{
											CardReader = new TElCryptoCardReader();
											CardReader.FCardID = BytesCardID;
											CardReader.FCardData = BytesData;
											CardReader.FAID = BytesAID;
											CardReader.FCardCtx = CardCtx;
											CtxInUse = true;
											CardReader.FCardHandle = CardHandle;
											CardReader.FReaderName = ReaderName;
											CardReader.FModulus = BytesModulus;
											CardReader.FExponent = BytesExponent;
											CardReader.FObsolete = false;
											FCardReaders.Add(CardReader);
										}
										else
											SBUtils.__Global.ReleaseArrays(ref BytesCardID, ref BytesData, ref BytesAID, ref BytesModulus, ref BytesExponent);
										// True only for a revived entry, so the handle just opened
										// is closed and the older one stays in use.
										if (CardReader.FCardHandle != CardHandle)
											SBSCWin.__Global.SCCardDisconnect(CardHandle);
										// This is set when a reused entry holds a context from an
										// earlier pass. This pass's context is released after
										// the scan unless a new entry keeps it.
										if (CardReader.FCardCtx != CardCtx)
											NewCtxRequired = true;
									}
								}
							}
						}
					}
					ReadersList.Clear();
					tmpObj = ReadersList;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
					ReadersList = (SBStringList.TElStringList)tmpObj;
					// The context is released here only if no new entry was given it; otherwise
					// those entries now hold it.
					if (!CtxInUse)
						SBSCWin.__Global.SCReleaseContext(CardCtx);
				}
				int I = 0;
				TElCryptoCardReader Reader2 = null;
				while (true)
				{
					if (I >= FCardReaders.Count)
					{
						break;
					}
					Reader2 = FCardReaders[I] as TElCryptoCardReader;
					if (Reader2 == null)
						FCardReaders.RemoveAt(I);
					else if (Reader2 != null && Reader2.FObsolete)
					{
						FCardReaders.RemoveAt(I);
						// An entry with no provider is freed at once; one with a provider is
						// parked in FObsoleteReaders with the provider marked obsolete, and
						// DiscardReader or Destroy frees it later.
						if (Reader2.FCryptoProv == null)
						{
							tmpObj = Reader2;
							SBUtils.__Global.FreeAndNil(ref tmpObj);
							Reader2 = (TElCryptoCardReader)tmpObj;
						}
						else
						{
							FObsoleteReaders.Add(Reader2);
							Reader2.FCryptoProv.IsObsolete = true;
						}
					}
					else
						I++;
				}
			}
			finally
			{
				// Runs on every exit, so the list is freed and the write lock released even when a
				// call above throws.
				tmpObj = ReadersList;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				ReadersList = (SBStringList.TElStringList)tmpObj;
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Frees Reader only if it sits in the obsolete list; live entries and unknown objects are
		/// left untouched.
		/// </summary>
		public void  DiscardReader(TElCryptoCardReader Reader)
		{
			int I = FObsoleteReaders.IndexOf(Reader);
			if (I >= 0)
			{
				FObsoleteReaders.RemoveAt(I);
				object tmpObj = Reader;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				Reader = (TElCryptoCardReader)tmpObj;
			}
		}
		public int Count
		{
			get
			{ 
				return GetCount();
			}
		}
		/// <summary>
		/// Exposed to other .NET languages under the name CardReaders; each access takes the read
		/// lock through GetReaders.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CardReaders")]
		public TElCryptoCardReader this[int Index]
		{
			get
			{ 
				return GetReaders(Index);
			}
		}
	}
	
	[ToolboxItem(false)]
	public class TElCryptoCardReader : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// CHUID bytes read in Refresh; together with FReaderName they identify this entry across
		/// rescans.
		/// </summary>
		protected internal byte[] FCardID;
		protected internal byte[] FAID;
		protected internal byte[] FCardData;
		protected internal byte[] FModulus;
		protected internal byte[] FExponent;
		/// <summary>
		/// Released in Destroy; the context may be shared with other entries created in the same
		/// Refresh pass.
		/// </summary>
		protected internal IntPtr FCardCtx;
		protected internal IntPtr FCardHandle;
		protected internal string FReaderName;
		/// <summary>
		/// Set at the start of each Refresh and cleared when the same card is seen again in the
		/// same reader.
		/// </summary>
		protected internal bool FObsolete;
		
		protected internal SBUniversalKeyStorage.TElUniversalKeyStorage FStorage;
		protected internal SBCryptoProvCard.TElSmartCardCryptoProvider FCryptoProv;
		
		/// <summary>
		/// Reselects the PIV application on every CardType read, so each access talks to the card;
		/// any failure reports ctUnknown.
		/// </summary>
		protected internal SBCardCommon.TSBCryptoCardType GetCardType()
		{
			byte[] OutData = null;
			SBCardCommon.TSBCryptoCardType tmpResult;
			if (SBSCWin.__Global.SCSuccess((uint)SBPIVKey.__Global.PivSelectDefaultApplication(FCardHandle)))
				tmpResult = SBCardCommon.TSBCryptoCardType.ctPIV;
			else
				tmpResult = SBCardCommon.TSBCryptoCardType.ctUnknown;
			SBUtils.__Global.ReleaseArray(ref OutData);
			return tmpResult;
		}
		
		protected internal string GetCardID()
		{
			return SBBufferUtils.__Global.BinaryToString(FCardID);
		}
		
		/// <summary>
		/// Every buffer and the name start as empty values rather than null.
		/// </summary>
		public TElCryptoCardReader()
		{
			FCardID = SBUtils.__Global.EmptyArray();
			FAID = SBUtils.__Global.EmptyArray();
			FReaderName = SBStrUtils.__Global.EmptyString;
			FCardData = SBUtils.__Global.EmptyArray();
			FModulus = SBUtils.__Global.EmptyArray();
			FExponent = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Closes the card handle and context first, then frees the storage and provider, then
		/// releases the buffers and clears the name.
		/// </summary>
		[SecuritySafeCritical]
		public override void Destroy()
		{
			SBSCWin.__Global.SCCardDisconnect(FCardHandle);
			SBSCWin.__Global.SCReleaseContext(FCardCtx);
			
			object tmpObj;
			if (FStorage != null)
			{
				tmpObj = FStorage;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FStorage = (SBUniversalKeyStorage.TElUniversalKeyStorage)tmpObj;
			}
			
			if (FCryptoProv != null)
			{
				tmpObj = FCryptoProv;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FCryptoProv = (SBCryptoProvCard.TElSmartCardCryptoProvider)tmpObj;
            }
			
			SBUtils.__Global.ReleaseArrays(ref FCardID, ref FAID, ref FCardData, ref FModulus, ref FExponent);
			SBUtils.__Global.SetLength(ref FReaderName, 0);
			base.Destroy();
		}
		
		/// <summary>
		/// Returns the cached FStorage if set; otherwise, for a PIV card, returns a new certificate
		/// storage wired to the crypto provider. The provider is built only once, configured with
		/// the reader name as UTF-8 and the card handle as a 64-bit buffer. The result is not
		/// cached here, so repeated calls return separate storages sharing one provider. A non-PIV
		/// card gives null.
		/// </summary>
		public SBUniversalKeyStorage.TElUniversalKeyStorage GetKeyStorage()
		{
			SBUniversalKeyStorage.TElUniversalKeyStorage Result = null;
			if (FStorage != null)
				Result = FStorage;
			else if (CardType == SBCardCommon.TSBCryptoCardType.ctPIV)
			{
				Result = new SBUniversalCertStorage.TElUniversalCertStorage();
				if (FCryptoProv == null)
				{
					FCryptoProv = new SBCryptoProvCardPIV.TElPIVCardCryptoProvider();
					FCryptoProv.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_READER_NAME, SBStrUtils.__Global.StrToUTF8(FReaderName));
					FCryptoProv.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_SC_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(FCardHandle.ToInt64()));
				}
				Result.CryptoProvider = FCryptoProv;
            }
			return Result;
		}
		
		/// <summary>
		/// Caches the GetKeyStorage result in FStorage, so later calls to either method return the
		/// same object; returns null when there is no storage or it is not a certificate storage.
		/// </summary>
		public SBUniversalCertStorage.TElUniversalCertStorage GetCertStorage()
		{
			SBUniversalCertStorage.TElUniversalCertStorage tmpResult = null;
			if (FStorage == null)
				FStorage = GetKeyStorage();
			if (FStorage != null && FStorage is SBUniversalCertStorage.TElUniversalCertStorage)
				tmpResult = FStorage as SBUniversalCertStorage.TElUniversalCertStorage;
			return tmpResult;
		}

        /// <summary>
        /// Stores the PIN in the PIV provider options. FCryptoProv exists only after GetKeyStorage
        /// or GetCertStorage has created it, so one of them must be called first.
        /// </summary>
        public void Login(String PIN)
        {
            (FCryptoProv.Options as SBCryptoProvCardPIV.TElPIVCardCryptoProviderOptions).OperationPIN = PIN;
        }
		public SBCardCommon.TSBCryptoCardType CardType
		{
			get
			{ 
				return GetCardType();
			}
		}
		
		public string Name
		{
			get
			{ 
				return FReaderName;
			}
		}
		
		public string CardID
		{
			get
			{ 
				return GetCardID();
			}
		}
	}
}
namespace SBCardCommon
{
	public class __Global
	{
	}
	
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Adds no members; all of its behaviour is inherited from TSBDisposableBase.
	/// </summary>
	public class TElSmartCardObject : SBBaseClasses.TSBDisposableBase
	{
	}
}
