/*
 * Wraps access to Windows HID devices in static methods that take and return a plain Object.
 * HIDEnumerateDevices walks device interfaces through native calls. It keeps entries whose
 * property 7 reads exactly "HIDClass" and whose property 9 is non-empty, and passes each path to
 * DoEnumerate. DoEnumerate builds a TElHIDDeviceInfo, lets the callback veto it and adds it to the
 * list. HIDOpenDevice wraps an opened handle and a ManualResetEvent in a velsaNo.Mz. Every other
 * method that uses a device first checks that its argument is that type, and most also check the
 * handle. Reads and writes reset and wait on that one event, so two transfers on one device at
 * once would share a signal.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
#pragma warning disable 0219, 0420, 1570, 1591
#pragma warning disable 672, 169
#pragma warning disable CA1401 // P/Invoke method '***' should not be visible
#region Global namespace extensions
namespace SBHIDWin {
  using SBHID;

  /// <summary>
  /// Unit at the end derives from this class and adds nothing, so these statics are reachable
  /// through either name.
  /// </summary>
  public class __Global {
    
    [SecuritySafeCritical]
    public static void HIDEnumerateDevices(SBHID.TElHIDDeviceInfoList List,
								SBHID.TSBHIDEnumerateDevicesProc EnumProc,
								Object Data) {
      Guid HidGuid;
      // HidGuid is filled here and then passed to the first native call and to every per-index
      // query below.
      velsaNo.MG.EH(out HidGuid);
      // A result of -1 means failure; the method then returns quietly, with List untouched and the
      // callback never called.
      IntPtr hDeviceInfo = velsaNo.MX.L(ref HidGuid, IntPtr.Zero, IntPtr.Zero, 18);
      if (hDeviceInfo == new IntPtr(-1)) 
        return;
      try {
        // Index queried on each pass. It rises by one whether or not the entry was accepted, and
        // the loop ends only on error 259 or by an exception.
        uint i = 0;
        
        while (true) {
          velsaNo.MY oDeviceInterfaceData = new velsaNo.MY();
          oDeviceInterfaceData.L = (uint) Marshal.SizeOf(typeof(velsaNo.MY));
          bool success = velsaNo.MX.L(hDeviceInfo, IntPtr.Zero, ref HidGuid, i, ref oDeviceInterfaceData);
          if (!success) {
              // Any error other than 259 aborts the whole enumeration with EElHIDError carrying
              // the native code; the finally block still runs.
              uint err = (uint) Marshal.GetLastWin32Error();
              if (err == 259) 				// no more items
                break;
              throw new SBHID.EElHIDError(149778, (int) err, "Failed to enumerate device interfaces (error code: {0})", (int) err);
          }
          uint sz = 0;
          
          // it's here to obtain detail size (see description of this call)
          velsaNo.MX.S(hDeviceInfo, ref oDeviceInterfaceData, IntPtr.Zero, 0, ref sz, IntPtr.Zero);
    
          // Goes on only when the probe reported a non-zero size together with last error 122;
          // otherwise the entry is skipped and the index advanced.
          if ( (sz > 0) && (Marshal.GetLastWin32Error() == 122) ) {
            // With sz = 264, 264 - 4 = 260 passes, while 265 throws. sz is unsigned, so a value of
            // 1 to 3 wraps to a huge number and also throws.
            if (sz - 4 > 260)							// what the size above MAX_PATH
               throw new SBHID.EElHIDError(149779, (int) 0, "Failed to get device interface detail (required size is too big)");
           
            velsaNo.Ml detailData = new velsaNo.Ml();
            // The size field depends on pointer width: 8 in a 64-bit process, otherwise 4 plus the
            // system character size (6 with two-byte characters).
            if (IntPtr.Size == 8)
                detailData.L = 8;
            else
              detailData.L = (uint) (4 + Marshal.SystemDefaultCharSize);
              
            velsaNo.Mb dataDescriptor = new velsaNo.Mb();
            dataDescriptor.J = (uint) Marshal.SizeOf(typeof(velsaNo.Mb));
    
            // real call
            success = velsaNo.MX.L(hDeviceInfo, ref oDeviceInterfaceData, ref detailData, sz, ref sz, ref dataDescriptor);
            if (!success) {
              uint err = (uint) Marshal.GetLastWin32Error();
              throw new SBHID.EElHIDError(149779, (int) err, "Failed to get device interface detail (error code: {0})", (int) err);
            }
            // Each string property is read in two calls. The first, with a null buffer and zero
            // length, only sets sz; the StringBuilder is then sized from sz and the second call
            // fills it. The comparison with "HIDClass" is exact and case-sensitive.
            velsaNo.MX.k(hDeviceInfo, ref dataDescriptor, 7, 0, null, 0, ref sz);
            StringBuilder nbuffer = new StringBuilder((int) sz);
            bool isOK = velsaNo.MX.k(hDeviceInfo, ref dataDescriptor, 7, 0, nbuffer, sz, ref sz);
            string name = nbuffer.ToString();
            if (isOK && name == "HIDClass") {
                // Same two-step read for property 9. Its text is only tested for being non-empty
                // and is not used further.
                velsaNo.MX.k(hDeviceInfo, ref dataDescriptor, 9, 0, null, 0, ref sz);
                nbuffer = new StringBuilder((int) sz);
                isOK = velsaNo.MX.k(hDeviceInfo, ref dataDescriptor, 9, 0, nbuffer, sz, ref sz);
                name = nbuffer.ToString();
                if (isOK && (name != null) && (name.Length > 0)) {
                    // DoEnumerate may drop the device without raising, so a matching interface
                    // does not always reach List.
                    DoEnumerate(detailData.dir, EnumProc, Data, List);
                }
            }
          }
          ++i;
        }
      } finally {
        // Runs on normal exit and after every thrown error, so hDeviceInfo is passed to this call
        // once per enumeration.
        velsaNo.MX.L(hDeviceInfo);
      }
    }
    
    
    [SecuritySafeCritical]
    public static Object HIDOpenDevice(String Path, bool ReadWriteAccess) {
      // With ReadWriteAccess false the open asks for no access rights at all.
      uint access = 0;
      if (ReadWriteAccess)
        access = 0xC0000000;			// GENERIC_READ | GENERIC_WRITE
      uint flags = 0x40000000;			// FILE_FLAG_OVERLAPPED
      Microsoft.Win32.SafeHandles.SafeFileHandle handle = velsaNo.Ma.a(Path, access, 3, IntPtr.Zero, 3, flags, IntPtr.Zero);
      // A null or invalid handle makes the method return null rather than throw.
      if (HIDIsInvalidDevice(handle)) return null;

      // The event starts non-signalled and its handle is copied into diu.S. The read and write
      // methods copy diu into unmanaged memory for each call, so this one event is what every
      // transfer on the device waits on.
      Object Result = new velsaNo.Mz();
      ((velsaNo.Mz) Result).U(handle);
      ((velsaNo.Mz) Result).b = new ManualResetEvent(false);
      ((velsaNo.Mz) Result).diu.S = ((velsaNo.Mz) Result).b.Handle;
      // If this fails, HIDSetNumberInputBuffers throws, so the open ends in an exception instead
      // of a null return.
      HIDSetNumberInputBuffers(Result, 64);
      return Result;
    }
    
    
    [SecuritySafeCritical]
    public static void HIDCloseDevice(Object Device) {
        // Any other type, including null, is ignored without error.
        if (Device is velsaNo.Mz) {
            velsaNo.Mz d = (velsaNo.Mz) Device;
            if (d.xA() != null) d.xA().Close();
            if (d.b != null) {
                d.b.Close();
                d.b = null;
            }
            // FreeAndNil receives the method's own copy of the parameter, so the caller's
            // reference is left as it was.
            SBUtils.__Global.FreeAndNil(ref Device);
            d = (velsaNo.Mz) Device;
        }
    }
  
    
    [SecuritySafeCritical]
    public static int HIDReadTimeout(Object Device, byte[] Buffer, int StartIndex, int Count, int Timeout) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      // Reset before issuing the transfer, so a signal left from an earlier one cannot satisfy
      // WaitOne.
      ADevice.b.Reset();
      // Buffer stays pinned and the unmanaged copy of diu stays allocated until the finally block,
      // which runs on every exit, timeouts included. StartIndex and Count are not range-checked
      // here.
      GCHandle hBuf = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
      IntPtr ovrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(velsaNo.Mo)));
        
      try {
        Marshal.StructureToPtr(ADevice.diu, ovrPtr, false);
        // A false return is tolerated only with last error 997. Any other error passes the handle
        // to velsaNo.Ma.U and returns 0.
        if ((!velsaNo.Ma.f(ADevice.xA(), Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), Count, System.IntPtr.Zero, ovrPtr))
					    && (Marshal.GetLastWin32Error() != 997)) {
          velsaNo.Ma.U(ADevice.xA());
          return 0;
        } 
        
        // A negative Timeout skips the wait and goes straight to the result query. A Timeout of 0
        // only checks whether the event is already set.
        if ((Timeout >= 0) && (!ADevice.b.WaitOne(Timeout))) {
          velsaNo.Ma.U(ADevice.xA());
          return 0;
        } 
        
        int sz;
        // A failed result query yields 0, the same value as a timeout or start failure, so callers
        // cannot tell these cases apart.
        if (!velsaNo.Ma.f(ADevice.xA(), ovrPtr, out sz, true))
          sz = 0;
            
        return (int) sz;
      } finally {
        hBuf.Free();
        Marshal.FreeHGlobal(ovrPtr);
      }
    }
    
    
    [SecuritySafeCritical]
    public static int HIDWriteTimeout(Object Device, byte[] Buffer, int StartIndex, int Count, int Timeout) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      // Follows HIDReadTimeout step for step with the write call in place of the read, and uses
      // the same event, timeout rules and 0 result on failure.
      ADevice.b.Reset();
      GCHandle hBuf = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
      IntPtr ovrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(velsaNo.Mo)));
        
      try {
        Marshal.StructureToPtr(ADevice.diu, ovrPtr, false);
        if ((!velsaNo.Ma.s(ADevice.xA(), Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), Count, 0, ovrPtr))
                        && (Marshal.GetLastWin32Error() != 997)) {
          velsaNo.Ma.U(ADevice.xA());
          return 0;
        } 
        
        if ((Timeout >= 0) && (!ADevice.b.WaitOne(Timeout))) {
          velsaNo.Ma.U(ADevice.xA());
          return 0;
        } 
    
        int sz;
        if (!velsaNo.Ma.f(ADevice.xA(), ovrPtr, out sz, true))
          sz = 0;
    
        return (int) sz;
      } finally {
        hBuf.Free();
        Marshal.FreeHGlobal(ovrPtr);
      }
    }
    
    
    [SecuritySafeCritical]
    public static bool HIDIsInvalidDevice(Object Device) {
      // null or a foreign type counts as invalid; for an Mz the answer depends on the handle
      // returned by xA.
      if (Device is velsaNo.Mz) {
        velsaNo.Mz d = (velsaNo.Mz) Device;
        return HIDIsInvalidDevice(d.xA());
      } else
        return true;
    }
    
    
    [SecuritySafeCritical]
    public static void HIDGetDeviceAttributes(Object Device, ref ushort VendorID, ref ushort ProductID, ref ushort VersionNumber) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      // The outputs are zeroed before the handle check, so after any failure, thrown or not, the
      // caller sees zeros.
      VendorID = 0;
      ProductID = 0;
      VersionNumber = 0;
      
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");
      
      velsaNo.MT attrs = new velsaNo.MT();
      attrs.L = (uint) Marshal.SizeOf(typeof(velsaNo.MT));
      // Attributes are copied only when the query returns true; otherwise the zeros stay and no
      // error is raised.
      if (velsaNo.MG.L(ADevice.xA(), ref attrs)) {
        VendorID = attrs.dip;
        ProductID = attrs.J;
        VersionNumber = attrs.S;
      }
    }
    
    
    [SecuritySafeCritical]
    public static String HIDGetDeviceSerialNumber(Object Device) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      String Result = "";
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");

      // The length passed is twice the capacity, 256 for the 128 set here. A failed query returns
      // "" rather than throwing.
      StringBuilder wideStr = new StringBuilder(128);
      try {
        if (velsaNo.MG.U(ADevice.xA(), wideStr, (uint) (wideStr.Capacity * 2))) {
          Result = wideStr.ToString();
        }
      } finally {
        // FreeAndNil takes an Object by ref, hence the round trip through tmp.
        Object tmp = wideStr;
        SBUtils.__Global.FreeAndNil(ref tmp);
        wideStr = (StringBuilder) tmp;
      }
      return Result;
    }
    
    
    [SecuritySafeCritical]
    public static String HIDGetDeviceManufacturer(Object Device) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      
      String Result = "";
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");
    
      // Same pattern as HIDGetDeviceSerialNumber, with only the native query changed.
      StringBuilder wideStr = new StringBuilder(128);
      try {
        if (velsaNo.MG.X(ADevice.xA(), wideStr, (uint) (wideStr.Capacity * 2))) {
          Result = wideStr.ToString();
        }
      } finally {
        Object tmp = wideStr;
        SBUtils.__Global.FreeAndNil(ref tmp);
        wideStr = (StringBuilder) tmp;
      }
      return Result;
    }
    
    
    [SecuritySafeCritical]
    public static String HIDGetDeviceProduct(Object Device) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      
      String Result = "";
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");

      // Same pattern as HIDGetDeviceSerialNumber, with only the native query changed.
      StringBuilder wideStr = new StringBuilder(128);
      try {
        if (velsaNo.MG.W(ADevice.xA(), wideStr, (uint) (wideStr.Capacity * 2))) {
          Result = wideStr.ToString();
        }
      } finally {
        Object tmp = wideStr;
        SBUtils.__Global.FreeAndNil(ref tmp);
        wideStr = (StringBuilder) tmp;
      }
      return Result;
    }
    
    
    [SecuritySafeCritical]
    public static String HIDGetDeviceIndexedString(Object Device, int Index) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      
      String Result = "";
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");

      StringBuilder wideStr = new StringBuilder(128);
      try {
        // Index is cast to uint, so -1 is passed as 4294967295.
        if (velsaNo.MG.L(ADevice.xA(), (uint) Index, wideStr, (uint) (wideStr.Capacity * 2))) {
          Result = wideStr.ToString();
        }
      } finally {
        Object tmp = wideStr;
        SBUtils.__Global.FreeAndNil(ref tmp);
        wideStr = (StringBuilder) tmp;
      }
      return Result;
    }
    
    
    public static void HIDGetDeviceCapabilities(Object Device, ref ushort Usage, ref ushort UsagePage, 
					ref ushort InputReportByteLength, ref ushort OutputReportByteLength,
					ref ushort FeatureReportByteLength) {
      // HIDGetCapsEx throws for a wrong type or invalid handle; only a failed native query leads
      // to the zeroing branch.
      velsaNo.Mq caps = new velsaNo.Mq();
      if (HIDGetCapsEx(Device, ref caps)) {
        Usage = caps.J;
        UsagePage = caps.E;
        InputReportByteLength = caps.x;
        OutputReportByteLength = caps.k;
        FeatureReportByteLength = caps.u;
      } else {
        Usage = 0;
        UsagePage = 0;
        InputReportByteLength = 0;
        OutputReportByteLength = 0;
        FeatureReportByteLength = 0;
      }
    }
    
    
    [SecuritySafeCritical]
    public static int HIDGetDeviceFeature(Object Device, byte[] Buffer, int StartIndex, int Count) {
      byte[] buf = null;
      
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");
        
      int Result = 0;
      // With StartIndex > 0, data is read into a temporary array of Count bytes and copied into
      // Buffer at StartIndex only on success. Otherwise Buffer is passed directly. The result is
      // Count or 0, never a partial count.
      if (StartIndex > 0) {
        SBUtils.__Global.SetLength(ref buf, Count);
        if (velsaNo.MG.e(ADevice.xA(), buf, Count)) {
          Result = Count;
          SBBufferUtils.__Global.SBMove(buf, 0, Buffer, StartIndex, Count);
        }
        SBUtils.__Global.ReleaseArray(ref buf);
      } else {
        if (velsaNo.MG.e(ADevice.xA(), Buffer, Count))
          Result = Count;
      }
      return Result;
    }
    
    
    [SecuritySafeCritical]
    public static int HIDSetDeviceFeature(Object Device, byte[] Buffer, int StartIndex, int Count) {
      byte[] buf = null;
      
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");
        
      int Result = 0;
      // Mirror of HIDGetDeviceFeature: the bytes are copied into the temporary array before the
      // call rather than after it.
      if (StartIndex > 0) {
        SBUtils.__Global.SetLength(ref buf, Count);
        SBBufferUtils.__Global.SBMove(Buffer, StartIndex, buf, 0, Count);
        if (velsaNo.MG.l(ADevice.xA(), buf, Count))
          Result = Count;
        SBUtils.__Global.ReleaseArray(ref buf);
      } else {
        if (velsaNo.MG.l(ADevice.xA(), Buffer, Count))
          Result = Count;
      }
      return Result;
    }
    
    #region Auxiliary functions ---------------------------------------------
    [SecuritySafeCritical]
    internal static void HIDSetNumberInputBuffers(Object Device, int NumBuf) {
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");
      // NumBuf is cast to uint; a false return throws error 149508.
      if (!velsaNo.MG.n(ADevice.xA(), (uint) NumBuf))
        throw new SBHID.EElHIDError(149508, "Failed to set number of input buffers for device");
    }
    
    
    [SecuritySafeCritical]
    internal static void HIDFreeFileHandle(ref Microsoft.Win32.SafeHandles.SafeFileHandle FileHandle) {
      // SetHandleAsInvalid marks the SafeFileHandle invalid without closing the underlying handle;
      // null is ignored.
      if (FileHandle != null)
        FileHandle.SetHandleAsInvalid();
    }
    
    
    [SecuritySafeCritical]
    internal static bool HIDIsInvalidDevice(Microsoft.Win32.SafeHandles.SafeFileHandle FileHandle) {
      return (FileHandle == null ? true : FileHandle.IsInvalid);
    }
    #endregion
    
    
    [SecuritySafeCritical]
    internal static bool HIDGetCapsEx(Object Device, ref velsaNo.Mq Caps) {
      IntPtr PPreparsedData = new IntPtr();
      if (!(Device is velsaNo.Mz))
        throw new SBHID.EElHIDError(149762, "Invalid HID device object class");
      bool Result = false;
      velsaNo.Mz ADevice = (velsaNo.Mz) Device;
      if (HIDIsInvalidDevice(ADevice.xA()))
        throw new SBHID.EElHIDError(149761, "Invalid handle for HID device");
        
      // PPreparsedData is released only when this first call succeeded, hence the finally inside
      // the branch. Caps counts as read only when the status equals 1114112; any other status
      // returns false without throwing.
      if (velsaNo.MG.P(ADevice.xA(), ref PPreparsedData)) {
        try {
          int Status = velsaNo.MG.f(PPreparsedData, ref Caps);
          if (Status == 1114112)
            Result = true;
        } finally {
          velsaNo.MG.Ed(PPreparsedData);
          PPreparsedData = IntPtr.Zero;
        }
      }
      return Result;
    }
    
    
    private static void DoEnumerate(String devicePath, SBHID.TSBHIDEnumerateDevicesProc enumProc, Object Data, SBHID.TElHIDDeviceInfoList List) {
      SBHID.TElHIDDeviceInfo Dev = new SBHID.TElHIDDeviceInfo();
      Object tmp;
      // When Init fails, the object is released and the callback never sees it.
      if (!Dev.Init(devicePath)) {
        tmp = Dev;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Dev = (SBHID.TElHIDDeviceInfo) tmp;
        return;
      }
      // Valid starts true, so a null callback accepts every initialized device; the callback
      // rejects one by setting it to false.
      bool Valid = true;
      if (enumProc != null)
        enumProc(Data, Dev, ref Valid);
      if( Valid ) {
          // With List null, accepted devices are released right after the callback, so the
          // callback is the only place they can be seen.
          if (List != null)
              List.Add(Dev);
          else {
              tmp = Dev;
              SBUtils.__Global.FreeAndNil(ref tmp);
              Dev = (SBHID.TElHIDDeviceInfo) tmp;
          }
      } else {
          tmp = Dev;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Dev = (SBHID.TElHIDDeviceInfo) tmp;
      }
    }
  }
}
#endregion
namespace SBHIDWin {
  #region Initialization & Finalization
  public class Unit : SBHIDWin.__Global {
  }
  #endregion
}
#pragma warning restore CA1401 // P/Invoke method '***' should not be visible
#pragma warning restore 0219, 0420, 1570, 1591
#pragma warning restore 672, 169
