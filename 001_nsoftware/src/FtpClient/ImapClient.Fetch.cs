/*
 * Handles IMAP server replies while fetching messages and while idling. Each method reads the
 * current reply line from Response, and IdleState picks what is done with it. FETCH lines are
 * split into named items such as UID, FLAGS, ENVELOPE and BODY, which fill message fields, while
 * header text goes to ProcessHeadersAsync. Literal payloads are read line by line until their
 * announced byte count is reached. HeaderList is cleared before a new message's headers are
 * processed.
 */
using System;
using System.Text;
namespace FtpClient {
  internal partial class ImapClient : ImapSessionBase {
    async System.Threading.Tasks.Task ConnectAsync () {
      await SendCommandAsync2(DefaultCommand);
    }
    /// <summary>
    /// Sends the payload first, then parses any reply that arrived while idling; stopIdle is a
    /// one-element array used as an out flag for ParseIdleResponse.
    /// </summary>
    async System.Threading.Tasks.Task ProcessResponseAsync (byte[] payload, bool secure) {
      await SendDataAsync(payload, secure);
      if(IdleState == StateIdling) {
        if(Response != null) {
          bool[] stopIdle = new bool[1];
          try {
            ParseIdleResponse(Response, stopIdle);
          }
          finally {
            // Response is cleared in the finally block so the same line is not parsed again even
            // if parsing throws; then idle is either stopped or the next reply is read.
            Response = null;
            if(stopIdle[0]) {
              await StopIdleAsync(false);
            }
            else {
              await ReadResponseAsync(true);
            }
          }
        }
      }
      else if(IdleState == StateIdleDone && Response != null) {
        // A line starting with the session tag ends the idle exchange; for example, with Session
        // "A5", "A5 OK done" is logged, no error is recorded, and Session and IdleState are reset,
        // while any other line is still parsed as an idle update.
        if(Response.StartsWith(Session + " ", StringComparison.Ordinal)) {
          Log(1, Response);
          if(!Response.StartsWith(Session + " OK ", StringComparison.Ordinal)) {
            RecordError(new OAuthException(ProtocolErrorCode, "IMAP protocol error. " + Response + "."));
          }
          Session = "";
          IdleState = 0;
        }
        else {
          bool[] stopIdle = new bool[1];
          ParseIdleResponse(Response, stopIdle);
          await ReadResponseAsync(true);
        }
        Response = null;
      }
      // Pending holds the bytes still expected; with 100 pending and a 100-byte payload it reaches
      // exactly 0 and the reply is read.
      if(Transport.Pending() > 0) {
        Transport.SetPending(Transport.Pending() - payload.Length);
        if(Transport.Pending() == 0) {
          await ReadResponseAsync(false);
        }
      }
    }
    async System.Threading.Tasks.Task FetchUidAsync () {
      if(!IsResetting()) {
        HeaderList.Clear();
        string name;
        ResponseParser tokens = new ResponseParser(StringUtil.GetBytes(Response), false);
        // Skips the first three tokens of an untagged FETCH line, such as *, 12 and FETCH, so that
        // the parenthesised item list comes next.
        tokens.ReadNext();
        tokens.ReadNext();
        tokens.ReadNext();
        tokens = new ResponseParser(tokens.ReadValue(false), true);
        // Names are upper-cased with the invariant culture so that the ordinal checks below match,
        // and the loop ends when the next token reads as empty text.
        while((name = ToText(tokens.ReadNext()).ToUpper(System.Globalization.CultureInfo.InvariantCulture)).Length > 0) {
          string value = ToText(tokens.ReadValue(false));
          if(name.Equals("UID")) {
            CurrentUid = value;
          }
          else if(name.StartsWith("BODY", System.StringComparison.Ordinal) || name.StartsWith("RFC822", System.StringComparison.Ordinal)) {
            await ProcessHeadersAsync(value.Trim());
          }
        }
      }
    }
    async System.Threading.Tasks.Task SendLineAsync2 () {
      await SendRawLineAsync(Response);
    }
    async System.Threading.Tasks.Task FetchBodyAsync (string line){
      if(!IsResetting()) {
        LastHeaders = line;
        string id;
        ResponseParser items, parser = new ResponseParser(StringUtil.GetBytes(line), false);
        parser.ReadNext(); 
        // The second token, the message sequence number, is kept as the part id.
        id = ToText(parser.ReadNext());
        parser.ReadNext(); 
        items = new ResponseParser(parser.ReadValue(false), true);
        // When fetching items, the whole list is parsed; otherwise the part is passed on only if
        // BODY was not requested or the line itself carries BODY.
        if(IdleState == StateFetchItems) {
          ParseFetchResponse(items);
        }
        else if(!FetchItems.Contains("BODY") ||   // *in case the server is sending unsolicited responses...
             line.Contains("BODY")) {
          await ProcessMessagePartAsync(id,items); 
        }
      }
    }
    async System.Threading.Tasks.Task ParseFetchItemsAsync (string uid, ResponseParser tokens) {
      // Clears the previous message's fields so that none of their values carry into this one; the
      // uid argument is replaced if the list has its own UID item.
      ResetMessageInfo();  
      CurrentUid = uid;
      string name;
      while((name = ToText(tokens.ReadNext())).Length > 0) {
        byte[] rawValue = tokens.ReadValue(false);
        string value = ToText(rawValue);
    
        if(StringUtil.EqualsIgnoreCase(name, "UID")) {
          CurrentUid = value;
        }
        else if(StringUtil.EqualsIgnoreCase(name, "FLAGS")) {
          MessageFlags = Unquote(value);	
        }
        else if(StringUtil.EqualsIgnoreCase(name, "INTERNALDATE")) {
          InternalDate = Unquote(value);	
        }
        else if(StringUtil.EqualsIgnoreCase(name, "RFC822.SIZE")) {
          MessageSize = TotalSize = ParseSize(value);
        }
        else if(StringUtil.EqualsIgnoreCase(name, "ENVELOPE")) {
          // ENVELOPE and BODYSTRUCTURE get the raw bytes because their values are nested lists,
          // not plain text.
          ParseEnvelope(rawValue);
        }
        else if(StringUtil.EqualsIgnoreCase(name, "BODY") || StringUtil.EqualsIgnoreCase(name, "BODYSTRUCTURE")) {
          ParseBodyStructure(rawValue);
        }
        else if(StringUtil.EqualsIgnoreCase(name, "X-GM-THRID")) {
          ThreadId = Unquote(value);
        }
        else if(StringUtil.EqualsIgnoreCase(name, "X-GM-MSGID")) {
          GmailMessageId = Unquote(value);
        }
        else if(StringUtil.EqualsIgnoreCase(name, "X-GM-LABELS")) {
          Labels = ParseLabels(Unquote(value));	
        }
        else if(StringUtil.EqualsIgnoreCase(name, "RFC822.HEADER")) {
          await ProcessHeadersAsync(Unquote(value));
        }
      }
      // The message info event is skipped only when Progress is set to silent.
      if(Progress != ProgressSilent) {
        FireMessageInfo(CurrentUid, EnvelopeValue1, EnvelopeValue2, EnvelopeValue3, MessageFlags,MessageSize,GmailMessageId,ThreadId,Labels);
      }
    }
    async System.Threading.Tasks.Task ParseBodyLineAsync () {
      HeaderList.Clear();

      string name;
      ResponseParser parser = new ResponseParser(StringUtil.GetBytes(Response));
      parser.ReadNext(); 
      // The sequence number is read only to move past it.
      ToText(parser.ReadNext());
      parser.ReadNext(); 
      ResponseParser items = new ResponseParser(parser.ReadValue(false), true);
      while((name = ToText(items.ReadNext())).Length > 0) {
        // Only the first BODY item is used, and the loop stops after its headers are processed.
        if(name.StartsWith("BODY", System.StringComparison.Ordinal)) {
          string value = ToText(items.ReadValue(false));
          BodyText = value.Trim();
          await ProcessHeadersAsync(BodyText);
          break;
        }
      }
    }
    async System.Threading.Tasks.Task ReadLiteralAsync () {
      if(!IsResetting()) {
      int expectedLength = -1;
      int bytesRead = 0;
      if(Response.EndsWith("}", System.StringComparison.Ordinal)) {
        // A line ending in a byte count such as "{342}" gives a literal length of 342, taken from
        // between the last "{" and the final "}".
        expectedLength = int.Parse(StringUtil.Slice(Response,Response.LastIndexOf("{", System.StringComparison.Ordinal)+1,Response.Length-1));
      }else{ // Check to see if literal is tagged to the end of the header (Dovecot puts literals at the end of the line when selecting a folder).
        // With no count, parentheses outside quotes are balanced, skipping escaped characters; a
        // balanced line whose non-blank quoted string sits right after a quote mark becomes the
        // literal, with its length unknown (-1).
        int depth = 0;
        bool inQuotes = false;
        for (int i = 0; i < Response.Length; i++) {;
          char c = Response[i];
          if (c == '"') {
            inQuotes = !inQuotes;
          }else if (inQuotes && c == '\\') {
            i++;
          }else if(c == '(') {
            depth++;
          }else if(c == ')') {
            depth--;
          }
        }
        ResponseParser parser = new ResponseParser(StringUtil.GetBytes(Response));
        string quoted = ToText(parser.ReadQuoted());
        if(depth == 0) {
          if(StringUtil.IsBlank(quoted)) {
            return;
          }else{
            int index = Response.LastIndexOf(quoted,System.StringComparison.Ordinal);
            if(index > 0 && Response[index-1] == '"') {
              Response = quoted;
            }else {
              return;
            }
          }
        }
      }
      LiteralData = new ByteCollector();
      // Truncate errors are recorded and reported rather than thrown, so reading the literal still
      // goes on.
      if(IsConnected() && !IsOpen) {
        try {
          if(LocalFile.Length > 0) {
            Truncate(0L);
          }
        }catch (OAuthException ex){
          RecordError(ex);
          NotifyError(ex);
        }
      }
      // The length stays -1 when the literal size is unknown.
      Parts[1].Length = expectedLength;
      ReportProgress(1);
      // The header is split off from the literal only when IsCancelled is set, IsOpen is not, and
      // a message is being fetched.
      bool collectHeader = IsCancelled && !IsOpen && IdleState == StateFetchMessage;
      if(expectedLength >= 0) {
        System.Text.StringBuilder headerBuilder = collectHeader ? new System.Text.StringBuilder() : null;
        ByteCollector literalSink = new ByteCollector();
        while(bytesRead < expectedLength) {
          await ReadLineAsync(); 
          // The last line is trimmed to the bytes still owed, and each line adds 2 for its line
          // break; with 10 expected and a 12-character line, it is sliced to 10 and bytesRead
          // becomes 12, so the loop ends.
          if(bytesRead+Response.Length > expectedLength) {
              Response = StringUtil.Slice(Response,0,expectedLength-bytesRead);
          }
          bytesRead += Response.Length + 2;
          if(collectHeader) {
            headerBuilder.Append(Response + "\r\n");
            // Lines build up until a blank line appears; the text before it goes to header
            // processing, and any remainder is written as body data.
            int headerEnd = headerBuilder.ToString().IndexOf("\r\n\r\n",System.StringComparison.Ordinal);
            if(headerEnd < 0) {
              continue;
            }else{
              Response = headerBuilder.ToString();
              await ProcessHeadersAsync(StringUtil.Slice(Response,0,headerEnd));
              Response = StringUtil.SliceFrom(Response,headerEnd+4);
              collectHeader = false;
              if(Response.Length <= 0) {
                continue;
              }
            }
          }
          await WriteLiteralAsync(Response,bytesRead,literalSink); 
        }
        headerBuilder = null;
        literalSink = null;
      }else{
        // With an unknown length, the whole of Response is treated as the literal in one pass.
        if(collectHeader && Response.Contains("\r\n\r\n")) {
          int headerEnd = Response.IndexOf("\r\n\r\n",System.StringComparison.Ordinal);
          await ProcessHeadersAsync(StringUtil.Slice(Response,0,headerEnd));
          Response = StringUtil.SliceFrom(Response,headerEnd+4);
        }
        await WriteLiteralAsync(Response,bytesRead,null);
      }
    
      ReportLiteralEnd(1);
      
      // The last response is used when fetching a message, then Status2 when idle is in use, and
      // otherwise the status message is emptied.
      if(IdleState == StateFetchMessage && LastResponse.Length > 0) {
        StatusMessage = LastResponse;
      }else if(UseIdle && Status2.Length > 0) {
        StatusMessage = Status2;
      }else{
        StatusMessage = "";
      } 
      }
    }
  }
}
