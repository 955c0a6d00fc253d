/*
 * Holds strings, integer and long counters, byte arrays, two QkY objects and a flag as public
 * fields with defaults, and can copy itself through Clone.
 */
using System;

namespace ipc220B
{
    internal sealed class jXG : jEf
    {
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so a clone shares its QkY objects and byte arrays
        /// with the original and changes made inside them show in both.
        /// </summary>
        public override Object Clone() { return MemberwiseClone(); }

        public String E = "";
        public String Q = "";
        public int d = 0;
        public Byte[] G = jAi.u;
        public long m = 0;
        public long ljg = 0;
        public long D = 0;
        public long s = 0;
        public QkY ljh = new QkY();
        public QkY lji = new QkY();
        public Boolean ljj = false;
        public int ljk = 0;
        public Byte[] O = jAi.u;
        public Byte[] U = jAi.u;
    }
}
