/*
 * Parses the access string used to reach an SSH agent over a socket, giving its port and a 16-byte
 * magic value. It also holds big- and little-endian 32-bit writers, a helper that runs a child
 * process and returns its output, and Win32 imports. PageantAvailable looks for the Pageant window
 * by its class and title.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;
using System.Globalization;
using SBUtils;

namespace SBSSHAuthAgent
{
	public static class __Global
	{
		/// <summary>
		/// Expects "!&lt;socket &gt;", a 4- or 5-digit port, " s ", then four 8-digit hex groups
		/// joined by hyphens. A trailing null is allowed. That gives lengths 52 to 54. Each group
		/// is written little-endian into Magic at offsets 0, 4, 8 and 12, so Magic must hold at
		/// least 16 bytes. When false is returned, Magic may already be partly written.
		/// </summary>
		public static bool ParseAccessInfo(string AInfo, ref int Port, ref byte[] Magic)
		{
			bool Result = false;
			string V = "";
			
			int I;
			
			if (((string) AInfo == null ? 0 : ((string) AInfo).Length) < 52 || ((string) AInfo == null ? 0 : ((string) AInfo).Length) > 54) return Result;
			V = AInfo.Substring(0, 10);
			if (SBStrUtils.__Global.StringStartsWith(AInfo, "!<socket >", true) == false) return Result;
			// The port field is five characters. If the fifth is a space, the port is only four
			// digits, so V is cut to four and j steps back one. "12345 s" leaves j at 15, and
			// "1234 s" leaves j at 14.
			V = AInfo.Substring(10, 5);
			int j = 15;
			if (V[5- 1] == ' ') {SBUtils.__Global.SetLength(ref V, 4); j--;}
			if (int.TryParse(V, out Port) == false) return Result;
			if (AInfo[j] != ' ' || AInfo[j + 1] != 's' || AInfo[j + 2] != ' ') return Result; else
 j += 3;
			// The rest must be 35 characters, 4 groups of 8 hex digits plus 3 hyphens, optionally followed by a terminating null.
			if (AInfo.Length - j != 35 && AInfo.Length - j != 36) return Result;
			V = AInfo.Substring(j , 8);
			// Hex parsing into int can give a negative value for groups above 7FFFFFFF. The cast
			// to uint keeps the bit pattern, so "FFFFFFFF" becomes 0xFFFFFFFF.
			if (int.TryParse(V, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out I) == false) return Result;
			if (AInfo[j +8] != '-') return Result;
			uint Value = (uint) I;
			__Global.WriteUInt32LE(Value, ref Magic, 0);
			j += 9;
			V = AInfo.Substring(j , 8);
			if (int.TryParse(V, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out I) == false) return Result;
			if (AInfo[j +8] != '-') return Result;
			 Value = (uint) I;
			__Global.WriteUInt32LE(Value, ref Magic, 4);
			j += 9;
			V = AInfo.Substring(j , 8);
			if (int.TryParse(V, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out I) == false) return Result;
			if (AInfo[j + 8] != '-') return Result;
			 Value = (uint) I;
			__Global.WriteUInt32LE(Value, ref Magic, 8);
			j += 9;
			V = AInfo.Substring(j , 8);
			if (int.TryParse(V, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out I) == false) return Result;
			// The last group has no hyphen after it. It must end the string or be followed by a
			// null character.
			if (j + 8 < AInfo.Length && AInfo[j + 8] != '\0')return Result;
			 Value = (uint) I;
			__Global.WriteUInt32LE(Value, ref Magic, 12);
			return true;
		}
		
		internal static void WriteUInt32BE(uint Value, ref byte[] Buffer, int Offset)
		{
			Buffer[Offset]=(byte)(Value>>24);
			Buffer[Offset+1]=(byte)((Value>>16) & 0xFF);
			Buffer[Offset+2]=(byte)((Value>>8) & 0xFF);
			Buffer[Offset+3]=(byte)(Value & 0xFF);
		}		

		internal static void WriteUInt32LE(uint Value, ref byte[] Buffer, int Offset)
		{
			Buffer[Offset]=(byte)(Value & 0xFF);
			Buffer[Offset+1]=(byte)((Value>>8) & 0xFF);
			Buffer[Offset+2]=(byte)((Value>>16) & 0xFF);
			Buffer[Offset+3]=(byte)(Value>>24);
		}
		
		/// <summary>
		/// Runs the program with all streams redirected and no window. It returns its standard
		/// output with one trailing newline removed.
		/// </summary>
		internal static string RunProcess(string FileName, string Arguments)
		{
			Process Proc;
			
			string result;
			
			result = "";
			Proc = new Process();
			Proc.StartInfo.FileName = FileName;
			Proc.StartInfo.Arguments = Arguments;
			Proc.StartInfo.RedirectStandardInput = true;
			Proc.StartInfo.RedirectStandardOutput = true;
			Proc.StartInfo.RedirectStandardError = true;
			Proc.StartInfo.UseShellExecute = false;
			Proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			Proc.StartInfo.CreateNoWindow = true;
			
			try
			{
				Proc.Start();
				Proc.BeginErrorReadLine();
				// Error output is drained in the background and output is read to the end before
				// waiting, so a child that fills a pipe cannot block both processes.
				result = Proc.StandardOutput.ReadToEnd();
				Proc.WaitForExit();
			}
			catch (Exception eInternal)
			{
				// Exceptions go to the default handler and are rethrown only when it returns true.
				// Otherwise the method goes on and returns whatever output was read, which may be
				// empty.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(eInternal, "") == true) throw;
			}
			finally
			{
				object ProcObj = Proc;
				SBUtils.__Global.FreeAndNil(ref ProcObj);
				Proc = (Process) ProcObj;
			}
			if (((string) result == null ? 0 : ((string) result).Length) > 0 && result[((string) result).Length - 1] == '\n') result = result.Substring(0, ((string) result).Length - 1);
			return result;
		}

		[DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode, ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern IntPtr FindWindow(string p1, string p2);
		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode, ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern IntPtr SendMessage(IntPtr p1, uint p2, IntPtr p3, IntPtr p4);
		[DllImport("kernel32.dll", EntryPoint = "UnmapViewOfFile", ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern bool UnmapViewOfFile(IntPtr p1);
		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern bool CloseHandle(IntPtr p1);
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId", ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern uint GetCurrentThreadId();
		[DllImport("kernel32.dll", EntryPoint = "CreateFileMapping", CharSet = CharSet.Unicode, ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern IntPtr CreateFileMapping(IntPtr p1, IntPtr p2, uint p3, uint p4, uint p5, [MarshalAs(UnmanagedType.LPTStr)]string p6);
		[DllImport("kernel32.dll", EntryPoint = "MapViewOfFile", ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern IntPtr MapViewOfFile(IntPtr p1, uint p2, uint p3, uint p4, uint p5);
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = false, SetLastError = true)]
		[SecurityCritical]
		internal static extern uint GetCurrentProcessId();
		
		[SecuritySafeCritical]
		public static bool PageantAvailable() { return __Global.FindWindow("Pageant", "Pageant") != (IntPtr)0; }
	}
}
