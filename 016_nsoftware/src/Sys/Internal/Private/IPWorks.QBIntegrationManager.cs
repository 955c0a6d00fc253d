/*
 * Wraps three kinds of low-level work: Win32 memory, timer and error-text calls through
 * NativeHelper and NativeException; two adapters that drive a COM request-processor object through
 * the ibq42j interface; and a managed AES (Rijndael) cipher and block hash. The adapters record
 * each COMException's code in an errorCode field instead of throwing, and h must succeed before
 * any other processor call, since it creates the COM object. On the cipher side, RijndaelCipher
 * builds a RijndaelParameters, RijndaelEngine.ExpandKey fills its encryption and decryption
 * schedules, and the transforms share bounds and padding logic in their base classes before
 * handing whole blocks to RijndaelEngine.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using System.Runtime;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Private;
using nsoftware.core.rpc2;
using nsoftware.core;
using nsoftware.core.j2cs;
 
namespace nsoftware.Sys.Internal.Private {
   #region NativeException
   /// <summary>
   /// Exception carrying a Win32 error code, with the system's text for that code as its message.
   /// </summary>
   [EditorBrowsable(EditorBrowsableState.Never)] public class NativeException : Exception {
      private int errorCode = 0;
      /// <summary>
      /// The base message comes from NativeHelper.GetErrorMessage, so it ends with the code in hex,
      /// and GetErrorCode later returns the same code.
      /// </summary>
      public NativeException(int errorCode) : 
              base(NativeHelper.GetErrorMessage(errorCode))
         {
         this.errorCode = errorCode;
      }
      /// <summary>
      /// Reads the thread's last Win32 error as the constructor runs, so it must be created
      /// straight after the failing call. errorCode stays 0 here, so GetErrorCode returns 0 even
      /// though the message names the real code.
      /// </summary>
      public NativeException() : 
              base(NativeHelper.GetLastErrorMessage())
         {
      }
      public int GetErrorCode() { int result = errorCode; return result; }
   }
   #endregion

   #region NativeHelper
   /// <summary>
   /// Static helpers over Kernel32 for native buffers, a millisecond clock and error text. Memory
   /// from Alloc or ToNative belongs to the caller until it is passed to Free.
   /// </summary>
   [EditorBrowsable(EditorBrowsableState.Never)] public sealed class NativeHelper {
      private const int LmemFixed = 0x0000;
      private const int LmemMoveable = 0x0002;
      private const int LmemZeroInit = 0x0040;
      /// <summary>
      /// Same bits as LMEM_FIXED | LMEM_ZEROINIT (0x0000 | 0x0040), so Alloc returns a fixed,
      /// zero-filled block addressed directly by the pointer.
      /// </summary>
      private const int LPtr = 0x0040;
      private const string Kernel32 = "Kernel32.dll";
      /// <summary>
      /// Flag bits for FormatMessage; GetErrorMessage combines the allocate-buffer, ignore-inserts
      /// and from-system bits.
      /// </summary>
      private const int FormatMessageAllocateBuffer = 0x0100;
      private const int FormatMessageIgnoreInserts = 0x0200;
      private const int FormatMessageFromString = 0x0400;
      private const int FormatMessageFromHModule = 0x0800;
      private const int FormatMessageFromSystem = 0x1000;
      private const int FormatMessageArgumentArray = 0x2000;
      private const int FormatMessageMaxWidthMask = 0xff;
      [DllImport("Kernel32.dll", EntryPoint="LocalAlloc")]
      private static extern IntPtr LocalAlloc(int flags, int size);
      [DllImport("Kernel32.dll", EntryPoint="LocalFree")]
      private static extern IntPtr LocalFree(IntPtr handle);
      [DllImport("Kernel32.dll", EntryPoint="QueryPerformanceCounter")]
      public static extern bool QueryPerformanceCounter(ref long count);
      [DllImport("Kernel32.dll", EntryPoint="QueryPerformanceFrequency")]
      public static extern bool QueryPerformanceFrequency(ref long frequency);
      [DllImport("Kernel32.dll", EntryPoint="GetLastError")]
      public static extern int GetLastError();
      [DllImport("Kernel32.dll", EntryPoint="FormatMessage", CharSet=CharSet.Auto)]
      internal static extern int FormatMessage(
                  int flags, 
                  IntPtr source, 
                  int messageId, 
                  int languageId, 
                  ref string buffer, 
                  int size, 
                  IntPtr arguments);
      /// <summary>
      /// Returns IntPtr.Zero when LocalAlloc fails, so callers should check the pointer before
      /// copying into it.
      /// </summary>
      public static IntPtr Alloc(int size) {
         IntPtr result = NativeHelper.LocalAlloc(LPtr, size);
         return result;
      }
      /// <summary>
      /// A zero handle is skipped, so freeing an already-freed handle through the same variable
      /// does nothing.
      /// </summary>
      public static void Free(ref IntPtr handle) {
         if (handle != IntPtr.Zero) {
            // LocalFree returns NULL on success, which writes zero back into the caller's variable
            // through ref. A non-zero return means the free failed, and the last error goes into
            // the exception.
            handle = NativeHelper.LocalFree(handle);
            if (handle != IntPtr.Zero) {
               throw new NativeException(NativeHelper.GetLastError());
            }
         }
      }
      /// <summary>
      /// Prefers the high-resolution performance counter and falls back to the system clock when
      /// either query fails, so the result suits measuring intervals rather than telling the time
      /// of day.
      /// </summary>
      public static long GetMilliseconds() {
         long counter = 0;
         long frequency = 0;
         long result;
         if (NativeHelper.QueryPerformanceFrequency(ref frequency) && NativeHelper.QueryPerformanceCounter(ref counter)) {
            // The frequency is turned into counts per millisecond first. With a frequency of
            // 10,000,000 the divisor is 10,000, and a counter of 50,000,000 gives 5,000 ms.
            result = counter / (frequency / 1000);
         }
         else  {
            // DateTime ticks are 100 ns each, so dividing by 10,000 gives milliseconds.
            result = DateTime.Now.Ticks / 10000;
         }
         return result;
      }
      public static string GetLastErrorMessage() {
         string result = NativeHelper.GetErrorMessage(NativeHelper.GetLastError());
         return result;
      }
      /// <summary>
      /// Asks the system to allocate and fill the message text for the code, then appends the code
      /// itself in hex.
      /// </summary>
      public static string GetErrorMessage(int errorCode) {
         int flags = FormatMessageAllocateBuffer | FormatMessageIgnoreInserts | FormatMessageFromSystem;
         string message = "";
         int length = NativeHelper.FormatMessage(flags, IntPtr.Zero, errorCode, 0, ref message, 0, IntPtr.Zero);
         // For a code of 255 the result is the system text followed by " (ff).", and negative
         // HRESULT-style codes print as their eight-digit hex form.
         string result = string.Format("{0} ({1:x}).", message, errorCode);
         return result;
      }
      /// <summary>
      /// A zero pointer gives null rather than an empty array. Otherwise exactly length bytes are
      /// copied into a new managed array.
      /// </summary>
      public static byte[] ToBytes(IntPtr pointer, int length) {
         byte[] result;
         if (pointer == IntPtr.Zero) {
            result = null;
         }
         else  {
            byte[] buffer;
            buffer = new byte[length];
            Marshal.Copy(pointer, buffer, 0, length);
            result = buffer;
         }
         return result;
      }
      /// <summary>
      /// Copies the whole array into a new native block, which the caller must release with Free.
      /// </summary>
      public static IntPtr ToNative(byte[] data) {
         IntPtr result = NativeHelper.ToNative(data, 0, data.Length);
         return result;
      }
      /// <summary>
      /// Null data gives IntPtr.Zero without allocating. Otherwise the native block is exactly
      /// length bytes and holds data[offset] through data[offset + length - 1].
      /// </summary>
      public static IntPtr ToNative(byte[] data, int offset, int length) {
         IntPtr result;
         if (data == null) {
            result = IntPtr.Zero;
         }
         else  {
            IntPtr pointer;
            pointer = NativeHelper.Alloc(length);
            Marshal.Copy(data, offset, pointer, length);
            result = pointer;
         }
         return result;
      }
   }
   #endregion
}

namespace nsoftware.core.qbrputil {
   #region BasicRequestProcessor
   /// <summary>
   /// Adapter over the COM object created as InternalRP.ibq42a and used through ibq42g. It has no
   /// auth-flag support: p ignores its argument and q reports 0.
   /// </summary>
   internal class BasicRequestProcessor : ibq42j {	
      public BasicRequestProcessor() {
         errorCode = 0;
      }
      /// <summary>
      /// Mode values accepted by i; any value other than 1 or 2 is treated like ModeDontCare.
      /// </summary>
      public const int ModeSingleUser = 0x00000001;
      public const int ModeMultiUser = 0x00000002;
      public const int ModeDontCare = 0x00000003;
      /// <summary>
      /// Holds the last failure code and is not cleared by a later successful call, only by the
      /// constructor or g. Callers check s after a call to learn whether it failed.
      /// </summary>
      private int errorCode;
      /// <summary>
      /// Stays null until h succeeds, so every other processor call depends on h having run without
      /// error.
      /// </summary>
      private ibq42g processor;
      public void g() {
         errorCode = 0;
      }
      /// <summary>
      /// Creates the COM object, casts it to ibq42g and passes the two application values to its b
      /// method. Nothing is thrown: a COM failure stores its HRESULT, a failed cast stores -2, and
      /// any other exception stores -1.
      /// </summary>
      public void h(j2cs.ibq42d applicationId, j2cs.ibq42d applicationName) {
         try {
            object processorObject = new InternalRP.ibq42a();
            processor = (ibq42g) processorObject;
            processor.b(j2cs.ibq42d.a(applicationId), j2cs.ibq42d.a(applicationName));
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
         }
         catch (InvalidCastException) {
            errorCode = -2;
         }
         catch (Exception) {
            errorCode = -1;	
         }
      }
      /// <summary>
      /// Maps mode 1 to ibq42m.a and mode 2 to ibq42m.b, and every other value to ibq42m.c, then
      /// passes the company-file value and chosen mode to processor.a.
      /// </summary>
      public j2cs.ibq42d i(j2cs.ibq42d companyFile, int mode) {
         j2cs.ibq42d result;
         try {
            switch (mode) {
            case BasicRequestProcessor.ModeSingleUser: {
                  result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(companyFile), ibq42m.a));
                  break;
               }
            case BasicRequestProcessor.ModeMultiUser: {
                  result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(companyFile), ibq42m.b));
                  break;
               }
            default: {
                  result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(companyFile), ibq42m.c));
                  break;
               }
            }
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
            // Failure gives the value built from an empty string, with the real code left in
            // errorCode. Only COMException is caught here, so other exceptions reach the caller.
            result = j2cs.ibq42d.a("");
         }
         return result;
      }
      /// <summary>
      /// Sends a request under a ticket; a COM failure gives the empty-string result and sets
      /// errorCode.
      /// </summary>
      public j2cs.ibq42d j(j2cs.ibq42d ticket, j2cs.ibq42d request) {
         j2cs.ibq42d result;
         try {
            result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(ticket), j2cs.ibq42d.a(request)));
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
            result = j2cs.ibq42d.a("");
         }
         return result;
      }
      /// <summary>
      /// Hands the ticket to processor.a; a COM failure only sets errorCode.
      /// </summary>
      public void k(j2cs.ibq42d ticket) {
         try {
            processor.a(j2cs.ibq42d.a(ticket));
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
         }
      }
      /// <summary>
      /// Calls the parameterless processor.a; a COM failure only sets errorCode.
      /// </summary>
      public void l() {
         try {
            processor.a();
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
         }
      }
      /// <summary>
      /// Same pattern as j, with one ticket argument passed to processor.b.
      /// </summary>
      public j2cs.ibq42d m(j2cs.ibq42d ticket) {
         j2cs.ibq42d result;
         try {
            result = j2cs.ibq42d.a(processor.b(j2cs.ibq42d.a(ticket)));
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
            result = j2cs.ibq42d.a("");
         }
         return result;
      }
      /// <summary>
      /// Returns -1 on a COM failure, so callers can tell a failure from real values only when
      /// those are never -1.
      /// </summary>
      public short n() {
         short result;
         try {
            result = processor.b();
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
            result = -1;
         }
         return result;
      }
      /// <summary>
      /// Same -1 failure rule as n, using processor.c.
      /// </summary>
      public short o() {
         short result;
         try {
            result = processor.c();
         }
         catch (COMException ex) {
            errorCode = ex.ErrorCode;
            result = -1;
         }
         return result;
      }
      /// <summary>
      /// Ignored on purpose in this adapter, as the empty body shows; auth flags have an effect
      /// only in AuthRequestProcessor.
      /// </summary>
      public void p(int authFlags) {
         return;
      }
      public int q() {
         int result = 0;
         return result;
      }
      public j2cs.ibq42d r() {
         // Fixed text, whatever errorCode currently holds.
         j2cs.ibq42d result = j2cs.ibq42d.a("Error messages not supported by RequestProcessor object.");
         return result;
      }
      /// <summary>
      /// Returns the code from the most recent failure since the last g, or 0.
      /// </summary>
      public int s() {
         int result = errorCode;
         return result;
      }
   }
   #endregion

   #region AuthRequestProcessor
   /// <summary>
   /// Adapter over the COM object created as InternalRP.ibq42b. Unlike BasicRequestProcessor, it
   /// can push auth flags into the object's preferences during h.
   /// </summary>
   internal class AuthRequestProcessor : ibq42j {	
      public AuthRequestProcessor() {
         errorCode = 0;
      }
      public const int ModeSingleUser = 0x00000001;
      public const int ModeMultiUser = 0x00000002;
      public const int ModeDontCare = 0x00000003;
      /// <summary>
      /// Error code carried by the ibq42ez thrown when the auth flags cannot be applied.
      /// </summary>
      public const int AuthFlagsNotSupported = 701;
      private int errorCode;
      private ibq42h processor;
      /// <summary>
      /// Set through p and read through q. It must be set before h, because h is the only place it
      /// is applied.
      /// </summary>
      private int authFlags = 0;
      public void g() {
         this.errorCode = 0;
      }
      /// <summary>
      /// Works in four stages: create the object, cast it to ibq42h, apply auth flags, then call b
      /// with the application values. Failures in stages one, two and four are recorded in
      /// errorCode as in the basic adapter, but a failure while applying the flags throws instead.
      /// </summary>
      public void h(j2cs.ibq42d applicationId, j2cs.ibq42d applicationName) {
         object processorObject;
         try {
            processorObject = new InternalRP.ibq42b();
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
            return;
         }
         catch (Exception) {
            this.errorCode = -1;
            return;
         }
         try {
            processor = (ibq42h) processorObject;
         }
         catch (InvalidCastException) {
            this.errorCode = -2;
            return;
         }
         try {
            // Flags are applied only when they are non-zero and the object also implements ibq42i.
            // With flags of 0 the preferences are never touched.
            if ((q() != 0) && (processor is ibq42i)) {
               ibq42d preferences = null;
               if (processor is ibq42i) {
                  ibq42i authProcessor = (ibq42i) processor;
                  preferences = authProcessor.h();
               }
               // If the preferences object is null or does not implement ibq42l, the flags are
               // skipped without any error.
               if (((preferences != null) && (preferences is ibq42l))) {
                  ((ibq42l)preferences).a(q());
               }
            }
         }
         catch (COMException) {
            // Any COM or other failure while applying the flags becomes an ibq42ez with code 701,
            // so callers of h must be ready for this exception even though other stages never
            // throw.
            throw new ibq42ez(AuthFlagsNotSupported, j2cs.ibq42d.a("The current Request Processor does not support AuthFlags."));
         }
         catch (Exception) {
            throw new ibq42ez(AuthFlagsNotSupported, j2cs.ibq42d.a("The current Request Processor does not support AuthFlags."));
         }
         try {
            processor.b(j2cs.ibq42d.a(applicationId), j2cs.ibq42d.a(applicationName));
         }
         catch (InvalidCastException) {
            this.errorCode = -2;
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
         }
         catch (Exception) {
            this.errorCode = -1;
         }
      }
      /// <summary>
      /// Mode mapping and error handling are the same as in BasicRequestProcessor.i: 1 and 2 choose
      /// ibq42m.a and ibq42m.b, and anything else chooses ibq42m.c.
      /// </summary>
      public j2cs.ibq42d i(j2cs.ibq42d companyFile, int mode) {
         j2cs.ibq42d result;
         try {
            switch (mode) {
            case AuthRequestProcessor.ModeSingleUser: {
                  result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(companyFile), ibq42m.a));
                  break;
               }
            case AuthRequestProcessor.ModeMultiUser: {
                  result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(companyFile), ibq42m.b));
                  break;
               }
            default: {
                  result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(companyFile), ibq42m.c));
                  break;
               }
            }
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
            result = j2cs.ibq42d.a("");
         }
         return result;
      }
      public j2cs.ibq42d j(j2cs.ibq42d ticket, j2cs.ibq42d request) {
         j2cs.ibq42d result;
         try {
            result = j2cs.ibq42d.a(processor.a(j2cs.ibq42d.a(ticket), j2cs.ibq42d.a(request)));
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
            result = j2cs.ibq42d.a("");
         }
         return result;
      }
      public void k(j2cs.ibq42d ticket) {
         try {
            processor.a(j2cs.ibq42d.a(ticket));
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
         }
      }
      public void l() {
         try {
            processor.a();
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
         }
      }
      public j2cs.ibq42d m(j2cs.ibq42d ticket) {
         j2cs.ibq42d result;
         try {
            result = j2cs.ibq42d.a(processor.b(j2cs.ibq42d.a(ticket)));
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
            result = j2cs.ibq42d.a("");
         }
         return result;
      }
      public short n() {
         short result;
         try {
            result = processor.b();
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
            result = -1;
         }
         return result;
      }
      public short o() {
         short result;
         try {
            result = processor.c();
         }
         catch (COMException ex) {
            this.errorCode = ex.ErrorCode;
            result = -1;
         }
         return result;
      }
      /// <summary>
      /// Only stores the flags; they reach the COM object at the next h call.
      /// </summary>
      public void p(int authFlags) {
         this.authFlags = authFlags;
      }
      public int q() {
         int result = authFlags;
         return result;
      }
      public j2cs.ibq42d r() {
         j2cs.ibq42d result = j2cs.ibq42d.a("Error messages not supported by RequestProcessor object.");
         return result;
      }
      public int s() {
         int result = errorCode;
         return result;
      }
   }
   #endregion
}

namespace nsoftware.core {
   #region StringUtil
   // Case insensitive comparison of two strings
   internal class StringUtil {
      /// <summary>
      /// String.Compare with ignoreCase true treats two nulls as equal and null as less than any
      /// string, so (null, null) gives true and (null, "") gives false.
      /// </summary>
      public static bool EqualsIgnoreCase(string first, string second) {
         bool result = String.Compare(first, second, true) == 0;
         return result;
      }
   }
   #endregion

   #region CipherParameters
   // These are common base variables that the classes inherit
   internal class CipherParameters {
      /// <summary>
      /// Shared by the transforms: Padding is read by EncryptTransformBase, and IV holds a copy of
      /// the caller's IV made in RijndaelCipher.
      /// </summary>
      internal System.Security.Cryptography.CipherMode Mode;
      internal System.Security.Cryptography.PaddingMode Padding;
      internal byte[] IV;
   }
   #endregion

   #region CryptoTransformBase
   /// <summary>
   /// Base for the block transforms. Subclasses must set the block sizes in their constructors,
   /// because TransformBlock divides by inputBlockSize.
   /// </summary>
   internal abstract class CryptoTransformBase : ICryptoTransform {
      protected bool canReuseTransform         = false;
      protected bool canTransformMultipleBlocks  = false;
      protected int  inputBlockSize     = 0;
      protected int  outputBlockSize    = 0;

      /// <summary>
      /// The parameters object passed to the constructor; EncryptTransformBase reads its Padding.
      /// </summary>
      protected CipherParameters parameters = null;
      private bool disposed = false;
      protected CryptoTransformBase(CipherParameters parameters) : 
              base()
         {
         this.parameters = parameters;
      }
      public virtual bool GetCanReuseTransform() { bool result = canReuseTransform; return result; }
      public virtual bool GetCanTransformMultipleBlocks() { bool result = canTransformMultipleBlocks; return result; }
      public virtual int GetInputBlockSize() { int result = inputBlockSize; return result; }
      public virtual int GetOutputBlockSize() { int result = outputBlockSize; return result; }

      public virtual bool CanReuseTransform { 
         get { return GetCanReuseTransform(); } 
      } 
      public virtual bool CanTransformMultipleBlocks { 
         get { return GetCanTransformMultipleBlocks(); } 
      } 
      public virtual int InputBlockSize { 
         get { return GetInputBlockSize(); } 
      } 
      public virtual int OutputBlockSize { 
         get { return GetOutputBlockSize(); } 
      } 
      /// <summary>
      /// Only marks the object as disposed and releases nothing, so calling Dispose more than once
      /// is harmless.
      /// </summary>
      protected virtual void Dispose(bool disposing) {
         if (!this.disposed) {
            this.disposed = true;
         }
      }
      ~CryptoTransformBase() {
         Dispose(false);
      }
      public void Dispose() {
         Dispose(true);
      }
      public abstract byte[] TransformFinalBlock(byte[] buff, int offset, int count); 
      /// <summary>
      /// Checks the bounds for both buffers, then processes only whole blocks and returns how many
      /// bytes it handled. The caller must feed any trailing partial block again later.
      /// </summary>
      public int TransformBlock(byte[] inBuff, int inOff, int count, byte[] outBuff, int outOff) { 
         if (inOff + count > inBuff.Length) { 
            throw new Exception("Input offset and length combination goes beyond bounds of array."); 
         } 
         if (outOff + count > outBuff.Length) { 
            throw new Exception("Output offset and length combination goes beyond bounds of array."); 
         } 
         // Rounds down to whole blocks: with 16-byte blocks a count of 40 becomes 32, and the last
         // 8 bytes are left untouched.
         count = (count / inputBlockSize) * inputBlockSize; 
         TransformBlockCore(inBuff, inOff, count, outBuff, outOff); 
         int result = count; 
         return result; 
      } 
      protected abstract void TransformBlockCore(byte[] inBuff, int inOff, int count, byte[] outBuff, int outOff); 
   }
   #endregion

   #region EncryptTransformBase
   internal abstract class EncryptTransformBase : CryptoTransformBase { 
      protected EncryptTransformBase(CipherParameters parameters) 
      : 
         base(parameters) 
      { 
      }
      /// <summary>
      /// Pads only when count is not a multiple of the block size. An exact multiple, including 0,
      /// is transformed as is with no extra padding block, so a count of 0 returns an empty array.
      /// </summary>
      public override byte[] TransformFinalBlock(byte[] buff, int offset, int count) { 
         if (offset + count > buff.Length) { 
            throw new Exception("Offset and length combination goes beyond bounds of array."); 
         } 
         byte[] result;
         if (count % inputBlockSize != 0) {
            // With no padding mode set, a partial block cannot be completed, so it is rejected
            // here.
            if (parameters.Padding == PaddingMode.None) { 
               throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None."); 
            } 

            // The pad fills the last block up to 16 bytes: for count 20, padLength is 16 - 4 = 12
            // and the result has 32 bytes, whose last 12 are 0x0C under PKCS7.
            int padLength = inputBlockSize - count % inputBlockSize; 
            result = new byte[count + padLength];
            Array.Copy(buff, offset, result, 0, count); 
            // PaddingMode values other than PKCS7 and Zeros leave the pad bytes at zero, as the
            // new array was created that way.
            switch (parameters.Padding) { 
            case PaddingMode.PKCS7:
               for (int index = count; index < count + padLength; index++) {
                  result[index] = (byte) padLength; 
               }
               break; 
            case PaddingMode.Zeros: 
               for (int index = count; index < count + padLength; index++) {
                  result[index] = 0; 
               }
               break; 
            }
            count += padLength; 
            // Encrypts in place in the padded copy, so the caller's buffer is never written.
            TransformBlock(result, 0, count, result, 0); 
         } 
         else {
            result = new byte[count]; 
            TransformBlock(buff, offset, count, result, 0); 
         }
         return result; 
      }
   }
   #endregion

   #region DecryptTransformBase
   internal abstract class DecryptTransformBase : CryptoTransformBase { 
      protected DecryptTransformBase(CipherParameters parameters) 
      : 
         base(parameters) 
      { 
      }
      /// <summary>
      /// Ciphertext must come in whole blocks. No padding is stripped here, so the returned array
      /// has the same length as the input, pad bytes included.
      /// </summary>
      public override byte[] TransformFinalBlock(byte[] buff, int offset, int count) { 
         if (offset + count > buff.Length) { 
            throw new Exception("Offset and length combination goes beyond bounds of array."); 
         } 
         if (count % inputBlockSize != 0) { 
            throw new Exception("Length must be a multiple of InputBlockSize."); 
         } 
         byte[] result = new byte[count]; 
         TransformBlock(buff, offset, count, result, 0); 
         return result; 
      }
   }
   #endregion

   #region RijndaelHash
   // Hash size is 128 bits, i.e. 16 bytes.
   // The message is padded to 0 mod 16; each padding byte holds the padding size.
   internal partial class RijndaelHash : HashAlgorithm { 
      /// <summary>
      /// HashFinal reads PaddingBlocks[n] for n from 1 to 16 and hashes its first n bytes.
      /// </summary>
      private static int[] hashKeySchedule;
      private static byte[][] PaddingBlocks;
      /// <summary>
      /// hashValue is what HashFinal returns, checksum is hashed after the padding, and
      /// messageBlock holds input bytes waiting to fill a 16-byte block.
      /// </summary>
      private byte[] hashValue = new byte[16]; 
      private byte[] checksum = new byte[16]; 
      private byte[] messageBlock = new byte[16]; 
      /// <summary>
      /// Number of bytes waiting in messageBlock, kept in the range 0 to 15.
      /// </summary>
      private ushort blockLength;

      // Initial value for hash
      // It must be reset before calling HashCore
      public override void Initialize() { 
         // Zeroes all three 16-byte buffers and the pending count, so a new message starts with no
         // leftover state.
         int i = 0; 

         for (i = 0; i < 16; i++) { 
            hashValue[i] = 0; 
            checksum[i] = 0; 
            messageBlock[i] = 0; 
         } 
         this.blockLength = 0; 
      }

      // This function computes the hash from an incoming message_array with a
      // length
      protected override void HashCore(byte[] message_array, int offset, int length) { 
         int j = 0; 
         int total = 0; 
         ushort remain = 0; 

         // First completes the pending block, then passes whole 16-byte runs straight from the
         // input, then stores the rest. With 10 pending bytes and length 30, blockLength becomes
         // 40 & 15 = 8 and total is 6; the filled block goes to a, bytes 6 to 21 go to a, and the
         // last 8 bytes are kept.
         remain = this.blockLength;
         this.blockLength = (ushort) ((remain + length) & 0xF); 
         total = 16 - remain; 
         // process full blocks
         if (length >= total) { 
            Array.Copy(message_array, offset, messageBlock, remain, total); 
            a(messageBlock, 0); 
            j = total; 
            // possible to have more full blocks
            for (; j + 15 < length; j += 16) { 
               a(message_array, offset + j); 
            } 
            // After full blocks, the leftover bytes go to the start of messageBlock, which is why
            // the insert position becomes 0.
            remain = 0; 
         } 
         else { 
            j = 0; 
         } 
         // remaining to message block
         Array.Copy(message_array, offset + j, messageBlock, remain, length - j); 
      }

      // Return and clean up the hash code, after reset everything
      protected override byte[] HashFinal() { 
         byte[] hashdata = new byte[16]; 
         int remain = 0; 
         int total = 0; 

         // With 0 bytes pending, total is 16 and a whole padding block is added, so the padded
         // length is always a non-zero multiple of 16.
         remain = (int) this.blockLength; 
         total = 16 - remain; 
         HashCore(PaddingBlocks[total], 0, total); 
         // Hashes the 16-byte checksum as one last block after the padding.
         HashCore(checksum, 0, 16); 
         Array.Copy(hashValue, 0, hashdata, 0, 16); 
         // reset everything
         Initialize(); 
         return hashdata; 
      }
   }
   #endregion

   #region RijndaelCipher
   // Selects AES Rijndael
   internal class RijndaelCipher : SymmetricAlgorithm { 
      /// <summary>
      /// Fixes the block size at 128 bits and allows 128-, 192- and 256-bit keys (128 to 256 in
      /// steps of 64). The defaults are a 256-bit key, CBC mode and no padding.
      /// </summary>
      public RijndaelCipher()
         : 
         base() 
         {
         LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) }; 
         LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) }; 
         BlockSizeValue = 128; 
         FeedbackSizeValue = 128; 
         KeySizeValue = 256; 
         ModeValue = CipherMode.CBC; 
         PaddingValue = PaddingMode.None; 
      }
      // Summary:
      //     Generates a random key to use for the symmetric algorithm.
      public override void GenerateKey() { 
         // KeySizeValue / 8 bytes of cryptographic random data; with the default 256-bit size that
         // is 32 bytes.
         byte[] temp = new byte[KeySizeValue / 8]; 
         // Create a RNG to generate random info
         RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider(); 
         rng.GetBytes(temp); 
         rng.Dispose(); 
         Key = temp; 
      }

      // Summary:
      //     Generates a random initialization vector (IV) to use for the algorithm.
      public override void GenerateIV() { 
         // FeedbackSizeValue is 128, so the IV is 16 bytes, one block.
         byte[] temp = new byte[FeedbackSizeValue / 8]; 
         // Create a RNG to generate random info
         RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider(); 
         rng.GetBytes(temp); 
         rng.Dispose(); 
         IV = temp; 
      }

      // Summary:
      //     Get a decryptor object for the given key and IV.
      //
      // Parameters:
      //   rgbKey:
      //     The secret key to use for the symmetric algorithm.
      //
      //   rgbIV:
      //     The IV to use for the symmetric algorithm.
      //
      // Returns:
      //     A symmetric decryptor object.
      public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
         // Builds a fresh parameter set for each call, so transforms from separate calls share no
         // key schedule.
         RijndaelParameters param = new RijndaelParameters();
         param.Mode = ModeValue; 
         param.Padding = PaddingValue; 
         // Cloning keeps later changes to the caller's IV array from reaching this transform.
         param.IV = (byte[]) rgbIV.Clone(); 
         // Sets Rounds and both key schedules from the key length. A key that is not 16, 24 or 32
         // bytes makes ExpandKey throw.
         RijndaelEngine.ExpandKey(rgbKey, param); 
         ICryptoTransform retval = new RijndaelDecryptTransform(param); 
         return retval; 
      }

      // Summary:
      //     Get an encryptor object for the given key and IV.
      //
      // Parameters:
      //   rgbKey:
      //     The secret key to use for the symmetric algorithm.
      //
      //   rgbIV:
      //     The IV to use for the symmetric algorithm.
      //
      // Returns:
      //     A symmetric encryptor object.
      public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { 
         RijndaelParameters param = new RijndaelParameters(); 
         param.Mode = ModeValue; 
         param.Padding = PaddingValue; 
         param.IV = (byte[]) rgbIV.Clone(); 
         RijndaelEngine.ExpandKey(rgbKey, param); 
         ICryptoTransform retval = new RijndaelEncryptTransform(param); 
         return retval; 
      }
   }
   #endregion

   #region RijndaelParameters
   /// <summary>
   /// Per-key state: Rounds is set to 10, 12 or 14 by ExpandKey, and the two arrays hold the round
   /// keys as 32-bit words.
   /// </summary>
   internal class RijndaelParameters : CipherParameters {
      internal int Rounds = 10;
      /// <summary>
      /// 64 words are needed because the 256-bit expansion writes up to index 63, even though 14
      /// rounds use only 60 words.
      /// </summary>
      internal uint[] EncryptionKey = new uint[64];
      internal uint[] DecryptionKey = new uint[64]; 
   }
   #endregion

   #region RijndaelEncryptTransform
   /// <summary>
   /// Encrypting transform with 16-byte blocks. Padding comes from EncryptTransformBase, and the
   /// block work is done by RijndaelEngine.b with this key's parameters.
   /// </summary>
   internal class RijndaelEncryptTransform : EncryptTransformBase { 
      private RijndaelParameters rijndaelParameters;
      public RijndaelEncryptTransform(RijndaelParameters parameters) : 
         base(parameters) 
         {
         canReuseTransform = true; 
         canTransformMultipleBlocks = true; 
         inputBlockSize = 128 / 8; 
         outputBlockSize = 128 / 8; 
         rijndaelParameters = parameters; 
      }
      protected override void TransformBlockCore(byte[] inBuff, int inOff, int count, byte[] outBuff, int outOff) { 
         RijndaelEngine.b(inBuff, inOff, count, outBuff, outOff, rijndaelParameters); 
      }
   }
   #endregion

   #region RijndaelDecryptTransform
   /// <summary>
   /// Decrypting counterpart that hands whole blocks to RijndaelEngine.a and inherits the strict
   /// whole-block rule from DecryptTransformBase.
   /// </summary>
   internal class RijndaelDecryptTransform : DecryptTransformBase { 
      private RijndaelParameters rijndaelParameters;
      public RijndaelDecryptTransform(RijndaelParameters parameters) : 
         base(parameters) 
         {
         canReuseTransform = true; 
         canTransformMultipleBlocks = true; 
         inputBlockSize = 128 / 8; 
         outputBlockSize = 128 / 8; 
         rijndaelParameters = parameters; 
      }
      protected override void TransformBlockCore(byte[] inBuff, int inOff, int count, byte[] outBuff, int outOff) { 
         RijndaelEngine.a(inBuff, inOff, count, outBuff, outOff, rijndaelParameters); 
      }
   }
   #endregion

   #region RijndaelEngine
   internal partial class RijndaelEngine : RijndaelCipher {
      /// <summary>
      /// Lookup tables shared by all keys and filled once by the static constructor: the S-box,
      /// four rotated round tables, and their inverses.
      /// </summary>
      private static uint[] sBox = new uint[256];
      private static uint[] t0 = new uint[256];
      private static uint[] t1 = new uint[256];
      private static uint[] t2 = new uint[256];
      private static uint[] t3 = new uint[256];
      private static uint[] invSBox = new uint[256];
      private static uint[] invT0 = new uint[256];
      private static uint[] invT1 = new uint[256];
      private static uint[] invT2 = new uint[256];
      private static uint[] invT3 = new uint[256];
      /// <summary>
      /// AES round constants in the top byte of each word, one per key-expansion step.
      /// </summary>
      private static uint[] rcon = new uint[10];
      /// <summary>
      /// Each entry is InvMixColumns applied to one key byte, split across four rotated tables.
      /// ExpandKey uses them to build the decryption schedule from encryption round keys.
      /// </summary>
      private static uint[] keyInv0 = new uint[256];
      private static uint[] keyInv1 = new uint[256];
      private static uint[] keyInv2 = new uint[256];
      private static uint[] keyInv3 = new uint[256];
      /// <summary>
      /// Rotates right by 8 bits, so 0xAABBCCDD becomes 0xDDAABBCC; each round table is the
      /// previous one rotated this way.
      /// </summary>
      private static uint Rotate(uint value) {
         uint result = (value << 24) | (value >> 8);
         return result;
      }
      /// <summary>
      /// Doubles a byte in the AES field: shift left, then reduce with 0x1b if the top bit was set.
      /// For example, 0x80 becomes 0x1b.
      /// </summary>
      private static uint XTime(uint value) {
         uint result = ((value << 1) & 0xff) ^ (((value & 0x80) != 0) ? 0x1bu : 0u);
         return result;
      }
      /// <summary>
      /// Field multiplication through log and antilog tables, with zero handled separately because
      /// it has no logarithm. The exponent sum is taken mod 255.
      /// </summary>
      private static uint Multiply(uint x, uint y, uint[] alog, uint[] log) {
         uint result = (uint) ((x != 0 && y != 0) ? alog[(log[x] + log[y]) % 255] : 0);
         return result;
      }
      /// <summary>
      /// Builds every table from field arithmetic at class load, so no table data is stored in the
      /// source.
      /// </summary>
      static RijndaelEngine() {
         uint index, t;
         uint[] alog = new uint[256];
         uint[] log = new uint[256];

         // Calculate the necessary tables
         index = 0;
         t = 1;
         // t ^= XTime(t) multiplies t by 3, so alog[i] is 3 to the power i. At index 255 t returns
         // to 1, which overwrites log[1] with 255; this is the same as 0 mod 255.
         while (index < 256) {
            alog[index] = t;
            log[t] = index;

            index++;
            t ^= XTime(t);
         }
         index = 0;
         t = 1;
         // Repeated doubling gives 1, 2, 4 up to 0x80, then 0x1b and 0x36, each stored in the top
         // byte.
         while (index < 10) {
            rcon[index] = (t << 24);

            index++;
            t = XTime(t);
         }

         // Zero has no multiplicative inverse, so its S-box entry is set to the affine constant
         // directly.
         sBox[0] = 0x63;
         invSBox[0x63] = 0x00; 

         index = 1;
         for (; index < 256; index++) {
            // alog[255 - log[index]] is the multiplicative inverse of index; for index 1 this is
            // alog[0] = 1.
            t = alog[255 - log[index]];

            {
               // The AES affine step: XOR the inverse with four left byte-rotations of itself,
               // then XOR with 0x63.
               uint u = t; 

               u = ((u << 1) | (u >> 7)) & 0xff; 
               t = t ^ u; 
               u = ((u << 1) | (u >> 7)) & 0xff; 
               t = t ^ u; 
               u = ((u << 1) | (u >> 7)) & 0xff; 
               t = t ^ u; 
               u = ((u << 1) | (u >> 7)) & 0xff; 
               t = t ^ (u ^ 0x63); 
            }

            sBox[index] = t;
            invSBox[t] = index;
         }

         index = 0;
         for (; index < 256; index++) {
            t = sBox[index];

            uint x1 = XTime(t); 
            // Packs S, S, S and 3·S (S ^ 2S) above the top byte 2·S, giving one MixColumns column
            // for input byte S[index].
            t0[index] = t ^ x1 ^ (t << 8) ^ (t << 16) ^ (x1 << 24); 
            t1[index] = Rotate(t0[index]); 
            t2[index] = Rotate(t1[index]); 
            t3[index] = Rotate(t2[index]); 

            t = invSBox[index];
            // Packs InvMixColumns multiples of the inverse S-box value, from top byte to bottom:
            // 0xe, 0x9, 0xd, 0xb.
            invT0[index] = Multiply(0xb, t, alog, log) ^ (Multiply(0xd, t, alog, log) << 8) 
               ^ (Multiply(0x9, t, alog, log) << 16) ^ (Multiply(0xe, t, alog, log) << 24);
            invT1[index] = Rotate(invT0[index]);
            invT2[index] = Rotate(invT1[index]);
            invT3[index] = Rotate(invT2[index]);
         }

         index = 0;
         for (; index < 256; index++) {
            // Looking up invT at sBox[index] undoes the inverse S-box inside invT, leaving only
            // InvMixColumns of the plain byte index.
            keyInv0[index] = invT0[sBox[index]];
            keyInv1[index] = invT1[sBox[index]];
            keyInv2[index] = invT2[sBox[index]];
            keyInv3[index] = invT3[sBox[index]];
         }
      }
      /// <summary>
      /// Reads four bytes big-endian, so bytes 01 02 03 04 give 0x01020304.
      /// </summary>
      private static uint ReadUInt32(byte[] data, int offset) {
         uint result = (((uint) data[offset]) << 24) & 0xff000000 
                  | (((uint) data[offset + 1]) << 16) & 0x00ff0000 
                  | (((uint) data[offset + 2]) << 8) & 0x0000ff00 
                  | ((uint) data[offset + 3]) & 0x000000ff;
         return result;
      }

      /// <summary>
      /// Inverse of ReadUInt32; writes the most significant byte first.
      /// </summary>
      private static void WriteUInt32(uint value, byte[] data, int offset) {
         data[offset] = (byte) (value >> 24);
         data[offset + 1] = (byte) (value >> 16);
         data[offset + 2] = (byte) (value >> 8);
         data[offset + 3] = (byte) value;
      }

      // Expand the 128, 192, or 256 bit key into the 176, 208, or 240 byte key schedule.
      // This expansion builds the schedules for both encryption and decryption.
      internal static void ExpandKey(byte[] key, RijndaelParameters parameters) {
         // Key length in bits comes from the array length, so a 16-byte key selects the 128-bit
         // case.
         ExpandKey(key, 0, key.Length * 8, parameters);
      }

      internal static void ExpandKey(byte[] key, int offset, int keyBits, RijndaelParameters parameters) {
         int i, j = 0;
         int k_sch_position = 0;
         int round_key_position = 0;

         // 10, 12 or 14 rounds for 128-, 192- or 256-bit keys. Any other length throws before
         // either schedule is touched.
         switch (keyBits) {
         case 128: {
               parameters.Rounds = 10;
               break;
            }
         case 192: {
               parameters.Rounds = 12;
               break;
            }
         case 256: {
               parameters.Rounds = 14;
               break;
            }
         default: { 
               throw new Exception("Unsupported key size."); 
            }
         }

         // keyBits >> 5 is the key length in 32-bit words: 4, 6 or 8 words copied as the first
         // schedule words.
         for (i = 0; i < (keyBits >> 5); i++) {
            parameters.EncryptionKey[i] = ReadUInt32(key, i * 4 + offset);
         }

         switch (keyBits) {
         case 128: {
               i = 0;
               j = 0;
               // Ten steps of four words give 44 words. j ends at 40, where the last round key
               // starts.
               for (; i < 10; i++) {
                  // The S-box lookups put the bytes of the previous word back rotated left by one
                  // byte, which is RotWord followed by SubWord, and the round constant is XORed
                  // in.
                  parameters.EncryptionKey[j + 4] = parameters.EncryptionKey[j] 
                     ^ rcon[i] 
                     ^ ((sBox[(parameters.EncryptionKey[j + 3] >> 16) & 0xff]) << 24) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 3] >> 8) & 0xff]) << 16) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 3]) & 0xff]) << 8) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 3] >> 24) & 0xff]));
                  parameters.EncryptionKey[j + 5] = parameters.EncryptionKey[j + 1] ^ parameters.EncryptionKey[j + 4];
                  parameters.EncryptionKey[j + 6] = parameters.EncryptionKey[j + 2] ^ parameters.EncryptionKey[j + 5];
                  parameters.EncryptionKey[j + 7] = parameters.EncryptionKey[j + 3] ^ parameters.EncryptionKey[j + 6];

                  j = j + 4;
               }
               break;
            }
         case 192: {
               i = 0;
               j = 0; 
               // Eight steps of six words fill indexes up to 53. j ends at 48, the start of the
               // 13th round key used by 12 rounds.
               for (; i < 8; i++) {
                  parameters.EncryptionKey[j + 6] = parameters.EncryptionKey[j] 
                     ^ rcon[i] 
                     ^ ((sBox[(parameters.EncryptionKey[j + 5] >> 16) & 0xff]) << 24) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 5] >> 8) & 0xff]) << 16) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 5]) & 0xff]) << 8) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 5] >> 24) & 0xff]));
                  parameters.EncryptionKey[j + 7] = parameters.EncryptionKey[j + 1] ^ parameters.EncryptionKey[j + 6];
                  parameters.EncryptionKey[j + 8] = parameters.EncryptionKey[j + 2] ^ parameters.EncryptionKey[j + 7];
                  parameters.EncryptionKey[j + 9] = parameters.EncryptionKey[j + 3] ^ parameters.EncryptionKey[j + 8];
                  parameters.EncryptionKey[j + 10] = parameters.EncryptionKey[j + 4] ^ parameters.EncryptionKey[j + 9];
                  parameters.EncryptionKey[j + 11] = parameters.EncryptionKey[j + 5] ^ parameters.EncryptionKey[j + 10];

                  j = j + 6;
               }
               break;
            }
         case 256: {
               i = 0;
               // Seven steps of eight words fill indexes up to 63. j ends at 56, where the 15th
               // round key for 14 rounds starts.
               while (i < 7) {
                  parameters.EncryptionKey[j + 8] = parameters.EncryptionKey[j] 
                     ^ rcon[i] 
                     ^ ((sBox[(parameters.EncryptionKey[j + 7] >> 16) & 0xff]) << 24) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 7] >> 8) & 0xff]) << 16) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 7]) & 0xff]) << 8) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 7] >> 24) & 0xff]));
                  parameters.EncryptionKey[j + 9] = parameters.EncryptionKey[j + 1] ^ parameters.EncryptionKey[j + 8];
                  parameters.EncryptionKey[j + 10] = parameters.EncryptionKey[j + 2] ^ parameters.EncryptionKey[j + 9];
                  parameters.EncryptionKey[j + 11] = parameters.EncryptionKey[j + 3] ^ parameters.EncryptionKey[j + 10];
                  // The 256-bit schedule applies SubWord without rotation or round constant to the
                  // middle word of each step.
                  parameters.EncryptionKey[j + 12] = parameters.EncryptionKey[j + 4] 
                     ^ ((sBox[(parameters.EncryptionKey[j + 11] >> 24) & 0xff]) << 24) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 11] >> 16) & 0xff]) << 16) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 11] >> 8) & 0xff]) << 8) 
                     ^ ((sBox[(parameters.EncryptionKey[j + 11]) & 0xff]));
                  parameters.EncryptionKey[j + 13] = parameters.EncryptionKey[j + 5] ^ parameters.EncryptionKey[j + 12];
                  parameters.EncryptionKey[j + 14] = parameters.EncryptionKey[j + 6] ^ parameters.EncryptionKey[j + 13];
                  parameters.EncryptionKey[j + 15] = parameters.EncryptionKey[j + 7] ^ parameters.EncryptionKey[j + 14];

                  i++;
                  j = j + 8;
               }
               break;
            }
         }
         // The decryption schedule starts with the last round key
         round_key_position = j;
         // The decryption schedule starts by copying the encryption schedule's last round key
         // unchanged.
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];

         i = 1;
         // Each middle round key is taken in reverse order and passed through InvMixColumns by way
         // of the keyInv tables. This is what lets decryption use the same table-driven round
         // structure.
         for (; i < parameters.Rounds; i++) {
            // Steps back over the four words just read and the four before them, to reach the
            // start of the previous round key. For 128-bit keys the reads start at 36, 32 and so
            // on down to 4.
            round_key_position -= 8;
            parameters.DecryptionKey[k_sch_position++] 
               = keyInv0[(parameters.EncryptionKey[round_key_position] >> 24) & 0xff] 
               ^ keyInv1[(parameters.EncryptionKey[round_key_position] >> 16) & 0xff] 
               ^ keyInv2[(parameters.EncryptionKey[round_key_position] >> 8) & 0xff] 
               ^ keyInv3[(parameters.EncryptionKey[round_key_position]) & 0xff];

            round_key_position++;
            parameters.DecryptionKey[k_sch_position++] 
               = keyInv0[(parameters.EncryptionKey[round_key_position] >> 24) & 0xff] 
               ^ keyInv1[(parameters.EncryptionKey[round_key_position] >> 16) & 0xff] 
               ^ keyInv2[(parameters.EncryptionKey[round_key_position] >> 8) & 0xff] 
               ^ keyInv3[(parameters.EncryptionKey[round_key_position]) & 0xff];

            round_key_position++;
            parameters.DecryptionKey[k_sch_position++] 
               = keyInv0[(parameters.EncryptionKey[round_key_position] >> 24) & 0xff] 
               ^ keyInv1[(parameters.EncryptionKey[round_key_position] >> 16) & 0xff] 
               ^ keyInv2[(parameters.EncryptionKey[round_key_position] >> 8) & 0xff] 
               ^ keyInv3[(parameters.EncryptionKey[round_key_position]) & 0xff];

            round_key_position++;
            parameters.DecryptionKey[k_sch_position++] 
               = keyInv0[(parameters.EncryptionKey[round_key_position] >> 24) & 0xff] 
               ^ keyInv1[(parameters.EncryptionKey[round_key_position] >> 16) & 0xff] 
               ^ keyInv2[(parameters.EncryptionKey[round_key_position] >> 8) & 0xff] 
               ^ keyInv3[(parameters.EncryptionKey[round_key_position]) & 0xff];

            round_key_position++;
         }

         // After the loop the position is 8, so stepping back 8 reaches words 0 to 3: the original
         // key, copied unchanged as the last decryption round key.
         round_key_position -= 8;
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
         parameters.DecryptionKey[k_sch_position++] = parameters.EncryptionKey[round_key_position++];
      }

   }
   #endregion
}
