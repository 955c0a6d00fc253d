/*
 * Holds the settings of a transform component: whitespace and line-ending flags, log level and
 * progress figures. Accessors and wX read and write them, wX doing so by setting name. Running the
 * Transform setting splits the stored TransformOptions into method, option and prefix list, then
 * builds a fresh QHT pipe with one canonicalizing stage to produce the result. Status and progress
 * go through the virtual FireStatus and FireProgress hooks, which do nothing here.
 */
using System;

namespace ipc220B
{
    #pragma warning disable 1591

    internal class QHU : QHj, QHb
    {
        /// <summary>
        /// PreserveWhitespace flag, passed to each new pipe by G.
        /// </summary>
        protected internal bool mxj;

        /// <summary>
        /// NormalizeLineEndings flag, true by default and passed to each new pipe by G.
        /// </summary>
        protected internal bool O;

        protected internal bool n;

        protected internal bool mxk;

        protected internal bool J;

        protected internal bool M;

        /// <summary>
        /// LogLevel: Eq fires a status message only when the message's level is at most this value.
        /// </summary>
        protected internal int mxl;

        protected internal long mxm;

        /// <summary>
        /// Last percent reported, reused by tD.
        /// </summary>
        protected internal int mxn;

        protected internal int mxo;

        protected internal int mxp;

        public virtual void FireStatus(string message)
        {
        }

        public virtual void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] cancel)
        {
        }

        public bool go()
        {
            return mxj;
        }

        public void r(bool value)
        {
            mxj = value;
        }

        public bool gv()
        {
            return O;
        }

        public void p(bool value)
        {
            O = value;
        }

        public bool DC()
        {
            return n;
        }

        public void j(bool value)
        {
            n = value;
        }

        public bool Du()
        {
            return J;
        }

        public void a(bool value)
        {
            J = value;
        }

        public bool DR()
        {
            return mxk;
        }

        public void qD(bool value)
        {
            mxk = value;
        }

        public bool Dk()
        {
            return M;
        }

        public void qg(bool value)
        {
            M = value;
        }

        public int Dz()
        {
            return mxl;
        }

        public void U(int value)
        {
            mxl = value;
        }

        public long gA()
        {
            return mxm;
        }

        public void qP(long value)
        {
            mxm = value;
        }

        public int gF()
        {
            return mxo;
        }

        public void qh(int value)
        {
            mxo = value;
        }

        public int gt()
        {
            return mxp;
        }

        public void qy(int value)
        {
            mxp = value;
        }

        /// <summary>
        /// Messages whose level is above the current LogLevel are dropped, so at the default of 1
        /// only levels 1 and below reach FireStatus.
        /// </summary>
        public void Eq(string message, int level)
        {
            if (level <= mxl)
            {
                FireStatus(message);
            }
        }

        /// <summary>
        /// Scales percent into the range given by rangeStart and rangeEnd. For example, range 20 to
        /// 60 at 50 percent gives 20 + 40*50/100 = 40. Multiplication comes before the integer
        /// division, so no precision is lost to an early truncation.
        /// </summary>
        public void i(long bytesProcessed, int rangeStart, int rangeEnd, int percent, int operation, bool[] cancel)
        {
            mxm = bytesProcessed;
            mxo = rangeStart;
            mxp = rangeEnd;
            mxn = mxo + (mxp - mxo)*percent/100;
            FireProgress(mxm, mxn, operation, cancel);
        }

        public void tq(int percentProcessed, int operation, bool[] cancel)
        {
            mxn = percentProcessed;
            FireProgress(mxm, mxn, operation, cancel);
        }

        /// <summary>
        /// Reports new byte figures but leaves the stored count untouched and reuses the last
        /// percent.
        /// </summary>
        public void tD(long bytesProcessed, int operation, bool[] cancel)
        {
            FireProgress(bytesProcessed, mxn, operation, cancel);
        }

        public void ql(string value)
        {
            I(value);
        }

        public string gE()
        {
            return ((QHC) this).L();
        }

        public void qX(string value)
        {
            W(value);
        }

        /// <summary>
        /// Logs where input comes from, checked in this order: a stream with available bytes, a
        /// file name from Q(), or the XML text itself. Errors while querying the stream are
        /// ignored, and checking falls through to the other sources.
        /// </summary>
        protected internal void gb()
        {
            try
            {
                if (mwv != null && mwv.vg() > 0)
                {
                    ((QUz) this).W("Input source is a stream. There are " + mwv.vg().ToString() + " available bytes.");
                    return;
                }
            }
            catch (System.Exception)
            {
            }
            if (K(Q()) > 0)
            {
                ((QUz) this).W(Qo("Input file is: ", Q()));
                return;
            } else if (K(((QHC) this).L()) > 0)
            {
                ((QUz) this).W("Input XML is:");
                ((QUz) this).W(((QHC) this).L());
                ((QUz) this).W("End of Input XML.");
            }
        }

        private void RunTransform(string input, string method, string option, string prefixes, jEW result)
        {
            G(input, method, option, prefixes, result);
        }

        /// <summary>
        /// Input shorter than 256 characters that contains no '&lt;' is treated as a file name and
        /// loaded through W; anything else is fed as one final XML chunk. The pipe's collected
        /// output is then written into result.
        /// </summary>
        public void G(string input, string method, string option, string prefixes, jEW result)
        {
            bool isFileName = K(input) < 256 && tX(input, "<", 0) <0;
            QHT pipe = new QHT();
            pipe.W(method, option, mxj, O, prefixes);
            if (isFileName)
            {
                pipe.W(input);
            }
            else 
            {
                pipe.Q(input, true);
            }
            result.W(pipe.L());
        }

        /// <summary>
        /// Defaults: PreserveWhitespace off, NormalizeLineEndings on, the other flags off, LogLevel
        /// 1, and all progress figures zero.
        /// </summary>
        public override void nA()
        {
            base.nA();
            mxj = false;
            O = true;
            n = false;
            J = false;
            M = false;
            mxk = false;
            mxl = 1;
            mxm = 0L;
            mxn = 0;
            mxo = 0;
            mxp = 0;
            ((QUz)this).Y((QHb) this);
        }

        public virtual void gn()
        {
        }

        /// <summary>
        /// Splits the stored TransformOptions on commas: the first part is the method, the second
        /// the option, the third the inclusive prefix list. An input that gives no parts throws jAv
        /// 602.
        /// </summary>
        private void ParseTransformOptions(jEW method, jEW option, jEW prefixes)
        {
            jEz parts = new jEz();
            method.a();
            option.a();
            tP(base.n.Q(), ",", parts);
            if (parts.f() == 0)
            {
                throw (new jAv(602, "Transform type must not be empty"));
            }
            method.W(parts.wh(0));
            if (parts.f() > 1)
            {
                option.W(parts.wh(1));
            }
            if (parts.f() > 2)
            {
                prefixes.W(parts.wh(2));
            }
        }

        /// <summary>
        /// Errors of type jAv raised while setting defaults are swallowed, so construction does not
        /// fail because of them.
        /// </summary>
        public QHU(object owner, object context) : base(owner, context)
        {
            try
            {
                nA();
            }
            catch (jAv)
            {
            }
        }

        /// <summary>
        /// Handles settings by name. When H() holds, a named setting returns its current value as
        /// text; otherwise it stores the new value and returns "". Transform is the exception: when
        /// H() does not hold, it runs a transform on setting.N() with the current TransformOptions
        /// and returns the result. Unknown names go to the base class.
        /// </summary>
        protected internal override string wX(jAT setting)
        {
            if (setting.B("Transform") && !setting.H())
            {
                jEW method = new jEW();
                jEW option = new jEW();
                jEW prefixes = new jEW();
                ParseTransformOptions(method, option, prefixes);
                if (method.N() == 0)
                {
                    throw (new jAv(602, "Transform type must not be empty"));
                }
                // The method text is passed through Q into the same buffer before it reaches the
                // pipe's method name lookup.
                Q(method.Q(), method);
                RunTransform(setting.N(), method.Q(), option.Q(), prefixes.Q(), mwj);
                return mwj.Q();
            }
            else if (setting.B("TransformOptions"))
            {
                if (setting.H())
                {
                    return base.n.Q();
                }
                base.n.W(setting.N());
                return "";
            }
            else {
                if (setting.B("LogLevel"))
                {
                    if (setting.H())
                    {
                        return (Dz().ToString());
                    }
                    U(setting.e());
                }
                else if (setting.B("PreserveWhitespace"))
                {
                    if (setting.H())
                    {
                        return go().ToString();
                    }
                    r(setting.Y());
                }
                else if (setting.B("NormalizeLineEndings"))
                {
                    if (setting.H())
                    {
                        return gv().ToString();
                    }
                    p(setting.Y());
                }
                else if (setting.B("ReadFromProgressEvent"))
                {
                    if (setting.H())
                    {
                        return (DC().ToString());
                    }
                    j(setting.Y());
                }
                else if (setting.B("WriteToProgressEvent"))
                {
                    if (setting.H())
                    {
                        return (Du().ToString());
                    }
                    a(setting.Y());
                }
                else {
                    return (base.wX(setting));
                }
                return "";
            }
        }
    }
}
