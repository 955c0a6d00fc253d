/*
 * Passes byte ranges and a final call to one helper chosen by copy level. Level 0 builds hnl with
 * the input size and calls its H(), while any other level builds hnx and calls its l(). c then
 * forwards each range to U or c, and l finishes through l or t.
 */
using System;
using System.Threading.Tasks;

namespace ixdezo
{
    internal sealed class hnV
    {
        public async Task c(byte[] _array, int _offset, int _length)
        {
            if (copyLevel == 0)
            {
                await directCopier.U(_array, _offset, _length);
            }
            else
            {
                await bufferedCopier.c(_array, _offset, _length);
            }
        }
        
        public async Task l()
        {
            if (copyLevel == 0)
            {
                directCopier.l();
            }
            else
            {
                await bufferedCopier.t();
            }
        }
        
        // instance variables
        private int copyLevel = 0;
        private hnl directCopier = null;
        private hnx bufferedCopier = null;
        
        public hnV(hap _inputStream, hsl _props, long _inputSize, int _copyLevel)
        {
            copyLevel = _copyLevel;
            if (copyLevel == 0)
            {
                directCopier = new hnl(_inputStream, _props, _inputSize);
                directCopier.H();
            }
            else
            {
                bufferedCopier = new hnx(_inputStream, _props);
                bufferedCopier.l();
            }
        }
    }
}
