using System;
using System.Collections;
using System.Windows.Forms;
using SBUtils;
using SBHIDConstants;
using SBHIDCore;

namespace SBHID
{
    public class __Global
    {
        /// <summary>
        /// Every error code in this class is ERROR_FACILITY_HID plus one of the two flags plus a
        /// small offset: for example, 149505 is 147456 + 2048 + 1, and 149761 is 147456 + 2304 + 1.
        /// </summary>
        public const int ERROR_FACILITY_HID = 147456;
        public const int ERROR_HID_ERROR_FLAG = 2048;
        public const int ERROR_HID_CORE_ERROR_FLAG = 2304;
        public const int SB_HID_ERROR_DEVICE_NOT_OPEN = 149505;
        public const int SB_HID_ERROR_DEVICE_WRITE_ONLY = 149506;
        public const int SB_HID_ERROR_DEVICE_READ_ONLY = 149507;
        public const int SB_HID_ERROR_FAILED_SET_INPUT_BUFNUM = 149508;
        public const int SB_HID_ERROR_INDEX_OUT_OF_BOUNDS = 149509;
        public const int SB_HID_ERROR_DEVICE_NO_FEATURE_REPORTS = 149510;
        /// <summary>
        /// From here the codes use ERROR_HID_CORE_ERROR_FLAG, with offsets grouped in blocks:
        /// 149776 and 149777 sit at 149760 + 16, the udev codes start at 149760 + 48, and the IOKit
        /// codes start at 149760 + 80.
        /// </summary>
        public const int SB_HID_ERROR_INVALID_DEVICE_HANDLE = 149761;
        public const int SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS = 149762;
        public const int SB_HID_ERROR_HID_LIBRARY_LOAD_FAILED = 149776;
        public const int SB_HID_ERROR_SETUP_API_LIBRARY_LOAD_FAILED = 149777;
        public const int SB_HID_ERROR_DEVICE_INTFS_ENUM_FAILED = 149778;
        public const int SB_HID_ERROR_DEVICE_INTF_DETAIL_GET_FAILED = 149779;
        public const int SB_HID_ERROR_UDEV_LIBRARY_LOAD_FAILED = 149808;
        public const int SB_HID_ERROR_UDEV_INIT_FAILED = 149809;
        public const int SB_HID_ERROR_UDEV_INIT_ENUM_FAILED = 149810;
        public const int SB_HID_ERROR_UDEV_ADD_MATCH_SUBSYSTEM_FAILED = 149811;
        public const int SB_HID_ERROR_UDEV_DEVICES_ENUM_FAILED = 149812;
        public const int SB_HID_ERROR_IOKIT_LIBRARY_LOAD_FAILED = 149840;
        public const int SB_HID_ERROR_IOKIT_INIT_FAILED = 149841;
        public const string SHIDInvalidDeviceObjectClass = "Invalid HID device object class";
        public const string SHIDInvalidDeviceHandle = "Invalid handle for HID device";
        /// <summary>
        /// Passes a fresh list and no callback, so whatever the enumeration fills into that list is
        /// what the caller receives. The caller takes ownership of the returned list.
        /// </summary>
        public static TElHIDDeviceInfoList HIDEnumerateDevices()
        {
            TElHIDDeviceInfoList enumDevicesList  = new TElHIDDeviceInfoList();
            TSBHIDEnumerateDevicesProc enumProc = null;
            SBHIDWin.__Global.HIDEnumerateDevices(enumDevicesList, enumProc, null);
            return enumDevicesList;
        }

        /// <summary>
        /// Passes no list, so EnumProc, together with the opaque Data value, is the only way this
        /// void overload can hand devices back to the caller.
        /// </summary>
        public static void HIDEnumerateDevices(TSBHIDEnumerateDevicesProc EnumProc, object Data) => SBHIDWin.__Global.HIDEnumerateDevices(null, EnumProc, Data);
    }

    /// <summary>
    /// Derives from __Global, so its constants and static methods can also be reached through the
    /// name Unit.
    /// </summary>
    public class Unit : __Global
    {}

    /// <summary>
    /// Every constructor forwards its arguments unchanged to the matching ESecureBlackboxError
    /// constructor; the overloads differ only in which error codes and format parameters they
    /// accept.
    /// </summary>
    public class EElHIDError : SBBaseClasses.ESecureBlackboxError
    {
        public EElHIDError(string AMessage) : base(AMessage)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }
        
        public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Holds TElHIDDeviceInfo objects and owns them: Delete, Clear and Destroy call Free on the
    /// entries they remove, so callers must not free an item that is still in the list.
    /// </summary>
    public class TElHIDDeviceInfoList : SBBaseClasses.TSBDisposableBase
    {
		protected ArrayList FInfos;

		protected int GetCount()
		{
			return FInfos.Count;
		}

		protected TElHIDDeviceInfo GetDeviceInfo(int Index)
		{
			// Valid indices run from 0 to Count - 1. With Count = 3, an Index of 3 fails this test
			// and raises error 149509 with the message "Index out of bounds (3).".
			if ((Index >= 0) && (Index < Count))
			{
				return FInfos[Index] as TElHIDDeviceInfo;
			}
			else
			{
				throw new EElHIDError((int)(__Global.SB_HID_ERROR_INDEX_OUT_OF_BOUNDS), "Index out of bounds ({0}).", Index);
			}
		}

        public TElHIDDeviceInfoList()
        {
			FInfos = new ArrayList();
        }

        public override void Destroy()
        {
            // Clear runs first so that every item is freed while FInfos still exists; only then is
            // the ArrayList itself released.
            Clear();
			// FreeAndNil takes a ref object, and a ref argument must match its parameter type
			// exactly. FInfos is therefore copied into an object local, passed in, and the result
			// is cast back.
			object tmp0_ = FInfos; SBUtils.__Global.FreeAndNil(ref tmp0_); FInfos = (ArrayList)tmp0_;
            base.Destroy();
        }

		/// <summary>
		/// A null AInfo is not stored; the method returns -1 instead of the index that
		/// ArrayList.Add reports.
		/// </summary>
		public int Add(TElHIDDeviceInfo AInfo)
		{
			if (AInfo != null)
			{
				return FInfos.Add(AInfo);
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Unlike Add and Delete, Insert does no checks of its own. ArrayList.Insert accepts
		/// indices 0 through Count, where an Index equal to Count appends the item.
		/// </summary>
		public void Insert(int Index, TElHIDDeviceInfo AInfo)
		{
			FInfos.Insert(Index, AInfo);
		}

		public void Delete(int Index)
		{
			// An entry is freed before it is removed, so the object is released rather than just
			// dropped from the list.
			if ((Index >= 0) && (Index < Count))
			{
				(FInfos[Index] as TElHIDDeviceInfo).Free(); FInfos.RemoveAt(Index);
			}
			else
			{
				throw new EElHIDError((int)(__Global.SB_HID_ERROR_INDEX_OUT_OF_BOUNDS), "Index out of bounds ({0}).", Index);
			}
		}

		public void Clear()
		{
			{
				int lastIndex = FInfos.Count - 1;
				// lastIndex is computed once before the loop. On an empty list it is -1, so the
				// loop body never runs and only FInfos.Clear takes effect.
				for (int i = 0; i <= lastIndex; i++)
				{
					(FInfos[i] as TElHIDDeviceInfo).Free(); FInfos[i] = null;
				}
			}
			FInfos.Clear();
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// IndexerName makes the indexer appear to other .NET languages as a property called
		/// DeviceInfos rather than Item. Reads go through GetDeviceInfo, so they get the same
		/// bounds check and error code.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("DeviceInfos")]
		public TElHIDDeviceInfo this[int Index]
		{
			get
			{
				return GetDeviceInfo(Index);
			}
		}
    }
}
