/*
 * Maps numeric error codes to fixed message texts. The two constructors hand a code, and
 * optionally a message, to the base. The cc override fills ej from ei only while ej is null, so
 * any text already present is kept.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ComponentErrorException : ips62ep {
    internal ComponentErrorException(int code, ips62t message) : base(code, message) {
    }

    internal ComponentErrorException(int code) : base(code, null) {
    }

    public override ips62t cc() {
      // The text is built only once, and later calls return the stored ej.
      if (ej == null) {
        switch (ei) {
          case 331: {
            ej = ips62t.a("Bad attribute index.");
            break;
          }

          case 332: {
            ej = ips62t.a("Attribute count too large.");
            break;
          }

          case 333: {
            ej = ips62t.a("Invalid action code.");
            break;
          }

          case 334: {
            ej = ips62t.a("Busy performing current action.");
            break;
          }

          case 335: {
            ej = ips62t.a("Error in filter.");
            break;
          }

          case 336: {
            ej = ips62t.a("Protocol error.");
            break;
          }

          case 7301: {
            ej = ips62t.a("Index out of range.");
            break;
          }

          // Codes other than 331–336 and 7301 are handed to the base cc.
          default: {
            base.cc();
            break;
          }
        }
      }

      // For example, with ej null and ei 334, the text returned comes from "Busy performing
      // current action.".
      return ej;
    }
  }
}
