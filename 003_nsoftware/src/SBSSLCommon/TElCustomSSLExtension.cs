/*
 * Base class for one SSL/TLS extension that holds its numeric type, its raw data bytes and flags
 * for enabled, server side and hello-retry state. The version-support and TLS 1.3 disposition
 * queries return false, zero or unknown here, and they are virtual so subclasses can override
 * them. Setting the data or assigning from another extension first calls Clear. Clear resets the
 * type and the hello-retry flag but leaves Enabled and Server as they were.
 */
using SBBaseClasses;
using SBBufferUtils;
using SBUtils;

namespace SBSSLCommon
{
	/* TElCustomSSLExtension class */
	public class TElCustomSSLExtension : TSBDisposableBase
	{
		/// <summary>
		/// Holds -1 after Clear, which marks that no type is set.
		/// </summary>
		protected internal int FExtensionType;

		/// <summary>
		/// Filled through CloneArray by SetExtensionData and Assign, and released in Destroy.
		/// </summary>
		protected internal byte[] FExtensionData;

		protected internal bool FEnabled;

		protected internal bool FServer;

		protected internal bool FHelloRetryRequest;

		protected internal virtual void SetExtensionType(int Value)
		{
			FExtensionType = Value;
		}

		protected internal virtual int GetExtensionType()
		{
			int result = FExtensionType;
			return result;
		}

		protected internal virtual void SetExtensionData(byte[] Value)
		{
			// Clear also sets the type back to -1, so a caller who sets both type and data must
			// set the data first.
			Clear();
			FExtensionData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal virtual byte[] GetExtensionData()
		{
			byte[] result = FExtensionData;
			return result;
		}

		protected internal virtual bool GetSupportedByTLS10()
		{
			bool Result = false;
			return Result;
		}

		protected internal virtual bool GetSupportedByTLS13()
		{
			bool Result = false;
			return Result;
		}

		protected internal virtual bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected internal virtual int GetTLS13SupportedDispositions()
		{
			int Result = default(int);
			Result = 0;
			return Result;
		}

		protected internal virtual TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}

		public TElCustomSSLExtension() : base()
		{
			// FServer is not set here and keeps its default of false.
			FEnabled = false;
			FHelloRetryRequest = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FExtensionData);
			base.Destroy();
		}

		public virtual void Assign(TElCustomSSLExtension Source)
		{
			// Clear is virtual, so a subclass's own reset runs before the base fields are copied
			// over; Source must not be null.
			Clear();
			FExtensionType = Source.FExtensionType;
			FExtensionData = SBBufferUtils.__Global.CloneArray(Source.FExtensionData);
			FEnabled = Source.FEnabled;
			FServer = Source.FServer;
			FHelloRetryRequest = Source.FHelloRetryRequest;
		}

		public virtual void Clear()
		{
			// Enabled and Server are not reset, so they survive both Clear and a new data value.
			FExtensionType = -1;
			SBUtils.__Global.SetLength(ref FExtensionData, 0);
			FHelloRetryRequest = false;
		}

		public int ExtensionType
		{
			get
			{
				return GetExtensionType();
			}
			set
			{
				SetExtensionType(value);
			}
		}

		public byte[] ExtensionData
		{
			get
			{
				return GetExtensionData();
			}
			set
			{
				SetExtensionData(value);
			}
		}

		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				FEnabled = value;
			}
		}

		public bool Server
		{
			get
			{
				return FServer;
			}
			set
			{
				FServer = value;
			}
		}

		public bool SupportedByTLS10
		{
			get
			{
				return GetSupportedByTLS10();
			}
		}

		public bool SupportedByTLS13
		{
			get
			{
				return GetSupportedByTLS13();
			}
		}

		public bool TLS13AllowedInHelloRetry
		{
			get
			{
				return GetTLS13AllowedInHelloRetryRequest();
			}
		}

		public TSBSSLExtensionDisposition TLS13Disposition
		{
			get
			{
				return GetTLS13Disposition();
			}
		}

		public bool HelloRetryRequest
		{
			get
			{
				return FHelloRetryRequest;
			}
			set
			{
				FHelloRetryRequest = value;
			}
		}
	}
}
