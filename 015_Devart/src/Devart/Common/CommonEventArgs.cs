using System;

namespace Devart.Common
{
  // The arguments of Devart.Common.cs's StartingHandler, FinishedHandler, DbMonitorActionEventHandler and
  // ItemEventHandler. Nothing in the tree raises these events yet, so the arguments carry nothing.

  internal class StartingEventArgs : EventArgs
  {
  }

  internal class FinishedEventArgs : EventArgs
  {
  }

  public class DbMonitorActionEventArgs : EventArgs
  {
  }

  internal class ItemEventArgs : EventArgs
  {
  }
}
