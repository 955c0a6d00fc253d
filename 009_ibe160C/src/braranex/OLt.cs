/*
 * Rule record with setters for the rule type, segment id, element and component positions,
 * occurrence, condition segment, element, component and value, message, code, level and note. It
 * has no getters in this class, and OLb.Jp collects these rules.
 */
namespace braranex
{
	sealed internal class OLt : Lz
	{
		private int ruleType;
		private int elementPosition;
		private int componentPosition;
		private int occurrence;
		private int conditionElementPosition;
		private int conditionComponentPosition;
		private int level;
		private braranex.dk segmentId = new braranex.dk();
		private braranex.dk conditionSegmentId = new braranex.dk();
		private braranex.dk conditionValue = new braranex.dk();
		private braranex.dk message = new braranex.dk();
		private braranex.dk code = new braranex.dk();
		private braranex.dk note = new braranex.dk();
		public OLt()
		{
			this.ruleType = 0;
			// Positions, occurrence and level start at -1 and ruleType at 0, so an unset position
			// differs from an explicit 0.
			this.elementPosition = -1;
			this.componentPosition = -1;
			this.occurrence = -1;
			this.conditionElementPosition = -1;
			this.conditionComponentPosition = -1;
			this.level = -1;
		}
		public void h( int value) {
			this.ruleType = value;
		}
		public void Y( string value) {
			this.segmentId.d(value);
		}
		public void w( int value) {
			this.elementPosition = value;
		}
		public void Q( int value) {
			this.componentPosition = value;
		}
		public void k( int value) {
			this.occurrence = value;
		}
		public void e( string value) {
			this.conditionSegmentId.d(value);
		}
		public void n( int value) {
			this.conditionElementPosition = value;
		}
		public void a( int value) {
			this.conditionComponentPosition = value;
		}
		public void g( string value) {
			this.conditionValue.d(value);
		}
		public void o( string value) {
			this.message.d(value);
		}
		public void c( string value) {
			this.code.d(value);
		}
		public void z( int value) {
			this.level = value;
		}
		public void ri( string value) {
			this.note.d(value);
		}
	} // End class
} // End namespace
