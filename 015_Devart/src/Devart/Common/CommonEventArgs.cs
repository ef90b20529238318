using System;

namespace Devart.Common
{
  // The arguments of Devart.Common.cs's StartingHandler, FinishedHandler, MonitorEventHandler and
  // ItemEventHandler. Nothing in the tree raises these events yet, so the arguments carry nothing.

  internal class StartingEventArgs : EventArgs
  {
  }

  internal class FinishedEventArgs : EventArgs
  {
  }

  internal class bf : EventArgs
  {
  }

  internal class p : EventArgs
  {
  }
}
