/*
 * Relays syslog messages between a listening endpoint (_server) and an outbound connection
 * (_client), and rebuilds incoming byte streams into single messages. Outgoing data goes through
 * SendPacketAsync, which adds framing, then ForwardDataAsync, which writes to an accepted
 * connection matching the syslog client's remote host and port, or else to the outbound
 * connection, connecting or retargeting it first. Both adapters are built with this object as
 * their callback target, so their notices come back through the Notify, Send*Data and Authenticate
 * methods. Those methods either parse received bytes, keeping leftovers per host:port in
 * _pendingLogs, or pass events to the optional ISyslogEvents sink. StartSessionAsync(true) must
 * run before the listener accepts anything, and it makes SetActive throw until
 * StartSessionAsync(false) is called.
 */
namespace TlsHandshake {
using System;using System.Diagnostics;using System.Threading.Tasks;using System.ComponentModel;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
  internal class ManagementSession {
      /// <summary>
      /// Supplies the cancellation token passed with every event and delivered message; the
      /// constructor sets it to the syslog client.
      /// </summary>
      internal  HandshakeBase Context;
       /// <summary>
       /// Shared by every SendPacketAsync call and reset at the start of each, so its bytes are
       /// only meaningful until the next send.
       /// </summary>
       private ByteBuffer _sendBuffer  = new ByteBuffer();
      public void  SetContext( HandshakeBase context )  {
       Context = context;}
      
        public  System.Threading.CancellationToken GetCancellationToken() {
       HandshakeBase context = Context;
         // Falls back to CancellationToken.None while no context is set.
         return context?.GetCancellationToken() ?? System.Threading.CancellationToken.None;
    }

       private SyslogClient  _syslog;
       ISyslogEvents  _events;

       /// <summary>
       /// Maps "host:port" to a ByteBuffer of received bytes that do not yet form a whole message;
       /// replaced by an empty table on every StartSessionAsync call.
       /// </summary>
       private  Hashtable  _pendingLogs  =   new Hashtable();

       private StoreProxy  _server;
       private TransportAdapter  _client;
       private  System.Boolean  _active;

     public ManagementSession(object eventSink, object owner, SyslogClient syslog) {
       _syslog = syslog;
             // When the sink lacks the interface, _events stays null and every Fire method returns
             // without doing anything.
             if (eventSink is ISyslogEvents)_events = (ISyslogEvents)eventSink;    // will be null if object doesn't implement the interface
         
       SetContext( syslog );

       // This object is passed twice, so the adapter sends both kinds of callback here.
       _client =  new TransportAdapter( this , owner , this );
       _server =  new StoreProxy( this , owner , this );
       _server.SetKeepAlive( true );

       _server.SetServerFlag( true );

       _client.SetKeepAlive( true );
     }
 
    public  void SetSuspended( bool  value ) {
      _client.OnGuiAvailable( value );
      _server.OnEnabledChanged( value );
    }

     public  bool IsActive() {
       // Reads the outbound adapter's IPv6 flag, which SetActive always sets on both adapters
       // together.
       return _client.IsIpv6Enabled();
     }

    public  void SetActive( bool  value ) {
       // Setting the current value does nothing, even while the control is active; only a real
       // change is refused with error 104 once StartSessionAsync(true) has run.
       if (IsActive()==value)return;
      if (IsControlActive( ))
         throw new  MailException ( 104, "Control is already Active." );
      
      _client.SetIpv6Enabled( value );
      _server.SetIpv6Enabled( value );
     }

     public  Certificate2 GetMode() {
    
       // Reads only the server side, although SetMode writes the same certificate to both
       // adapters.
       return _server.GetClientCertificateBase();
   }

 public  void SetMode( Certificate2  value ) {
     _client.SetClientCertificate( value );
     _server.SetClientCertificate( value );
 }

   public  Certificate2 GetChannelMode() {
     return _server.GetDefaultCertificate();
   }

   public  bool HasPendingData() {
     return _server.IsSecure();
   }

   public  void SetAutoReconnect( bool  value ) {
     _server.SetSecure( value );
   }

   public  Certificate2 GetControlMode() {
    
       return _client.GetServerCertificate();
   }

 public  void SetControlMode( Certificate2  value ) {
     _client.SetServerCertificate( value );
 }

   public  bool IsControlActive() {
       return _active;
   }

    /// <summary>
    /// With start true, it binds the listener to the syslog client's local host and port and then
    /// copies back the values the listener reports when the configured ones were left open. With
    /// start false, it stops listening and disconnects the outbound connection. In both cases it
    /// records the new state and drops all partial messages.
    /// </summary>
    public async System.Threading.Tasks.Task StartSessionAsync( bool  start ) {
     if (IsControlActive() &&  start )
        throw new  MailException ( 104, "Control is already Active." );

        if ( start ) {
         _server.SetLocalHost( _syslog.GetLocalHost() );
          _server.SetLocalPort( _syslog.GetLocalPort() );


     await _server.ListenAsync( true )
.ConfigureAwait(false)
;
         // A configured port of 0 is replaced by the port the server reports after listening, for
         // example 0 becoming 51400.
         if ( _syslog.GetLocalPort() == 0 )_syslog.SetLocalPort( _server.GetLocalPort() );
         if ( StringUtil.IsEmpty( _syslog.GetLocalHost() ) )_syslog.SetLocalHost( _server.GetLocalHost() );
        } else {
     await _server.ListenAsync( false )
.ConfigureAwait(false)
;
     await ApplyStateAsync( false )
.ConfigureAwait(false)
;
        }
        _active = start;
       _pendingLogs =   new Hashtable();  // reset logs
    }

    /// <summary>
    /// Framing 1 to 4 appends a terminator after the data: 1 the LicenseChecker.CrLf text, 2 byte
    /// 10, 3 byte 13, 4 a single zero byte. Any other value puts a decimal length and a space in
    /// front instead, so 5 data bytes go out as "5 " and the data, 7 bytes in all.
    /// </summary>
    public async System.Threading.Tasks.Task SendPacketAsync(  System.Byte[]   data, System.Int32  framing )  {
         if ( data.Length == 0 )return;

        if ( framing > 0 && framing <= 4 )  {
            _sendBuffer.ResetLength();
            _sendBuffer.AppendBytes( data );
            if ( framing == 1 ) {
                _sendBuffer.AppendBytes( StringUtil.ToBytes( LicenseChecker.CrLf ) );
            } else if ( framing == 2 ) {
                _sendBuffer.AppendBytes( new byte[] { 10 } );
            } else if ( framing == 3 ) {
                _sendBuffer.AppendBytes( new byte[] { 13 } );
            } else if ( framing == 4 ) {
                _sendBuffer.AppendBytes( new byte[1] );
            }
        } else {
            _sendBuffer.ResetLength();
            _sendBuffer.AppendBytes( StringUtil.EncodeLabel( data.Length.ToString() + " " ) );
            _sendBuffer.AppendBytes( data );
        }
        // The buffer can be larger than its content, so only GetLength bytes are forwarded.
        await ForwardDataAsync( _sendBuffer.GetBuffer(), _sendBuffer.GetLength() ).ConfigureAwait(false);
    }

    /// <summary>
    /// Null or zero-length input sends nothing.
    /// </summary>
    public async System.Threading.Tasks.Task ForwardDataAsync( byte[] data, int length ) {
        if ( data == null || length == 0 ) return;

        string remoteHost = _syslog.GetRemoteHostName();
        int remotePort = _syslog.GetRemotePort();
        ConcurrentDictionary<object, object> connections = _server.GetConnections();
        IEnumerator keys = NetworkHelpers.GetKeysEnumerator( connections );
        while ( keys.MoveNext() ) {
            object key = keys.Current;
            ProxyTunnel connection = (ProxyTunnel)NetworkHelpers.DictionaryGet<object, object>( connections, key );
            // The first accepted connection whose remote port and host text equal the syslog
            // client's remote endpoint gets the data, and the outbound connection is not used.
            if ( connection != null && connection.GetRemotePort() == remotePort && connection.GetRemoteHost().Equals( remoteHost ) ) {
                await connection.WriteBufferAsync( data, 0, length ).ConfigureAwait(false);
                return;
            }
        }

        if ( _client.IsConnected3() ) {
            // An outbound connection to a different endpoint is closed, retargeted and reopened
            // before writing.
            if ( !( _client.GetRemoteHost().Equals( remoteHost ) && _client.GetRemotePort() == remotePort ) ) {
                await ApplyStateAsync( false ).ConfigureAwait(false);
                _client.SetRemoteHost( remoteHost );
                _client.SetRemotePort( remotePort );
                await ApplyStateAsync( true ).ConfigureAwait(false);
            }
        } else {
            // A closed outbound connection takes its local and remote endpoints from the syslog
            // client before connecting.
            _client.SetLocalHost( _syslog.GetLocalHost() );
            _client.SetLocalPort( _syslog.GetLocalPort() );
            _client.SetRemoteHost( remoteHost );
            _client.SetRemotePort( remotePort );
            await ApplyStateAsync( true ).ConfigureAwait(false);
        }
        await _client.WriteBufferAsync( data, 0, length ).ConfigureAwait(false);
    }

    /// <summary>
    /// Every entry goes to the outbound adapter, whose result is returned. Only a "UseIPv6" entry
    /// that is not a flag is first applied to the listener as well.
    /// </summary>
    public async System.Threading.Tasks.Task<string> ConnectAsync( ConfigEntry entry ) {
        if ( entry.KeyEquals( "UseIPv6" ) ) {
            if ( entry.IsFlag() ) {
                return await _client.ProcessOptionAsync( entry ).ConfigureAwait(false);
            }
            await _server.GetSettingAsync( entry ).ConfigureAwait(false);
            return await _client.ProcessOptionAsync( entry ).ConfigureAwait(false);
        }
        return await _client.ProcessOptionAsync( entry ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task DelayAsync( int milliseconds ) {
        await _client.DelayAsync( milliseconds ).ConfigureAwait(false);
    }

    /// <summary>
    /// Connects or disconnects with the timeout set to 60, then restores the syslog client's
    /// timeout, so later reads and writes are not held to that value.
    /// </summary>
    private async System.Threading.Tasks.Task ApplyStateAsync( bool connect ) {
        _client.SetTimeout8( 60 );
        await _client.ConnectAsync( connect ).ConfigureAwait(false);
        _client.SetTimeout8( _syslog.GetTimeout() );
    }

    /// <summary>
    /// Appends the data to this peer's pending buffer and delivers every complete message in it.
    /// The first byte of each message picks its framing: a digit from 1 to 9 means a
    /// "&lt;length&gt; &lt;message&gt;" frame, and anything else means text ended by byte 10, 13 or
    /// 0. Bytes already delivered are cut from the front, so an unfinished message waits for the
    /// next call.
    /// </summary>
    private async System.Threading.Tasks.Task ParseLogBytesAsync( byte[] data, string host, int port ) {
        string key = host + ":" + port.ToString();
        ByteBuffer buffer = null;
        if ( !_pendingLogs.ContainsKey( key ) ) {
            buffer = new ByteBuffer();
            NetworkHelpers.SyncSet( _pendingLogs, key, buffer );
        } else {
            buffer = (ByteBuffer)NetworkHelpers.SyncGet( _pendingLogs, key );
        }
        buffer.AppendBytes( data );
        byte[] bytes = buffer.GetBuffer();
        int length = buffer.GetLength();
        int start = 0;

        while ( start < length ) {
            if ( bytes[start] >= '1' && bytes[start] <= '9' ) {
                // octet-counted frame: "<length> <message>"
                int count = 0;
                int pos = start;
                while ( pos < length ) {
                    // A digit is accepted only if count * 10 + digit stays within int.MaxValue.
                    // For example, count 214748364 followed by digit 8 fails, because (2147483647
                    // - 8) / 10 is 214748363.
                    if ( bytes[pos] >= '0' && bytes[pos] <= '9' && count <= ( int.MaxValue - ( bytes[pos] - '0' ) ) / 10 ) {
                        count = count * 10 + ( bytes[pos] - '0' );
                        pos++;
                        continue;
                    }
                    if ( bytes[pos] == ' ' ) {
                        pos++;
                        break;
                    }
                    // A stray character in the length, or a length that would overflow, reports
                    // the whole buffered text and discards every byte buffered for this peer,
                    // including any later frames.
                    await FireErrorAsync( -1, "Received invalid log message '" + StringUtil.ToText( bytes, 0, length ) + "', ignore it." ).ConfigureAwait(false);
                    buffer.ResetBuffer();
                    return;
                }
                // Waits for more bytes when the space is not found yet or the body is short. For
                // example, "10 hello" has pos 3 and only 5 of 10 bytes, so the frame is kept from
                // start.
                if ( pos >= length || length - pos < count ) {
                    if ( start > 0 ) buffer.RemoveRange( 0, start );
                    return;
                }
                await _syslog.OnDatagramReceivedAsync( StringUtil.CopyBytes( bytes, pos, count ), host, port, GetCancellationToken() ).ConfigureAwait(false);
                // The first digit is never 0, so count is at least 1 and start always moves
                // forward.
                start = pos + count;
                continue;
            }

            // line-delimited frame
            int end = start;
            while ( end < length && bytes[end] != 10 && bytes[end] != 13 && bytes[end] != 0 ) end++;
            // The line path runs only when a terminator is found after at least one byte of text;
            // a partial line with no terminator is never delivered.
            if ( end < length && end - start > 0 ) {
                await _syslog.OnDatagramReceivedAsync( StringUtil.CopyBytes( bytes, start, end - start ), host, port, GetCancellationToken() ).ConfigureAwait(false);
                while ( end < length && ( bytes[end] == 10 || bytes[end] == 13 || bytes[end] == 0 ) ) end++;
                if ( end < length ) {
                    start = end;
                    continue;
                }
                // Everything up to the end was consumed, so the buffer is emptied.
                buffer.ResetBuffer();
                return;
            }
            // A lone terminator at start is skipped by one byte. Reaching the end without a
            // terminator keeps the partial line, so "abc\r\nde" delivers "abc" and leaves "de".
            if ( end < length ) {
                start = end + 1;
            } else {
                if ( start > 0 ) buffer.RemoveRange( 0, start );
                return;
            }
        }
        // Reached when an octet-counted frame ends exactly at the buffer end; start then equals
        // length and all bytes are removed.
        if ( start > 0 ) buffer.RemoveRange( 0, start );
    }

    /// <summary>
    /// Callbacks naming an accepted connection look it up by id and fire nothing when it is no
    /// longer known.
    /// </summary>
    public async System.Threading.Tasks.Task NotifyClientConnectedAsync( string connectionId, int statusCode, string description ) {
        ProxyTunnel connection = _server.GetConnection( connectionId );
        if ( connection != null ) {
            await FireConnectedAsync( connection.GetLocalAddressText(), connection.GetRemotePort(), statusCode, description ).ConfigureAwait(false);
        }
    }

    public void NotifyClientStatus( string connectionId, int statusCode, bool[] accept ) {
    }

    public async System.Threading.Tasks.Task SendClientDataAsync( string connectionId, byte[] data, bool endOfLine ) {
        ProxyTunnel connection = _server.GetConnection( connectionId );
        // Bytes from an accepted connection are keyed by its remote host and port; the framing
        // comes from the bytes themselves, not from endOfLine.
        await ParseLogBytesAsync( data, connection.GetRemoteHost(), connection.GetRemotePort() ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task NotifyClientDisconnectedAsync( string connectionId, int statusCode, string description ) {
        ProxyTunnel connection = _server.GetConnection( connectionId );
        if ( connection != null ) {
            await FireDisconnectedAsync( connection.GetLocalAddressText(), connection.GetRemotePort(), statusCode, description ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task LogConnectionAsync( string connectionId, int errorCode, string description ) {
        await FireErrorAsync( errorCode, "Connection[" + connectionId + "]: " + description ).ConfigureAwait(false);
    }

    public void ClearClientState( string connectionId ) {
    }

    public async System.Threading.Tasks.Task NotifyConnectedAsync( int statusCode, string description ) {
        // Outbound events pass the adapter's local address text together with its remote port.
        await FireConnectedAsync( _client.GetLocalAddressText(), _client.GetRemotePort(), statusCode, description ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task NotifyConnectionStatusAsync( string eventName, int statusCode, string description ) {
        await FireConnectionStatusAsync( eventName, statusCode, description ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendControlDataAsync( byte[] data, bool endOfLine ) {
        // Uses the same "host:port" key as an accepted connection from that endpoint, so both
        // share one pending buffer.
        await ParseLogBytesAsync( data, _client.GetRemoteHost(), _client.GetRemotePort() ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task NotifyDisconnectedAsync( int statusCode, string description ) {
        await FireDisconnectedAsync( _client.GetLocalAddressText(), _client.GetRemotePort(), statusCode, description ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task LogMessageAsync( int errorCode, string description ) {
        await FireErrorAsync( errorCode, description ).ConfigureAwait(false);
    }

    public void ResetState() {
    }

    public async System.Threading.Tasks.Task ReportStatusAsync( string message ) {
        await FireSslStatusAsync( _client.GetLocalAddressText(), _client.GetRemotePort(), message ).ConfigureAwait(false);
    }

    public void ReportDetails( object connectionId, string host, string address, int[] ports, string[] names, string[] values, string[] extra ) {
    }

    public async System.Threading.Tasks.Task AuthenticateServerAsync( byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept ) {
        // The accept array goes to the sink by reference, so the sink can set its contents to
        // decide on the server certificate.
        await FireSslServerAuthAsync( _client.GetRemoteHost(), _client.GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept ).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task AuthenticateClientAsync( object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept ) {
        ProxyTunnel connection = _server.GetConnection( connectionId );
        if ( connection != null ) {
            await FireSslClientAuthAsync( connection.GetLocalAddressText(), connection.GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task ReportSslStatusAsync( object connectionId, string message ) {
        ProxyTunnel connection = _server.GetConnection( connectionId );
        if ( connection != null ) {
            await FireSslStatusAsync( connection.GetLocalAddressText(), connection.GetRemotePort(), message ).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Each Fire method awaits the sink with the current cancellation token when a sink exists, and
    /// completes at once otherwise.
    /// </summary>
    public async System.Threading.Tasks.Task FireConnectedAsync( string remoteAddress, int remotePort, int statusCode, string description ) {
        if ( _events != null ) {
            await _events.FireConnected( remoteAddress, remotePort, statusCode, description, GetCancellationToken() ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task FireDisconnectedAsync( string remoteAddress, int remotePort, int statusCode, string description ) {
        if ( _events != null ) {
            await _events.FireDisconnected( remoteAddress, remotePort, statusCode, description, GetCancellationToken() ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task FireConnectionStatusAsync( string eventName, int statusCode, string description ) {
        if ( _events != null ) {
            await _events.FireConnectionStatus( eventName, statusCode, description, GetCancellationToken() ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task FireSslClientAuthAsync( string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept ) {
        if ( _events != null ) {
            await _events.FireSSLClientAuthentication( remoteAddress, remotePort, certEncoded, certSubject, certIssuer, status, accept, GetCancellationToken() ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task FireSslServerAuthAsync( string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept ) {
        if ( _events != null ) {
            await _events.FireSSLServerAuthentication( remoteAddress, remotePort, certEncoded, certSubject, certIssuer, status, accept, GetCancellationToken() ).ConfigureAwait(false);
        }
    }

    public async System.Threading.Tasks.Task FireSslStatusAsync( string remoteAddress, int remotePort, string message ) {
        if ( _events != null ) {
            await _events.FireSSLStatus( remoteAddress, remotePort, message, GetCancellationToken() ).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Carries both adapter errors and parse failures, which use code -1.
    /// </summary>
    public async System.Threading.Tasks.Task FireErrorAsync( int errorCode, string description ) {
        if ( _events != null ) {
            await _events.FireError( errorCode, description, GetCancellationToken() ).ConfigureAwait(false);
        }
    }
  }
}
