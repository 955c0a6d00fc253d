/*
 * Adapts a Sez input to SyX byte reading: each ReadByte calls s() on the SFS object when h()
 * returns true, then returns F(8).
 */
using nsoftware.RalnoLor;

namespace Compression.Bzip2{
	internal sealed class ZipStreamReader : SyX
	{
        private Sez m_input = null;
        private SFS m_zipFile = null;
        public ZipStreamReader(Sez inputstream, SFS zipFile) {
			m_input = inputstream;
			m_zipFile = zipFile;
		}

		public override int ReadByte()
		{
		  if (m_input.h()) m_zipFile.s();
		  return m_input.F(8);
		}
	}// ZipStreamReader
}
