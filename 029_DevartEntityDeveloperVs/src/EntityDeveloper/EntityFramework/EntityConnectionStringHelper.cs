/*
 * Builds an Entity Framework connection string from a model. The string points at the model's
 * .csdl, .ssdl and .msl metadata under one path prefix, names the provider and embeds the saved
 * users' connection string.
 */
namespace EntityDeveloper.EntityFramework
{
	internal static class EntityConnectionStringHelper
	{
		internal static string GetEntityConnectionString(ContextModel model, string metadataPath)
		{
			return GetEntityConnectionString(model, metadataPath, false);
		}

		internal static string GetEntityConnectionString(ContextModel model, string metadataPath, bool quoteConnectionString)
		{
			string providerConnectionString = ModelUtils.GetQuotedString(model.Connection.GetSavedUsersConnectionString());

			if (quoteConnectionString)
			{
				// With quoting on, the processed string is wrapped in literal double quotes and
				// passed through GetQuotedString a second time, so the format below adds no quotes
				// of its own.
				providerConnectionString = "\"" + providerConnectionString + "\"";
				providerConnectionString = ModelUtils.GetQuotedString(providerConnectionString);
				return string.Format("metadata={0}{1}.csdl|{0}{1}.ssdl|{0}{1}.msl;provider={2};provider connection string={3}",
					metadataPath, model.FileName, model.Connection.ProviderName, providerConnectionString);
			}

			return string.Format("metadata={0}{1}.csdl|{0}{1}.ssdl|{0}{1}.msl;provider={2};provider connection string=\"{3}\"",
				metadataPath, model.FileName, model.Connection.ProviderName, providerConnectionString);
		}
	}
}
