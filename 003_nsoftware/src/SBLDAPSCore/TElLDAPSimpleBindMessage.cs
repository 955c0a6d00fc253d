/*
 * Builds a simple bind request. The constructor adds an operation tag under the base class's root
 * tag and fills it with ASN.1 fields for the version, the bind DN and the password. Any failure
 * becomes an InternalError client error unless the shared handler asks for a rethrow.
 */
using System;
using SBASN1Tree;
using SBStrUtils;

namespace SBLDAPSCore
{

	public class TElLDAPSimpleBindMessage : TElLDAPMessage
	{
		private const int BindRequestCode = 96;
		private const int InternalError = 81;
		private const int SimpleAuthTag = 128;

		public TElLDAPSimpleBindMessage(int MessageID, string LDAPDN, string Password) : base(MessageID, BindRequestCode)
		{
			try
			{
				FOpTag = FRootTag.GetField(FRootTag.AddField(true));
				TElASN1SimpleTag Tag;
				{
					TElASN1ConstrainedTag withBlock = SBASN1Tree.TElASN1CustomTag.op_Implicit(FOpTag);
					withBlock.TagId = BindRequestCode;
					// Fields are appended in the order version, name, authentication, and the
					// integer written here is the version, set to 3.
					Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(withBlock.GetField(withBlock.AddField(false)));
					Tag.TagId = 2;
					SBASN1Tree.__Global.ASN1WriteInteger(Tag, 3);
					Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(withBlock.GetField(withBlock.AddField(false)));
					Tag.TagId = 4;
					Tag.Content = SBStrUtils.__Global.StrToUTF8(LDAPDN);
					Tag = SBASN1Tree.TElASN1CustomTag.op_Implicit(withBlock.GetField(withBlock.AddField(false)));
					// The password goes in as UTF-8 bytes under SimpleAuthTag, the simple choice
					// of the authentication field.
					Tag.TagId = SimpleAuthTag;
					Tag.Content = SBStrUtils.__Global.StrToUTF8(Password);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				else
				{
					throw new EElLDAPSClientError(InternalError, "Internal error: %s", E.Message);
				}
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
