/*
 * Chains XML processors into a pipe. Each processor added by I, W or k is stored in P with its own
 * index, and input goes to the first one. En and qq hand each stage's output, and then its end
 * signal, to the next stage. The last stage's output is collected in m. Canonicalization method
 * names are mapped here to the mode numbers QHQ uses, and DJ logs every stage when Q() is set.
 */
using System;

namespace ipc220B
{
    internal class QHT : QUz, QHv
    {
        /// <summary>
        /// Processors in pipe order; the index each one gets through r is its position here, which
        /// En and qq use to find the next stage.
        /// </summary>
        protected internal QkY P = new QkY();

        /// <summary>
        /// Output buffer of the last stage, read by L and cleared by nF and by W(string).
        /// </summary>
        protected internal jEW m = new jEW();

        internal QHT()
        {
            nA();
        }

        public int d()
        {
            return P.Count;
        }

        /// <summary>
        /// Appends a plain QHj stage and hands it this pipe and the value of Q(). The stage's index
        /// is set to its position in P; d(true) is called on it only when Q() returned non-null.
        /// </summary>
        public void I(string name, int type)
        {
            QHj processor = new QHj(null, new object());
            P.Add(processor);
            QHj added = (QHj) P[P.Count - 1];
            ((QHC) added).OG(this);
            ((QUz) added).Y(Q());
            added.r(P.Count - 1);
            added.U(false);
            added.O(type);
            added.G(name);
            if (((QUz) added).Q() != null)
            {
                added.d(true);
            }
        }

        public void W(string method, string option, bool preserveWhitespace, bool normalizeLineEndings, string inclusivePrefixes)
        {
            k(method, option, preserveWhitespace, normalizeLineEndings, inclusivePrefixes, false);
        }

        /// <summary>
        /// Appends a QHQ canonicalizing stage and configures it, with qq given the mode number from
        /// ParseCanonicalizationMethod. An unknown method name throws there after the stage is
        /// already in P.
        /// </summary>
        public void k(string method, string option, bool preserveWhitespace, bool normalizeLineEndings, string inclusivePrefixes, bool keepCdata)
        {
            QHQ processor = new QHQ(this, new object());
            P.Add(processor);
            QHQ added = (QHQ) P[P.Count - 1];
            ((QHC) added).OG(this);
            ((QUz) added).Y(Q());
            added.r(P.Count - 1);
            added.U(false);
            added.qD(option);
            added.qq(ParseCanonicalizationMethod(method));
            added.qP(preserveWhitespace);
            added.qh(normalizeLineEndings);
            added.qg(inclusivePrefixes);
            added.qy(keepCdata);
            if (((QUz) added).Q() != null)
            {
                added.d(true);
            }
        }

        public override void nF()
        {
            P.Clear();
            m.a();
        }

        /// <summary>
        /// Feeds a chunk to the first stage; when last is true, the pipe is logged through DJ
        /// afterwards. With an empty pipe the data is ignored.
        /// </summary>
        public void Q(string data, bool last)
        {
            if (P.Count > 0)
            {
                QHj first = (QHj) P[0];
                first.a(data, last);
            }
            if (last)
            {
                DJ();
            }
        }

        /// <summary>
        /// Clears earlier output, then passes input to the first stage through M and W, and logs
        /// the run.
        /// </summary>
        public void W(string input)
        {
            m.a();
            if (P.Count > 0)
            {
                QHj first = (QHj) P[0];
                first.M(input);
                first.W();
            }
            DJ();
        }

        public virtual string L()
        {
            return m.Q();
        }

        /// <summary>
        /// Stage index hands its output on: to stage index+1 as a non-final chunk or, from the last
        /// stage, into m.
        /// </summary>
        public virtual void En(int index, string output)
        {
            if (index < d() - 1)
            {
                QHj next = (QHj)P[index+1];
                next.a(output, false);
            }
            else {
                m.Q(output);
            }
        }

        /// <summary>
        /// Forwards the end signal as an empty final chunk to the next stage; from the last stage,
        /// nothing more is done here.
        /// </summary>
        public virtual void qq(int index)
        {
            if (index < d() - 1)
            {
                QHj next = (QHj)P[index+1];
                next.a("", true);
            }
        }

        /// <summary>
        /// Maps method names to modes: EXC_C14N 2, EXC_C14N_COMMENTS 3, C14N 0, C14N_COMMENTS 1,
        /// C14N11 4, C14N11_COMMENTS 5. The tests run in that order. Any other name throws jAv with
        /// code 602 and the name in the message.
        /// </summary>
        private int ParseCanonicalizationMethod(string method)
        {
            int mode = -1;
            jEW name = new jEW();
            name.W(method);
            if (name.Qm("EXC_C14N"))
            {
                mode = 2;
            }
            else
            {
                if (name.Qm("EXC_C14N_COMMENTS"))
                {
                    mode = 3;
                }
                else
                {
                    if (name.Qm("C14N"))
                    {
                        mode = 0;
                    }
                    else {
                        if (name.Qm("C14N_COMMENTS"))
                        {
                            mode = 1;
                        }
                        else {
                            if (name.Qm("C14N11"))
                            {
                                mode = 4;
                            }
                            else {
                                if (name.Qm("C14N11_COMMENTS"))
                                {
                                    mode = 5;
                                }
                                else {
                                    jEW message = new jEW();
                                    message.W("The transform method '{0}' is not supported.");
                                    message.B("{0}", method);
                                    throw (new jAv(602, message.Q()));
                                }
                            }
                        }
                    }
                }
            }
            return mode;
        }

        /// <summary>
        /// Does nothing unless Q() is non-null. Otherwise it logs the stage count, each stage's
        /// input (then calling I("") on that stage), and finally the collected output.
        /// </summary>
        protected internal virtual void DJ()
        {
            int i;
            if (Q() == null)
            {
                return;
            }
            base.W(this.QN("The pipe contains {0} XML processors.", P.Count));
            QHj processor;
            for (i = 0; i < P.Count; i++)
            {
                processor = (QHj) P[i];
                base.W(this.QN("Input for processor {0}:", i));
                base.W(((QHC) processor).L());
                processor.I("");
            }
            base.W("Output for the last processor:");
            base.W(m.Q());
        }
    }
}
