/*
 * Public wrapper that exposes a Core.Pop3ServerState as read-only properties. Each getter converts
 * a Core.SecureBlackboxErrorBase into a SecureBlackboxException. Unwrap returns the inner object
 * to internal code, and Clone wraps the result of CloneObject in a new wrapper. The designer
 * methods delegate to the inner object when it implements IDesignerProperties.
 */
namespace nsoftware.SecureBlackbox
{
	using System;
	using System.ComponentModel;
	
	
	public class POP3ServerInfo : System.ICloneable, System.IDisposable, Core.IDesignerProperties
	{
		private Core.Pop3ServerState obj;
		
		internal POP3ServerInfo(Core.Pop3ServerState obj)
		{
			this.obj = obj;
		}
		
		internal Core.Pop3ServerState Unwrap()
		{
			return obj;
		}
		
		/// <summary>
		/// These DefaultValue attributes match the values set by Pop3ServerState.ResetFields:
		/// false, -1, 0 and empty strings.
		/// </summary>
		[DefaultValue(false)]
		public bool Available
		{
			get
			{
				try
				{
					return obj.GetAvailable();
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			
		}
		
		[DefaultValue(-1)]
		public int ExpirationPeriod
		{
			get
			{
				try
				{
					return obj.GetExpirationPeriod();
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			
		}
		
		[DefaultValue(0)]
		public long Features
		{
			get
			{
				try
				{
					return obj.GetFeatures();
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			
		}
		
		[DefaultValue(0)]
		public int LoginDelay
		{
			get
			{
				try
				{
					return obj.GetLoginDelay();
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			
		}
		
		[DefaultValue("")]
		public string ServerDetails
		{
			get
			{
				try
				{
					return obj.GetServerDetails();
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			
		}
		
		[DefaultValue("")]
		public string SupportedAuths
		{
			get
			{
				try
				{
					return obj.GetSupportedAuths();
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			
		}
		
		public void  Dispose()
		{
			if (obj != null && obj != null)
				((System.IDisposable) obj).Dispose();
			
			// Clearing the field makes a second Dispose skip the inner dispose. Getters called
			// afterwards throw NullReferenceException, which the catch clauses do not convert.
			obj = null;
		}
		
		public object Clone()
		{
			return new POP3ServerInfo((Core.Pop3ServerState) obj.CloneObject());
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Returns an empty array here, and false in GetShouldSerialize, when the inner object
			// lacks IDesignerProperties, including after Dispose.
			if (obj is Core.IDesignerProperties)
			{
				return ((Core.IDesignerProperties) obj).GetDescriptiveProps();
			}
			
			return new string[0];
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return (obj is Core.IDesignerProperties && ((Core.IDesignerProperties) obj).GetShouldSerialize());
		}
	}
}
