/*
 * Compresses buffered input in the DEFLATE manner: VPQ copies input into a 65535-byte window,
 * finds repeated byte runs through 3-byte hash chains with one-step lazy matching, and hands
 * literals and (length, distance) pairs to the encoder in l. Whenever l reports full, it is
 * flushed into m and reset. Bn drives each call: it refills and slides the window, runs the
 * matcher and returns drained output through F. The heads in r and the links in e store window
 * positions as shorts, read back masked to 16 bits, so every window move must be followed by
 * SlideHashes. VPT nodes and the VPk min-heap serve Huffman tree building, where R turns tree
 * depth into per-symbol code lengths.
 */
using System;

namespace norviNor {
        internal sealed class VPQ : Vbz {
            internal VPb l;
            /// <summary>
            /// Longest match FindLongestMatch may report: 258 in the main loop, and capped at the
            /// bytes left in the tail.
            /// </summary>
            internal int wji;
            /// <summary>
            /// Head of each hash chain, holding the newest window position with that hash, or wip
            /// when the chain is empty.
            /// </summary>
            internal short[] r;
            /// <summary>
            /// Link from each window position to the previous position with the same hash.
            /// </summary>
            internal short[] e;
            /// <summary>
            /// Best match length found so far; H holds its start in the window, so the distance is
            /// the current position minus H.
            /// </summary>
            internal int i;
            internal int H;
            /// <summary>
            /// Clamps the level to 1..6 and picks the candidate budget, so level 1 tries 6 chain
            /// entries and level 6 tries 1000; the default wjh of 80 equals level 4.
            /// </summary>
            public void x(int level) { if (level<1) level=1; if (level>6) level=6; wjh=chainLimits[level-1]; }
            /// <summary>
            /// Mixes three bytes into 14 bits, so the result is in 0..16383, one per head in r; for
            /// bytes 1, 2, 3 it gives 64^16^3 = 83.
            /// </summary>
            private int Hash(int b0, int b1, int b2) {
                return ((((((int)((Byte)(b0)))<<6)^(((int)((Byte)(b1)))<<3)^((int)((Byte)(b2))))) & 16383);
            }
            /// <summary>
            /// Pushes pos onto the front of its chain, with the older head kept reachable through
            /// e[pos].
            /// </summary>
            private void InsertString(int b0, int b1, int b2, int pos) {
                int hash = ((((((int)((Byte)(b0)))<<6)^(((int)((Byte)(b1)))<<3)^((int)((Byte)(b2))))) & 16383);
                short previous = r[hash];
                r[hash] = (short)pos;
                e[pos] = previous;
            }
            /// <summary>
            /// After the window drops by offset, heads before offset are cleared to wip and the
            /// others are rebased; the link of pos moves to pos-offset. Only positions below d have
            /// links yet, which is why the second loop stops there.
            /// </summary>
            private void SlideHashes(int offset) {
                int k;
                for (k=0; k<f; k++) {
                    int head = (r[k] & 65535);
                    if (head == 65535) continue;
                    if (head<offset) { r[k] = wip; } else { r[k] -= ((short)offset); };
                };
                int pos;
                for (pos=offset; pos<d; pos++) {
                    int prev = (e[pos] & 65535);
                    if (prev == 65535 || prev<offset) { e[pos-offset] = wip; } else { e[pos-offset] = (short)(prev-offset); };
                };
            }
            private int[] chainLimits = new int[6];
            internal int wjh = 80;
            public VPQ() {
                chainLimits[0]=6; chainLimits[1]=20; chainLimits[2]=45; chainLimits[3]=80; chainLimits[4]=200; chainLimits[5]=1000;
                l = new VPb();
                m = new VPu();
                B = 0; g = 0;
                a = new byte[65535];
                d = 0;
                J = 0;
                r = new short[f];
                int k;
                for (k=0; k<f; k++) { r[k] = wip; };
                e = new short[65535];
                for (int pos=0; pos<65535; pos++) { e[pos] = wip; };
                SI();
            }
            public override void SI() {
                base.SI();
                l.l();
                int k;
                for (k=0; k<f; k++) { r[k] = wip; };
                for (int pos=0; pos<65535; pos++) { e[pos] = wip; };
            }
            /// <summary>
            /// Walks the chain from the newest candidate, but only within 32768 bytes behind
            /// current. It checks a[candidate+i] first: a candidate that differs just past the
            /// current best cannot beat it. Because i is not reset here, a second call accepts only
            /// a strictly longer match.
            /// </summary>
            private void FindLongestMatch(int hash, int offset) {
                int chain = wjh;
                int candidate = (r[hash] & 65535);
                int current = d+offset;
                while (candidate!=65535 && candidate>=current-32768 && chain-- > 0) {
                    if (a[candidate+i]==a[current+i]) {
                        int len;
                        for (len=0; len<wji && a[candidate+len]==a[current+len]; len++);
                        if (len>i) {
                            i = len; H=candidate;
                            if (len==wji) return;
                        };
                    };
                    // The budget also drops here; when it reaches zero, this candidate's link is
                    // cleared, cutting the chain short for later searches.
                    if ((chain=chain-1) == 0) { e[candidate] = wip; return; };
                    candidate = (e[candidate] & 65535);
                };
            }
            private bool DeflateLazy(bool more) {
                int hash,previous;
                bool full = false;
                int h;
                // Leaves room for a 258-byte match starting at d+1, plus the hash bytes, inside J.
                int limit = J-257-2;
                wji = 258;
                while (d<limit) {
                    h = Hash(a[d],a[d+1],a[d+2]);
                    i = 0;
                    if (r[h]!=wip) FindLongestMatch(h,0);
                    // Matches under 3 bytes are not encoded.
                    if (i>2) {
                        int firstLength = i;
                        // Lazy step: i still holds firstLength, so only a longer match at d+1
                        // replaces it. In that case a[d] goes out as a literal and the longer
                        // match is emitted from the new d. For example, length 4 at d and 6 at d+1
                        // give a literal followed by a 6-byte match.
                        h = Hash(a[d+1],a[d+2],a[d+3]);
                        if (r[h]!=wip) {
                            FindLongestMatch(h,1);
                            if (firstLength<i) {
                                InsertString(a[d],a[d+1],a[d+2],d);
                                full = l.x((int)(a[d++]&255));
                                if (full) { return true; }
                            };
                        };
                        InsertString(a[d],a[d+1],a[d+2],d);
                        full = l.c(i,d-H);
                        int end = d+i;
                        d++;
                        // On full, d skips to the end of the match without indexing the positions
                        // inside it.
                        if (full) { d=end; return true; }
                        // Indexes every position inside the match so that later data can refer
                        // back to them.
                        while (d<end) {
                            hash = ((((((int)((Byte)(a[d])))<<6)^(((int)((Byte)(a[d+1])))<<3)^((int)((Byte)(a[d+2]))))) & 16383);
                            previous = r[hash];
                            r[hash] = (short)d;
                            e[d] = System.Convert.ToInt16(previous);
                            d++;
                        };
                    } else {
                        hash = ((((((int)((Byte)(a[d])))<<6)^(((int)((Byte)(a[d+1])))<<3)^((int)((Byte)(a[d+2]))))) & 16383);
                        previous = r[hash];
                        r[hash] = (short)d;
                        e[d] = System.Convert.ToInt16(previous);
                        full = l.x((int)(a[d++]&255));
                    };
                    if (full) { return true; }
                };
                // With more input expected, the last bytes wait for the next fill; false means the
                // encoder is not full.
                if (more) return false;
                DeflateTail();
                return true;
            }
            /// <summary>
            /// Encodes up to J with matches capped by the bytes left, so d=J-5 gives a cap of 5.
            /// The last two bytes cannot start a 3-byte hash and go out as literals. It stops early
            /// when the encoder is full, leaving d below J for Bn to detect.
            /// </summary>
            private void DeflateTail() {
                bool full = true;
                while (d<J-2) {
                    int hash = Hash(a[d],a[d+1],a[d+2]);
                    i = 0;
                    if (r[hash]!=wip) {
                        wji = J-d<258 ? J-d : 258;
                        FindLongestMatch(hash,0);
                    };
                    InsertString(a[d],a[d+1],a[d+2],d);
                    if (i<3) {
                        full = l.x((int)(a[d++]&255));
                    } else {
                        full = l.c(i,d-H);
                        int end = d+i;
                        d++;
                        while (d<end) {
                            // Keeps InsertString from reading bytes past J.
                            if (d<J-2) InsertString(a[d],a[d+1],a[d+2],d);
                            d++;
                        };
                    };
                    if (full) { return; };
                };
                while (d<J) {
                    full = l.x((int)(a[d++]&255));
                    if (full) { return; };
                };
            }
            private void FillWindow() {
                // Slides only when the rest of the input cannot fit and more than 32768 bytes lie
                // before d, keeping exactly the 32768-byte reach that FindLongestMatch searches.
                // For example, d=40000 and J=50000 give shift 7232, d 32768 and J 42768.
                if (J+V-M >= 65535 && d > 32768) {
                    int shift = d - 32768;
                    VOj.j(a, shift, a, 0, J-shift);
                    SlideHashes(shift);
                    d-=shift; J-=shift;
                };
                // Copies as much pending input (u from M up to V) as the window has room for.
                int count = System.Math.Min(65535-J, V-M);
                VOj.j(u,M,a,J,count);
                J+=count; M+=count;
            }
            /// <summary>
            /// When m.E() fails, only buffered output is returned through F. Matching runs while at
            /// least 257 bytes lie ahead of d, and a full encoder is flushed as a non-final block
            /// and reset.
            /// </summary>
            public override int Bn(byte[] buffer, int offset, int count) {
                if (!m.E()) return F(buffer,offset,count);
                if (M<V) FillWindow();
                if (d+257<=J) {
                    bool full = DeflateLazy(true);
                    if (full) {
                        l.v(m,false);
                        l.l();
                        return F(buffer,offset,count);
                    }
                };
                // B of 1 or 3 asks to finish the buffered input, so the method recurses until all
                // input is in the window.
                if ((B==1 || B==3) && M<V) return Bn(buffer,offset,count);
                if (B==1 || B==3) {
                    DeflateLazy(false);
                    // d below J means the tail stopped on a full encoder, so the tail continues on
                    // a later call.
                    if (d!=J) {
                        l.v(m,false);
                        l.l();
                        return F(buffer,offset,count);
                    };
                    // Only B==1 marks the block final; B then becomes 2, so later calls only drain
                    // F, while 3 returns to 0.
                    l.v(m, B==1);
                    l.l();
                    if (B==1) { m.x(); }
                    B = (B==1?2:0);
                    return F(buffer,offset,count);
                } else if (B==2) { return F(buffer,offset,count);
                }; return 0;
            }
            public static int f = 16384;
        }
        /// <summary>
        /// Huffman tree node: r is the weight and g the symbol, or -1 for an internal node; the wjj
        /// and U children are both null on leaves.
        /// </summary>
        internal sealed class VPT {
            public int r;
            public int g;
            public VPT wjj;
            public VPT U;
            public VPT(int weight, int symbol) {
                r = weight; g = symbol;
                wjj = null; U = null;
            }
            public VPT(VPT left, VPT right) {
                wjj = left; U = right;
                r = left.r+right.r;
                g = -1;
            }
            /// <summary>
            /// Writes each leaf's depth into lengths at its symbol; starting from the root at 0, a
            /// two-leaf tree gives both symbols length 1.
            /// </summary>
            public void R(byte[] lengths, int depth) {
                if (wjj==null) { lengths[g] = (byte)depth;
                } else {
                    wjj.R(lengths,depth+1);
                    U.R(lengths,depth+1);
                };
            }
        }
        /// <summary>
        /// Min-heap of nodes ordered by r, kept in P with A entries; the children of k sit at 2k+1
        /// and 2k+2.
        /// </summary>
        internal sealed class VPk {
            internal VPT[] P;
            private void SiftDown(int index) {
                // A missing child gets weight m, so it is never chosen while real weights stay
                // below it.
                int leftWeight = 2*index+1 < A ? P[2*index+1].r : m;
                int rightWeight = 2*index+2 < A ? P[2*index+2].r : m;
                int smallest = index;
                if (leftWeight<P[index].r) smallest = 2*index+1;
                if (rightWeight<P[smallest].r) smallest = 2*index+2;
                if (smallest!=index) {
                    VPT tmp = P[index]; P[index] = P[smallest]; P[smallest] = tmp;
                    SiftDown(smallest);
                };
            }
            public int A = 0;
            /// <summary>
            /// Adds a leaf for each non-zero weight and throws when fewer than two remain. capacity
            /// must cover them: for weights {0,5,3}, A=2 and symbol 2 (weight 3) ends on top.
            /// </summary>
            public VPk(short[] weights, int capacity) {
                P = new VPT[capacity];
                A = 0;
                int symbol;
                for (symbol=0; symbol<weights.Length; symbol++) if (weights[symbol]!=0) P[A++] = new VPT((int)weights[symbol],symbol);
                if (A<2) {
                    throw new VOw(132, "Trivial heap exception.");
                };
                for (int k=A/2-1; k>=0; k--) SiftDown(k);
            }
            /// <summary>
            /// Takes the minimum, moves the last entry to the root and sifts it down.
            /// </summary>
            public VPT U() {
                if (A<1) throw new VOw(199, "extract attempted of empty heap");
                VPT top = P[0];
                P[0] = P[A-1];
                A--;
                SiftDown(0);
                return top;
            }
            /// <summary>
            /// Moves parents heavier than node downward and then places it; an equal parent stays
            /// above.
            /// </summary>
            public void E(VPT node) {
                if (A==P.Length) throw new VOw(199, "heap too large");
                A++;
                int pos;
                for (pos=A-1; pos>0 && P[(pos-1)/2].r>node.r; pos=(pos-1)/2) {
                    P[pos] = P[(pos-1)/2];
                };
                P[pos] = node;
            }
            public static int m = 50000000;
        }
    }
