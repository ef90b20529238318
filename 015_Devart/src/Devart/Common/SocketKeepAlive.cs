/*
 * Turns on TCP keep-alive with an idle time given in seconds. If the control call is not
 * implemented, only the plain keep-alive flag is set and seconds goes unused.
 */
using System;
using System.Net.Sockets;

namespace Devart.Common
{
  internal class SocketKeepAlive
  {
    public static void EnableKeepAlive(Socket socket, int seconds)
    {
      int keepaliveTime = 1;
      int keepaliveInterval = 1000;
      int num;
      // 2147483 s × 1000 = 2,147,483,000 ms still fits in an int, and one second more would
      // overflow, so larger values clamp to int.MaxValue.
      if (seconds > 2147483)
      {
        num = int.MaxValue;
      }
      else
      {
        num = seconds * 1000;
      }
      // Holds three 32-bit values: 1 at offset 0 switches keep-alive on, then the idle time in ms,
      // then a probe interval of 1000 ms.
      byte[] numArray = new byte[12];
      BitConverter.GetBytes(keepaliveTime).CopyTo((Array) numArray, 0);
      BitConverter.GetBytes(num).CopyTo((Array) numArray, 4);
      BitConverter.GetBytes(keepaliveInterval).CopyTo((Array) numArray, 8);
      try
      {
        socket.IOControl(IOControlCode.KeepAliveValues, numArray, (byte[]) null);
      }
      catch (NotImplementedException)
      {
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
      }
    }
  }
}
