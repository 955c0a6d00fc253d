using System;

namespace nsoftware.SecureBlackbox
{
	using SecureBlackboxErrorBase = Core.SecureBlackboxErrorBase;
	using IDesignerProperties = Core.IDesignerProperties;
	using TimestampDetails = Core.TimestampDetails;

	/// <summary>
	///   Timestamp information.
	/// </summary>
	public class TimestampInfo : ICloneable, IDisposable, IDesignerProperties
	{
		/// <summary>
		/// Every public getter forwards to this object. Library errors come back as
		/// SecureBlackboxException.
		/// </summary>
		private TimestampDetails obj;
		
		public TimestampInfo() 
		{
			obj = new TimestampDetails();
		}

		/// <summary>
		/// Wraps the given details without copying them, so changes to either side are visible
		/// through both.
		/// </summary>
		internal TimestampInfo(TimestampDetails obj)
		{
			this.obj = obj;
		}

		internal TimestampDetails Unwrap()
		{
			return obj;
		}

		/// <summary>
		///   The timestamp accuracy.
		/// </summary>
		/// <remarks>
		///   <para>This property contains the timestamping effective accuracy. Timestamping uncertainty is specified in microseconds in this property.</para>
		///   <para>The value of this property is equal to the sum of the timestamping uncertainty fields.</para>
		///   <para>A zero value means that the accuracy is not specified.</para>
		/// </remarks>
		[System.ComponentModel.DefaultValue(0)]
		public long Accuracy
		{
			get
			{
				try
				{
					return obj.GetAccuracy();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					// Internal error types are not exposed. Callers only need to catch
					// SecureBlackboxException.
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   DER-encoded timestamp.
		/// </summary>
		public byte[] Bytes
		{
			get
			{
				try
				{
					return obj.GetCmsBytes();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The signing certificate index.
		/// </summary>
		/// <remarks>
		///   <para>This property contains the index of the certificate that can be used to validate the timestamp.</para>
		///   <para>A value of -1 is returned if no certificate is available.</para>
		/// </remarks>
		[System.ComponentModel.DefaultValue(-1)]
		public int CertificateIndex
		{
			get
			{
				try
				{
					return obj.GetCertificateIndex();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The additional certificate chain validation result data.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int ChainValidationDetails
		{
			get
			{
				try
				{
					return obj.GetChainValidationDetails();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The certificate chain validation result.
		/// </summary>
		[System.ComponentModel.DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult
		{
			get
			{
				try
				{
					// The integer code is cast straight to the enum, so the two numbering schemes
					// must stay aligned.
					return (ChainValidities) obj.GetChainValidationResult();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The flag indicating whether the timestamp contains enough additional data to perform the long-term validation.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool ContainsLongTermInfo
		{
			get
			{
				try
				{
					return obj.GetContainsLongTermInfo();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The entity label, combined from the parent entity name and the entity's own name.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string EntityLabel
		{
			get
			{
				try
				{
					return obj.GetEntityLabel();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The timestamp hash algorithm.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string HashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetHashAlgorithm();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The name of the parent signed data entity.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ParentEntity
		{
			get
			{
				try
				{
					return obj.GetParentName();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The timestamp serial number.
		/// </summary>
		/// <remarks>
		///   <para>An unique number identifying the timestamp.</para>
		/// </remarks>
		public byte[] SerialNumber
		{
			get
			{
				try
				{
					return obj.GetSerialNumber();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   Timestamp time.
		/// </summary>
		/// <remarks>
		///   <para>Stores the generation time of the timestamp.</para>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string Time
		{
			get
			{
				try
				{
					return obj.GetTimeString();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The timestamp type.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int TimestampType
		{
			get
			{
				try
				{
					return obj.GetTimestampType();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The name of the timestamping authority.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string TSAName
		{
			get
			{
				try
				{
					return obj.GetTsaName();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   The timestamp validation log.
		/// </summary>
		/// <remarks>
		///   <para>This property contains the textual validation log for the given timestamp.</para>
		/// </remarks>
		[System.ComponentModel.DefaultValue("")]
		public string ValidationLog
		{
			get
			{
				try
				{
					return obj.GetValidationLog();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   Timestamp validation result.
		/// </summary>
		[System.ComponentModel.DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities ValidationResult
		{
			get
			{
				try
				{
					// Same cast rule as the chain result: the SignatureValidities values must
					// match the stored integer codes.
					return (SignatureValidities) obj.GetValidationResult();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxException(_e);
				}
			}
		}


		/// <summary>
		///   Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			if (obj != null)
			{
				if (obj != null)
				{
					((IDisposable)(obj)).Dispose();
				}
			}
			// Dropping the reference after disposal keeps a second Dispose call from disposing the
			// details again.
			obj = null;
		}
		
		/// <summary>
		///   Creates a new object that is a copy of the current instance.
		/// </summary>
		public Object Clone()
		{
			// Copies through CloneObject, so the clone does not share details with this instance.
			return new TimestampInfo((TimestampDetails)(obj.CloneObject()));
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() 
		{
			// Designer support. When the details don't implement the interface, this returns an
			// empty list rather than null.
			if (obj is IDesignerProperties)
			{
				return ((IDesignerProperties)obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() 
		{
			return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}
