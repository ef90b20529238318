using System.Data;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The command editor's Oracle parameters frame on a command.</summary>
  [Collection("Windows")]
  public class CommandEditorTests
  {
    sealed class Frame : OracleParametersFrame
    {
      public TextBox Value { get { return edValue; } }
      public ComboBox DbType { get { return cbDbType; } }
      public ComboBox Direction { get { return cbDirection; } }
      public Button Add { get { return btAdd; } }
    }

    [Fact]
    public void FrameShowsArrayValuesAndWritesChangesIntoTheParameters()
    {
      OracleCommand command = new OracleCommand("begin :ids := :ids; end;");
      OracleParameter ids = command.Parameters.Add("ids", OracleDbType.Integer);
      ids.ArrayLength = 3;
      ids[0] = 1;
      ids[2] = 3;
      using (Frame frame = new Frame { Command = command })
      {
        Assert.Equal("1; (null); 3; ", frame.Value.Text);
        Assert.False(frame.Value.Enabled);

        frame.Add.PerformClick();
        Assert.Equal("Parameter2", command.Parameters[1].ParameterName);
        Assert.Same(command.Parameters[1], frame.CurrentParameter);
        frame.Value.Text = "7";
        Assert.Equal("7", command.Parameters[1].Value);
        // A cursor is always an output parameter.
        frame.DbType.SelectedItem = OracleDbType.Cursor;
        Assert.Equal(OracleDbType.Cursor, command.Parameters[1].OracleDbType);
        Assert.Equal(ParameterDirection.Output, command.Parameters[1].Direction);
        Assert.False(frame.Direction.Enabled);
        Assert.True(frame.Modified);
      }
    }
  }
}
