/*
 * Holds one outgoing packet as a node of a doubly linked list, with a label, a sequence number,
 * its own copy of the payload and links to its neighbours. DtlsServerSession passes the peer host
 * as the label and the port as the sequence number.
 */
namespace Core
{
    public class OutgoingMessage : DisposableBase
    {
        internal string Label;
        internal byte[] PayloadData;
        internal OutgoingMessage Previous;
        internal int Sequence;
        internal OutgoingMessage Next;
        /// <summary>
        /// Copies count bytes of data from offset into a newly sized array, so later changes to the
        /// caller's buffer do not reach the message.
        /// </summary>
        public OutgoingMessage(string label, int sequence, byte[] data, int offset, int count)
        {
            Label = label;
            SBUtils.__Global.SetLength(ref PayloadData, count);
            ValueUtilities.CopyBytes(data, offset, PayloadData, 0, count);
            Previous = null;
            Sequence = sequence;
            Next = null;
        }
        public override void DisposeManaged()
        {
            Previous = null;
            Next = null;
            base.DisposeManaged();
        }
        /// <summary>
        /// Joins the two neighbours to each other, then clears this node's links.
        /// </summary>
        public void Unlink()
        {
            if (Next != null)
            {
                Next.Previous = Previous;
            }
            if (Previous != null)
            {
                Previous.Next = Next;
            }
            Previous = null;
            Next = null;
        }
        /// <summary>
        /// Detaches this node if it has any link, then places it directly in front of the given
        /// node: Next becomes next and next.Previous becomes this. A null argument leaves the node
        /// detached.
        /// </summary>
        public void InsertAfter(OutgoingMessage next)
        {
            OutgoingMessage self = this;
            if (Next == null ? !(Previous == null) : true)
            {
                self.Unlink();
            }
            if (next != null)
            {
                Next = next;
                next.Previous = this;
            }
        }
        public string LabelText
        {
            get
            {
                return Label;
            }
        }
        public byte[] Payload
        {
            get
            {
                return PayloadData;
            }
        }
        public OutgoingMessage PreviousMessage
        {
            get
            {
                return Previous;
            }
        }
        public int SequenceNumber
        {
            get
            {
                return Sequence;
            }
        }
        public OutgoingMessage NextMessage
        {
            get
            {
                return Next;
            }
        }
    }
}
