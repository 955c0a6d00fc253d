/*
 * Pushes incoming bytes into a GrowableMemoryStream that is read by a CodecStream decoder. The
 * first Write builds both the memory stream, from the given bytes, and the decoder over it; later
 * writes go into that memory stream. Read pulls output through the decoder. IOExceptions from
 * writing, reading or finishing are rethrown as EngineException wrapping the original.
 */
using System.ComponentModel.Design;
using System.IO;

namespace XmlEncryption
{
	internal sealed class DeflateStreamAdapter
    {
    	private GrowableMemoryStream input = null;
        private DeflateEncoder encoder = null;
        private CodecStream decoder = null;
        public DeflateStreamAdapter()
        {
        }
        public void Write(byte[] data, int offset, int count)
        {
            try
            {
                if (input == null)
                {
                    input = new GrowableMemoryStream(ByteArrayHelper.p(data, offset, count));
                    decoder = new CodecStream(input);
                    // Decoder options e and p are switched on once, when the decoder is created.
                    decoder.e(true);
                    decoder.p(true);
                }
                else
                {
                    input.Write(data, offset, count);
                }
            }
            catch (IOException e)
            {
                throw new EngineException(e);
            }
        }
        /// <summary>
        /// Requires an earlier Write, which creates the decoder; before that, decoder is null.
        /// </summary>
        public int Read(byte[] data, int offset, int count)
    	{
            try
            {
                return decoder.Read(data, offset, count);
            }
            catch (IOException e)
            {
                throw new EngineException(e);
            }
        }
    	public void Finish()
    	{
            try
            {
                // Finish acts on whichever of the encoder and decoder exist, encoder first.
                if (encoder != null)
                {
                    encoder.Finish();
                }
                if (decoder != null)
                {
                    decoder.Finish();
                }
            }
            catch (IOException e)
            {
                throw new EngineException(e);
            }
        }
    }
}
