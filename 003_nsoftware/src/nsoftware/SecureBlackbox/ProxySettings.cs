/*
 * Public wrapper that exposes a ProxyOptions object as typed properties. Each getter and setter
 * forwards to the matching Get or Set method on the wrapped object and converts a
 * SecureBlackboxErrorBase into a SecureBlackboxException, while other exceptions pass through
 * unchanged. Enum properties cast between their enum types and the int values stored inside.
 * Dispose releases the wrapped object and Clone wraps the result of cloning it. The designer
 * methods defer to the wrapped object when it implements IDesignerProperties.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox
{
	public class ProxySettings : ICloneable, IDisposable, IDesignerProperties
	{
		/// <summary>
		/// Every member dereferences this; once Dispose sets it to null, a property or Clone call
		/// on this wrapper dereferences null.
		/// </summary>
		private ProxyOptions obj;

		public ProxySettings()
		{
			obj = new ProxyOptions();
		}

		/// <summary>
		/// Wraps an existing ProxyOptions by reference, so changes made through this wrapper are
		/// seen by any other holder of the same object.
		/// </summary>
		internal ProxySettings(ProxyOptions obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// Hands internal callers the same inner object, not a new one.
		/// </summary>
		internal ProxyOptions Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// <para>The network address of the proxy server to use.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string Address
		{
			get
			{
				try
				{
					// Only SecureBlackboxErrorBase is caught and rewrapped; every accessor below
					// repeats this pattern.
					return obj.GetAddress();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetAddress(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Proxy authentication scheme.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue(ProxyAuthTypes.patNoAuthentication)]
		public ProxyAuthTypes Authentication
		{
			get
			{
				try
				{
					// The stored int is cast straight to ProxyAuthTypes; GetAuthentication has
					// already mapped stored values outside 0 to 3 to 0.
					return (ProxyAuthTypes)obj.GetAuthentication();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// The cast lets any int through, but SetAuthentication sends values outside 0
					// to 3 to ThrowWithCode. The catch converts that error only if it is a
					// SecureBlackboxErrorBase.
					obj.SetAuthentication((int)value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A password to authenticate at proxy server.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string Password
		{
			get
			{
				try
				{
					return obj.GetPassword();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetPassword(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Specifies the port on the proxy server to connect to.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int Port
		{
			get
			{
				try
				{
					return obj.GetPort();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetPort(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A firewall type to use for connections.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue(ProxyTypes.cptNone)]
		public ProxyTypes ProxyType
		{
			get
			{
				try
				{
					// No mapping in either direction: SetProxyType stores the enum's int value
					// with no range check, and the getter casts it back.
					return (ProxyTypes)obj.GetProxyType();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetProxyType((int)value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Contains the raw HTTP request headers.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string RequestHeaders
		{
			get
			{
				try
				{
					return obj.GetRequestHeaders();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetRequestHeaders(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Contains the response body sent back by the proxy.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ResponseBody
		{
			get
			{
				try
				{
					// Returns an empty string while the underlying proxy type value is 3, even if
					// a body was set.
					return obj.GetResponseBody();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetResponseBody(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Contains the raw response headers sent back by the proxy.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ResponseHeaders
		{
			get
			{
				try
				{
					return obj.GetResponseHeaders();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetResponseHeaders(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>If True, IPv6 addresses are preferred to IPv4.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool UseIPv6
		{
			get
			{
				try
				{
					return obj.GetUseIPv6();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetUseIPv6(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A username to authenticate at proxy server.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string Username
		{
			get
			{
				try
				{
					return obj.GetUsername();
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetUsername(value);
				}
				catch(SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		#region IDisposable and Clone Members

		/// <summary>
		/// Performs object cleanup
		/// </summary>
		public void Dispose()
		{
			// Disposes the inner object only when it implements IDisposable and clears the
			// reference in every case, so a second Dispose call does nothing further.
			if(obj != null)
			{
				if(obj is IDisposable)
					((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		/// <summary>
		/// Returns a copy of the object
		/// </summary>
		/// <returns>a copy of the object</returns>
		public object Clone()
		{
			// Wraps the result of the inner object's CloneObject, cast to ProxyOptions, in a new
			// ProxySettings through the internal constructor.
			return new ProxySettings((ProxyOptions)obj.CloneObject());
		}
		#endregion

#pragma warning disable 1591
		/// <summary>
		/// EditorBrowsableState.Never hides this method and GetShouldSerialize from editor member
		/// lists. This method returns the wrapped object's list when it implements
		/// IDesignerProperties, and an empty array otherwise.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			if(obj is IDesignerProperties)
				return ((IDesignerProperties)obj).GetDescriptiveProps();
			return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			// False when the wrapped object does not implement IDesignerProperties; otherwise that
			// object's own answer.
			return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
		}
#pragma warning restore 1591
	}
}
