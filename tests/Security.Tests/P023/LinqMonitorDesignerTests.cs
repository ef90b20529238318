using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Data.Linq.Design;
using Devart.Data.Linq.Monitoring;
using Xunit;

namespace Security.Tests.P023
{
  [Collection("Windows")]
  public class LinqMonitorDesignerTests
  {
    [Fact]
    public void MonitorDesignerAttachesAndItsActionSwitchesMonitoring()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        LinqMonitor monitor = (LinqMonitor)host.CreateComponent(typeof(LinqMonitor), "linqMonitor1");
        LinqMonitorDesigner designer = Assert.IsType<LinqMonitorDesigner>(host.GetDesigner(monitor));

        DesignerActionList actions = Assert.Single(designer.ActionLists.Cast<DesignerActionList>());
        DesignerActionPropertyItem isActive = Assert.IsType<DesignerActionPropertyItem>(actions.GetSortedActionItems()[0]);
        Assert.Equal("IsActive", isActive.MemberName);
        TypeDescriptor.GetProperties(actions)["IsActive"].SetValue(actions, true);
        Assert.True(monitor.IsActive);
      }
    }
  }
}
