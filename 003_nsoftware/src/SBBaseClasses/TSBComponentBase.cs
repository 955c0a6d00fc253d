/*
 * Gives components a runtime license property and a per-instance Tag object. The license is read
 * and written through SBUtils.__Global rather than kept on the instance, so it is shared by
 * everything that reads that global key.
 */
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using SBStrUtils;
using SBUtils;
using TElBufferedStream = System.IO.MemoryStream;

namespace SBBaseClasses
{
	public class TSBComponentBase : TSBDisposableBase
	{
		internal object FTag;

		internal string GetRuntimeLicense()
		{
			string result = SBUtils.__Global.GetRuntimeKey();
			return result;
		}

		internal void SetRuntimeLicense(string S)
		{
			// A null value, an empty string or a single dash all clear the key by passing an empty
			// string; any other value is passed through unchanged.
			if (!string.IsNullOrEmpty(S) && (S != new string('-', 1)))
			{
				SBUtils.__Global.SetLicenseKey(S);
			}
			else
			{
				SBUtils.__Global.SetLicenseKey(String.Empty);
			}
		}
		public TSBComponentBase() : base()
		{
		}

		public TSBComponentBase(string rtk) : base()
		{
			// Unlike the RuntimeLicense setter, a null or empty key here leaves the current global
			// key untouched.
			if (!string.IsNullOrEmpty(rtk))
			{
				SBUtils.__Global.SetLicenseKey(rtk);
			}
		}
		#region Encapsulated fields

		public string RuntimeLicense
		{
			get
			{
				return GetRuntimeLicense();
			}

			set
			{
				SetRuntimeLicense(value);
			}
		} // property RuntimeLicense

		public object Tag
		{
			get
			{
				return FTag;
			}

			set
			{
				FTag = value;
			}
		} // property Tag
		#endregion

	} // class TSBComponentBase
} // namespace SBBaseClasses
