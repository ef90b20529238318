// Stand-in for WPF's Application (PresentationFramework), which Mono does not have. The Visual Studio
// SDK's ThreadHelper falls back to the application's dispatcher when no UI thread was set; Visual Studio
// sets its UI thread at start (ThreadHelper.SetUIThread), and so do the tests that play its part. Outside
// WPF there is no application object.
using System.Windows.Threading;

namespace System.Windows
{
  public class Application : DispatcherObject
  {
    public static Application Current
    {
      get { return null; }
    }
  }
}
