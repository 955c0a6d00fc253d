/*
 * Exposes one authentication run's data as read-only properties over an AuthInfoData instance.
 * Every getter forwards to the matching AuthInfoData method and rethrows the base error type
 * wrapped in the public exception type, so callers see one exception kind. Clone, Dispose and the
 * designer hooks also act on the wrapped object.
 */
using System;
using System.ComponentModel;

using Core;


namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Current state of authentication process.
	/// </summary>
	/// <remarks>
	/// This class keeps the information about the current state of the authentication process. It contains the list of authentication methods chosen for the current attempt, the last attempt results and dynamic authentication parameters.
	/// </remarks>
	public class AuthInfo : ICloneable, IDisposable, IDesignerProperties
	{
		/// <summary>
		/// The wrapped data object; null after Dispose, after which any getter fails with a null
		/// reference that the error wrapping does not catch.
		/// </summary>
		private AuthInfoData obj;

		/// <summary>
		/// A standalone instance owns a fresh AuthInfoData, so all values start cleared and
		/// LastAuthResult is -1.
		/// </summary>
		public AuthInfo()
		{
			obj = new AuthInfoData();
		}

		/// <summary>
		/// Wraps the given instance without creating a new one, so reads reflect later changes made
		/// to it and Dispose disposes it.
		/// </summary>
		internal AuthInfo(AuthInfoData obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// Returns the same wrapped instance, not a copy.
		/// </summary>
		internal AuthInfoData Unwrap()
		{
			return this.obj;
		}

		/// <summary>
		/// Current authentication log.
		/// </summary>
		/// <remarks>
		/// Contains the authentication log recorded for the user during the authentication process.
		/// </remarks>
		[DefaultValue("")]
		public string AuthLog
		{
			// Rebuilt from the state string on every read; empty when no state is set or it cannot
			// be loaded.
			get
			{
				try
				{
return obj.GetAuthLog();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The next authentication method to be tried.
		/// </summary>
		/// <remarks>
		/// Specifies the next authentication method to try.
		/// </remarks>
		[DefaultValue("")]
		public string AuthMethod
		{
			get
			{
				try
				{
return obj.GetAuthMethod();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Parameters of the next authentication method to be tried.
		/// </summary>
		/// <remarks>
		/// Specifies the parameters of the next authentication method.
		/// </remarks>
		[DefaultValue("")]
		public string AuthMethodPars
		{
			get
			{
				try
				{
return obj.GetAuthMethodParams();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Completed authentication methods list.
		/// </summary>
		/// <remarks>
		/// Specifies the list of the authentication methods that were used to authenticate the user so far, including the last used method.
		/// 
		/// The items in the list are delimited with a semicolon.
		/// </remarks>
		[DefaultValue("")]
		public string CompletedMethods
		{
			get
			{
				try
				{
return obj.GetCompletedMethods();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Authentication result message.
		/// </summary>
		/// <remarks>
		/// Specifies the message that accompanies the latest authentication result.
		/// </remarks>
		[DefaultValue("")]
		public string LastAuthMessage
		{
			get
			{
				try
				{
return obj.GetLastMessage();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Latest authentication method result.
		/// </summary>
		/// <remarks>
		/// Specifies the latest authentication result.
		/// </remarks>
		[DefaultValue(-1)]
		public int LastAuthResult
		{
			// -1 before any attempt, 0 for more steps needed, 1 for success, 2 for failure.
			get
			{
				try
				{
return obj.GetLastResult();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Remaining authentication methods list.
		/// </summary>
		/// <remarks>
		/// Specifies the list of authentication methods that need to be completed to pass the authentication process.
		/// 
		/// The items in the list are delimited with a semicolon.
		/// </remarks>
		[DefaultValue("")]
		public string RemainingMethods
		{
			get
			{
				try
				{
return obj.GetRemainingMethods();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Current authentication state descriptor.
		/// </summary>
		/// <remarks>
		/// During the authentication process, Authenticator class needs to save the information about the state of the process.
		/// The authentication state data is saved in the AuthInfo property until the next Authenticator.StartAuth call.
		/// </remarks>
		[DefaultValue("")]
		public string State
		{
			get
			{
				try
				{
// This string is what must be passed back as the state argument of the next continue call.
return obj.GetState();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// User ID.
		/// </summary>
		/// <remarks>
		/// Specifies the User ID (login) value as provided by the user to the Authenticator component.
		/// </remarks>
		[DefaultValue("")]
		public string UserID
		{
			get
			{
				try
				{
return obj.GetUserId();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Disposes the wrapped object through IDisposable and drops the reference, so a second
		/// call does nothing.
		/// </summary>
		public void Dispose()
		{
			if ((this.obj != null) && (this.obj != null))
			{
				((IDisposable)(this.obj)).Dispose();
			}
			this.obj = null;
		}

		/// <summary>
		/// CloneObject on the wrapped object supplies the new data, cast to AuthInfoData, which the
		/// new wrapper then holds.
		/// </summary>
		public object Clone()
		{
			return new AuthInfo((AuthInfoData)this.obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Returns an empty array when the wrapped object does not implement
			// IDesignerProperties; GetShouldSerialize then returns false.
			if ((object)obj is IDesignerProperties)
			{
				return ((IDesignerProperties)(object)obj).GetDescriptiveProps();
			}
			return new string[] {  };
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return ((object)obj is IDesignerProperties) && ((IDesignerProperties)(object)obj).GetShouldSerialize();
		}
	}
}
