// The interface the callers name in Core (CrlManager/OCSPManager2 and the CRLManager/OCSPManager components) is the
// first-commit App/Events/ITlsClientEvents.cs: joined under the Core name.
namespace Core
{
    public interface ITlsClientEvents : App.Events.ITlsClientEvents
    {
    }
}
