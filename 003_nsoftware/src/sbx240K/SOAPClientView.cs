using System.Collections;

namespace sbx240K
{
    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drX : QC, System.Collections.IList
    {
        /// <summary>
        /// Each list class repeats one pattern: a matching empty list, a matching item factory, and
        /// a copy that only accepts a list of its own type.
        /// </summary>
        public override QC vn() => new drX();
        public override Qm vU() => new dru();
        public override void vo() => base.vo();
        /// <summary>
        /// Copying from a list of another type is refused through Qe.Q before the base copy runs,
        /// so the typed lists never mix their items.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drX))
                Qe.Q();
            base.Ya(b);
        }
    }

    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drB : QC, System.Collections.IList
    {
        /// <summary>
        /// Same pattern as drX, bound to items made by dGJ.
        /// </summary>
        public override QC vn() => new drB();
        public override Qm vU() => new dGJ();
        public override void vo() => base.vo();
        /// <summary>
        /// A list of any other type is refused before the base copy.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drB))
                Qe.Q();
            base.Ya(b);
        }
    }

    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drL : QC, System.Collections.IList
    {
        /// <summary>
        /// Same pattern as drX, bound to items made by dGa.
        /// </summary>
        public override QC vn() => new drL();
        public override Qm vU() => new dGa();
        public override void vo() => base.vo();
        /// <summary>
        /// A list of any other type is refused before the base copy.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drL))
                Qe.Q();
            base.Ya(b);
        }
    }

    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drO : QC, System.Collections.IList
    {
        /// <summary>
        /// Same pattern as drX, bound to items made by dGQ.
        /// </summary>
        public override QC vn() => new drO();
        public override Qm vU() => new dGQ();
        public override void vo() => base.vo();
        /// <summary>
        /// A list of any other type is refused before the base copy.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drO))
                Qe.Q();
            base.Ya(b);
        }
    }

    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drJ : QC, System.Collections.IList
    {
        /// <summary>
        /// Same pattern as drX, bound to items made by dGz.
        /// </summary>
        public override QC vn() => new drJ();
        public override Qm vU() => new dGz();
        public override void vo() => base.vo();
        /// <summary>
        /// A list of any other type is refused before the base copy.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drJ))
                Qe.Q();
            base.Ya(b);
        }
    }

    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drK : QC, System.Collections.IList
    {
        /// <summary>
        /// Same pattern as drX, bound to items made by drd.
        /// </summary>
        public override QC vn() => new drK();
        public override Qm vU() => new drd();
        public override void vo() => base.vo();
        /// <summary>
        /// A list of any other type is refused before the base copy.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drK))
                Qe.Q();
            base.Ya(b);
        }
    }

    /// <summary>
    /// Implements a generic list of specific objects.
    /// </summary>
    public class drQ : QC, System.Collections.IList
    {
        /// <summary>
        /// Same pattern as drX, bound to items made by drC.
        /// </summary>
        public override QC vn() => new drQ();
        public override Qm vU() => new drC();
        public override void vo() => base.vo();
        /// <summary>
        /// A list of any other type is refused before the base copy.
        /// </summary>
        public override void Ya(QC b)
        {
            if (!(b is drQ))
                Qe.Q();
            base.Ya(b);
        }
    }
}
