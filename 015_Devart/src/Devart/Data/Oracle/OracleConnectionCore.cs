/*
 * Turns a server string into endpoints, opens the network session, negotiates protocol version and
 * character sets, logs on and runs a session setup script, then serves the connection for
 * procedure describes, object-type lookups and cursor reuse. Open fixes the order: Connect parses
 * the server text, fails over through the endpoints and runs the server-info and session-init
 * exchanges, then authentication runs, then InitializeState and ConfigureSession. The
 * serverVersion learned in Connect gates most later choices, from logon style to chunk size and
 * setup script. Round trips lock netSession, and calls that change its command timeout put the
 * previous value back in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal partial class OracleConnectionCore : IConnectionInfo
  {
    /// <summary>
    /// The single network session for this connection; its object also serves as the lock for every
    /// exchange below.
    /// </summary>
    private readonly OracleNetSession netSession;
    /// <summary>
    /// Logon request kept after Open so ChangePassword can reuse it; null before logon and after
    /// Close.
    /// </summary>
    private ConnectionRequestBase authenticator;
    /// <summary>
    /// Last info message returned by the authenticator after logon or a password change.
    /// </summary>
    private OracleInfoMessageEventArgs serverSessionKey;
    /// <summary>
    /// Version byte from the server-info reply; for version 6 with enough data it has a minor
    /// number added, so it ranges well above 6.
    /// </summary>
    private byte serverVersion;
    private bool isConnected;
    /// <summary>
    /// Returned by PacketSize, set by SetPacketSize, and used as the command timeout of the message
    /// Close sends.
    /// </summary>
    private int connectionTimeout;
    /// <summary>
    /// Command timeout used by Break, ResetCall and Abort.
    /// </summary>
    private int callTimeout;
    /// <summary>
    /// Stays 30 until ConfigureSession picks 30 or 128 from the server version.
    /// </summary>
    private int lobChunkSize;
    // A reusable cursor kept for the next statement, and the cursors to close with the next call.
    private CursorHandle pendingCursor;
    private readonly List<CursorHandle> cursorsToClose;
    // Object types described on this session, by the bytes of their shape.
    private readonly Hashtable objectCache;
    /// <summary>
    /// Disposed and cleared by Close; nothing in this class assigns it.
    /// </summary>
    private IDisposable cursorStore;
    private IDisposable typeCache;
    /// <summary>
    /// Unicode converters fix the client national charset id at 1000; otherwise the converter's
    /// charset id is used, and 0 from it falls back to the session default. A value left at 0 here
    /// is filled in by Connect from the server's charsets.
    /// </summary>
    public OracleConnectionCore(OracleValueConverter2 converter) : base(converter)
    {
      lobChunkSize = 30;

      netSession = new OracleNetSession();
      if(!converter.UseUnicode())
      {
        ushort charsetId = (ushort)converter.GetCharsetId(this);
        if(charsetId == 0)
          charsetId = OracleNetSession.GetDefaultCharsetId();
        netSession.ClientNCharsetId = charsetId;
      }
      else
      {
        netSession.ClientNCharsetId = 1000;
      }

      objectCache = new Hashtable();
      cursorsToClose = new List<CursorHandle>();
    }

    /// <summary>
    /// Raises ORA-03114 when the network session is not open; guards Break, ResetCall, Abort and
    /// the status getters.
    /// </summary>
    private void CheckConnected()
    {
      if(!netSession.IsOpen)
      {
        throw new OracleException(3114, ErrorMessages.GetString("ORA03114"));
      }
    }

    /// <summary>
    /// Scans from position for the next token of a connect descriptor and leaves position just past
    /// it. Tokens are a single '(', ')' or '=', the text between double quotes (quotes removed), or
    /// a run of printable ASCII up to a space, control char, '=', '(' or ')'. '#' starts a comment
    /// that a tab or line feed ends. At end of input the token is "" and position becomes -1, which
    /// callers test for. Example: "(HOST = db1)" yields "(", "HOST", "=", "db1", ")".
    /// </summary>
    private void ReadToken(StringBuilder source, ref int position, out string token)
    {
      bool inComment = false;
      int length = source.Length;
      while(position < length)
      {
        char c = source[position];
        switch(c)
        {
          case (char)9:
          case (char)10:
            inComment = false;
            break;

          case (char)32:
            break;

          case (char)35:
            inComment = true;
            break;

          case (char)40:
          case (char)41:
          case (char)61:
            token = source.ToString(position, 1);
            position++;
            return;
          case (char)34:
            // An unterminated quote runs the inner loop to the end, so the outer loop then ends
            // and reports end of input.
            if(!inComment)
            {
              position++;
              int start;
              for(start = position; position < length; position++)
              {
                c = source[position];
                if(c == '"')
                {
                  token = source.ToString(start, position - start);
                  position++;
                  return;
                }
              }
            }
            break;

          default:
            // Characters at or below space or at or above 127 outside a quote are skipped like
            // whitespace.
            if(!inComment && c > ' ' && c < 127)
            {
              int start;
              for(start = position; position < length; position++)
              {
                c = source[position];
                if(c < ' ' || c >= 127 || c == '=' || c == '(' || c == ')')
                  break;
              }
              if(position > start)
              {
                token = source.ToString(start, position - start);
                return;
              }
            }
            break;
        }
        ++position;
      }
      token = "";
      position = -1;
    }
    /// <summary>
    /// The source text is not used; any malformed descriptor raises the same ORA-12154 error.
    /// </summary>
    private void ThrowInvalidDescriptor(StringBuilder source)
    {
      throw new OracleException(12154, ErrorMessages.GetString("ORA12154"));
    }
    /// <summary>
    /// Applies one KEY=VALUE leaf to the descriptor being built. PROTOCOL, HOST and PORT change the
    /// descriptor's last address, so an ADDRESS entry must come first; the element is read, changed
    /// and stored back at the same index. SSL_SERVER_CERT_DN goes to InstanceName. Keys not listed
    /// here are ignored.
    /// </summary>
    private void SetDescriptorValue(string key, string value, ref ConnectDescriptor descriptor)
    {
      value = value.Trim();
      int last = descriptor.Addresses.Count - 1;
      if(key == "PROTOCOL")
      {
        ProtocolAddress address = descriptor.Addresses[last];
        address.Protocol = value;
        descriptor.Addresses[last] = address;
      }
      else if(key == "HOST")
      {
        ProtocolAddress address = descriptor.Addresses[last];
        address.Host = value;
        descriptor.Addresses[last] = address;
      }
      else if(key == "PORT")
      {
        ProtocolAddress address = descriptor.Addresses[last];
        address.Port = value;
        descriptor.Addresses[last] = address;
      }
      else if(key == "SERVER")
      {
        descriptor.Alias = value;
      }
      else if(key == "SID")
      {
        descriptor.Sid = value;
      }
      else if(key == "SERVICE_NAME")
      {
        descriptor.ServiceName = value;
      }
      else if(key == "SSL_SERVER_CERT_DN")
      {
        descriptor.InstanceName = value;
      }
    }
    /// <summary>
    /// Recursive-descent step for one entry whose '(' was already consumed: reads KEY, '=', then
    /// either a plain value and ')' or a nested '(' that starts a list of child entries closed by
    /// ')'. DESCRIPTION starts a new descriptor and ADDRESS adds an address to the newest one, so
    /// values always land on the most recent descriptor and address. path holds the key names of
    /// the entries currently open and is popped on exit.
    /// </summary>
    private void ParseDescriptorEntry(StringBuilder source, ref int position, ref List<string> path, ref ConnectDescriptorList descriptors)
    {
      string key;
      this.ReadToken(source, ref position, out key);
      if(position < 0)
      {
        this.ThrowInvalidDescriptor(source);
      }
      // Keys are matched in upper case, so "host" and "HOST" are equal.
      key = key.Trim().ToUpper();
      path.Add(key);
      if(key == "DESCRIPTION")
        descriptors.Add(new ConnectDescriptor());
      ConnectDescriptor descriptor;
      if(descriptors.Count > 0)
        descriptor = descriptors[descriptors.Count - 1];
      else
        descriptor = null;
      if(key == "ADDRESS")
      {
        if(descriptor != null)
          descriptor.Addresses.Add(new ProtocolAddress());
        else
          this.ThrowInvalidDescriptor(source);
      }
      string token;
      this.ReadToken(source, ref position, out token);
      if(position < 0 || token != "=")
      {
        this.ThrowInvalidDescriptor(source);
      }
      this.ReadToken(source, ref position, out token);
      if(position < 0)
      {
        this.ThrowInvalidDescriptor(source);
      }
      // A value token here is followed by ')'; a '(' instead means this entry has children.
      if(token != "(")
      {
        string value = token;
        this.ReadToken(source, ref position, out token);
        if(position < 0 || token != ")")
        {
          this.ThrowInvalidDescriptor(source);
        }
        if(descriptor != null)
        {
          this.SetDescriptorValue(key, value, ref descriptor);
        }
      }
      else
      {
        // After each child entry the next token decides: '(' starts another sibling, ')' closes
        // this entry; anything else is invalid.
        do
        {
          this.ParseDescriptorEntry(source, ref position, ref path, ref descriptors);
          this.ReadToken(source, ref position, out token);
          if(position < 0 || (token != "(" && token != ")"))
          {
            this.ThrowInvalidDescriptor(source);
          }
        }
        while(token != ")");
      }
      path.RemoveAt(path.Count - 1);
    }
    /// <summary>
    /// Parses a parenthesised connect descriptor such as
    /// "(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=1521))(CONNECT_DATA=(SID=orcl)))".
    /// Exactly one top-level entry is accepted: after it, ReadToken must reach end of input, so
    /// trailing text raises ORA-12154. Empty or null text returns an empty list.
    /// </summary>
    private ConnectDescriptorList ParseDescriptor(string text)
    {
      ConnectDescriptorList descriptors = new ConnectDescriptorList();
      if(text == null || text.Length == 0)
        return descriptors;
      StringBuilder source = new StringBuilder(text);
      var path = new List<string>();
      int position = 0;
      string token;
      this.ReadToken(source, ref position, out token);
      if(position == -1 || token != "(")
        this.ThrowInvalidDescriptor(source);
      this.ParseDescriptorEntry(source, ref position, ref path, ref descriptors);
      this.ReadToken(source, ref position, out token);
      if(position >= 0)
        this.ThrowInvalidDescriptor(source);
      return descriptors;
    }
    /// <summary>
    /// Splits on every comma and parses each piece as an easy-connect string; "h1:1521/a,h2/b"
    /// yields two descriptors. Null gives an empty list, while empty text still yields one
    /// descriptor from an empty piece.
    /// </summary>
    private ConnectDescriptorList ParseEasyConnectList(string text)
    {
      var descriptors = new ConnectDescriptorList();
      if(text != null)
      {
        int start = 0;
        for(int i = 0; i < text.Length; i++)
        {
          if(text[i] == ',')
          {
            descriptors.Add(this.ParseEasyConnect(text.Substring(start, i - start)));
            start = i + 1;
          }
        }
        descriptors.Add(this.ParseEasyConnect(text.Substring(start, text.Length - start)));
      }
      return descriptors;
    }
    private ConnectDescriptor ParseEasyConnect(string text)
    {
      var descriptor = new ConnectDescriptor();
      int protocolEnd = text.IndexOf("://");
      string protocol;
      if(protocolEnd >= 0)
      {
        protocol = text.Substring(0, protocolEnd);
        text = text.Substring(protocolEnd + 3);
      }
      else
      {
        protocol = "TCP";
      }
      if(text == null || text.Length == 0)
        return descriptor;
      var parts = new List<string>();
      int position = text.Length - 1;

      int end = position;
      bool inBrackets = false;
      for(; position >= 0; position--)
      {
        if(inBrackets)
        {
          if(text[position] == '[')
            inBrackets = false;
        }
        else
        {
          if(text[position] == ']')
            inBrackets = true;
          else if(text[position] == '/' && parts.Count == 0)
          {
            parts.Add(text.Substring(position, end - position + 1).Trim());
            end = position - 1;
          }
          else if(text[position] == ':')
          {
            // A ':' counts only as the first separator found or right after a '/' part, so
            // "h:1521/x" splits into three while in "a:b:c" only the last colon counts.
            if(parts.Count == 0 || parts[0] != null && parts[0].Length > 0 && parts[0][0] == '/')
            {
              parts.Add(text.Substring(position + 1, end - position).Trim());
              end = position - 1;
            }
          }
        }
        if(parts.Count == 2)
          break;
      }
      parts.Add(text.Substring(0, end + 1).Trim());
      if(parts.Count > 3)
        throw new OracleException(0, "Invalid server name");
      // Host plus service with no port, e.g. "db/orcl" gives ["/orcl","db"]; padding and shifting
      // makes ["/orcl","","db"] so that after the swap below the port slot is empty and the
      // service sits last.
      if(parts.Count > 0 && parts.Count < 3 && parts[0] != null && parts[0].Length > 0 && parts[0][0] == '/')
      {
        while(parts.Count < 3)
          parts.Add("");
        parts[2] = parts[1];
        parts[1] = "";
      }
      // The parts were collected right to left; swapping first and last puts the host first.
      if(parts.Count > 1)
      {
        string first = parts[0];
        parts[0] = parts[parts.Count - 1];
        parts[parts.Count - 1] = first;
      }
      if(parts.Count > 0)
      {
        var host = parts[0];
        // Bracketed hosts lose their brackets. An unbracketed host still holding ':' was split too
        // far: for "a:b:c" the parts end as ["a:b","c"] and are rejoined into host "a:b:c" with no
        // port.
        if(host.Length >= 2 && host[0] == '[' && host[host.Length - 1] == ']')
          parts[0] = host.Substring(1, host.Length - 2);
        else if(parts.Count > 1 && host.IndexOf(':') >= 0 && parts[1] != null && parts[1].Length > 0 && parts[1][0] != '/')
        {
          parts[0] = host + ":" + parts[1];
          parts[1] = "";
        }
      }
      var address = new ProtocolAddress();
      address.Protocol = protocol;
      if(parts.Count > 0)
      {
        string part = parts[0];
        if(part != null && part != "")
          address.Host = part;
      }
      if(parts.Count > 1)
      {
        string part = parts[1];
        if(part != null && part != "")
          address.Port = part;
      }
      descriptor.Addresses.Add(address);
      if(parts.Count > 2)
      {
        string part = parts[2];
        if(part != null && part != "")
        {
          // A last part without '=' is a service name when it starts with '/', otherwise a SID;
          // with '=' it must be SID=... or SN=..., matched case-insensitively.
          if(part.IndexOf('=') < 0)
          {
            if(part[0] == '/')
              descriptor.ServiceName = part.Substring(1, part.Length - 1);
            else
              descriptor.Sid = part;
          }
          else if(part.Substring(0, 4).ToUpper() == "SID=")
          {
            descriptor.Sid = part.Substring(4, part.Length - 4);
          }
          else if(part.Substring(0, 3).ToUpper() == "SN=")
          {
            descriptor.ServiceName = part.Substring(3, part.Length - 3);
          }
          else
          {
            throw new OracleException(0, "Invalid SID or Service Name");
          }
        }
      }
      return descriptor;
    }
    /// <summary>
    /// Copies the SSH settings of the current connection settings into the options object passed to
    /// the failover connect.
    /// </summary>
    private SshOptions CreateSshOptions()
    {
      return new SshOptions(this.Settings.SshHost, this.Settings.SshPort, this.Settings.SshUser, this.Settings.SshPassword, this.Settings.SshCipherList, this.Settings.SshPrivateKey, this.Settings.SshPassphrase, this.Settings.SshAuthenticationType, this.Settings.SshHostKey, this.Settings.SshStrictHostKeyChecking);
    }
    private SslOptions CreateSslOptions()
    {
      return new SslOptions(this.Settings.SslCert, this.Settings.SslKey, this.Settings.SslServerCertDn, this.Settings.SslWalletPath);
    }
    /// <summary>
    /// Resolves endpoints, connects, then negotiates the protocol; Open and ChangePassword call
    /// this before any logon. A server starting with '(' is a descriptor, anything else an
    /// easy-connect list; an empty server becomes localhost. Every endpoint then gets defaults:
    /// Part1 "TCP", Part2 "localhost", Part3 the settings port (0 or missing gives "1521", e.g.
    /// 1522 gives "1522"), then service name or SID from settings, else SID "orcl", and Part7 the
    /// SSL server certificate DN.
    /// </summary>
    private void Connect(ConnectionSettings settings, bool asyncMode)
    {
      List<ConnectionDetails> endpoints = null;
      string server = settings.Server;
      if(server != null)
      {
        server = server.Trim();
      }
      else
      {
        server = "";
      }
      if(server == "")
      {
        server = "localhost";
      }
      if(server[0] == '(')
      {
        endpoints = this.ParseDescriptor(server).ExtractEndpoints();
      }
      else
      {
        endpoints = this.ParseEasyConnectList(server).ExtractEndpoints();
      }
      // An empty endpoint list still gets one blank entry so the defaults below produce a
      // localhost connection.
      if(endpoints.Count == 0)
      {
        var details = new ConnectionDetails();
        details.Part2 = "";
        details.Part3 = "";
        details.Part6 = "";
        details.Part5 = "";
        details.Part4 = "";
        endpoints.Add(details);
      }
      for(int i = 0; i < endpoints.Count; i++)
      {
        if(endpoints[i].Part1 == null || endpoints[i].Part1 == "")
        {
          endpoints[i].Part1 = "TCP";
        }
        if(endpoints[i].Part2 == null || endpoints[i].Part2 == "")
        {
          endpoints[i].Part2 = "localhost";
        }
        int port = settings.Port;
        string portText = port.ToString();
        if(endpoints[i].Part3 == null || endpoints[i].Part3 == "")
        {
          if(portText != null && portText != "" && portText != "0" && portText != "1521")
          {
            endpoints[i].Part3 = portText;
          }
          else
          {
            endpoints[i].Part3 = "1521";
          }
        }
        string sid = settings.Sid;
        if(sid != null)
        {
          sid = sid.Trim();
        }
        else
        {
          sid = "";
        }
        string serviceName = settings.ServiceName;
        if(serviceName != null)
        {
          serviceName = serviceName.Trim();
        }
        else
        {
          serviceName = "";
        }
        // Endpoint values from the server text win; settings fill in only when both Part5 and
        // Part6 are empty, and a service name is chosen over a SID.
        if(endpoints[i].Part5 == null || endpoints[i].Part5 == "")
        {
          if(endpoints[i].Part6 == null || endpoints[i].Part6 == "")
          {
            if(serviceName != "")
            {
              endpoints[i].Part6 = serviceName;
            }
            else
            {
              if(sid != "")
              {
                endpoints[i].Part5 = sid;
              }
              else
              {
                endpoints[i].Part5 = "orcl";
              }
            }
          }
        }
        string certificateName = settings.SslServerCertDn;
        if(certificateName != null)
        {
          certificateName = certificateName.Trim();
        }
        else
        {
          certificateName = "";
        }
        if(endpoints[i].Part7 == null || endpoints[i].Part7 == "")
        {
          endpoints[i].Part7 = certificateName;
        }
      }
      this.netSession.ResetPacketHeader();
      // An empty user id or "/" passes true here, matching the OS-authentication path that Open
      // takes for the same values.
      if(settings.UserId == null || settings.UserId == "" || settings.UserId == "/")
      {
        netSession.ConnectWithFailover(endpoints, this.CreateSshOptions(), this.CreateSslOptions(), true);
      }
      else
      {
        netSession.ConnectWithFailover(endpoints, this.CreateSshOptions(), this.CreateSslOptions(), false);
      }
      netSession.ApplyPacketHeader(new byte[] { 0, 2, 1, 1 });
      // The server-info exchange must precede SessionInitPacket, because the version, charsets and
      // extension byte used below come from its reply.
      ServerInfoResponse serverInfo = new ServerInfoResponse(netSession);
      serverInfo.Write();
      serverInfo.Read();
      serverVersion = serverInfo.GetResponseVersion();
      this.netSession.ServerCharsetId = serverInfo.GetSessionFlags();
      this.netSession.ClientCharsetId = serverInfo.GetColumnOffset();
      this.netSession.ServerTypeCode = 0;
      // Each known version byte sets the server national charset id. Only 6 reads more data: byte
      // 4 becomes ServerTypeCode, and byte 7, capped at 15, is added to the version. Example: byte
      // 7 equal to 9 makes serverVersion 15 and picks 12200. A minor of 0 matches no case and
      // leaves the version at 6; version bytes other than 4, 5 and 6 go to ThrowUnknownError.
      switch(serverVersion)
      {
        case 4:
          netSession.ServerNCharsetId = 7230;
          break;
        case 5:
          netSession.ServerNCharsetId = 8030;
          break;
        case 6:
          if(serverInfo.GetServerCharsetData().Length >= 5)
            netSession.ServerTypeCode = serverInfo.GetServerCharsetData()[4];
          if(serverInfo.GetServerCharsetData().Length <= 7)
            netSession.ServerNCharsetId = 8100;
          else
          {
            var minorVersion = serverInfo.GetServerCharsetData()[7];
            if(minorVersion > 15) minorVersion = 15;
            serverVersion += minorVersion;
            switch(minorVersion)
            {
              case 1:
                netSession.ServerNCharsetId = 8200;
                break;
              case 2:
                netSession.ServerNCharsetId = 9020;
                break;
              case 3:
                netSession.ServerNCharsetId = 10100;
                break;
              case 4:
                netSession.ServerNCharsetId = 10200;
                break;
              case 5:
                netSession.ServerNCharsetId = 11100;
                break;
              case 6:
                netSession.ServerNCharsetId = 11200;
                break;
              case 7:
                netSession.ServerNCharsetId = 12000;
                break;
              case 8:
                netSession.ServerNCharsetId = 12100;
                break;
              case 9:
                netSession.ServerNCharsetId = 12200;
                break;
              case 10:
                netSession.ServerNCharsetId = 12200;
                break;
              case 11:
                netSession.ServerNCharsetId = 18000;
                break;
              case 12:
                netSession.ServerNCharsetId = 19000;
                break;
              case 13:
                netSession.ServerNCharsetId = 19000;
                break;
              case 14:
                netSession.ServerNCharsetId = 19000;
                break;
              case 15:
                netSession.ServerNCharsetId = 20000;
                break;
            }
          }
          break;
        default:
          OracleHelper.ThrowUnknownError(444);
          break;
      }
      // From here on ProtocolVersion carries the combined version, which later methods compare
      // against thresholds such as 5, 6, 8, 13, 14 and 17.
      netSession.ProtocolVersion = serverVersion;
      // Only reached when the constructor left the client charset at 0: a Unicode server charset
      // maps through its national charset, otherwise the server charset is copied.
      if(netSession.ClientNCharsetId == 0)
      {
        if(OracleHelper.IsUnicodeCharsetId(netSession.ServerCharsetId))
          netSession.ClientNCharsetId = OracleHelper.GetUnicodeCharsetId(netSession.ServerNCharsetId);
        else
          netSession.ClientNCharsetId = netSession.ServerCharsetId;
      }
      // Set whenever the client and server charsets differ.
      netSession.IsBreakPending = !(netSession.ClientNCharsetId == netSession.ServerCharsetId);
      // SerialNumber starts at 2000 or 4000; SessionId copies it below version 15 and is 32767
      // from 15 on. InitializeSession may later replace SerialNumber.
      if(serverVersion < 5)
        netSession.SerialNumber = 2000;
      else
        netSession.SerialNumber = 4000;
      if(serverVersion < 15)
        netSession.SessionId = netSession.SerialNumber;
      else
        netSession.SessionId = 32767;
      byte ext;
      // Version 13 and up send an extension byte: 0x12 when the charset data is shorter than 42
      // bytes, otherwise 0x20 for 18, 0x1f for 17 and 0x1a for the rest; older versions send 0.
      if(serverVersion >= 13)
      {
        if(serverInfo.GetServerCharsetData().Length < 42)
          ext = 0x12;
        else if(serverVersion == 18)
          ext = 0x20;
        else if(serverVersion == 17)
          ext = 0x1f;
        else
          ext = 0x1a;
      }
      else
      {
        ext = 0;
      }
      SessionInitPacket sessionInit = new SessionInitPacket(netSession, asyncMode, ext);
      sessionInit.Write();
      sessionInit.Read();
      // On version 13 and up, differing client and server flags in the session-init reply switch
      // the session to fast authentication.
      if(netSession.ProtocolVersion >= 13 && sessionInit.GetClientFlags() != sessionInit.GetServerFlags())
      {
        netSession.IsFastAuth = true;
      }
    }
    /// <summary>
    /// Adds a block setting the client identifier, only when ClientId is set and the protocol is 8
    /// or later. Single quotes are doubled so a value like O'Hara stays one SQL literal; errors
    /// inside the block are swallowed.
    /// </summary>
    private void AppendClientIdentifier(ref string script, ConnectionSettings settings)
    {
      if(settings.ClientId == null || settings.ClientId == "")
      {
        return;
      }
      if(netSession.ProtocolVersion < 8)
      {
        return;
      }
      script = script + " BEGIN";
      script = script + "   DBMS_SESSION.SET_IDENTIFIER('" + settings.ClientId.Replace("'", "''") + "'); ";
      script = script + " EXCEPTION ";
      script = script + "  WHEN OTHERS THEN ";
      script = script + "   NULL; ";
      script = script + " END; ";
    }
    /// <summary>
    /// Adds a block setting the session time zone to the local UTC offset as [+]H:MM, skipped below
    /// protocol 6. Example: +5:30 gives "30", then "5:30", then "+5:30"; -3:30 gives "-3:30" from
    /// the negative hour. Quotes are doubled because the statement is a string inside EXECUTE
    /// IMMEDIATE. Any failure reading the zone falls back to "+0:00".
    /// </summary>
    private void AppendTimeZone(ref string script)
    {
      if(netSession.ProtocolVersion < 6)
        return;
      var text = "+0:00";
      try
      {
        var timeZone = System.TimeZone.CurrentTimeZone;
        var now = System.DateTime.Now;
        var utcOffset = timeZone.GetUtcOffset(now.ToLocalTime());
        if(utcOffset.Minutes >= 0)
        {
          text = utcOffset.Minutes.ToString();
        }
        else
        {
          text = (-utcOffset.Minutes).ToString();
        }
        if(text.Length == 1)
          text = "0" + text;
        text = utcOffset.Hours + ":" + text;
        if(utcOffset.TotalMinutes >= 0.0)
          text = "+" + text;
      }
      catch
      {
        text = "+0:00";
      }
      script = script + " BEGIN";
      script = script + "    EXECUTE IMMEDIATE 'alter session set time_zone = ''" + text + "'''; ";
      script = script + " EXCEPTION ";
      script = script + "  WHEN OTHERS THEN ";
      script = script + "   NULL; ";
      script = script + " END; ";
    }
    /// <summary>
    /// On protocol 14 and later adds a query whose result length shows the largest string the
    /// server accepts, bound as out parameter :1 of type code 3, 4 bytes at offset 0 of a 32-byte
    /// buffer. Below 14 it leaves script and parameters alone and returns a null buffer.
    /// </summary>
    private void AppendMaxStringSizeQuery(ref string script, ref BindParameterInfo[] parameters, out byte[] buffer)
    {
      if(netSession.ProtocolVersion < 14)
      {
        buffer = null;
        return;
      }
      script = script + " BEGIN";
      script = script + "   SELECT LENGTH(RPAD('X', 32767, 'X')) INTO :1 FROM DUAL;";
      script = script + " EXCEPTION ";
      script = script + "  WHEN OTHERS THEN ";
      script = script + "   NULL; ";
      script = script + " END; ";
      buffer = new byte[32];
      parameters = new BindParameterInfo[1];
      parameters[0].Name = "1";
      parameters[0].TypeCode = 3;
      parameters[0].Indicator = -1;
      parameters[0].Offset = 0;
      parameters[0].BufferSize = 4;
    }
    /// <summary>
    /// Builds one anonymous PL/SQL block from the identifier, time-zone and max-string-size pieces
    /// and runs it in one round trip. The max-size query runs only for protocol 14 to 16; from 17
    /// SerialNumber takes SessionId instead. With nothing to run no request is sent. Any error
    /// closes the statement and is swallowed, so setup failure never fails Open.
    /// </summary>
    private void InitializeSession(ConnectionSettings settings)
    {
      string script = "";
      BindParameterInfo[] parameters = null;
      this.AppendClientIdentifier(ref script, settings);
      this.AppendTimeZone(ref script);
      byte[] buffer;
      if(netSession.ProtocolVersion < 13)
      {
        buffer = null;
      }
      else if(netSession.ProtocolVersion < 17)
      {
        this.AppendMaxStringSizeQuery(ref script, ref parameters, out buffer);
      }
      else
      {
        buffer = null;
        netSession.SerialNumber = netSession.SessionId;
      }
      if(script == null || script == "")
      {
        return;
      }
      script = "BEGIN " + script + " END;";
      var statement = new OracleStatement(this);
      try
      {
        statement.SetCommandText(script);
        if(parameters != null)
        {
          statement.BindParameters(parameters, buffer, null);
        }
        statement.ExecuteStatement(1, BindModes.None);
        // The returned size is clamped to 4000..32767 into SerialNumber; a result below 4000, such
        // as 0, gives 4000.
        if(buffer != null)
        {
          int maxSize = BigEndianConverter.ToInt32(buffer, 0);
          if(maxSize < 4000)
            netSession.SerialNumber = 4000;
          else if(maxSize > 32767)
            netSession.SerialNumber = 32767;
          else
            netSession.SerialNumber = maxSize;
        }
      }
      catch
      {
        statement.Close();
      }
    }
    /// <summary>
    /// Must run after Connect, since both the chunk size and the setup script depend on the
    /// negotiated version.
    /// </summary>
    private void ConfigureSession(ConnectionSettings settings)
    {
      if(serverVersion >= 15)
        lobChunkSize = 128;
      else
        lobChunkSize = 30;
      this.InitializeSession(settings);
    }
    /// <summary>
    /// Connects and logs on under the session lock; a second call on a connected core returns after
    /// BeginOpen. An empty password is allowed only for OS authentication (user id empty or "/") on
    /// version 5 or later; otherwise ORA-01005. Password logon takes two request/reply rounds, the
    /// first with keep-alive set; OS logon takes one. Any failure closes the session and rethrows
    /// the original exception.
    /// </summary>
    public override void Open(ConnectionSettings settings, IConnectionInfo owner)
    {
      base.BeginOpen(settings, owner);
      if(isConnected)
      {
        return;
      }
      OracleNetSession session = this.netSession;
      lock(session)
      {
        try
        {
          this.Connect(settings, OracleHelper.AsyncEnabled);
          bool osAuthentication = false;
          if(settings.Password == null || settings.Password == "")
          {
            if(serverVersion < 5)
            {
              throw new OracleException(1005, ErrorMessages.GetString("ORA01005"));
            }
            if(settings.UserId == null || settings.UserId == "" || settings.UserId == "/")
            {
              osAuthentication = true;
            }
            else
            {
              throw new OracleException(1005, ErrorMessages.GetString("ORA01005"));
            }
          }
          // Version 5 and later log on with AuthRequest, older servers with LogonRequest.
          if(serverVersion >= 5)
          {
            if(osAuthentication)
            {
              this.authenticator = new AuthRequest(settings.ConnectMode, this.netSession);
            }
            else
            {
              this.authenticator = new AuthRequest(settings.UserId, settings.Password, settings.ConnectMode, this.netSession);
            }
          }
          else
          {
            this.authenticator = new LogonRequest(settings.UserId, settings.Password, settings.ConnectMode, this.netSession);
          }
          this.authenticator.SetKeepAlive(true);
          this.authenticator.Write();
          this.authenticator.Read();
          if(!osAuthentication)
          {
            this.authenticator.SetKeepAlive(false);
            this.authenticator.Write();
            this.authenticator.Read();
            this.serverSessionKey = this.authenticator.GetLastInfoMessage();
            // With a negotiated key (the nonce), the auth data re-keys the encryption and integrity
            // layers, only on protocol 5 or later with an AuthRequest and non-empty data.
            if(this.netSession.SessionInfo.GetNonce() != null && this.netSession.ProtocolVersion >= 5 && this.authenticator is AuthRequest)
            {
              byte[] authData = ((AuthRequest)this.authenticator).GetAuthData();
              if(authData != null && authData.Length != 0)
              {
                this.netSession.SessionInfo.ApplyNonceXor(authData);
              }
            }
          }
          // A fresh reusable cursor is ready for the first statement, and InitializeState empties
          // caches from any earlier session before ConfigureSession runs the setup script.
          this.pendingCursor = new CursorHandle(0);
          this.pendingCursor.IsReusable = true;
          this.InitializeState();
          this.ConfigureSession(settings);
          this.isConnected = true;
        }
        catch
        {
          this.Close();
          throw;
        }
      }
    }
    /// <summary>
    /// Tears down under the session lock and also works after a failed Open. When connected it
    /// disposes the stores, sends a message with function code 9 using connectionTimeout
    /// (OracleException ignored, old timeout restored), then clears state. The network session is
    /// logged off whenever it is still open, even if logon never finished.
    /// </summary>
    public override void Close()
    {
      OracleNetSession session = this.netSession;
      lock(session)
      {
        base.Close();
        if(isConnected)
        {
          if(cursorStore != null)
          {
            cursorStore.Dispose();
            cursorStore = null;
          }
          if(typeCache != null)
          {
            typeCache.Dispose();
            typeCache = null;
          }
          var innerSession = this.netSession;
          lock(innerSession)
          {
            if(this.netSession.IsOpen)
            {
              int previousTimeout = this.netSession.CurrentTimeout;
              try
              {
                this.netSession.CommandTimeout = this.connectionTimeout;
                OracleMessage command = new OracleMessage(this.netSession);
                command.SetFunctionCode(9);
                command.Write();
                command.Read();
              }
              catch(OracleException)
              {
              }
              finally
              {
                this.netSession.CommandTimeout = previousTimeout;
              }
            }
          }
          this.ResetState();
          this.isConnected = false;
          this.authenticator = null;
          cursorsToClose.Clear();
        }
        if(netSession.IsOpen)
        {
          netSession.LogOff();
        }
      }
    }
    /// <summary>
    /// Sends a message with function code 14 under callTimeout and waits for the reply; the
    /// previous timeout is restored even if the exchange throws.
    /// </summary>
    public override void Break()
    {
      this.CheckConnected();
      OracleNetSession session = this.netSession;
      lock(session)
      {
        int previousTimeout = this.netSession.CurrentTimeout;
        try
        {
          this.netSession.CommandTimeout = this.callTimeout;
          OracleMessage command = new OracleMessage(this.netSession);
          command.SetFunctionCode(14);
          command.Write();
          command.Read();
        }
        finally
        {
          this.netSession.CommandTimeout = previousTimeout;
        }
      }
    }
    /// <summary>
    /// Same exchange as Break with function code 15.
    /// </summary>
    public override void ResetCall()
    {
      this.CheckConnected();
      OracleNetSession session = this.netSession;
      lock(session)
      {
        int previousTimeout = this.netSession.CurrentTimeout;
        try
        {
          this.netSession.CommandTimeout = this.callTimeout;
          OracleMessage command = new OracleMessage(this.netSession);
          command.SetFunctionCode(15);
          command.Write();
          command.Read();
        }
        finally
        {
          this.netSession.CommandTimeout = previousTimeout;
        }
      }
    }
    /// <summary>
    /// A free lock means no call is running, so it is released at once and nothing happens. When
    /// another call holds the lock, the session is acted on directly with callTimeout without
    /// waiting for the lock.
    /// </summary>
    public override void Abort()
    {
      this.CheckConnected();
      if(Monitor.TryEnter(this.netSession))
      {
        Monitor.Exit(this.netSession);
        return;
      }
      this.netSession.StartSession(this.callTimeout);
    }
    /// <summary>
    /// When not connected, connects and sends the first AuthRequest round with old and new
    /// password; when connected, reuses the authenticator from Open. Only an AuthRequest can change
    /// the password, so a core logged on with LogonRequest (version below 5) throws. On success the
    /// core is marked connected.
    /// </summary>
    public override void ChangePassword(ConnectionSettings settings, string newPassword)
    {
      OracleNetSession session = this.netSession;
      lock(session)
      {
        if(!isConnected)
        {
          this.Connect(settings, true);
          this.authenticator = new AuthRequest(settings.UserId, settings.Password, newPassword, settings.ConnectMode, this.netSession);
          this.authenticator.SetKeepAlive(true);
          this.authenticator.Write();
          this.authenticator.Read();
        }
        if(this.authenticator is AuthRequest)
        {
          this.authenticator.SetKeepAlive(false);
          ((AuthRequest)this.authenticator).ChangePassword(newPassword);
          this.serverSessionKey = this.authenticator.GetLastInfoMessage();
          this.isConnected = true;
        }
        else
        {
          throw new OracleException(0, "Cannot change password - feature is not available");
        }
      }
    }

    /// <summary>
    /// Describes a procedure or function and returns its arguments, the return value first when
    /// present. The name is resolved in a loop: up to two dot-separated parts are described; a
    /// package or type (kinds 5 and 6) is searched for the member, and kind 7 rewrites the name to
    /// its target and repeats. Any other result, or no match, raises ORA-04043. overload 0 takes
    /// the first member with the name; overload n takes the n-th.
    /// </summary>
    public override BindParameterInfo[] DescribeProcedureArguments(string objectName, int overload, OracleConnection connection)
    {
      // Overload 1 and 0 both mean the first match.
      if(overload == 1)
        overload = 0;
      ushort overloadIndex = 0;
      objectName = NameUtil.NormalizeName(objectName);
      ColumnInfo2 procedure = null;
      while(true)
      {
        int firstDot = objectName.IndexOf('.');
        int secondDot;
        if(firstDot > 0)
          secondDot = objectName.IndexOf('.', firstDot + 1);
        else
          secondDot = -1;
        string describedName;
        if(secondDot > 0)
          describedName = objectName.Substring(0, secondDot);
        else
          describedName = objectName;
        var request = new DescribeRequest(describedName, 0, this.netSession);
        request.Write();
        try
        {
          request.Read();
        }
        catch(OracleException ex)
        {
          // For a name with exactly one dot that failed (with any error but 24372), only the part
          // before the dot is described, e.g. "PKG.PROC" becomes "PKG", and the rest is searched
          // as a member.
          if(firstDot > 0 && secondDot == -1 && ex.ErrorCode != 24372)
          {
            describedName = objectName.Substring(0, firstDot);
            request = new DescribeRequest(describedName, 0, this.netSession);
            request.Write();
            request.Read();
          }
          else
          {
            throw;
          }
        }
        if(request.GetResult() == null)
        {
          throw new OracleException(4043, string.Format(ErrorMessages.GetString("ObjectDoesNotExist"), objectName));
        }
        ColumnInfo2 described = request.GetResult();
        // With one dot, the member name starts after the first dot.
        if(secondDot == -1)
        {
          secondDot = firstDot;
        }
        procedure = null;
        byte kind = described.DataType;
        if(kind == 3 || kind == 4)
        {
          procedure = described;
          break;
        }
        if(kind == 5 || kind == 6)
        {
          if(described.Group != null && secondDot != -1)
          {
            List<ColumnInfo2> members = described.Group.Columns;
            string memberName = objectName.Substring(secondDot + 1, objectName.Length - secondDot - 1);
            if(memberName.Length > 2 && memberName[0] == '"' && memberName[memberName.Length - 1] == '"')
            {
              memberName = memberName.Substring(1, memberName.Length - 2);
            }
            overloadIndex = 0;
            for(int i = 0; i < members.Count; i++)
            {
              // Members with DataType 0 are skipped, and names compare ignoring case. Example
              // overload 2: the first match raises overloadIndex to 1, the second to 2 and is
              // taken.
              if(members[i].DataType != 0 && string.Compare(memberName, members[i].SchemaName, true, CultureInfo.InvariantCulture) == 0)
              {
                if(overload > 0)
                {
                  overloadIndex++;
                }
                if(overload == overloadIndex)
                {
                  procedure = members[i];
                  break;
                }
              }
            }
          }
          break;
        }
        if(kind != 7)
        {
          break;
        }
        // Kind 7 rebuilds the name as owner.target plus the unresolved tail. Example: "S.PROC"
        // where S describes with TableName SCOTT and ColumnName PKG becomes "SCOTT.PKG.PROC",
        // which the next pass resolves.
        if(secondDot > 0)
        {
          objectName = objectName.Substring(secondDot, objectName.Length - secondDot);
        }
        else
        {
          objectName = string.Empty;
        }
        objectName = OracleUtils.QuoteIfNeed(described.ColumnName) + objectName;
        if(described.TableName != null && described.TableName != "")
        {
          objectName = OracleUtils.QuoteIfNeed(described.TableName) + "." + objectName;
        }
        else if(described.Name != null && described.Name != "")
        {
          objectName = OracleUtils.QuoteIfNeed(described.Name) + "." + objectName;
        }
      }
      if(procedure == null)
      {
        throw new OracleException(4043, string.Format(ErrorMessages.GetString("ObjectDoesNotExist"), objectName));
      }
      var result = new ArrayList();
      BindParameterInfo parameter = default(BindParameterInfo);
      if(procedure.Group != null)
      {
        List<ColumnInfo2> arguments = procedure.Group.Columns;
        List<ColumnInfo2> elements = null;
        int argumentCount = 0;
        int index = 0;
        // Each argument adds one parameter; entries with DataType 0 are skipped. Entry 0 is the
        // return value, named RETURN_VALUE or RESULT with Direction 3; later entries take their
        // name from SchemaName, direction from IsNullable and HasDefault from Flags.
        while(index < arguments.Count)
        {
          ColumnInfo2 argument;
          if(elements == null)
          {
            argument = arguments[index];
            if(argument.DataType == 0)
            {
              index++;
              continue;
            }
          }
          else
          {
            // Second pass for a collection argument: elements[1] describes the element type and
            // fills type details into the same parameter, keeping the name and count from the
            // first pass.
            argument = elements[1];
          }
          if(index > 0)
          {
            parameter.HasDefault = argument.Flags != 0;
          }
          // The type code comes from the argument's Precision field; CharLength starts from
          // MaxSize and some types override it below.
          if(argument.Precision != 0 && overload == overloadIndex)
          {
            if(elements == null)
            {
              argumentCount++;
              if(index > 0)
              {
                parameter.Name = argument.SchemaName;
                parameter.Direction = argument.IsNullable;
              }
              else
              {
                if(NameUtil.UseReturnValueName)
                  parameter.Name = "RETURN_VALUE";
                else
                  parameter.Name = "RESULT";
                parameter.Direction = 3;
              }
            }
            parameter.TypeCode = argument.Precision;
            if(argument.MaxSize > 0)
            {
              parameter.CharLength = argument.MaxSize;
            }
            switch(argument.Precision)
            {
              case 2:
                // A numeric argument with Length 0 gets precision 38.
                if(argument.Length == 0)
                {
                  parameter.Precision = 38;
                }
                else
                {
                  parameter.Precision = argument.Length;
                }
                parameter.Scale = argument.Scale;
                break;
              case 1:
              case 5:
              case 11:
              case 96:
              case 97:
              case 104:
              case 112:
                if(argument.Scale > 0)
                {
                  parameter.CharLength = argument.Scale;
                }
                else
                {
                  parameter.CharLength = 0;
                }
                // Charset form 2 is kept; any other form is stored as 0.
                parameter.CharsetForm = argument.CharsetForm == 2 ? 2 : 0;
                break;
              case 108:
                {
                  string schemaName = argument.TableName;
                  string typeName = argument.ColumnName;
                  string subTypeName = argument.TypeOwner;
                  if(subTypeName != null && subTypeName.Length > 0)
                  {
                    parameter.ObjectTypeName = OracleUtils.QuoteIfNeed(schemaName) + "." + OracleUtils.QuoteIfNeed(typeName) + "." + OracleUtils.QuoteIfNeed(subTypeName);
                  }
                  else
                  {
                    parameter.ObjectTypeName = OracleUtils.QuoteIfNeed(schemaName) + "." + OracleUtils.QuoteIfNeed(typeName);
                  }
                }
                break;
              // A record argument becomes one parameter per field named "<param>$<field>", e.g.
              // "P_EMP$SALARY"; names over 30 characters become "p<argument number>$<field>".
              // Every field but the last is added here, and the last replaces parameter so the
              // common Add after the switch stores it. Records inside collections and records
              // without type names throw.
              case 250:
                if(elements != null)
                {
                  throw new InvalidOperationException(ErrorMessages.GetString("TableOfRecordIsNotSupported"));
                }
                if(argument.ColumnName == null || argument.ColumnName.Length == 0)
                {
                  throw new DescribeException(ErrorMessages.GetString("CannotReceiveRecordType"));
                }
                if(argument.TypeOwner == null || argument.TypeOwner.Length == 0)
                {
                  throw new DescribeException(ErrorMessages.GetString("CannotReceiveRecordType"));
                }
                if(argument.Group != null)
                {
                  List<ColumnInfo2> fields = argument.Group.Columns;
                  for(int i = 0; i < fields.Count; i++)
                  {
                    ColumnInfo2 field = fields[i];
                    var fieldParameter = new BindParameterInfo(parameter.Name);
                    if(field.Precision == 108)
                    {
                      string schemaName = field.TableName;
                      string typeName = field.ColumnName;
                      string subTypeName = field.TypeOwner;
                      if(subTypeName != null && subTypeName.Length > 0)
                      {
                        fieldParameter.ObjectTypeName = OracleUtils.QuoteIfNeed(schemaName) + "." + OracleUtils.QuoteIfNeed(typeName) + "." + OracleUtils.QuoteIfNeed(subTypeName);
                      }
                      else
                      {
                        fieldParameter.ObjectTypeName = OracleUtils.QuoteIfNeed(schemaName) + "." + OracleUtils.QuoteIfNeed(typeName);
                      }
                    }
                    string fieldName = fieldParameter.Name + "$" + field.SchemaName;
                    if(fieldName.Length > 30)
                    {
                      fieldName = "p" + argumentCount.ToString() + "$" + field.SchemaName;
                    }
                    fieldParameter.Name = fieldName;
                    fieldParameter.RecordTypeName = argument.ColumnName + "." + argument.TypeOwner;
                    fieldParameter.TypeCode = field.Precision;
                    fieldParameter.CharLength = field.MaxSize;
                    fieldParameter.Scale = field.Scale;
                    fieldParameter.Precision = field.Length;
                    fieldParameter.Direction = parameter.Direction;

                    if(i < fields.Count - 1)
                    {
                      result.Add(fieldParameter);
                    }
                    else
                    {
                      parameter = fieldParameter;
                    }
                  }
                }
                break;
              // A collection sets CollectionKind 1 and loops again without advancing index so its
              // element type is read; without element info it throws.
              case 251:
                parameter.CollectionKind = 1;
                if(argument.Group != null)
                {
                  elements = argument.Group.Columns;
                  continue;
                }
                throw new DescribeException("Cannot describe stored procedure arguments.");
            }
          }
          result.Add(parameter);
          parameter = default(BindParameterInfo);
          elements = null;
          index++;
        }
      }
      return (BindParameterInfo[])result.ToArray(typeof(BindParameterInfo));
    }

    public override OracleValueConverter CreateCursor(int position, int length, Type type, ObjectTypeInfo typeInfo)
    {
      return new OracleObjectValueConverter(this, position, length, type, typeInfo);
    }

    /// <summary>
    /// Builds the object type info and also files it under its shape bytes, so GetCachedObject
    /// finds it by shape.
    /// </summary>
    protected override object CreateCachedObject(ObjectTypeInfo typeInfo)
    {
      ObjectTypeInfo2 objectType;
      objectType = new ObjectTypeInfo2(typeInfo, this);
      ByteArrayKey key;
      key = new ByteArrayKey(objectType.ShapeBytes());
      this.objectCache[key] = objectType;
      return objectType;
    }

    /// <summary>
    /// Returns the type registered under these shape bytes; a miss resolves schema and type name
    /// from the shape, gets the type through GetOrCreateObject and stores it under the same shape
    /// key. Hashtable yields null for a missing key, which marks the miss.
    /// </summary>
    public ObjectTypeInfo2 GetCachedObject(byte[] shape)
    {
      var key = new ByteArrayKey(shape);
      ObjectTypeInfo2 objectType = (ObjectTypeInfo2)this.objectCache[key];
      if(objectType == null)
      {
        string schemaName;
        string typeName;
        ObjectTypeInfo2.ResolveTypeName(shape, this, out schemaName, out typeName);
        var typeInfo = ObjectTypeInfo.Create(schemaName, typeName, this);
        objectType = (ObjectTypeInfo2)this.GetOrCreateObject(typeInfo);
        this.objectCache[key] = objectType;
      }
      return objectType;
    }

    internal override void ReleaseObject(object value)
    {
    }

    /// <summary>After logon: no types described and no cursors queued to close yet on the new session.</summary>
    private void InitializeState()
    {
      objectCache.Clear();
      cursorsToClose.Clear();
    }

    /// <summary>After logoff: the session's cursors and described types are gone with it.</summary>
    private void ResetState()
    {
      pendingCursor = null;
      objectCache.Clear();
    }

    public override IResultSource Execute(OracleCommand command, System.Data.CommandBehavior behavior)
    {
      return new OracleStatementResult(this, command, behavior);
    }

    /// <summary>The direct client talks to Oracle servers only.</summary>
    public override OracleServerType ServerType()
    {
      return OracleServerType.Oracle;
    }

    public override bool IsClosed()
    {
      return !netSession.IsOpen;
    }
    /// <summary>
    /// Returns connectionTimeout, the same value Close uses as its timeout.
    /// </summary>
    public override int PacketSize()
    {
      return connectionTimeout;
    }
    /// <summary>
    /// Stores the value and passes it to the session as ConnectTimeoutSeconds.
    /// </summary>
    public override void SetPacketSize(int value)
    {
      connectionTimeout = value;
      netSession.ConnectTimeoutSeconds = connectionTimeout;
    }
    public override int CallTimeoutValue()
    {
      return callTimeout;
    }
    public override void SetCallTimeout(int value)
    {
      callTimeout = value;
    }
    /// <summary>
    /// Returns the client national charset id; raises ORA-03114 when the session is not open.
    /// </summary>
    public override int StatusCode()
    {
      this.CheckConnected();
      return netSession.ClientNCharsetId;
    }
    public override void ConnectionTag(int value)
    {
    }
    /// <summary>
    /// Asks the server for its version string in one request/reply exchange; needs an open session.
    /// </summary>
    protected override string GetServerVersion()
    {
      this.CheckConnected();
      VersionRequest request = new VersionRequest(netSession);
      request.Write();
      request.Read();
      return request.GetServerVersion();
    }
    /// <summary>
    /// Returns the server charset id negotiated in Connect.
    /// </summary>
    internal ushort ServerPort()
    {
      return netSession.ServerCharsetId;
    }
    /// <summary>The session's TNS/TTC connection.</summary>
    internal OracleNetSession NetSession
    {
      get { return netSession; }
    }
    public int LobChunkSize()
    {
      return lobChunkSize;
    }
    /// <summary>
    /// Returns the server national charset id chosen in Connect from the version.
    /// </summary>
    public ushort ServerMode()
    {
      return netSession.ServerNCharsetId;
    }
    public override bool SupportsBatching()
    {
      return true;
    }
    /// <summary>
    /// Hands out the kept cursor once and clears the field so two statements never share it; with
    /// none kept, a new handle with id 0 is returned.
    /// </summary>
    public CursorHandle TakePendingCursor()
    {
      if(pendingCursor != null)
      {
        CursorHandle cursor = pendingCursor;
        pendingCursor = null;
        return cursor;
      }
      return new CursorHandle(0);
    }
    /// <summary>
    /// Drops only the remembered SQL text; the cursor stays kept for reuse.
    /// </summary>
    public void ClearPendingCursor()
    {
      if(pendingCursor != null)
        pendingCursor.SqlText = null;
    }
    /// <summary>
    /// Returns a cursor after use. A valid reusable cursor becomes the pending cursor for the next
    /// statement. An invalid reusable one, or any non-reusable one, is closed now or queued when
    /// deferClose is set; a reusable one is then replaced by a fresh reusable handle. Cursors with
    /// id 0 or on a closed session are not sent to the server.
    /// </summary>
    public void ReleaseCursor(CursorHandle cursor, bool deferClose, int timeout)
    {
      if(cursor.IsReusable)
      {
        if(cursor.IsInvalid)
        {
          var session = netSession;
          lock(session)
          {
            if(netSession.IsOpen && cursor.Id != 0)
            {
              if(deferClose)
              {
                this.QueueCursorClose(cursor);
              }
              else
              {
                this.CloseCursor(cursor, timeout);
              }
            }
          }
          pendingCursor = new CursorHandle(0);
          pendingCursor.IsReusable = true;
          return;
        }
        pendingCursor = cursor;
        return;
      }
      var otherSession = netSession;
      lock(otherSession)
      {
        if(netSession.IsOpen && cursor.Id != 0)
        {
          if(deferClose)
          {
            this.QueueCursorClose(cursor);
            return;
          }
          this.CloseCursor(cursor, timeout);
        }
      }
    }
    /// <summary>
    /// Closes one cursor on the server under the given timeout; does nothing when the session is
    /// closed.
    /// </summary>
    private void CloseCursor(CursorHandle cursor, int timeout)
    {
      var session = netSession;
      lock(session)
      {
        if(netSession.IsOpen)
        {
          int previousTimeout = netSession.CurrentTimeout;
          try
          {
            netSession.CommandTimeout = timeout;
            CursorRequest request = new CursorRequest(cursor.Id, netSession);
            request.Write();
            request.Read();
          }
          finally
          {
            netSession.CommandTimeout = previousTimeout;
          }
        }
      }
    }
    /// <summary>
    /// Same exchange as CloseCursor with function code 20 set on the request.
    /// </summary>
    private void CancelCursor(CursorHandle cursor, int timeout)
    {
      var session = netSession;
      lock(session)
      {
        if(netSession.IsOpen)
        {
          int previousTimeout = netSession.CurrentTimeout;
          try
          {
            netSession.CommandTimeout = timeout;
            var request = new CursorRequest(cursor.Id, netSession);
            request.SetFunctionCode(20);
            request.Write();
            request.Read();
          }
          finally
          {
            netSession.CommandTimeout = previousTimeout;
          }
        }
      }
    }
    /// <summary>
    /// Id 0 means the cursor never opened on the server, so there is nothing to close.
    /// </summary>
    private void QueueCursorClose(CursorHandle cursor)
    {
      if(cursor.Id != 0)
      {
        cursorsToClose.Add(cursor);
      }
    }
    /// <summary>
    /// Sends all queued closes in one request and empties the queue; with an empty queue nothing is
    /// sent.
    /// </summary>
    public void FlushCursorCloses()
    {
      if(cursorsToClose.Count > 0)
      {
        new ColumnIndexRequest(cursorsToClose, netSession).Write();
        cursorsToClose.Clear();
      }
    }
    public override bool IsReadOnly()
    {
      return false;
    }

    private partial class ByteArrayKey
    {
      /// <summary>
      /// Holds the caller's array by reference, so the bytes must not change while the key is in
      /// the Hashtable.
      /// </summary>
      private readonly byte[] keyBytes;

      public ByteArrayKey(byte[] bytes)
      {
        keyBytes = bytes;
      }
      /// <summary>
      /// Equal when the other is a ByteArrayKey with the same length and the same bytes in order;
      /// null or other types are unequal.
      /// </summary>
      public override bool Equals(object obj)
      {
        var other = obj as ByteArrayKey;
        if(other == null || other.keyBytes.Length != keyBytes.Length)
          return false;
        for(var i = 0; i < keyBytes.Length; i++)
        {
          if(keyBytes[i] != other.keyBytes[i])
            return false;
        }
        return true;
      }
      /// <summary>
      /// XOR of all bytes, so equal contents give equal hashes as Hashtable requires; values stay
      /// in 0..255, and {1,2,3} hashes to 0.
      /// </summary>
      public override int GetHashCode()
      {
        int hash = 0;
        for(var i = 0; i < keyBytes.Length; i++)
        {
          hash ^= keyBytes[i];
        }
        return hash;
      }
    }
  }
}
