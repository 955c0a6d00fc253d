/*
 * Keeps the configuration and per-connection state of an XMPP client and exposes it through short
 * getters and setters. The network-facing operations are thin wrappers that start nested async
 * state machines, which hold their bodies. The account address is kept in mdy, and Y combines it
 * with one of three domain overrides (mec, mea, meb). The constructor builds four XML helpers,
 * then gV applies defaults and gt clears per-session flags, counters and lists, so gt may only run
 * once those helpers exist. Buddies in men are created lazily on index access, fields parsed from
 * an iq query go into mem, and several setters take the bgm lock.
 */
using System;
using System.Collections;
using System.IO;
using nsoftware.IPWorks;

#pragma warning disable 1591, 114

namespace ipw240P
{
    internal sealed partial class dFP : cQ, dBk
    {
        /// <summary>
        /// Turns a comma-separated list into the matching entries of the static array x. The input
        /// "*" returns x itself, and gI tests for that same reference to print "*" again.
        /// </summary>
        public static string[] EN(string list)
        {
            if (list.Equals("*"))
            {
                return x;
            }
            else
            {
                // Each requested name is compared with every entry of x through dxa.sF, and the
                // entry from x is kept rather than the caller's spelling. Output order follows the
                // request, and a name repeated in the request is added again. Names that match
                // nothing are dropped, so a list of only unknown names gives an empty array.
                string[] names = dxa.o(list, ",", true);
                dSJ result = new dSJ();
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    for (int k = 0; k < x.Length; k++)
                    {
                        if (dxa.sF(name, x[k]))
                        {
                            result.Add((object) x[k]);
                        }
                    }
                }

                // dSJ collects objects, so ToArray with typeof(string) builds the typed array that
                // callers store.
                return (string[]) (object) result.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// mdj and N are both dFW helpers; N is created with this as owner and mdj with a null
        /// owner, and gt resets both the same way.
        /// </summary>
        private dFW mdj = null;

        private dFW N = null;

        /// <summary>
        /// Q is the dFV reader that gA and IC position with path strings; mdk is the second dFV,
        /// owned by this, which EL feeds.
        /// </summary>
        private dFV Q = null;

        private dFV mdk = null;

        private bool mdl = false;

        private bool mdm = false;

        private int mdr = 0;

        private bool mds = false;

        private bool mdt = false;

        private bool L = false;

        private bool mdu = false;

        private bool mdv = true;

        private bool mdw = false;

        private bool mdx = false;

        /// <summary>
        /// Holds the account address; m, A and z read its M, y and j parts, and u rewrites it.
        /// </summary>
        dFk mdy = new dFk("", "", "");

        private string mdz = "";

        /// <summary>
        /// mea, meb and mec are domain overrides whose setters keep them non-null; Y and V consult
        /// them before falling back to mdy or the host.
        /// </summary>
        private string mea = "";

        private string meb = "";

        /// <summary>
        /// Set only when EH filled meb automatically for a known host, so a later host change knows
        /// it may clear meb again.
        /// </summary>
        private bool r = false;

        private string mec = "";

        private string med = "";

        private string mee = "";

        private string K = "";

        private int meg = 1;

        private string meh = O[1];

        private bool mei = false;

        /// <summary>
        /// Starts as the very array x, which gI reports as "*"; Ex replaces it with the result of
        /// EN.
        /// </summary>
        private string[] v = x;

        /// <summary>
        /// Second method list, written by Ev; unlike v it may become empty.
        /// </summary>
        private string[] mej = new string[] {"AuthIQ/Digest", "AuthIQ/Plaintext"};

        /// <summary>
        /// mek and mel are both emptied by gt through g(0) at every reset.
        /// </summary>
        private dSJ mek = new dSJ();

        private dSJ mel = new dSJ();

        /// <summary>
        /// Map from field name to dFS, filled by gA from an iq query and by w on demand; g hands
        /// out this same table.
        /// </summary>
        private System.Collections.Hashtable mem = new System.Collections.Hashtable();

        /// <summary>
        /// Buddy list; a slot may hold null until QU or Qj fills it with a new dFx.
        /// </summary>
        private dSJ men = new dSJ();

        /// <summary>
        /// Buffer behind gC and Er.
        /// </summary>
        private dSr mep = new dSr();

        private string meq = "";

        private string mer = "";

        private string mes = "";

        private string met = "";

        private string meu = "";

        private string mev = "";

        /// <summary>
        /// mew and mex stay null until EL runs with mey set, which replaces both with fresh
        /// buffers.
        /// </summary>
        private dSr mew = null;

        private dSr mex = null;

        private bool mey = false;

        private bool mez = false;

        private string mfa = "";

        private int mfc = 0;

        /// <summary>
        /// mfd and mfe are the running counters that IN and IB advance before building an id; gt
        /// resets mfd to zero but leaves mfe.
        /// </summary>
        private int mfd = 0;

        private int mfe = 0;

        /// <summary>
        /// Holds the last id produced by either IN or IB.
        /// </summary>
        private string mff = "";

        private bool mfg = false;

        private bool mfh = false;

        /// <summary>
        /// mfi and mfj hold the name and value arrays passed to Mw; mfh marks that they were set.
        /// </summary>
        private string[] mfi = null;

        private string[] mfj = null;

        private bool mfk = true;

        private dPF mfl = null;

        /// <summary>
        /// Set whenever the owner passed to the constructor or to ME is a dBT; otherwise it keeps
        /// its previous value.
        /// </summary>
        private dBT mfm = null;

        private string mfn = "";

        private string mfo = "";

        private bool mfp = true;

        private string mfq = "";

        private string mfr = "";

        private dSy mfs = null;

        private string mft = "";

        private dSy mfu = null;

        private bool d = false;

        /// <summary>
        /// Queue of dFT entries that IL hands the current w value to before clearing it.
        /// </summary>
        private dSJ mfv = new dSJ();

        private int mfw = 4096;

        private bool c = false;

        private string mfx = "";

        private int mfy = 0;

        /// <summary>
        /// Both semaphores start with one free slot and a maximum of one, so each admits a single
        /// holder at a time.
        /// </summary>
        private System.Threading.SemaphoreSlim mfz = new System.Threading.SemaphoreSlim(1, 1);

        private System.Threading.SemaphoreSlim mga = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// The helpers are created before defaults are applied, because gV ends in gt, which calls
        /// into N, mdj and Q.
        /// </summary>
        public dFP(object owner, object context) : base(owner, context)
        {
            if (owner is dBT)
            {
                mfm = (dBT) owner;
            }

            bgh.k("utf-8");
            bgh.q("utf-8");
            // Each helper gets fv(false) right after construction; N and mdk receive this as
            // owner, while mdj and Q get a null owner.
            mdj = new dFW(null, context);
            mdj.fv(false);
            this.N = new dFW(this, context);
            this.N.fv(false);
            this.Q = new dFV(null, context);
            this.Q.fv(false);
            mdk = new dFV(this, context);
            mdk.fv(false);
            // A dxQ raised while applying defaults is swallowed. Construction then still succeeds,
            // and the fields keep whatever values were set before the failure.
            try
            {
                this.gV();
            }
            catch (dxQ)
            {
            }
        }

        /// <summary>
        /// The body runs in the nested eyD type. This method only seeds it with the instance and
        /// state -1, and Start runs it synchronously up to its first await before the task is
        /// returned. The other Task-returning members follow the same pattern with their own nested
        /// types, copying their arguments into that type's fields first.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyD))]
        public override System.Threading.Tasks.Task Nj()
        {
            dFP.eyD machine = new dFP.eyD();
            machine.t = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.V = this;
            machine.mgb = -1;
            machine.t.Start<dFP.eyD>(ref machine);
            return machine.t.Task;
        }

        /// <summary>
        /// Keeps mfm in step with a dBT owner before the base class records the new owner.
        /// </summary>
        public override void ME(object owner)
        {
            if (owner is dBT)
            {
                mfm = (dBT) owner;
            }

            base.ME(owner);
        }

        /// <summary>
        /// Disposes each of the four helpers that exists, then lets the base class finish.
        /// </summary>
        public override void S(bool disposing)
        {
            if (mdj != null) mdj.Dispose();
            if (this.N != null) this.N.Dispose();
            if (this.Q != null) this.Q.Dispose();
            if (mdk != null) mdk.Dispose();
            base.S(disposing);
        }

        /// <summary>
        /// Looks up a field by name in mem. With create set, a missing name gets a new dFS with an
        /// empty value, stored before it is returned, so later lookups find the same object.
        /// Without create, a missing name yields null.
        /// </summary>
        public dFS w(string name, bool create)
        {
            dFS field = (dFS) MM.E(mem, name);
            if (field == null & create)
            {
                field = new dFS(name, "");
                MM.g((System.Collections.IDictionary) mem, (object) name, (object) field);
            }

            return field;
        }

        /// <summary>
        /// Returns the live table, so the caller's changes show up in w and are wiped by the next
        /// gA.
        /// </summary>
        public System.Collections.Hashtable g()
        {
            return mem;
        }

        public string X()
        {
            return mdz;
        }

        public void Ey(string value)
        {
            mdz = value;
        }

        public string Y()
        {
            string jid = mdy.M;
            string domain = "";
            if (mec.Length > 0)
            {
                domain = mec;
            }
            else if (!dxa.sF(mea, s()))
            {
                domain = mea;
            }
            else if (!dxa.sF(meb, gj()))
            {
                domain = meb;
            }

            if (domain.Length > 0)
            {
                jid = jid + "@" + domain;
            }

            return jid;
        }

        public string m()
        {
            return mdy.M;
        }

        /// <summary>
        /// Rejected with error 602 while NC() is true. The new user is stored with mec as the
        /// domain, not V(), together with the current resource.
        /// </summary>
        public void EB(string value)
        {
            if (NC())
            {
                throw new dxQ(602, "Cannot change User while connected.");
            }

            u(value, t(), A());
        }

        /// <summary>
        /// Prefers the mea override and falls back to the domain held in mdy.
        /// </summary>
        public string V()
        {
            if (mea.Length > 0)
            {
                return mea;
            }
            else
            {
                return mdy.N;
            }
        }

        /// <summary>
        /// null is stored as an empty string, so the Length checks in Y and V can run on it.
        /// </summary>
        public void Ep(string value)
        {
            mea = (object) value != null ? value : "";
        }

        public string s()
        {
            if (meb.Length > 0)
            {
                return meb;
            }
            else
            {
                return gj();
            }
        }

        /// <summary>
        /// Clears r, so a value set here is no longer treated as the automatic one that EH would
        /// undo.
        /// </summary>
        public void EE(string value)
        {
            meb = (object) value != null ? value : "";
            r = false;
        }

        public string t()
        {
            return mec;
        }

        public void EQ(string value)
        {
            mec = (object) value != null ? value : "";
        }

        public string o()
        {
            return med;
        }

        /// <summary>
        /// Unlike the other domain setters, this stores null as given.
        /// </summary>
        public void ED(string value)
        {
            med = value;
        }

        public string A()
        {
            return mdy.y;
        }

        /// <summary>
        /// Same guard as EB, but here the domain passed on is V(), so a non-empty mea replaces the
        /// domain in mdy.
        /// </summary>
        public void EC(string value)
        {
            if (NC())
            {
                throw new dxQ(602, "Cannot change Resource while connected.");
            }

            u(m(), V(), value);
        }

        /// <summary>
        /// Builds an address for another user on the domain returned by V().
        /// </summary>
        public dFk ET(string user)
        {
            return new dFk(user, V());
        }

        public string z()
        {
            return mdy.j;
        }

        /// <summary>
        /// EB and EC both route through here, passing back the parts they do not change.
        /// </summary>
        public void u(string user, string domain, string resource)
        {
            mdy.b();
            mdy.V(user, domain, resource);
        }

        public int gf()
        {
            return meg;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyj))]
        public System.Threading.Tasks.Task EW(int value)
        {
            dFP.eyj machine = new dFP.eyj();
            machine.R = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgc = this;
            machine.k = value;
            machine.O = -1;
            machine.R.Start<dFP.eyj>(ref machine);
            return machine.R.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyt))]
        public System.Threading.Tasks.Task ES(bool value)
        {
            dFP.eyt machine = new dFP.eyt();
            machine.g = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgd = this;
            machine.f = value;
            machine.O = -1;
            machine.g.Start<dFP.eyt>(ref machine);
            return machine.g.Task;
        }

        public string gg()
        {
            return meh;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyp))]
        public System.Threading.Tasks.Task EO(string value)
        {
            dFP.eyp machine = new dFP.eyp();
            machine.O = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.h = this;
            machine.U = value;
            machine.b = -1;
            machine.O.Start<dFP.eyp>(ref machine);
            return machine.O.Task;
        }

        /// <summary>
        /// Compares references, not contents. Only the exact array x, as stored by Ex("*"), prints
        /// "*". An explicit list naming every method in x builds a new array and is joined with
        /// commas instead.
        /// </summary>
        public string gI()
        {
            if (v == x)
            {
                return "*";
            }
            else
            {
                return dxa.se(v, ",");
            }
        }

        /// <summary>
        /// Rejects with error 202 a list in which EN recognized nothing.
        /// </summary>
        public void Ex(string value)
        {
            v = EN(value);
            if (v.Length == 0)
            {
                string message = "Invalid argument: authentication method list contained no recognizable methods.";
                throw new dxQ(202, message);
            }
        }

        public string gU()
        {
            return dxa.se(mej, ",");
        }

        /// <summary>
        /// There is no emptiness check here, so a list with no recognized names leaves mej empty.
        /// </summary>
        public void Ev(string value)
        {
            mej = EN(value);
        }

        public string gj()
        {
            return this.Tc();
        }

        /// <summary>
        /// After storing the host, either of the two listed Google host names sets meb to
        /// gmail.com. EE clears r, so r must be set after that call. Any other host clears meb only
        /// when r shows it was filled automatically, leaving alone a domain the caller set through
        /// EE.
        /// </summary>
        public void EH(string host)
        {
            this.Mx(host);
            if (dxa.sF(host, "talk.google.com") || dxa.sF(host, "talkx.l.google.com"))
            {
                EE("gmail.com");
                r = true;
            }
            else if (r)
            {
                EE("");
                r = false;
            }
        }

        public int gL()
        {
            return this.TM();
        }

        /// <summary>
        /// Passes the port to the int overload of EB, not to the string user setter in this file.
        /// </summary>
        public void EG(int port)
        {
            EB(port);
        }

        public string gC()
        {
            return mep.Y();
        }

        /// <summary>
        /// The reset with Y(0) and the new text run together under bgm, with null becoming empty,
        /// so other code that takes bgm sees either the old or the new content.
        /// </summary>
        public void Er(string value)
        {
            lock (bgm)
            {
                mep.Y(0);
                mep.CL((object) value == null ? "" : value);
            }
        }

        public string gN()
        {
            return meq;
        }

        /// <summary>
        /// Ea, Ef and EI write under bgm; their getters read without the lock.
        /// </summary>
        public void Ea(string value)
        {
            lock (bgm)
            {
                meq = value;
            }
        }

        public string gB()
        {
            return mer;
        }

        public void Ef(string value)
        {
            lock (bgm)
            {
                mer = value;
            }
        }

        public int gE()
        {
            return mfc;
        }

        public void EI(int value)
        {
            lock (bgm)
            {
                mfc = value;
            }
        }

        public string gH()
        {
            return mes;
        }

        public void EK(string value)
        {
            mes = value;
        }

        public string gX()
        {
            return met;
        }

        /// <summary>
        /// With mey set, mex and mew are replaced by new buffers and the value goes to mdk.pK. met
        /// and mes are then read back from those buffers, so they hold only what was added during
        /// that call. Without mey, the value is stored in met unchanged and mes is left as it was.
        /// </summary>
        public void EL(string value)
        {
            if (mey)
            {
                mex = new dSr();
                mew = new dSr();
                mdk.pK(value);
                met = mex.Y();
                mes = mew.Y();
            }
            else
            {
                met = value;
            }
        }

        public string gY()
        {
            return meu;
        }

        public string gD()
        {
            return mev;
        }

        public override string BI()
        {
            return mfq;
        }

        public override void yL(string value)
        {
            mfq = value;
        }

        public string gm()
        {
            return mfr;
        }

        public void EZ(string value)
        {
            mfr = value;
        }

        /// <summary>
        /// Validates the index and fills an empty slot before returning it, so a valid index never
        /// yields null.
        /// </summary>
        public dFx QU(int index)
        {
            Qj(index);
            return (dFx) men[index];
        }

        /// <summary>
        /// Checks the index first, then overwrites the slot with the given buddy.
        /// </summary>
        private void q(int index, dFx buddy)
        {
            Qj(index);
            men.t(buddy, index);
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1; with 3 buddies, index 3 or -1 throws error 202. A
        /// null slot in range is replaced by a new dFx owned by this.
        /// </summary>
        private void Qj(int index)
        {
            if (index < 0 || !(index < men.Count))
            {
                throw new dxQ(202, "Invalid XMPPBuddyIndex.");
            }

            if (men[index] == null)
            {
                men.t(new dFx(this), index);
            }
        }

        /// <summary>
        /// Returns the list itself rather than a copy.
        /// </summary>
        public dSJ gQ()
        {
            return men;
        }

        public int gr()
        {
            return men.Count;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyc))]
        public System.Threading.Tasks.Task QM(int index)
        {
            dFP.eyc machine = new dFP.eyc();
            machine.f = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mge = this;
            machine.h = index;
            machine.g = -1;
            machine.f.Start<dFP.eyc>(ref machine);
            return machine.f.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyL))]
        public System.Threading.Tasks.Task QN(string value)
        {
            dFP.eyL machine = new dFP.eyL();
            machine.mgf = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgg = this;
            machine.A = value;
            machine.U = -1;
            machine.mgf.Start<dFP.eyL>(ref machine);
            return machine.mgf.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyH))]
        public System.Threading.Tasks.Task Qy(dFx buddy)
        {
            dFP.eyH machine = new dFP.eyH();
            machine.u = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.b = this;
            machine.R = buddy;
            machine.o = -1;
            machine.u.Start<dFP.eyH>(ref machine);
            return machine.u.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyS))]
        public System.Threading.Tasks.Task QB(int index)
        {
            dFP.eyS machine = new dFP.eyS();
            machine.f = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.J = this;
            machine.mgh = index;
            machine.O = -1;
            machine.f.Start<dFP.eyS>(ref machine);
            return machine.f.Task;
        }

        /// <summary>
        /// Overrides the base member with a state machine that yields a string built from the dxV
        /// argument.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyR))]
        protected internal override System.Threading.Tasks.Task<string> H(dxV value)
        {
            dFP.eyR machine = new dFP.eyR();
            machine.X = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
            machine.Q = this;
            machine.mgi = value;
            machine.P = -1;
            machine.X.Start<dFP.eyR>(ref machine);
            return machine.X.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eyZ))]
        public override System.Threading.Tasks.Task Np()
        {
            dFP.eyZ machine = new dFP.eyZ();
            machine.n = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.F = this;
            machine.x = -1;
            machine.n.Start<dFP.eyZ>(ref machine);
            return machine.n.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDO))]
        public System.Threading.Tasks.Task e(string first, string second)
        {
            dFP.eDO machine = new dFP.eDO();
            machine.Q = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.V = this;
            machine.b = first;
            machine.C = second;
            machine.F = -1;
            machine.Q.Start<dFP.eDO>(ref machine);
            return machine.Q.Task;
        }

        /// <summary>
        /// Applies defaults: the resource name, Ex(true) and jf(20) through base overloads, chc set
        /// to 2, an empty host, Bf(3), port 5222, and finally gt. EH("") runs while r is still
        /// false, so it leaves meb alone.
        /// </summary>
        private void gV()
        {
            EC("IPWorks XMPP Agent");
            Ex(true);
            jf(20);
            chc = 2;
            EH("");
            Bf(3);
            EG(5222);
            gt();
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDk))]
        private System.Threading.Tasks.Task gs()
        {
            dFP.eDk machine = new dFP.eDk();
            machine.Q = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.V = this;
            machine.B = -1;
            machine.Q.Start<dFP.eDk>(ref machine);
            return machine.Q.Task;
        }

        /// <summary>
        /// Resets N and mdj identically with pL, XX(false) and Xv(true), while Q gets pL, fs(true)
        /// and XX(true); mdk is not touched. It then clears the per-session strings, flags and the
        /// mfd counter and empties mek and mel, while mfe keeps counting across resets.
        /// </summary>
        private void gt()
        {
            this.N.pL();
            this.N.XX(false);
            this.N.Xv(true);
            mdj.pL();
            mdj.XX(false);
            mdj.Xv(true);
            this.Q.pL();
            this.Q.fs(true);
            this.Q.XX(true);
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

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDB))]
        private System.Threading.Tasks.Task gW()
        {
            dFP.eDB machine = new dFP.eDB();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.U = this;
            machine.Q = -1;
            machine.b.Start<dFP.eDB>(ref machine);
            return machine.b.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDe))]
        public override System.Threading.Tasks.Task Mv(bool value)
        {
            dFP.eDe machine = new dFP.eDe();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgl = this;
            machine.g = value;
            machine.b = -1;
            machine.U.Start<dFP.eDe>(ref machine);
            return machine.U.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDV))]
        public System.Threading.Tasks.Task gp()
        {
            dFP.eDV machine = new dFP.eDV();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgm = this;
            machine.V = -1;
            machine.b.Start<dFP.eDV>(ref machine);
            return machine.b.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDf))]
        public override System.Threading.Tasks.Task NE()
        {
            dFP.eDf machine = new dFP.eDf();
            machine.V = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.U = this;
            machine.f = -1;
            machine.V.Start<dFP.eDf>(ref machine);
            return machine.V.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDq))]
        public System.Threading.Tasks.Task go()
        {
            dFP.eDq machine = new dFP.eDq();
            machine.Q = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.h = this;
            machine.mgq = -1;
            machine.Q.Start<dFP.eDq>(ref machine);
            return machine.Q.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDw))]
        public System.Threading.Tasks.Task gK()
        {
            dFP.eDw machine = new dFP.eDw();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.Q = -1;
            machine.b.Start<dFP.eDw>(ref machine);
            return machine.b.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDi))]
        public System.Threading.Tasks.Task Qp(string value)
        {
            dFP.eDi machine = new dFP.eDi();
            machine.f = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgs = this;
            machine.Q = value;
            machine.R = -1;
            machine.f.Start<dFP.eDi>(ref machine);
            return machine.f.Task;
        }

        private void gA()
        {
            try
            {
                // mem is emptied first, so a failure partway leaves only the fields read before
                // it.
                mem.Clear();
                this.Q.XW ("/iq/query");
                // The count is read once after moving to /iq/query. Child positions are 1-based
                // and inclusive, so three children give i = 1, 2, 3, and moving Q into each child
                // does not change the bound.
                for (int count = this.Q.LE().Count, i = 1; !(i > count); i++)
                {
                    this.Q.XW ("/iq/query/[" + i.ToString() + "]");
                    string name = this.Q.WW();
                    // Skips children named instructions and children for which
                    // MG("x","jabber:x:data") reports true. Example: a query holding instructions,
                    // username and password leaves mem with username and password, each valued
                    // with Q.Wx() for that child.
                    if (!dxa.sF(name, "instructions") && !MG("x", "jabber:x:data"))
                    {
                        MM.g((System.Collections.IDictionary) mem, (object) name, (object) new dFS(name, this.Q.Wx()));
                    }
                }
            }
            catch (dxQ ex)
            {
                // Any dxQ from the walk is rethrown as error 603, carrying the original message
                // taken from dxQ.g.
                string message = "XML data is invalid: " + dxQ.g(ex);
                throw new dxQ(603, message);
            }
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDX))]
        public System.Threading.Tasks.Task V(string first, string second)
        {
            dFP.eDX machine = new dFP.eDX();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mgv = this;
            machine.V = first;
            machine.S = second;
            machine.O = -1;
            machine.b.Start<dFP.eDX>(ref machine);
            return machine.b.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDA))]
        public System.Threading.Tasks.Task QE(string value)
        {
            dFP.eDA machine = new dFP.eDA();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.mgx = value;
            machine.mgw = -1;
            machine.U.Start<dFP.eDA>(ref machine);
            return machine.U.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDg))]
        public System.Threading.Tasks.Task gz()
        {
            dFP.eDg machine = new dFP.eDg();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.U = this;
            machine.Q = -1;
            machine.b.Start<dFP.eDg>(ref machine);
            return machine.b.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDM))]
        public System.Threading.Tasks.Task s(bool first, bool second)
        {
            dFP.eDM machine = new dFP.eDM();
            machine.mhc = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mhd = this;
            machine.V = first;
            machine.S = second;
            machine.mhb = -1;
            machine.mhc.Start<dFP.eDM>(ref machine);
            return machine.mhc.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDN))]
        private System.Threading.Tasks.Task QQ(string value)
        {
            dFP.eDN machine = new dFP.eDN();
            machine.g = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.U = value;
            machine.O = -1;
            machine.g.Start<dFP.eDN>(ref machine);
            return machine.g.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDu))]
        private System.Threading.Tasks.Task If()
        {
            dFP.eDu machine = new dFP.eDu();
            machine.Q = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mhl = this;
            machine.V = -1;
            machine.Q.Start<dFP.eDu>(ref machine);
            return machine.Q.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDy))]
        private System.Threading.Tasks.Task Ig()
        {
            dFP.eDy machine = new dFP.eDy();
            machine.i = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.n = this;
            machine.b = -1;
            machine.i.Start<dFP.eDy>(ref machine);
            return machine.i.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDD))]
        public System.Threading.Tasks.Task II()
        {
            dFP.eDD machine = new dFP.eDD();
            machine.R = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mho = this;
            machine.U = -1;
            machine.R.Start<dFP.eDD>(ref machine);
            return machine.R.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDj))]
        public System.Threading.Tasks.Task IU()
        {
            dFP.eDj machine = new dFP.eDj();
            machine.h = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.b = this;
            machine.f = -1;
            machine.h.Start<dFP.eDj>(ref machine);
            return machine.h.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDt))]
        public System.Threading.Tasks.Task Ij()
        {
            dFP.eDt machine = new dFP.eDt();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.O = this;
            machine.R = -1;
            machine.b.Start<dFP.eDt>(ref machine);
            return machine.b.Task;
        }

        /// <summary>
        /// Uses the generic builder so that the eDp state machine completes with a string.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDp))]
        public System.Threading.Tasks.Task<string> QD(string value)
        {
            dFP.eDp machine = new dFP.eDp();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
            machine.h = this;
            machine.f = value;
            machine.R = -1;
            machine.U.Start<dFP.eDp>(ref machine);
            return machine.U.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDc))]
        public System.Threading.Tasks.Task QC(string value)
        {
            dFP.eDc machine = new dFP.eDc();
            machine.mhv = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.i = this;
            machine.h = value;
            machine.U = -1;
            machine.mhv.Start<dFP.eDc>(ref machine);
            return machine.mhv.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDL))]
        public System.Threading.Tasks.Task QT(string value)
        {
            dFP.eDL machine = new dFP.eDL();
            machine.o = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.O = this;
            machine.u = value;
            machine.h = -1;
            machine.o.Start<dFP.eDL>(ref machine);
            return machine.o.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDH))]
        public System.Threading.Tasks.Task QW(string value)
        {
            dFP.eDH machine = new dFP.eDH();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.j = this;
            machine.S = value;
            machine.f = -1;
            machine.x.Start<dFP.eDH>(ref machine);
            return machine.x.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDS))]
        public System.Threading.Tasks.Task QS(string value)
        {
            dFP.eDS machine = new dFP.eDS();
            machine.B = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mhx = this;
            machine.Q = value;
            machine.c = -1;
            machine.B.Start<dFP.eDS>(ref machine);
            return machine.B.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDR))]
        public System.Threading.Tasks.Task QO(string value)
        {
            dFP.eDR machine = new dFP.eDR();
            machine.F = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mhy = this;
            machine.Q = value;
            machine.P = -1;
            machine.F.Start<dFP.eDR>(ref machine);
            return machine.F.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eDZ))]
        public System.Threading.Tasks.Task P(int code, string value)
        {
            dFP.eDZ machine = new dFP.eDZ();
            machine.Q = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mhz = this;
            machine.P = code;
            machine.b = value;
            machine.x = -1;
            machine.Q.Start<dFP.eDZ>(ref machine);
            return machine.Q.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejO))]
        public System.Threading.Tasks.Task Qx(dFx buddy)
        {
            dFP.ejO machine = new dFP.ejO();
            machine.R = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.h = this;
            machine.Q = buddy;
            machine.V = -1;
            machine.R.Start<dFP.ejO>(ref machine);
            return machine.R.Task;
        }

        /// <summary>
        /// Linear scan that returns the first buddy whose Equals accepts the dFk. QU fills null
        /// slots along the way, and a match calls QU twice for the same slot, returning the same
        /// object. Returns null when nothing matches or the list is empty.
        /// </summary>
        private dFx Qv(dFk jid)
        {
            for (int i = 0; i < this.gr(); i++)
                if (QU(i).Equals((object) jid)) return QU(i);
            return null;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejk))]
        public System.Threading.Tasks.Task R(string first, string second, string third)
        {
            dFP.ejk machine = new dFP.ejk();
            machine.b = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mie = this;
            machine.mid = first;
            machine.s = second;
            machine.R = third;
            machine.Q = -1;
            machine.b.Start<dFP.ejk>(ref machine);
            return machine.b.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejB))]
        public System.Threading.Tasks.Task i(string first, string second, string third)
        {
            dFP.ejB machine = new dFP.ejB();
            machine.mij = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mik = this;
            machine.Q = first;
            machine.s = second;
            machine.R = third;
            machine.f = -1;
            machine.mij.Start<dFP.ejB>(ref machine);
            return machine.mij.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eje))]
        public System.Threading.Tasks.Task QH(string value)
        {
            dFP.eje machine = new dFP.eje();
            machine.mip = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.U = value;
            machine.V = -1;
            machine.mip.Start<dFP.eje>(ref machine);
            return machine.mip.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejV))]
        public System.Threading.Tasks.Task t(int code, string value)
        {
            dFP.ejV machine = new dFP.ejV();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.k = code;
            machine.b = value;
            machine.O = -1;
            machine.U.Start<dFP.ejV>(ref machine);
            return machine.U.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejf))]
        public System.Threading.Tasks.Task QG(string value)
        {
            dFP.ejf machine = new dFP.ejf();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.i = this;
            machine.R = value;
            machine.V = -1;
            machine.U.Start<dFP.ejf>(ref machine);
            return machine.U.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejq))]
        public override System.Threading.Tasks.Task Mr(string value)
        {
            dFP.ejq machine = new dFP.ejq();
            machine.mis = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.U = this;
            machine.mit = value;
            machine.mir = -1;
            machine.mis.Start<dFP.ejq>(ref machine);
            return machine.mis.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejw))]
        public System.Threading.Tasks.Task n(dSy stream, string value)
        {
            dFP.ejw machine = new dFP.ejw();
            machine.miz = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.b = this;
            machine.R = stream;
            machine.O = value;
            machine.Q = -1;
            machine.miz.Start<dFP.ejw>(ref machine);
            return machine.miz.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.eji))]
        public override System.Threading.Tasks.Task Ma(dSy stream)
        {
            dFP.eji machine = new dFP.eji();
            machine.V = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mjb = this;
            machine.mja = stream;
            machine.b = -1;
            machine.V.Start<dFP.eji>(ref machine);
            return machine.V.Task;
        }

        /// <summary>
        /// Only stores the stream; the overload without arguments runs as the ejX state machine.
        /// </summary>
        public override void Mf(dSy stream)
        {
            mfu = stream;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine (typeof(dFP.ejX))]
        public override System.Threading.Tasks.Task Mf()
        {
            dFP.ejX machine = new dFP.ejX();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.mjc = this;
            machine.b = -1;
            machine.U.Start<dFP.ejX>(ref machine);
            return machine.U.Task;
        }

        /// <summary>
        /// Gives every queued dFT the current w value seen through od, then empties the queue, so
        /// each entry gets it once per call.
        /// </summary>
        private void IL()
        {
            for (int i = 0; i < mfv.Count; i++)
            {
                ((dFT) mfv[i]).m(((od) this).w);
            }

            mfv.Clear();
        }

        /// <summary>
        /// Stores both arrays by reference and sets mfh before calling R through Nr, so R already
        /// sees the new values.
        /// </summary>
        private void Mw(string[] names, string[] values)
        {
            mfi = names;
            mfj = values;
            mfh = true;
            ((Nr) this).R();
        }

        /// <summary>
        /// Moves Q to the root and, when QK("iq") reports true, reads the type attribute. A result
        /// type returns at once and an error type goes to IH; any other type, or a root that is not
        /// iq, is left alone.
        /// </summary>
        private void IC()
        {
            this.Q.XW ("/");
            if (QK("iq"))
            {
                string type = this.Q.fm("type");
                if (dxa.sF(type, "result"))
                {
                    return;
                }

                if (dxa.sF(type, "error"))
                {
                    this.IH();
                }
            }
        }

        /// <summary>
        /// Advances mfd first, so the first id after gt is built from 1. The number passes through
        /// dxa.ss, dxa.h(8, ...) and dxa.sy, and the resulting string is both cached in mff and
        /// returned.
        /// </summary>
        private string IN()
        {
            dFP self = this;
            byte[] bytes;
            int next = mfd + 1;
            self.mfd = next;
            bytes = dxa.ss(next);
            return mff = dxa.sy(dxa.h(8, bytes));
        }

        /// <summary>
        /// Same steps with mfe, which gt does not reset, so its sequence continues across resets.
        /// Both IN and IB write mff, so it holds whichever id was built last.
        /// </summary>
        private string IB()
        {
            dFP self = this;
            byte[] bytes;
            int next = mfe + 1;
            self.mfe = next;
            bytes = dxa.ss(next);
            return mff = dxa.sy(dxa.h(8, bytes));
        }
    }
}
