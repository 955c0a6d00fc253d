/*
 * Holds a segment tag and its element definitions in schema order. The loader fills it while
 * parsing, and the tree builder reads the elements back by index.
 */
namespace braranex {

    internal sealed class SegmentDefinition : Lz {
        private dk tag = new dk();
        private fL elements = new fL();

        public SegmentDefinition() {
        }

        public SegmentDefinition(string value) {
            tag.d(value);
        }
	
		public string GetTag()
		{
			return tag.h();
		}

		public int GetElementCount()
		{
			return elements.e();
		}

		public ONE GetElement(int index)
		{
			return (ONE)elements.d(index);
		}

		public void AddElement(ONE element)
		{
			elements.Add((object)element);
		}
    }
}
