/*
 * Holds one authentication run: user ID, serialized state, the method now expected with its
 * parameters, completed and remaining method lists, and the last result and message.
 * Authenticator2 writes the protected internal fields directly as it starts and continues
 * authentication, while outside code only reads them through the getters and the read-only
 * properties that call them. CopyFrom and NewInstance let the cloning base produce independent
 * instances, and GetAuthLog rebuilds log text from the stored state on demand.
 */
using System;

namespace Core
{
	[ParamInfoAttribute("AuthInfo", 9729, "")]
	public class AuthInfoData : CloneableItem
	{
		/// <summary>
		/// Rejects any source that is not an AuthInfoData through ThrowInvalidObjectType, then
		/// takes all eight values from the source's public properties, so the result matches what a
		/// reader of the source would see.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			if (!(source is AuthInfoData))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			this.UserIdValue = (source as AuthInfoData).UserIdentity;
			this.StateValue = (source as AuthInfoData).StateToken;
			this.MethodValue = (source as AuthInfoData).Method;
			this.MethodParamsValue = (source as AuthInfoData).MethodParameters;
			this.CompletedValue = (source as AuthInfoData).CompletedMethods;
			this.RemainingValue = (source as AuthInfoData).RemainingMethods;
			this.ResultValue = (source as AuthInfoData).LastResult;
			this.MessageValue = (source as AuthInfoData).LastMessage;
		}
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new AuthInfoData();
			return result;
		}

		/// <summary>
		/// These fields have no setters; Authenticator2 assigns them directly, which is why they
		/// are protected internal rather than private.
		/// </summary>
		protected internal string UserIdValue;
		protected internal string StateValue;
		protected internal string MethodValue;
		protected internal string MethodParamsValue;
		protected internal string CompletedValue;
		protected internal string RemainingValue;
		protected internal int ResultValue;
		protected internal string MessageValue;

		public void ClearState()
		{
			this.UserIdValue = "";
			this.StateValue = "";
			this.MethodValue = "";
			this.MethodParamsValue = "";
			this.CompletedValue = "";
			this.RemainingValue = "";
			// -1 marks that no attempt has run yet; Authenticator2 stores 0 for more steps needed,
			// 1 for success and 2 for failure.
			this.ResultValue = -1;
			this.MessageValue = "";
			return;
		}

		public string GetUserId()
		{
			string result = this.UserIdValue;
			return result;
		}

		public string GetState()
		{
			string result = this.StateValue;
			return result;
		}

		public string GetAuthMethod()
		{
			string result = this.MethodValue;
			return result;
		}

		public string GetAuthMethodParams()
		{
			string result = this.MethodParamsValue;
			return result;
		}

		public string GetCompletedMethods()
		{
			string result = this.CompletedValue;
			return result;
		}

		public string GetRemainingMethods()
		{
			string result = this.RemainingValue;
			return result;
		}

		public int GetLastResult()
		{
			int result = this.ResultValue;
			return result;
		}

		public string GetLastMessage()
		{
			string result = this.MessageValue;
			return result;
		}

		/// <summary>
		/// Returns an empty string when no state is stored or when the state fails to load, because
		/// any exception from LoadFromXml is caught and dropped; otherwise returns the StateXml of
		/// the reloaded state.
		/// </summary>
		public string GetAuthLog()
		{
			string result = "";
			AuthState state;
			if (!SBStrUtils.__Global.StringIsEmpty(this.StateValue))
			{
				state = new AuthState();
				try
				{
					state.LoadFromXml(this.StateValue);
					result = state.StateXml;
				}
				catch (Exception)
				{
				}
				finally 
				{
					// The temporary state object is disposed whether loading succeeded or threw.
					object disposable = state;
					ValueUtilities.DisposeAndNull(ref disposable);
					state = (AuthState)disposable;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts from the cleared values, so every string field is empty and the result is -1
		/// before first use.
		/// </summary>
		public AuthInfoData()
		{
			this.ClearState();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		public string UserIdentity
		{
			get
			{
				return this.GetUserId();
			}
		}
		public string StateToken
		{
			get
			{
				return this.GetState();
			}
		}
		public string Method
		{
			get
			{
				return this.GetAuthMethod();
			}
		}
		public string MethodParameters
		{
			get
			{
				return this.GetAuthMethodParams();
			}
		}
		public string CompletedMethods
		{
			get
			{
				return this.GetCompletedMethods();
			}
		}
		public string RemainingMethods
		{
			get
			{
				return this.GetRemainingMethods();
			}
		}
		public int LastResult
		{
			get
			{
				return this.GetLastResult();
			}
		}
		public string LastMessage
		{
			get
			{
				return this.GetLastMessage();
			}
		}
		public string AuthLog
		{
			get
			{
				return this.GetAuthLog();
			}
		}
	}
}
