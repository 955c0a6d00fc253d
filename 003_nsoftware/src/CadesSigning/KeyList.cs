/*
 * A list of PGP key wrappers, which PgpKeyring uses for its public, secret and selected keys. The
 * overrides make the base list create KeyList and PgpKeyWrapper instances. The indexer casts each
 * stored item to PgpKeyWrapper.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using nsoftware.SecureBlackbox;
using SBSecurityUtils;
using SBStrUtils;
using SBUtils;

namespace CadesSigning
{
    [AttributeNames("PGPKeyList", "PGPKey")]
    public class KeyList : KeyListBase, IList
    {
        public override KeyListBase CreateList()
        {
            KeyListBase tmp0_1 = new KeyList();
            return tmp0_1;
        }

        public override SettingsItem CreateItem()
        {
            SettingsItem tmp0_1 = new PgpKeyWrapper();
            return tmp0_1;
        }

        public PgpKeyWrapper GetItemAt(Int32 a)
        {
            PgpKeyWrapper tmp0_0 = (PgpKeyWrapper)(GetItem(a));
            return tmp0_0;
        }

        public KeyList() : 
                base()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        [System.Runtime.CompilerServices.IndexerName("KeyItem")]
        public PgpKeyWrapper this[Int32 a]
        { get { return GetItemAt(a); } }

        /// <summary>
        /// Assigning from a list of any other type calls ErrorUtils.RaiseInvalidAssign before the
        /// base copy runs.
        /// </summary>
        public override void AssignList(KeyListBase a)
        {
            if (!(a is KeyList))
                ErrorUtils.RaiseInvalidAssign();
            base.AssignList(a);
        }

        /// <summary>
        /// Linear search that returns the first wrapper whose KeyId matches a under StringEquals
        /// with its flag set to true. It returns null when nothing matches, which includes an empty
        /// list.
        /// </summary>
        public PgpKeyWrapper FindById(String a)
        {
            Int32 i;
            PgpKeyWrapper result = null;
            for (i = 0; i <= Count - 1; i++)
            {
                if (SBStrUtils.__Global.StringEquals(GetItemAt(i).KeyId, a, true))
                {
                    result = GetItemAt(i);
                    break;
                }
            }
            return result;
        }
    }
}
