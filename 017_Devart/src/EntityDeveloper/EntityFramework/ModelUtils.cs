/*
 * Builds an Entity Framework connection string from a model: three metadata paths that share one
 * prefix, the provider name, and the saved user connection string after it has been run through
 * GetQuotedString. The two-argument overload always puts the inner string inside literal double
 * quotes.
 */
namespace EntityDeveloper.EntityFramework
{
  internal static class ModelUtils
  {
    internal static string GetMetadata(ContextModel model, string fileName)
    {
      return GetMetadata(model, fileName, false);
    }

    internal static string GetMetadata(ContextModel model, string fileName, bool wrapConnectionStringToQuotes)
    {
      string providerString = model.Connection.GetSavedUsersConnectionString();
      providerString = EntityDeveloper.ModelUtils.GetQuotedString(providerString);
      if (wrapConnectionStringToQuotes)
      {
        // Here the quotes become part of the value and go through GetQuotedString a second time,
        // so the format string below adds none.
        providerString = '"' + providerString + '"';
        providerString = EntityDeveloper.ModelUtils.GetQuotedString(providerString);
        return string.Format("metadata={0}{1}.csdl|{0}{1}.ssdl|{0}{1}.msl;provider={2};provider connection string={3}",
          fileName, model.FileName, model.Connection.ProviderName, providerString);
      }
      else
        return string.Format("metadata={0}{1}.csdl|{0}{1}.ssdl|{0}{1}.msl;provider={2};provider connection string=\"{3}\"",
          fileName, model.FileName, model.Connection.ProviderName, providerString);
    }
  }
}
