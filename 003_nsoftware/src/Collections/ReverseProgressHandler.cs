/*
 * Current precedes Total here, the reverse of ProgressCancelHandler's order.
 */
namespace Collections {
	public delegate void ReverseProgressHandler(object Sender, long Current, long Total, ref bool Cancel);
}
