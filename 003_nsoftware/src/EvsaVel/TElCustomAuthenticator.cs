/*
 * Base authenticator that runs a stepwise exchange through two overridable hooks.
 * StartAuthentication builds the first state with CreateFirstState, and the parameterless overload
 * passes an empty array. The caller then calls ContinueAuthentication with each state in turn; it
 * delegates to ProcessState and stores the outcome for LastAuthResult. As written, the hooks
 * return a default state and a failure result, so useful behaviour has to come from overrides in
 * derived types.
 */
namespace EvsaVel {
  using SBBaseClasses;
  using SBDC;
  using SBUtils;

  public class TElCustomAuthenticator : TSBComponentBase {
    
    protected internal TSBAuthResult FLastAuthResult;

    protected internal virtual TElDCAsyncState CreateFirstState(byte[] Data) {
      TElDCAsyncState result = default (TElDCAsyncState);
    return result;
    }

    protected internal virtual TSBAuthResult ProcessState(TElDCAsyncState State, ref TElDCAsyncState NextState, ref TElDCAuthToken AuthToken) {
      TSBAuthResult result = TSBAuthResult.arFailure;
      NextState = default (TElDCAsyncState);
      return result;
    }
    public TElCustomAuthenticator()
    {
    }

    public override void Destroy() {
    base.Destroy();
    }

    // Starts processing by calling CreateFirstState.
    public TElDCAsyncState StartAuthentication() {
      TElDCAsyncState result = default (TElDCAsyncState);
      result = CreateFirstState(SBUtils.__Global.EmptyArray());
    return result;
    }

    public TElDCAsyncState StartAuthentication(byte[] Data) {
      TElDCAsyncState result = default (TElDCAsyncState);
      result = CreateFirstState(Data);
    return result;
    }

    // Continues authentication by calling ProcessState
    public TSBAuthResult ContinueAuthentication(TElDCAsyncState State, ref TElDCAsyncState NextState, ref TElDCAuthToken AuthToken) {
      TSBAuthResult result = default (TSBAuthResult);
      result = ProcessState(State, ref NextState, ref AuthToken);
      // Only ContinueAuthentication updates this field, so LastAuthResult still holds the previous
      // value right after StartAuthentication.
      FLastAuthResult = result;
    return result;
    }

    // Contains the result of the last ContinueAuthentication call.
    public TSBAuthResult LastAuthResult {
      get {
        return FLastAuthResult;
      }
    }
  }
}
