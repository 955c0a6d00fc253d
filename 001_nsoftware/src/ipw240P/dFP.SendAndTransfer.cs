/*
 * Builds XMPP stanzas as concatenated XML strings and hands them to send helpers for registration,
 * presence, presence probes, stream-initiation file offers and STARTTLS. SendRequestAsync
 * registers the expected reply names, sends, then keeps calling MG while mfh and NC() stay true,
 * and afterwards either reopens the stream or throws 601 if the connection dropped. WriteAsync
 * holds the mfz semaphore for the write, flush, logging and EC call. SendFileAsync reads the
 * source fields that SetSendStreamAsync assigns.
 */
#region

using System;
using System.IO;
using System.Threading.Tasks;

#endregion

namespace ipw240P
{
    internal sealed partial class dFP : cQ, dBk
    {
        #region Methods

        /// <summary>
        /// Registers the account with the server.
        /// </summary>
        async Task RegisterAsync(string userName, string password)
        {
            // The username element takes mdy.M, and the password passes through DQ before
            // insertion.
            string request =
                "<iq from='" + z() + "' " +
                "type='set' " +
                "id='" + IN() + "'>" +
                "<query xmlns='jabber:iq:register'>" +
                "<username>" + mdy.M + "</username>" +
                "<password>" + DQ(password) + "</password>" +
                "</query>" +
                "</iq>";

            await Qr(request);
        }

        async Task SetPresenceAsync(int presence, string status)
        {
            // presence must be a valid index into O here and into mef in SendPresenceAsync.
            meg = presence;
            if (dxa.RR(status))
            {
                status = O[presence];
            }
            meh = status;
            // Only while NC() holds is IE awaited; otherwise just the stored fields change.
            if (NC())
            {
                await IE();
            }
        }

        async Task ProbePresenceAsync(string user)
        {
            await Qa("<presence type='probe' to='" + ET(user).j + "'/>");
        }

        async Task SendFileAsync(string to)
        {
            // A transfer needs a source, either a non-empty mfq or a non-null mfs; with neither,
            // error 610 is thrown.
            if ((mfq == null || mfq.Length <= 0) && mfs == null)
            {
                throw new dxQ(610, "LocalFile and SendStream cannot both empty.");
            }

            string toAttribute = " to='" + ET(to).j + "'";
            string fromAttribute = " from='" + z() + "'";

            dFT transfer = new dFT(0);
            // h becomes the iq id and t the si session id in the offer, each drawn from IN.
            transfer.h = IN();
            transfer.t = IN();
            try
            {
                transfer.X(mfq, mfs, mft);
            }
            catch (IOException ex)
            {
                // On an IOException from X, transfer.m runs with w taken through the od view
                // before error 611 is raised.
                transfer.m(((od)this).w);
                throw new dxQ(611, "Cannot send file: " + ex.Message);
            }

            // One-element arrays act as by-reference slots, so the call to i can clear the accept
            // flag or change the name; the name is then copied back into mlo.
            bool[] accept = new bool[] { true };
            string[] fileName = new string[] { transfer.mlo };
            i(transfer.mlr, transfer.t, to, fileName, transfer.mlp, transfer.Q, accept);
            transfer.mlo = fileName[0];

            // Declined or nameless offers go to h without being sent; only an empty name throws
            // 611, while a decline returns quietly.
            if (!accept[0] || transfer.mlo == null || transfer.mlo.Length <= 0)
            {
                await h(transfer, null, false, false);
                if (transfer.mlo == null || transfer.mlo.Length <= 0)
                {
                    throw new dxQ(611, "Cannot send file: filename cannot be empty.");
                }
                return;
            }

            string fileElement = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
            fileElement = fileElement + " name='" + DQ(transfer.mlo) + "'";
            if (transfer.mlp != null && transfer.mlp.Length > 0)
            {
                fileElement = fileElement + " date='" + DQ(transfer.mlp) + "'";
            }
            fileElement = fileElement + " size='" + transfer.Q.ToString() + "'/>";

            string request =
                "<iq type='set' id='" + transfer.h + "'" + toAttribute + fromAttribute + ">" +
                "<si xmlns='http://jabber.org/protocol/si' id='" + transfer.t + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" +
                fileElement +
                "<feature xmlns='http://jabber.org/protocol/feature-neg'>" +
                "<x xmlns='jabber:x:data' type='form'>" +
                "<field var='stream-method' type='list-single'>" +
                "<option><value>http://jabber.org/protocol/ibb</value></option>" +
                "</field>" +
                "</x>" +
                "</feature>" +
                "</si>" +
                "</iq>";

            try
            {
                await Qa(request);
                // The transfer joins mfv under the bgm lock only after Qa returns, so a failed
                // send is never listed and instead goes to h before the exception is rethrown.
                lock (bgm)
                {
                    mfv.Add(transfer);
                }
            }
            catch (dxQ ex)
            {
                await h(transfer, null, false, false);
                throw ex;
            }
        }

        async Task SetSendStreamAsync(dSy stream, string fileName)
        {
            mfs = stream;
            mft = fileName;
            if (mfs != null) mfq = "";
        }

        async Task SetReceiveStreamAsync(dSy stream)
        {
            mfu = stream;
        }

        async Task ResetAsync()
        {
            IL();
            await Is();
        }

        async Task SendRequestAsync(string request, string expectedName, string expectedNamespace, bool reopenStream)
        {
            // Wraps the single name and namespace into one-element arrays for the overload below.
            await SendRequestAsync(request, new string[] { expectedName }, new string[] { expectedNamespace }, reopenStream);
        }

        async Task SendRequestAsync(string request, string[] expectedNames, string[] expectedNamespaces, bool reopenStream)
        {
            // Mw receives the expectations before Qa sends the request.
            Mw(expectedNames, expectedNamespaces);
            await Qa(request);

            while (mfh && NC())
            {
                await MG();
            }

            // The != tests compare array references, so the D and C arrays skip disconnect
            // handling, while SendStanzaAsync's U arrays do not. If QK finds stream:error,
            // Qf(true) runs, otherwise IC; reopenStream then picks gW over throwing 601.
            if (!NC() && expectedNames != D && expectedNamespaces != C)
            {
                Q.XW("/");
                if (QK("stream:error"))
                {
                    Qf(true);
                }
                else
                {
                    IC();
                }

                if (reopenStream)
                {
                    await gW();
                }
                else
                {
                    throw new dxQ(601, "Server disconnected.");
                }
            }

            // byc is reset only when the request finishes without throwing.
            byc = 0L;
        }

        async Task SendStanzaAsync(string stanza)
        {
            await SendRequestAsync(stanza, U, U, false);
        }

        async Task WriteAsync(string data)
        {
            // The semaphore is released in the outer finally, even when the write or flush throws.
            await mfz.WaitAsync();
            try
            {
                l();
                try
                {
                    await mdj.pI(data);
                }
                finally
                {
                    // pZ runs after pI even if pI throws.
                    await mdj.pZ();
                }

                // When NC() is false after the write, logging and EC are skipped.
                if (!NC())
                {
                    return;
                }

                dxr logText = new dxr();
                // Masking happens only when pk() is true; the PLAIN auth prefix is matched
                // ordinally.
                if (pk())
                {
                    if (data.StartsWith("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>", StringComparison.Ordinal))
                    {
                        logText.d("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>******</auth>");
                    }
                    else if (data.Contains("<password>"))
                    {
                        // 10 is the length of "<password>", so the cut point sits just after the
                        // opening tag.
                        logText.d(dxa.t(data, 0, data.IndexOf("<password>", StringComparison.Ordinal) + 10));
                        logText.V("******");
                        logText.V(dxa.sa(data, data.IndexOf("</password>", StringComparison.Ordinal)));
                    }
                }
                // When logText.m() is 0, the raw data is logged instead of logText.g().
                jE(0, logText.m() == 0 ? data : logText.g());
                gyh = "";

                // When mfl is set, the bytes from bgh.i pass through mfl.V before EC.
                if (mfl != null)
                {
                    await EC(mfl.V(bgh.i(data)));
                }
                else
                {
                    await EC(bgh.i(data));
                }
            }
            finally
            {
                mfz.Release();
            }
        }

        async Task SendPresenceAsync()
        {
            await Qa("<presence><show>" + mef[meg] + "</show><status>" + DQ(meh) + "</status></presence>");
        }

        async Task StartTlsAsync()
        {
            // STARTTLS must get a proceed reply before pq runs; gW and go then follow in that
            // order.
            await b("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);
            jE(2, "Starting TLS negotiation.");
            await pq();
            jE(2, "TLS negotiation succeeded. Reopening XML streams.");
            await gW();
            await go();
        }

        #endregion
    }
}
