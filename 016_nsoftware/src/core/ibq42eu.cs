/*
 * Holds up to ten ibq42d values in aux, with b as the next write slot, and folds a range of them
 * together.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    
    internal class ibq42eu
    {
        internal ibq42eu()
        {
            this.aux = new nsoftware.core.j2cs.ibq42d[10]
            ;
            this.b = 0;
        }
        /// <summary>
        /// Writes at b and advances b only while it is below 9, so from the tenth call on every
        /// value overwrites slot 9.
        /// </summary>
        internal void a(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.aux[this.b] = A_0;
            if (this.b < 9)
            {
                this.b++;
            }
        }
        /// <summary>
        /// Starts from aux[A_0] and folds in each later entry through aux[A_1] inclusive, each
        /// preceded by a " " literal via ibq42d.a. When A_0 &gt;= A_1, only aux[A_0] comes back.
        /// </summary>
        internal nsoftware.core.j2cs.ibq42d a(int A_0, int A_1)
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.aux[A_0];
            for (;A_0 < A_1;)
            {
                A_0++;
                s = nsoftware.core.j2cs.ibq42d.a(s, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(" "), this.aux[A_0]));
            }
            return s;
        }
        public nsoftware.core.j2cs.ibq42d[] aux;
        public int b;
    }
}
