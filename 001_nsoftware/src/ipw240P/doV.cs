/*
 * Holds a SET (tag 49) of doM items. yU supplies a new doM for each decoded element, and Na throws
 * dxQ 222 for an item of any other type.
 */
namespace ipw240P {
	using System;

	sealed class doV : oI {
		public doV() {
			dmd = 49;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is doM))
					throw new dxQ(222, "Type validation error in RDNSequence.");

				((doM)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override oB yU() {
			return new doM();
		}
	}

}
