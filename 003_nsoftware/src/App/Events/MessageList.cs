/*
 * Holds a session's message entries as a list node. Its indexer returns typed MessageInfo items,
 * and its factory overrides produce new MessageList and MessageInfo instances.
 */
namespace App.Events {
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class MessageList : ContainerNode, IList
    {
        /// <summary>
        /// Yields null instead of throwing when the stored item is not a MessageInfo, because of
        /// the as cast.
        /// </summary>
        protected internal MessageInfo GetMessage(int index)
        {
            var self = this;
            return self.GetItem(index) as MessageInfo;
        }

        public override ContainerNode CreateList()
        {
            ContainerNode result = new MessageList();
            return result;
        }

        public override KmipElementBase CreateMessageInfo()
        {
            KmipElementBase result = new MessageInfo();
            return result;
        }

        public MessageList()
        {
        }
        
        public override void Dispose()
        {
            base.Dispose();
        }

        [IndexerName("MessageItem")]
        public new MessageInfo this[int index]
        {
            get
            {
                var self = this;
                
                return self.GetMessage(index);
            }
        }
    }
}
