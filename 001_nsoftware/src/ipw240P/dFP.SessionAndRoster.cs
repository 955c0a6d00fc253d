/*
 * Builds the XMPP stanzas for stream compression, resource binding, session start, roster fetch
 * and roster edits, chat messages and presence subscription changes. Most requests go to Qr, while
 * message and presence stanzas go to Qa. Ids come from IN() for iq stanzas and from IB() for
 * messages. SendMessageAsync uses the pending thread, subject, body and extra fields once and then
 * clears them. Group edits merge or subtract comma-separated group lists on a roster item, then
 * pass the item to Qx.
 */
using System;
using System.Threading.Tasks;
namespace ipw240P {
   internal sealed partial class dFP: cQ, dBk{

      private async Task NegotiateCompressionAsync(){
         // Scans mel for a "zlib" entry using dxa.sF. On a match it requests zlib compression,
         // installs a new dPF in mfl, then awaits gW and go in that order.
         for( int index=0; index<mel.Count; index++ ) {
            if( dxa.sF("zlib", (string)mel[index]) ) {
               await Qr("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
               mfl=new dPF();
               await gW();
               await go();
            }
         }
      }

      private async Task BindResourceAsync(){
         string head=string.Concat("<iq type='set' id='", IN(), "'>");
         string bind="";
         string resource=A();
         // An empty result from A() sends a bare bind element, which leaves the choice of resource
         // to the server.
         if( resource.Length>0 ) {
            bind=string.Concat("<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>", resource, "</resource></bind>");
         }
         else {
            bind="<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
         }
         string tail="</iq>";
         await Qr(string.Concat(head, bind, tail));
      }

      private async Task StartSessionAsync(){
         string request=string.Concat("<iq type='set' id ='", IN(), "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>");
         await Qr(request);
      }

      private async Task RetrieveRosterAsync(){
         jE(2, "Retrieving roster (buddy list).");
         string request=string.Concat("<iq id='", IN(), "' type='get'><query xmlns='jabber:iq:roster'/></iq>");
         await Qr(request);
      }

      private async Task<string> SendMessageAsync(string to){
         // wrap is true when NC() is false. In that case the send is bracketed by gp before it and
         // by MG and NE after it.
         bool wrap=!NC();
         string toAttribute=string.Concat(" to='", ET(to).j, "'");
         string fromAttribute=string.Concat(" from='", z(), "'");
         string typeAttribute=string.Concat(" type='", mfb[mfc], "'");
         string messageId=string.Concat("XMPPMessage", IB());
         string thread="";
         string subject="";
         string body="";
         string receipt="";
         if( meq.Length>0 ) {
            thread=string.Concat("<thread>", meq, "</thread>");
         }
         if( mer.Length>0 ) {
            subject=string.Concat("<subject>", DQ(mer), "</subject>");
         }
         // When there is no body text but met has content, an empty body element is still emitted.
         // For example, mes "" with met "<x/>" gives "<body/>" followed by "<x/>".
         if( mes.Length>0 ) {
            body=string.Concat("<body>", DQ(mes), "</body>");
         }
         else if( met.Length>0 ) {
            body="<body/>";
         }
         // The receipt request is appended only when c is true.
         if( c ) {
            receipt="<request xmlns='urn:xmpp:receipts'/>";
         }
         string stanza=string.Concat(new string[]{"<message", toAttribute, fromAttribute, typeAttribute, " id='", messageId, "'>", thread, subject, body, met, mep.Y(), receipt, "</message>"});
         // The pending parts are cleared before the send is awaited, so a later message never
         // repeats them, even if Qa throws.
         meq=mer=met=mes="";
         mep.Y(0);
         if( wrap ) {
            await gp();
         }
         await Qa(stanza);
         if( wrap ) {
            await MG();
            await NE();
         }
         // Returns the id written on the stanza, which is "XMPPMessage" followed by the value of
         // IB().
         return messageId;
      }

      private async Task SendStanzaAsync(string stanza){
         await Qa(stanza);
      }

      private async Task ApproveSubscriptionAsync(string jid){
         jid=ET(jid).U;
         // Accepts the request with type subscribed, then sends a plain directed presence to the
         // same address.
         await Qa(string.Concat("<presence to='", jid, "' type='subscribed'/>"));
         await Qa(string.Concat("<presence to='", jid, "'/>"));
      }

      private async Task DenySubscriptionAsync(string jid){
         await Qa(string.Concat("<presence to='", ET(jid).U, "' type='unsubscribed'/>"));
      }

      private async Task SubscribeAsync(string jid){
         await Qa(string.Concat("<presence to='", ET(jid).U, "' type='subscribe'/>"));
      }

      private async Task UnsubscribeAsync(string jid){
         await Qa(string.Concat("<presence to='", ET(jid).U, "' type='unsubscribe'/>"));
      }

      private async Task DispatchAsync(int index, string data){
         await QU(index).g(data);
      }

      private async Task UpdateRosterItemAsync(dFx item){
         dSr groups=new dSr();
         // If M is empty, the item is sent with no group elements. Otherwise each comma-separated
         // token becomes one group element, escaped with DQ when mfp is set.
         if( item.M.Length>0 ) {
            dSe tokens=new dSe(item.M, ",");
            while( tokens.X() ) {
               string group=tokens.k();
               if( mfp ) group=DQ(group);
               groups.CL(string.Concat("<group>", group, "</group>"));
            }
         }
         // The name and nickname attributes are omitted when empty and are escaped with DQ only
         // when mfp is set.
         string request=string.Concat(new string[]{"<iq from='", z(), "' type='set' id='", IN(), "'><query xmlns='jabber:iq:roster'><item jid='", item.mlt.U, "'", item.u.Length>0 ? string.Concat(" name='", mfp ? DQ(item.u) : item.u, "'") : "", item.mlu.Length>0 ? string.Concat(" nickname='", mfp ? DQ(item.mlu) : item.mlu, "'") : "", ">", groups.Y(), "</item></query></iq>"});
         await Qr(request);
      }

      private async Task AddToGroupsAsync(string jid, string name, string groups){
         dFk target=ET(jid);
         dFx item=Qv(target);
         // A jid that Qv does not find gets a new item carrying the given name. An existing item
         // keeps its own name.
         if( item==null ) {
            item=new dFx(this);
            item.mlt=target;
            item.u=name;
         }
         // Merges the lists in order and skips duplicates. For example, current "a,b" and added
         // "b,c" give "a,b,c".
         string[] current=dxa.sQ(item.b(), ",");
         string[] added=dxa.sQ(groups, ",");
         dSJ merged=new dSJ();
         for( int i=0; i<current.Length; i++ ) {
            if( merged.IndexOf((object)current[i])<0 ) {
               merged.Add((object)current[i]);
            }
         }
         for( int i=0; i<added.Length; i++ ) {
            if( merged.IndexOf((object)added[i])<0 ) {
               merged.Add((object)added[i]);
            }
         }
         item.M=dxa.se((string[])merged.ToArray(typeof(string)), ",");
         await Qx(item);
      }

      private async Task RemoveFromGroupsAsync(string jid, string name, string groups){
         dFk target=ET(jid);
         dFx item=Qv(target);
         if( item==null ) {
            return;
         }
         // A null or empty groups argument removes the whole contact from the roster with
         // subscription='remove' instead of editing its groups.
         if( groups==null || groups.Length==0 ) {
            string request=string.Concat(new string[]{"<iq from ='", z(), "' type='set' id='", IN(), "'><query xmlns='jabber:iq:roster'><item jid='", target.U, "' subscription='remove'/></query></iq>"});
            await Qr(request);
            return;
         }
         string[] current=dxa.sQ(item.b(), ",");
         string[] removed=dxa.sQ(groups, ",");
         dSJ remaining=new dSJ();
         // The current groups are deduplicated first, so the single Remove per name below clears
         // every occurrence. For example, "a,b,a" minus "a" leaves "b".
         for( int i=0; i<current.Length; i++ ) {
            if( remaining.IndexOf((object)current[i])<0 ) {
               remaining.Add((object)current[i]);
            }
         }
         for( int i=0; i<removed.Length; i++ ) {
            remaining.Remove((object)removed[i]);
         }
         item.M=dxa.se((string[])remaining.ToArray(typeof(string)), ",");
         await Qx(item);
      }
   }

}
