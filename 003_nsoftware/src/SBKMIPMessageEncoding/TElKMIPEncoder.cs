using System.IO;

using SBConstants;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBUtils;
using SBBufferUtils;

namespace SBKMIPMessageEncoding
{
	/// <summary>
	/// Abstract codec between a KMIP message tree and its wire bytes. Each direction comes in a
	/// stream form and a byte array form, and a subclass must implement all four overloads.
	/// </summary>
	public abstract class TElKMIPEncoder : SBBaseClasses.TSBDisposableBase{
        /// <summary>
        /// Encodes a KMIP message.
        /// </summary>
        /// <param name="AMessageNode">KMIP message.</param>
        /// <param name="AMessage">Encoded message.</param>
        public abstract void Encode(TElKMIPNode AMessageNode, Stream AMessage);

        /// <summary>
        /// Encodes a KMIP message.
        /// </summary>
        /// <param name="AMessageNode">KMIP message.</param>
        /// <returns>Encoded message.</returns>
        public abstract byte[] Encode(TElKMIPNode AMessageNode);

        /// <summary>
        /// Decodes a KMIP message.
        /// </summary>
        /// <param name="AMessage">KMIP message.</param>
        /// <param name="AMessageNode">Decoded message.</param>
        public abstract void Decode(Stream AMessage, TElKMIPNode AMessageNode);

        /// <summary>
        /// Decodes a KMIP message.
        /// </summary>
        /// <param name="AMessage">KMIP message.</param>
        /// <param name="AMessageNode">Decoded message.</param>
        public abstract void Decode(byte[] AMessage, TElKMIPNode AMessageNode);
        /// <summary>
        /// Protected so that only concrete encoders can be created.
        /// </summary>
        protected internal TElKMIPEncoder()
            : base()
        {
        }
	}
}
