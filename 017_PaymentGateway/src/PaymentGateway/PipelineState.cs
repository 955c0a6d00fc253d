/*
 * Holds one line-item list and four output writers shared by a pipeline; Reset replaces the list
 * and calls J on each writer.
 */
namespace PaymentGateway {
internal sealed class PipelineState {
  public LineItemList Text = new LineItemList();
  public OutputWriter Outgoing = new OutputWriter();
  public OutputWriter Lagging = new OutputWriter();
  public OutputWriter Central = new OutputWriter();
  public OutputWriter Alternate = new OutputWriter();
  internal PipelineState() {
    // The constructor runs Reset, so new instances start as reset ones do.
    Reset();
  }
  internal int Reset() {
    Text = new LineItemList();
    Text.Clear();
    Outgoing.J();
    Lagging.J();
    Central.J();
    Alternate.J();
    return 0;
  }
}
}
