/*
 * Declares an empty mw subclass with only a parameterless constructor.
 */
namespace pellelor {
    internal sealed class ExternalData : mw {

        public ExternalData () {
        }

    }
}
