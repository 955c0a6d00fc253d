/*
 * Presence, roster-entry, configuration and connection operations for an XMPP client class, mostly
 * as thin async wrappers over members defined elsewhere in the class or its base.
 * SetAvailableAsync sends raw presence stanzas only when NC() is true and presence is not ignored
 * (mdu, the IgnorePresence setting), then stores the requested availability in mei in every case.
 * ConfigAsync matches a setting name and either returns the current value as text when Dj() is
 * true, or stores the new value and returns an empty string. Names it does not match go to DD.
 * ConnectAsync and ClearStateAsync reset shared fields before or between connections.
 */
namespace ipw240P
{
    using System.Threading.Tasks;

    internal sealed partial class dFP : cQ, dBk
    {
        /// <summary>
        /// The code is looked up in O before t is called, so an index outside O's range fails
        /// without sending anything.
        /// </summary>
        internal async Task SetPresenceByCodeAsync(int presence)
        {
            await t(presence, O[presence]);
        }

        internal async Task SetAvailableAsync(bool available)
        {
            if (NC() && !mdu)
            {
                if (available)
                {
                    await Qa("<presence/>");
                    // After the bare presence stanza, t is called again with the stored meg and
                    // meh values.
                    await t(meg, meh);
                }
                else if (mei)
                {
                    // An unavailable stanza is sent only if mei shows the client was previously
                    // available, so repeated false calls send nothing.
                    await Qa("<presence type='unavailable'/>");
                }
            }
            // mei is updated even when nothing was sent, so a later call compares against the
            // latest requested state.
            mei = available;
        }

        internal async Task SetStatusAsync(string status)
        {
            // Only the status text changes; the current code in meg is passed through unchanged.
            await t(meg, status);
        }

        internal async Task ProcessIndexAsync(int index)
        {
            await EW(index);
        }

        internal async Task ProcessTextAsync(string text)
        {
            await EO(text);
        }

        internal async Task AddEntryAsync(dFx entry)
        {
            await R(entry.X(), entry.m(), entry.b());
        }

        internal async Task ClearEntryAsync(int index)
        {
            // The entry is cleared by passing its X() value together with two empty strings.
            await i(QU(index).X(), "", "");
        }

        internal async Task<string> ConfigAsync(dxV setting)
        {
            if (setting.u("MessageXML"))
            {
                // MessageXML, MessageDeliveryReceiptId and MessageDelayTimestamp are read-only:
                // writing to them changes nothing and returns an empty string.
                if (setting.Dj())
                    return gY();
                return "";
            }
            if (setting.u("ParseHTML"))
            {
                if (setting.Dj())
                    return mey.ToString();
                mey = setting.DB();
                return "";
            }
            if (setting.u("AuthorizationIdentity"))
            {
                if (setting.Dj())
                    return X();
                Ey(setting.DN());
                return "";
            }
            if (setting.u("DefaultAuthMethods"))
            {
                if (setting.Dj())
                    return gU();
                Ev(setting.DN());
                return "";
            }
            if (setting.u("IgnorePresence"))
            {
                if (setting.Dj())
                    return mdu.ToString();
                mdu = setting.DB();
                return "";
            }
            if (setting.u("RetrieveRoster"))
            {
                if (setting.Dj())
                    return mdv.ToString();
                mdv = setting.DB();
                return "";
            }
            if (setting.u("UseCompression"))
            {
                if (setting.Dj())
                    return mdw.ToString();
                mdw = setting.DB();
                return "";
            }
            if (setting.u("SendSubscriptionResponse"))
            {
                if (setting.Dj())
                    return mfk.ToString();
                mfk = setting.DB();
                return "";
            }
            if (setting.u("FireAsMessage"))
            {
                // An empty mfa is returned as is; otherwise mfa goes to dxa.t with start 1 and
                // length minus one, matching the commas added on write.
                if (setting.Dj())
                    return mfa.Length > 0 ? dxa.t(mfa, 1, mfa.Length - 1) : mfa;
                // For example, the value "chat,normal" is stored as ",chat,normal,", so every
                // listed name has a comma on both sides.
                mfa = string.Concat(",", setting.DN(), ",");
                return "";
            }
            // Both names are aliases for the same field, mfn; the ClientId pair below shares mfo
            // in the same way.
            if (setting.u("FacebookAccessToken") || setting.u("AccessToken"))
            {
                if (setting.Dj())
                    return mfn;
                mfn = setting.DN();
                return "";
            }
            if (setting.u("FacebookAppId") || setting.u("ClientId"))
            {
                if (setting.Dj())
                    return mfo;
                mfo = setting.DN();
                return "";
            }
            if (setting.u("EscapeNameAndGroup"))
            {
                if (setting.Dj())
                    return mfp.ToString();
                mfp = setting.DB();
                return "";
            }
            if (setting.u("Overwrite"))
            {
                if (setting.Dj())
                    return d.ToString();
                d = setting.DB();
                return "";
            }
            if (setting.u("BlockSize"))
            {
                if (setting.Dj())
                    return mfw.ToString();
                // BlockSize and MessageId are parsed with Dp, while the flag settings are parsed
                // with DB.
                mfw = setting.Dp();
                return "";
            }
            if (setting.u("EnableMessageDeliveryReceipts"))
            {
                if (setting.Dj())
                    return c.ToString();
                c = setting.DB();
                return "";
            }
            if (setting.u("MessageDeliveryReceiptId"))
            {
                if (setting.Dj())
                    return mfx;
                return "";
            }
            if (setting.u("MessageId"))
            {
                if (setting.Dj())
                    return mfe.ToString();
                mfe = setting.Dp();
                return "";
            }
            if (setting.u("MessageDelayTimestamp"))
            {
                if (setting.Dj())
                    return gD();
                return "";
            }
            // Names matched by none of the cases above are passed to DD, and its result is
            // returned unchanged.
            return await DD(setting);
        }

        internal async Task ApplyCurrentAsync()
        {
            await e(m(), o());
        }

        internal async Task ConnectAsync(string user, string password)
        {
            // Taking and then immediately releasing mga makes the connect wait for any current
            // holder, without holding it during the connect.
            await mga.WaitAsync();
            mga.Release();
            mdy.N = "";
            EB(user);
            ED(password);
            ((Nr)this).R();
            try
            {
                await gp();
            }
            catch (dxQ ex)
            {
                // When gp fails with dxQ, NE runs before the exception is rethrown to the caller.
                await NE();
                throw ex;
            }
        }

        internal async Task ApplyDefaultsAsync()
        {
            EC("IPWorks XMPP Agent");
            Ex(true);
            jf(20);
            chc = 2;
            EH("");
            Bf(3);
            EG(5222);
            await gW();
        }

        /// <summary>
        /// Each of N, mdj and Q is awaited through pZ before its flags are set, and the
        /// per-connection fields are reset after that.
        /// </summary>
        internal async Task ClearStateAsync()
        {
            await N.pZ();
            N.XX(false);
            N.Xv(true);
            await mdj.pZ();
            mdj.XX(false);
            mdj.Xv(true);
            await Q.pZ();
            Q.fs(true);
            Q.XX(true);
            K = "";
            mdr = 0;
            mds = false;
            mdt = false;
            mdx = false;
            L = false;
            mfg = false;
            mfd = 0;
            mff = "";
            gyh = "";
            mfh = false;
            mdl = false;
            mdm = false;
            mek.g(0);
            mel.g(0);
        }

        internal async Task SetConnectedAsync(bool connect)
        {
            if (connect)
            {
                await gp();
            }
            else if (NC())
            {
                await DC(false);
            }
        }
    }
}
