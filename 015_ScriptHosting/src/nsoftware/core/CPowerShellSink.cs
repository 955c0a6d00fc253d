/*
 * This object is stored in the runspace for registered script functions to call. Call wraps the
 * script's arguments in one array, so CallFromSink receives them as its first element.
 */
namespace nsoftware.core
{
    internal sealed class CPowerShellSink
    {
        // Fields
        private ScriptHosting.PowerShellEngine _host;

        // Methods
        public CPowerShellSink(ScriptHosting.PowerShellEngine host)
        {
            _host = host;
        }

        public string Call(string name, object[] args)
        {
            return _host.CallFromSink(name, new object[] { args });
        }
    }
}
