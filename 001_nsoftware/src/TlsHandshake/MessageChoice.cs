/*
 * Choices with explicit values, from None at 0 through No at 7.
 */
namespace TlsHandshake {
public enum MessageChoice {
  None = 0,
  OK = 1,
  Cancel = 2,
  Abort = 3,
  Retry = 4,
  Ignore = 5,
  Yes = 6,
  No = 7
}
}
