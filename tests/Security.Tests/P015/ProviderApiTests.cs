using System.ComponentModel;
using System.Data;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The members other parts call on the provider's public classes.</summary>
  public class ProviderApiTests
  {
    [Fact]
    public void DeriveParametersTakesTextPlaceholdersOnceInOrderOutsideLiteralsAndComments()
    {
      OracleCommand command = new OracleCommand("begin :value := f(:TYPE_name, ':quoted', \"A:B\", :OWNER); -- :gone\n /* :none */ g(:value); end;");
      command.Parameters.Add("stale", OracleDbType.Number);
      OracleCommandBuilder.DeriveParameters(command);
      Assert.Equal(new[] { "value", "TYPE_name", "OWNER" }, new[] { command.Parameters[0].ParameterName, command.Parameters[1].ParameterName, command.Parameters[2].ParameterName });
      Assert.Equal(3, command.Parameters.Count);
    }

    [Fact]
    public void FactoryRefusesConnectionsWithoutALicence()
    {
      Assert.Throws<LicenseException>(() => OracleProviderFactory.Instance.CreateConnection());
    }
  }
}
