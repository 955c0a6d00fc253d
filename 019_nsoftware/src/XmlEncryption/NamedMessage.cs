/*
 * Defines a sealed exception that passes a numeric code and message unchanged to EngineException's
 * constructor.
 */
namespace XmlEncryption
{
    internal sealed class NamedMessage : EngineException
    {
        public NamedMessage(int code, string message) : base(code, message)
        {
        }
    }
}
