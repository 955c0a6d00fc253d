/*
 * Sealed EngineException subclass whose constructor passes a numeric code and message unchanged to
 * the base.
 */
namespace Records{
	internal sealed class IdentifiedItem : EngineException
  {

    public IdentifiedItem(int code, string message) : base(code, message) {}

  }

}
