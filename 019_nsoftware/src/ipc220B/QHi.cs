/*
 * A pipe that hashes its final output instead of collecting it. En passes the last stage's output
 * as bytes to a QiY hasher and counts them, and qq finishes the hash and stores its encoded value
 * in m. d picks the algorithm from SHA1, SHA256 or SHA512. When Q() is set and its Dz() returns 3,
 * the hashed text is also kept so DJ can log it beside the digest.
 */
using System;

namespace ipc220B
{
    #pragma warning disable 1591

    internal sealed class QHi : QHT
    {
        private QiY hasher;

        /// <summary>
        /// Total bytes handed to the hasher; the L(long) setter can reset or preset it.
        /// </summary>
        private long byteCount;

        private jEW digestMethod = new jEW();

        private jEW loggedInput = new jEW();

        public QHi()
        {
            hasher = new QiY(null, new object());
            hasher.L(false);
            byteCount = 0L;
        }

        /// <summary>
        /// Any name other than the three listed throws jAv with code 602, and the hasher keeps its
        /// previous setting.
        /// </summary>
        public void d(string method)
        {
            digestMethod.W(method);
            if (digestMethod.Qm("SHA1"))
            {
                hasher.N(0);
            }
            else 
            {
                if (digestMethod.Qm("SHA256"))
                {
                    hasher.N(2);
                }
                else {
                    if (digestMethod.Qm("SHA512"))
                    {
                        hasher.N(4);
                    }
                    else {
                        jEW message = new jEW();
                        message.W("The hash algorithm '{0}' is not supported.");
                        message.B("{0}", method);
                        throw (new jAv(602, message.Q()));
                    }
                }
            }
        }

        public void L(long value)
        {
            byteCount = value;
        }

        public long L()
        {
            return byteCount;
        }

        /// <summary>
        /// Only the last stage's output is diverted to the hasher, which is fed without finishing;
        /// earlier stages forward as in QHT.
        /// </summary>
        public override void En(int index, string output)
        {
            if (index == d() - 1)
            {
                LogDigestInput(output);
                byte[] bytes = jAU.vA(output);
                byteCount += (long) bytes.Length;
                hasher.a(bytes, false);
            }
            else {
                base.En(index, output);
            }
        }

        /// <summary>
        /// The final call with an empty block and true completes the hash. The encoded digest then
        /// replaces the contents of m, so L on the pipe returns the digest rather than XML.
        /// </summary>
        public override void qq(int index)
        {
            if (index == d() - 1)
            {
                hasher.a(new byte[0], true);
                m.W(jAU.ou(jAU.oF(hasher.p())));
            }
            else {
                base.qq(index);
            }
        }

        /// <summary>
        /// Logs the digest method, the stage count, each stage's input, the hashed text and the
        /// digest value, then clears the kept text for the next run.
        /// </summary>
        protected internal override void DJ()
        {
            if (Q() == null)
            {
                return;
            }
            ((QUz) this).W(this.QQ("The digest method of the pipe is {0}.", digestMethod.Q()));
            ((QUz) this).W(this.QN("There are {0} XML processors.", P.Count));
            for (int i = 0; i < P.Count; i++)
            {
                QHj processor = (QHj) P[i];
                ((QUz) this).W(this.QN("Input for processor {0}:", i));
                ((QUz) this).W(((QHC) processor).L());
                processor.I("");
            }
            e("Output for the last processor:");
            e(loggedInput.Q());
            ((QUz) this).W("The digest value of the pipe:");
            ((QUz) this).W(m.Q());
            loggedInput.a();
        }

        /// <summary>
        /// Hashed text is kept only when Q() is non-null and its Dz() returns 3.
        /// </summary>
        private void LogDigestInput(string output)
        {
            if (Q() == null || !(Q().Dz() == 3))
            {
                return;
            }
            loggedInput.Q(output);
        }
    }
}
