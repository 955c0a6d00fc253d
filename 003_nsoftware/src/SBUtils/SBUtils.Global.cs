// Written from its callers: the SBUtils unit's __Global helpers are absent from the first commit
// (only the members the built units call).
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Frees the object (Dispose when it is disposable) and clears the reference.</summary>
		public static void FreeAndNil(ref object Obj)
		{
			object o = Obj;
			Obj = null;
			if (o is System.IDisposable d)
				d.Dispose();
		}

		static string FLicenseKey = "";

		/// <summary>Stores the runtime licence key a component is given (TSBComponentBase.RuntimeLicense). Storing validates nothing.</summary>
		public static void SetLicenseKey(string Key)
		{
			FLicenseKey = Key ?? "";
		}

		public static string GetRuntimeKey()
		{
			return FLicenseKey;
		}

		static readonly object GlobalLock = new object();
		static readonly System.Collections.Generic.List<object> GlobalObjects = new System.Collections.Generic.List<object>();

		/// <summary>Enters the library-wide lock that guards lazy global initialisation.</summary>
		public static void AcquireGlobalLock()
		{
			System.Threading.Monitor.Enter(GlobalLock);
		}

		public static void ReleaseGlobalLock()
		{
			System.Threading.Monitor.Exit(GlobalLock);
		}

		/// <summary>Keeps a library-wide object alive for the life of the process.</summary>
		public static void RegisterGlobalObject(object Obj, int Kind, TSBRegisterObjectNotifyFunc Notify)
		{
			lock (GlobalObjects)
				GlobalObjects.Add(Obj);
		}

		/// <summary>Drops the array's content (the reference becomes an empty array).</summary>
		public static void ReleaseArray(ref byte[] A)
		{
			A = new byte[0];
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2)
		{
			ReleaseArray(ref A1);
			ReleaseArray(ref A2);
		}

		/// <summary>Sets the string's length: truncates it, or pads it with NUL characters.</summary>
		public static void SetLength(ref string S, int Length)
		{
			S = (S ?? "");
			S = S.Length >= Length ? S.Substring(0, Length) : S.PadRight(Length, '\0');
		}

		/// <summary>Resizes the array, keeping its leading bytes (Pascal SetLength).</summary>
		public static void SetLength(ref byte[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}

		/// <summary>The object is assigned (freed objects are set to null by FreeAndNil).</summary>
		public static bool IsAlive(object Obj)
		{
			return Obj != null;
		}

		public static void SetLength(ref byte[][] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}

		/// <summary>The bytes as a string of the same length (one character per byte).</summary>
		public static string StringOfBytes(byte[] Src)
		{
			char[] c = new char[Src == null ? 0 : Src.Length];
			for (int i = 0; i < c.Length; i++)
				c[i] = (char)Src[i];
			return new string(c);
		}

		/// <summary>Src[Index..Index+Count) as a string, one character per byte.</summary>
		public static string StringOfBytes(byte[] Src, int Index, int Count)
		{
			return StringOfBytes(SBBufferUtils.__Global.CloneArray(Src, Index, Count));
		}

		/// <summary>The length of a byte array (0 for null; SBMSKeyBlob).</summary>
		public static int BytesOfObject(byte[] Obj)
		{
			return Obj == null ? 0 : Obj.Length;
		}

		/// <summary>The class name of Obj (SBCRL picks the cached load for its own classes by name).</summary>
		public static string GetObjectClassName(object Obj)
		{
			return Obj.GetType().Name;
		}

		public static long Min(long A, long B)
		{
			return A < B ? A : B;
		}

		public static byte[] EmptyArray()
		{
			return new byte[0];
		}
	
		public static long Max(long A, long B)
		{
			return A > B ? A : B;
		}
	
		public static int GetLength(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}
	
		/// <summary>With Zero set, the contents are wiped before the reference is dropped.</summary>
		public static void ReleaseArray(ref byte[] A, bool Zero)
		{
			if (Zero && A != null)
				System.Array.Clear(A, 0, A.Length);
			ReleaseArray(ref A);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3)
		{
			ReleaseArrays(ref A1, ref A2);
			ReleaseArray(ref A3);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, bool Zero)
		{
			ReleaseArray(ref A1, Zero);
			ReleaseArray(ref A2, Zero);
			ReleaseArray(ref A3, Zero);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4)
		{
			ReleaseArrays(ref A1, ref A2, ref A3);
			ReleaseArray(ref A4);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4);
			ReleaseArray(ref A5);
		}

		/// <summary>Digest size in bytes of a hash algorithm code (MD2/MD5, SHA-1, SHA-2, RIPEMD-160); 0 for others.</summary>
		public static int GetDigestSizeBytes(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD2: case SBConstants.__Global.SB_ALGORITHM_DGST_MD5: return 16;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1: case SBConstants.__Global.SB_ALGORITHM_DGST_RIPEMD160: return 20;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224: return 28;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256: return 32;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384: return 48;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512: return 64;
				default: return 0;
			}
		}

		/// <summary>The unit's licence check, absent from the first commit: written to refuse (no key is accepted), so every
		/// operation behind it fails with EElLicenseError.</summary>
		public static void CheckLicenseKey()
		{
			throw new SBBaseClasses.EElLicenseError("No valid licence key is set");
		}

		/// <summary>Whether a licence key is set (SBPKCS10's package check): written to refuse, so no key is ever set.</summary>
		public static bool SwSLicenseKeySet()
		{
			return false;
		}

		/// <summary>Whether the set key includes package Package: written to refuse, so none is included.</summary>
		public static bool SwSPackageIncluded(int Package)
		{
			return false;
		}

		public static int ConstLength(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}
}
}
