/*
 * Keeps one user account as a wrapper around an SBUsers.TElUniversalUser held in FUser, plus a
 * byte payload stored separately. Most getters and setters pass straight through to FUser, and the
 * public properties at the end route to those methods. When an owning UserCollection is set in
 * Manager and has notifications enabled, the setters for password, email, base path, speed limits,
 * key secret and SSH key call its ChangeHandler after writing the value. CopyFrom and NewInstance
 * let CloneableItem duplicate accounts. DisposeManaged releases the wrapped user and leaves FUser
 * null.
 */
using System;
using System.Collections.Generic;
using Core;

#pragma warning disable 1591

namespace Core
{
	[ParamInfoAttribute("UserAccount", 284, "")]

	public class UserAccount2 : CloneableItem
	{
		/// <summary>
		/// Owning collection, or null for a standalone account; with null, renames are always
		/// allowed and no change notifications are sent.
		/// </summary>
		protected internal UserCollection Manager;
		protected internal SBUsers.TElUniversalUser FUser;
		/// <summary>
		/// The payload is held here rather than in FUser, so CopyFrom and the constructors copy it
		/// separately.
		/// </summary>
		protected internal byte[] PayloadBytes;

		/// <summary>
		/// Rejects any source that is not a UserAccount2. It then copies the wrapped user through
		/// AssignUser and clones the payload through SetPayload. The Manager reference itself is
		/// shared, not copied.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			if (!(source is UserAccount2))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}

			AssignUser(((UserAccount2)source).NativeUser);
			SetPayload(((UserAccount2)source).Payload);
			Manager = ((UserAccount2)source).Manager;
		}

		public override CloneableItem NewInstance()
		{
			CloneableItem result = new UserAccount2();
			return result;
		}

		/// <summary>
		/// Disposes any current user first. It then builds a fresh TElUniversalUser under the same
		/// name and assigns the given user's fields into it, so this account holds its own user
		/// object rather than the caller's.
		/// </summary>
		public void AssignUser(SBUsers.TElUniversalUser User)
		{
			if (FUser != null)
			{
				// DisposeAndNull takes an object by ref, so the field goes through a local and is
				// cast back. This leaves FUser null until the next statement replaces it.
				object userObject = FUser;
				ValueUtilities.DisposeAndNull(ref userObject);
				FUser = ((SBUsers.TElUniversalUser)userObject);
			}

			FUser = new SBUsers.TElUniversalUser(User.Name);
			FUser.Assign((SBUsers.TElCustomUser)User);
		}

		public string GetName()
		{
			string result = FUser.Name;
			return result;
		}

		/// <summary>
		/// A rename is refused with code 1048584 only when the account belongs to a collection that
		/// is not Active; with no Manager it always succeeds. Unlike the other notifying setters,
		/// it sends no change notification.
		/// </summary>
		public void SetName(string value)
		{
			bool canChange = true;

			if ((Manager != null) && !Manager.Active)
			{
				canChange = false;
			}
			if (canChange)
			{
				FUser.Name = value;
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048584, "Cannot change username");
			}
		}

		/// <summary>
		/// Returns the stored password, prefixed with the salt and a colon when a salt is present.
		/// For example, salt "ab" and password "xyz" give "ab:xyz", while an empty salt gives just
		/// "xyz". The Password property reads through this method.
		/// </summary>
		public string GetCredential()
		{
			string result;
			if (!SBStrUtils.__Global.StringIsEmpty(FUser.Salt))
			{
				result = FUser.Salt + ":" + FUser.Password;
			}
			else
			{
				result = FUser.Password;
			}
			return result;
		}

		public void SetPassword(string value)
		{
			FUser.Password = value;
			// The notification fires after the value is stored. It passes this account, -1, the
			// current user name and 3 to the handler; the other notifying setters make the same
			// call.
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public string GetEmail()
		{
			string result = FUser.Email;
			return result;
		}

		public void SetEmail(string value)
		{
			FUser.Email = value;
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public string GetBasePath()
		{
			string result = FUser.BasePath;
			return result;
		}

		public void SetBasePath(string value)
		{
			FUser.BasePath = value;
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public int GetOutgoingSpeedLimit()
		{
			int result = FUser.OutgoingSpeedLimit;
			return result;
		}

		public void SetOutgoingSpeedLimit(int value)
		{
			FUser.OutgoingSpeedLimit = value;
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public int GetIncomingSpeedLimit()
		{
			int result = FUser.IncomingSpeedLimit;
			return result;
		}

		public void SetIncomingSpeedLimit(int value)
		{
			FUser.IncomingSpeedLimit = value;
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public byte[] GetPayload()
		{
			// Returns the held array itself, so a caller that changes it changes this account's
			// payload.
			byte[] result = this.PayloadBytes;
			return result;
		}

		public void SetPayload(byte[] value)
		{
			// Stores a clone, so later changes to the caller's array do not affect the account.
			PayloadBytes = SBBufferUtils.__Global.CloneArray(value);
		}

		public void SetPayloadRange(byte[] buffer, int index, int count)
		{
			PayloadBytes = SBBufferUtils.__Global.CloneArray(buffer, index, count);
		}

		public string GetComment()
		{
			string result = FUser.Comment;
			return result;
		}

		/// <summary>
		/// The comment, hash algorithm, OTP, password length and certificate setters write to FUser
		/// without notifying the Manager.
		/// </summary>
		public void SetComment(string value)
		{
			FUser.Comment = value;
		}

		/// <summary>
		/// Converts the numeric id held by FUser to a name through CryptoHelpers; SetHashAlgorithm
		/// does the reverse mapping.
		/// </summary>
		public string GetHashAlgorithm()
		{
			string result = CryptoHelpers.GetHashAlgorithmName(FUser.HashAlgorithm);
			return result;
		}

		public void SetHashAlgorithm(string value)
		{
			FUser.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(value);
		}

		public int GetOtpValue()
		{
			int result = FUser.OTPValue;
			return result;
		}

		public void SetOtpValue(int value)
		{
			FUser.OTPValue = value;
		}

		public int GetPasswordLength()
		{
			int result = FUser.PasswordLen;
			return result;
		}

		public void SetPasswordLength(int value)
		{
			FUser.PasswordLen = value;
		}

		public byte[] GetCertificate()
		{
			byte[] result = FUser.Cert;
			return result;
		}

		/// <summary>
		/// Unlike the range overload, this stores the given array reference rather than a copy.
		/// SetKeySecret and SetSshKey do the same.
		/// </summary>
		public void SetCertificate(byte[] value)
		{
			FUser.Cert = value;
		}

		public void SetCertificateRange(byte[] buffer, int index, int count)
		{
			FUser.Cert = SBBufferUtils.__Global.CloneArray(buffer, index, count);
		}

		public byte[] GetKeySecret()
		{
			byte[] result = FUser.KeySecret;
			return result;
		}

		public void SetKeySecret(byte[] value)
		{
			FUser.KeySecret = value;
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public void SetKeySecretRange(byte[] buffer, int index, int count)
		{
			FUser.KeySecret = SBBufferUtils.__Global.CloneArray(buffer, index, count);
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public byte[] GetSshKey()
		{
			byte[] result = FUser.SSHKey;
			return result;
		}

		public void SetSshKey(byte[] value)
		{
			FUser.SSHKey = value;
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public void SetSshKeyRange(byte[] buffer, int index, int count)
		{
			FUser.SSHKey = SBBufferUtils.__Global.CloneArray(buffer, index, count);
			if ((Manager != null) && Manager.NotificationsEnabled)
				if (Manager.ChangeHandler != null)
				{
					Manager.ChangeHandler(this, -1, FUser.Name, 3);
				}
		}

		public int GetOtpAlgorithm()
		{
			int result = FUser.OTPAlgorithm;
			return result;
		}

		public void SetOtpAlgorithm(int value)
		{
			FUser.OTPAlgorithm = value;
		}

		/// <summary>
		/// Delegates the check to the wrapped user's IsValidPassword.
		/// </summary>
		public bool ValidatePassword(string password)
		{
			bool result = FUser.IsValidPassword(password);
			return result;
		}

		/// <summary>
		/// A default account is named "anonymous" and has no Manager.
		/// </summary>
		public UserAccount2()
		{
			FUser = new SBUsers.TElUniversalUser("anonymous");
			Manager = null;
		}

		[MethodInfoAttribute("", true)]

		public UserAccount2(string name, bool useSaltedPasswords, string password, int outgoingSpeedLimit, int incomingSpeedLimit, string basePath, byte[] payload)
		{
			// Salting mode is set before the password is assigned, and the payload is cloned as in
			// SetPayload.
			FUser = new SBUsers.TElUniversalUser(name);
			FUser.UseSaltedPasswords = useSaltedPasswords;
			FUser.Password = password;
			FUser.OutgoingSpeedLimit = outgoingSpeedLimit;
			FUser.IncomingSpeedLimit = incomingSpeedLimit;
			FUser.BasePath = basePath;
			PayloadBytes = SBBufferUtils.__Global.CloneArray(payload);
			Manager = null;
		}

		/// <summary>
		/// Disposes the wrapped user before base cleanup and leaves FUser null, which every
		/// FUser-based getter and setter relies on being set.
		/// </summary>
		public override void DisposeManaged()
		{
			object userObject = FUser;
			ValueUtilities.DisposeAndNull(ref userObject);
			FUser = ((SBUsers.TElUniversalUser)userObject);
			base.DisposeManaged();
		}

		public string Name
		{
			get { return GetName(); }
			set { SetName(value); }
		}
		public string Password
		{
			get { return GetCredential(); }
			set { SetPassword(value); }
		}
		public byte[] KeySecret
		{
			get { return GetKeySecret(); }
			set { SetKeySecret(value); }
		}
		public byte[] SshKey
		{
			get { return GetSshKey(); }
			set { SetSshKey(value); }
		}
		public byte[] Certificate
		{
			get { return GetCertificate(); }
			set { SetCertificate(value); }
		}
		public string BasePath
		{
			get { return GetBasePath(); }
			set { SetBasePath(value); }
		}
		public int OutgoingSpeedLimit
		{
			get { return GetOutgoingSpeedLimit(); }
			set { SetOutgoingSpeedLimit(value); }
		}
		public int IncomingSpeedLimit
		{
			get { return GetIncomingSpeedLimit(); }
			set { SetIncomingSpeedLimit(value); }
		}
		public byte[] Payload
		{
			get { return GetPayload(); }
			set { SetPayload(value); }
		}

		public int OtpAlgorithm
		{
			get { return GetOtpAlgorithm(); }
			set { SetOtpAlgorithm(value); }
		}

		/// <summary>
		/// Exposes the wrapped user object itself, not a copy, so changes made through it skip the
		/// Manager notifications. CopyFrom reads the source account's user through this property.
		/// </summary>
		[PropertyInfoAttribute(false)]
		public SBUsers.TElUniversalUser NativeUser
		{
			get { return this.FUser; }
		}
	}
}
