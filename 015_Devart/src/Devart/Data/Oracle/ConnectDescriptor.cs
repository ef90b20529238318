using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  /// <summary>One ADDRESS of a connect descriptor: protocol, host and port as written.</summary>
  internal struct ProtocolAddress
  {
    public string Protocol;
    public string Host;
    public string Port;
  }

  /// <summary>
  /// One DESCRIPTION of a connect descriptor or one easy-connect entry: its addresses and its
  /// CONNECT_DATA (SERVER, SID, SERVICE_NAME) and SSL_SERVER_CERT_DN.
  /// </summary>
  internal class ConnectDescriptor
  {
    public readonly List<ProtocolAddress> Addresses = new List<ProtocolAddress>();
    public string Alias;
    public string Sid;
    public string ServiceName;
    public string InstanceName;
  }

  /// <summary>The descriptors of a Server value, in the order written.</summary>
  internal class ConnectDescriptorList : List<ConnectDescriptor>
  {
    /// <summary>One endpoint for each address of each descriptor, carrying its descriptor's names.</summary>
    public List<ConnectionDetails> ExtractEndpoints()
    {
      List<ConnectionDetails> endpoints = new List<ConnectionDetails>();
      foreach (ConnectDescriptor descriptor in this)
      {
        foreach (ProtocolAddress address in descriptor.Addresses)
        {
          ConnectionDetails details = new ConnectionDetails();
          details.Part1 = address.Protocol;
          details.Part2 = address.Host;
          details.Part3 = address.Port;
          details.Part4 = descriptor.Alias;
          details.Part5 = descriptor.Sid;
          details.Part6 = descriptor.ServiceName;
          details.Part7 = descriptor.InstanceName;
          endpoints.Add(details);
        }
      }
      return endpoints;
    }
  }

  /// <summary>
  /// An endpoint to try: Part1 protocol, Part2 host, Part3 port, Part4 the SERVER value sent in
  /// CONNECT_DATA, Part5 SID, Part6 service name, Part7 the expected server certificate DN.
  /// </summary>
  internal class ConnectionDetails
  {
    public string Part1;
    public string Part2;
    public string Part3;
    public string Part4;
    public string Part5;
    public string Part6;
    public string Part7;
  }
}
