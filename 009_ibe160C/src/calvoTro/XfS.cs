/*
 * A rule with an id inside an XfN group, holding its own codes, extra codes, excluded codes and
 * Xfi conditions. O resolves these once into resolvedCodes. It takes the codes of the rule named
 * by baseId in the same group, then its own codes unless inheritsGroup is set, then the extra
 * codes, and applies the exclusions last. e tests the conditions against two strings and three
 * numbers. group is set only through Y, which XfN.w calls, so baseId is not followed before the
 * rule is added to a group.
 */
namespace calvoTro {
    internal sealed class XfS : fC {
        private XfN group;
        private int id;
        private int baseId;
        private bool inheritsGroup;
        private fO codes = new fO();
        private fO extraCodes = new fO();
        private fO excludedCodes = new fO();
        private aB conditions = new aB();

        public XfS() {
            this.id = 0;
            this.baseId = 0;
            this.inheritsGroup = false;
            this.group = null;
        }

        public int S() {
            return this.id;
        }

        public void Y(XfN owner) {
            this.group = owner;
        }

        public void a(int value) {
            this.id = value;
        }

        public void c(int value) {
            this.baseId = value;
        }

        public void Q(bool value) {
            this.inheritsGroup = value;
        }

        /// <summary>
        /// With extra true the code is filed under extraCodes, which O always takes. Otherwise it
        /// goes under codes, which O skips when inheritsGroup is set.
        /// </summary>
        public void N(string code, bool extra) {
            if (extra) {
                this.extraCodes.b(code);
                return;
            }

            this.codes.b(code);
        }

        public void O(string code) {
            this.excludedCodes.b(code);
        }

        public void S(Xfi condition) {
            this.conditions.Add(condition);
        }

        /// <summary>
        /// Built on the first O call and kept; codes, extras, exclusions or a baseId set afterwards
        /// do not change the returned list.
        /// </summary>
        private fO resolvedCodes = null;

        public fO O() {
            if (this.resolvedCodes == null) {
                this.resolvedCodes = new fO();
                if (this.inheritsGroup && this.group != null) {
                    this.AddCodes(this.excludedCodes, this.group.x(), false);
                }

                // The base rule's list is already resolved, so it is copied without running Xau
                // over it again. A baseId with no matching rule in the group adds nothing.
                if (this.baseId > 0 && this.group != null) {
                    XfS baseRule = this.group.P(this.baseId);
                    if (baseRule != null) {
                        this.AddCodes(this.resolvedCodes, baseRule.O(), false);
                    }
                }

                if (!this.inheritsGroup) {
                    this.AddCodes(this.resolvedCodes, this.codes, true);
                }

                this.AddCodes(this.resolvedCodes, this.extraCodes, true);
                this.RemoveCodes(this.resolvedCodes, this.excludedCodes);
            }

            return this.resolvedCodes;
        }

        /// <summary>
        /// The first matching condition returns true, and no conditions gives false. With q of 0 a
        /// condition needs i.F(first), m == j, L == m and E == o. Otherwise it needs y.F(second), L
        /// == m and E == o, and j is not used.
        /// </summary>
        public bool e(string first, string second, int j, int m, int o) {
            if (this.conditions.Q() == 0) {
                return false;
            } else {
                for (int i = 0; i < this.conditions.Q(); i++) {
                    Xfi condition = (Xfi)this.conditions.M(i);
                    if (condition.q == 0) {
                        if (condition.i.F(first) && condition.m == j && condition.L == m && condition.E == o) {
                            return true;
                        }
                        continue;
                    }

                    if (condition.y.F(second) && condition.L == m && condition.E == o) {
                        return true;
                    }
                }

                return false;
            }
        }

        private void AddCodes(fO target, fO source, bool expand) {
            int i;
            string text;
            if (expand) {
                for (i = 0; i < source.w(); i++) {
                    text = source.x(i);
                    if (Xau.x(text)) {
                        Xau.k(text, target);
                        continue;
                    }

                    target.b(text);
                }

                return;
            }

            for (i = 0; i < source.w(); i++) {
                text = source.x(i);
                target.b(text);
            }
        }

        /// <summary>
        /// For each excluded text only the first equal index is passed to a, then the scan moves to
        /// the next text. With excluded [A] and target [A, B, A], a is called once, with j = 0.
        /// </summary>
        private void RemoveCodes(fO target, fO removed) {
            for (int i = 0; i < removed.w(); i++) {
                string text = removed.x(i);
                for (int j = 0; j < target.w(); j++) {
                    if (text.Equals(target.x(j))) {
                        target.a(j);
                        break;
                    }
                }
            }
        }
    }
}
