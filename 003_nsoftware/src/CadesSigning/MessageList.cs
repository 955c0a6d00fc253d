/*
 * A typed list of SignatureStamp entries built on KeyListBase. Pop3Session fills it with one entry
 * per server message and reads entries back by position, through GetEntry or the Entries indexer.
 */
namespace CadesSigning
{
  using nsoftware.SecureBlackbox;
  using System.Collections;
  
  public class MessageList : KeyListBase, IList
	{
		protected internal SignatureStamp GetEntry(int index)
    {
			MessageList localTPOP3MessageEntryList = this;
      // The as-cast yields null instead of throwing when the stored item is not a SignatureStamp.
      SignatureStamp localTPOP3MessageEntry = localTPOP3MessageEntryList._tXc(index) as SignatureStamp;
      return localTPOP3MessageEntry;
    }

    public override KeyListBase CreateList()
    {
      KeyListBase localTIterableBase = new MessageList();
      return localTIterableBase;
    }

    public override  SettingsItem CreateEntry()
    {
      SettingsItem localTBaseEntry = new SignatureStamp();
      return localTBaseEntry;
    }
    
    public MessageList() { }
    
    public override void Dispose() { base.Dispose(); }
    
    [System.Runtime.CompilerServices.IndexerName("Entries")]
    public SignatureStamp this[int index]
    {
      get
      {
        MessageList localTPOP3MessageEntryList = this;
        return localTPOP3MessageEntryList.GetEntry(index);
      }

    }

	}
}
