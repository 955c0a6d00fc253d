/*
 * Picks message text for a numeric error code, handling seven codes itself and leaving any other
 * code to the base class.
 */
using System;
using System.Resources;
using nsoftware.core.j2cs;
namespace nsoftware.core {    
    class ipw61a : ipw61c1
    {
        /// <summary>
        /// Only the code is given; null goes to the base as the second argument.
        /// </summary>
        internal ipw61a(int errorCode) : base(errorCode, null) {}
    
        public override ipw61s b7() {
        // The switch runs only while ho is null, so a later call returns ho unchanged.
        if (this.ho == null) {
            switch(this.hn) {
                case 331:
                    this.ho = ipw61s.a("Bad attribute index.");
                    break;
                case 332:
                    this.ho = ipw61s.a("Attribute count too large.");
                    break;
                case 333:
                    this.ho = ipw61s.a("Invalid action code.");
                    break;
                case 334:
                    this.ho = ipw61s.a("Busy performing current action.");
                    break;
                case 335:
                    this.ho = ipw61s.a("Error in filter.");
                    break;
                case 336:
                    this.ho = ipw61s.a("Protocol error.");
                    break;
                case 7301:
                    this.ho = ipw61s.a("Index out of range.");
                    break;
                default:
                    // Every code outside the seven cases goes to the base implementation.
                    base.b7();
                    break;
            }
        }
        return this.ho;
        }
    }
}
