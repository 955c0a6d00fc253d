/*
 * Packs a user name, domain and password, each with its length, into a struct whose strings are
 * marshaled as platform-width character pointers for native interop; the constructor sets every
 * field.
 */
using System;

using System.Runtime.InteropServices;

namespace SBSSPI
{
	public struct SecurityWinNTAuthIdentity
	{
		[MarshalAs(UnmanagedType.LPTStr)]
		public string User;

		public uint UserLength;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string Domain;

		public uint DomainLength;

		[MarshalAs(UnmanagedType.LPTStr)]
		public string Password;

		public uint PasswordLength;

		public uint Flags;

		public SecurityWinNTAuthIdentity(string AUser, string ADomain, string APassword)
		{
			User = AUser;
			// Lengths count characters, not bytes, and a null string gives 0, so passing a null
			// domain yields DomainLength 0.
			UserLength = (uint)((AUser != null) ? AUser.Length : 0);
			Domain = ADomain;
			DomainLength = (uint)((ADomain != null) ? ADomain.Length : 0);
			Password = APassword;
			PasswordLength = (uint)((APassword != null) ? APassword.Length : 0);
			Flags = 2u;
		}
	}
}
