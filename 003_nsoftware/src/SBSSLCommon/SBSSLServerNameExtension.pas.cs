/*
 * Holds a list of server names and serializes the host-name entries into the body of a TLS server
 * name extension. TElServerNameSSLExtension owns the TElSSLServerName objects in FNames: Add
 * creates them, while Remove, Clear and Destroy free them. GetExtensionData writes a two-byte list
 * length followed by one length-prefixed entry per host name, and gives an empty body on the
 * server side. Assign replaces the list with copies of another instance's entries.
 */
using System;
using SBConstants;
using SBUtils;
using SBSSLCommon;
using SBX509;
using SBSSLConstants;
using SBBaseClasses;
namespace SBSSLCommon
{
	public class TElServerNameSSLExtension : TElCustomSSLExtension
	{
		
		/// <summary>
		/// Owns its TElSSLServerName items, so every removal path frees each item before dropping
		/// it from the list.
		/// </summary>
		internal SBLists.ArrayList FNames;
		
		internal int GetCount()
		{
			int Result = FNames.Count;
			return Result;
		}
		
		
		public TElSSLServerName GetName(int Index)
		{
			// The "as" cast yields null rather than throwing if an item is not a TElSSLServerName.
			TElSSLServerName Result = FNames[Index] as TElSSLServerName;
			return Result;
		}
		
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		/// <summary>
		/// SetExtensionType ignores its argument, so this type value cannot be changed.
		/// </summary>
		protected internal override int GetExtensionType()
		{
			int Result = 0;
			return Result;
		}
		
		protected internal override byte[] GetExtensionData()
		{
			TElServerNameSSLExtension _;
			_ = this;
			int i;
			int len;
			int size;
			byte[] ArrayData = null;
			byte[] Result = default(byte[]);
			// A server sends this extension with an empty body.
			if (_.Server)
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			else
			{
				// The first two bytes are reserved for the list length, which is filled in after
				// the loop.
				SBUtils.__Global.SetLength(ref Result, 2);
				int stop = _.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						// Entries of any other name type are skipped and add no bytes.
						if (_[i].FNameType == TSBSSLServerNameType.ntHostName)
						{
							ArrayData = SBStrUtils.__Global.StrToUTF8(_[i].FName);
							byte[] nameBytes = ArrayData;
							int nameLength;
							if (nameBytes != null)
							{
								nameLength = ((System.Array) nameBytes).Length;
							}
							else
							{
								nameLength = 0;
							}
							size = nameLength;
							byte[] resultBytes = Result;
							int resultLength;
							if (resultBytes != null)
							{
								resultLength = ((System.Array) resultBytes).Length;
							}
							else
							{
								resultLength = 0;
							}
							len = resultLength;
							// Each entry adds 3 plus the name bytes: a type byte 0, a big-endian
							// two-byte length, then the UTF-8 name. For example, "ab" appends 00
							// 00 02 61 62.
							SBUtils.__Global.SetLength(ref Result, len + size + 3);
							Result[len] = (byte) 0;
							Result[len + 1] = (byte) (((int) ((uint) (size >> 8) & 0xFF)));
							Result[len + 2] = (byte) (((int) ((uint) size & 0xFF)));
							SBBufferUtils.__Global.SBMove(ArrayData, 0, Result, len + 3, size);
						}
						i++;
					}
					while (!(i == stop));
				}
				byte[] finalBytes = Result;
				int finalLength;
				if (finalBytes != null)
				{
					finalLength = ((System.Array) finalBytes).Length;
				}
				else
				{
					finalLength = 0;
				}
				// The list length excludes its own two-byte prefix. With one "ab" entry, Result is
				// 7 bytes, so size is 5 and is written as 00 05. With no names it is 00 00.
				size = finalLength - 2;
				Result[0] = (byte) (((int) ((uint) (size >> 8) & 0xFF)));
				Result[1] = (byte) (((int) ((uint) size & 0xFF)));
			}
			// ArrayData holds only the last encoded name; earlier ones were already copied into
			// Result.
			SBUtils.__Global.ReleaseArray(ref ArrayData);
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
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int Result = 5;
			return Result;
		}
		
		public TElServerNameSSLExtension()
		{
			FNames = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			// Items are freed by Clear before the list object itself is released.
			Clear();
			object _o1 = FNames;
			SBUtils.__Global.FreeAndNil(ref _o1);
			FNames = (SBLists.ArrayList) _o1;
			base.Destroy();
		}
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			TElServerNameSSLExtension _;
			_ = this;
			// Only another server name extension can be assigned; any other type throws.
			if (!((object) Source is TElServerNameSSLExtension))
			{
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			Clear();
			base.Assign(Source);
			int j;
			// Entries already present are cleared first, so the list becomes a copy of the
			// source names.
			int stop = ((object) Source as TElServerNameSSLExtension).Count - 1;
			int i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// A fresh item is appended, then the type and name are copied, so the source
					// keeps its own item objects.
					j = _.Add();
					_[j].FNameType = ((object) Source as TElServerNameSSLExtension)[i].FNameType;
					_[j].FName = ((object) Source as TElServerNameSSLExtension)[i].FName;
					i++;
				}
				while (!(i == stop));
			}
		}
		
		public int Add()
		{
			int Result = FNames.Add(new TElSSLServerName());
			return Result;
		}
		
		/// <summary>
		/// Later items shift down one index after removal.
		/// </summary>
		public void Remove(int Index)
		{
			(FNames[Index] as TElSSLServerName).Free();
			FNames.RemoveAt(Index);
		}
		
		public override void Clear()
		{
			// The base state is reset first, then every item is freed before the list is emptied
			// so that none is left unfreed.
			base.Clear();
			int i;
			int stop = FNames.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					(FNames[i] as TElSSLServerName).Free();
					i++;
				}
				while (!(i == stop));
			}
			FNames.Clear();
		}
		
		/// <summary>
		/// This is a read-only indexer published as Names. Items are changed in place through their
		/// own properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Names")]
		public TElSSLServerName this[int Index]
		{
			get
			{
				TElServerNameSSLExtension _;
				_ = this;
				return _.GetName(Index);
			}
		}
		
		public int Count
		{
			get
			{
				TElServerNameSSLExtension _;
				_ = this;
				return _.GetCount();
			}
		}
	}
	
	public class TElSSLServerName : SBBaseClasses.TSBDisposableBase
	{
		
		internal TSBSSLServerNameType FNameType;
		
		internal string FName;
		
		/// <summary>
		/// The name reference is dropped before base destruction.
		/// </summary>
		public override void Destroy()
		{
			FName = null;
			base.Destroy();
		}
		
		public TSBSSLServerNameType NameType
		{
			get
			{
				return FNameType;
			}
			set
			{
				FNameType = value;
			}
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		public TElSSLServerName()
		{
		}
		
	}
}
