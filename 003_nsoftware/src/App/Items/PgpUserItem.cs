/*
 * Wraps one PGP user ID in an item that owns a private copy of it. AssignUser frees the held user
 * and, for a non-null argument, stores a fresh TElPGPUserID assigned from it. Assign and Clone
 * both go through AssignUser, so two items never share a user object. ResetState frees the held
 * user.
 */
using SBPGPKeys;

namespace App.Items
{
	[ClassInfo("PGPUser", 519, "")]
	public class PgpUserItem : CryptoKeyBase
	{
		protected internal TElPGPUserID FUser;

		public override void Assign(CryptoKeyBase a)
		{
			PgpUserItem b = this;
			if (!(a is PgpUserItem))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			b.AssignUser(((object)a as PgpUserItem).FUser);
		}

		public override CryptoKeyBase Clone()
		{
			CryptoKeyBase a = new PgpUserItem();
			((PgpUserItem)a).AssignUser(FUser);
			return a;
		}

		/// <summary>
		/// Passing null only frees the held user, after which UserName returns an empty string.
		/// </summary>
		public void AssignUser(TElPGPUserID User)
		{
			object a = FUser;
			ApiHelper.FreeAndNil(ref a);
			FUser = (TElPGPUserID)a;
			if (User != null)
			{
				FUser = new TElPGPUserID();
				FUser.Assign(User);
			}
		}

		public string GetUserName()
		{
			string a;
			if (FUser != null)
			{
				a = FUser.Name;
			}
			else
			{
				a = "";
			}
			return a;
		}

		public PgpUserItem()
		{
			FUser = null;
		}

		public override void ResetState()
		{
			object a = FUser;
			ApiHelper.FreeAndNil(ref a);
			FUser = (TElPGPUserID)a;
			base.ResetState();
		}

		public string UserName
		{
			get
			{
				PgpUserItem a = this;
				return a.GetUserName();
			}
		}

		/// <summary>
		/// Returns the owned instance itself, not a copy. The next AssignUser or ResetState frees
		/// it.
		/// </summary>
		[DesignerVisible(false)]
		public TElPGPUserID NativeUser
		{
			get
			{
				return FUser;
			}
		}
	}
}
