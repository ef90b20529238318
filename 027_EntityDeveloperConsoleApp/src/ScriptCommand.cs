/*
 * Turns a loaded model into a DDL script file. The model is converted into database objects,
 * compared with a second data source (a fresh empty one for create, a vendor-backed lazy one for
 * update), and the filtered difference becomes a list of script actions. Those actions are
 * rendered as text with a header, written to the chosen file after an overwrite check, and
 * optionally opened. Server info and target version come from the model's model-first settings
 * when a target server is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Shell;
using EntityDeveloper.Common;
using EntityDeveloper.UpdatingServices;
using EntityDeveloper.UpdatingServices.Database;
using EntityDeveloper.UpdatingServices.Database.TextProvider;

namespace EntityDeveloper.ConsoleApp
{
	class ScriptCommand : CommandBase
	{
		private GetScriptOptions _options;
		/// <summary>
		/// True when the options are GetUpdateScriptOptions; it decides which data source the model
		/// is compared against.
		/// </summary>
		private bool getUpdateScript;
		private bool useScratchModel = true;

		public ScriptCommand(GetScriptOptions options)
		{
			this._options = options;
			this.getUpdateScript = options is GetUpdateScriptOptions;
		}

		protected override void Execute()
		{
			// An empty path ends the command quietly; a null model also means nothing is
			// generated.
			var filePath = ResolveModelFile(this._options.ModelFile, true);

			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			var model = LoadModel(filePath);
			if (model != null)
			{
				CreateAction(model, filePath);
			}
		}

		private void CreateAction(ContextModel model, string modelFilePath)
		{
			var vendor = GetVendor(model);

			var modelDescriptor = Services.GetModelDescriptor(model);
			var converter = modelDescriptor.CreateModelToDbObjectConverter(model);

			ServerInfoBase serverInfo;
			// A target server configured in the model settings wins over the server info of the
			// connected vendor.
			if (useScratchModel && model.Settings.ModelFirstSettings.TargetServerInfo.TargetServer != null)
			{
				serverInfo = model.Settings.ModelFirstSettings.TargetServerInfo.TargetServer;
			}
			else
			{
				serverInfo = vendor != null ? vendor.ServerInfo : null;
			}

			var modelDataSource = GetDbDataSource(model, vendor, modelDescriptor, serverInfo, converter);
			// For a create script the database side is a newly constructed DbDataSource, so the
			// difference describes the whole model as new objects.
			DbDataSource dbDataSource = getUpdateScript ? new LazyDbDataSource(vendor, modelDescriptor.IsMethodSupported) : new DbDataSource();
			var databaseDifference = GetDatabaseDifference(model, modelDescriptor, converter, serverInfo, modelDataSource, dbDataSource);

			Version targetServerVersion;
			if (useScratchModel)
			{
				// A configured target version is resolved by name; otherwise the first entry of
				// the server's supported versions is used.
				if (!string.IsNullOrEmpty(model.Settings.ModelFirstSettings.TargetServerInfo.TargetVersion))
				{
					targetServerVersion = serverInfo.GetVersion(model.Settings.ModelFirstSettings.TargetServerInfo.TargetVersion);
				}
				else
				{
					targetServerVersion = serverInfo.GetVersion(serverInfo.SupportedVersions.First());
				}
			}
			else
			{
				targetServerVersion = vendor != null ? vendor.ServerVersion : null;
			}

			var actions = new List<ScriptAction>();
			// The difference is translated into ordered script actions for the chosen server and
			// version.
			actions.AddRange(DifferenceConverter.Convert(
				serverInfo, targetServerVersion, databaseDifference, null));

			var updateService = new DatabaseUpdateService(vendor, serverInfo, targetServerVersion, actions);
			if (useScratchModel)
			{
				var text = GetText(updateService, serverInfo, targetServerVersion);

				// Check UsageStatistics settings.
				if ((bool)ServiceManager.Options.GetValue("GeneralOptions", "AutomaticallySendUsageStatistics"))
				{
					// Each NewObject action is counted as an added table for the usage event.
					var addedTablesCount = updateService.Actions.Count(a => a.Type == ScriptActionType.NewObject);
					UsageStatisticsHelper.SendGenerateScriptEvent(model, addedTablesCount);
				}

				string outputFile;
				// Default output swaps the model file's extension, so Shop.model becomes Shop.sql
				// in the same folder.
				if (!string.IsNullOrEmpty(_options.ScriptFile))
				{
					outputFile = _options.ScriptFile;
				}
				else
				{
					outputFile = System.IO.Path.ChangeExtension(modelFilePath, "sql");
				}

				// With Force set the existing file is overwritten after a notice; otherwise the
				// user is asked until they answer Y, YES, N or NO in any case, and a no leaves the
				// file untouched and writes nothing.
				if (System.IO.File.Exists(outputFile) && !string.IsNullOrEmpty(outputFile))
				{
					if (_options.Force)
					{
						ConsoleOutput.Write($"The file '{outputFile}' already exists. The file will be overwritten.");
					}
					else
					{
						string answer;
						do
						{
							ConsoleOutput.Write($"The file '{outputFile}' already exists. Overwrite file? (Yes/No):");
							answer = Console.ReadLine();
							answer = answer.Trim().ToUpperInvariant();
							if (answer == "N" || answer == "NO")
							{
								return;
							}
						}
						while (!(answer == "Y" || answer == "YES"));
					}
				}

				// Overwrites any existing file with the full script text.
				System.IO.File.WriteAllText(outputFile, text);

				ConsoleOutput.WriteLine($"  The script file '{outputFile}' successfully created.");

				if (_options.Open)
				{
					OpenFile(outputFile);
				}
			}
		}

		/// <summary>
		/// Returns the vendor already attached to the model, or builds one from the model's
		/// provider name and connection string and attaches it via Services.InitVendor; throws if
		/// either value is empty.
		/// </summary>
		private Vendor GetVendor(ContextModel model)
		{
			var vendor = Services.GetVendor(model);

			if (vendor == null)
			{
				if (model.Connection == null || string.IsNullOrEmpty(model.Connection.ConnectionString) || string.IsNullOrEmpty(model.Connection.ProviderName))
				{
					throw new EDApplicationException("Connection String and Provider Name is empty in model settings file (.edps).");
				}

				vendor = ProvidersManager.GetVendor(model.Connection.ProviderName, model.Connection.ConnectionString);
				Services.InitVendor(model, vendor);
			}

			return vendor;
		}

		private DbDataSource GetDbDataSource(ContextModel model, Vendor vendor, ModelDescriptor modelDescriptor, ServerInfoBase serverInfo, ModelToDbObjectConverterBase converter)
		{
			// Schema and type generator come from the model-first settings first; a failure
			// reading the generator is ignored so a fallback can supply one.
			string targetSchema = null;
			IBaseDataTypeGenerator dataTypeGenerator = null;
			if (useScratchModel)
			{
				targetSchema = model.Settings.ModelFirstSettings.TargetSchema;
				try
				{
					dataTypeGenerator = model.Settings.ModelFirstSettings.TargetServerInfo.DataTypeGenerator;
				}
				catch { /* ignore */ }
			}

			// Falls back to the vendor's current schema, or an empty schema with no vendor; errors
			// are rethrown as EDApplicationException carrying the inner message when present.
			if (string.IsNullOrEmpty(targetSchema))
			{
				try
				{
					targetSchema = vendor != null ? vendor.CurrentSchema : string.Empty;
				}
				catch (Exception ex)
				{
					throw new EDApplicationException(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
				}
			}

			// Without a configured generator, the vendor connection is opened just long enough to
			// create one for its server version.
			if (dataTypeGenerator == null)
			{
				vendor.Open();
				dataTypeGenerator = vendor.ServerInfo.CreateDataTypeGenerator(vendor.ServerVersion);
				vendor.Close();
			}

			// Converting fills the converter's DataSource, which is returned as the model side of
			// the comparison.
			converter.Convert(serverInfo, targetSchema, dataTypeGenerator, true);
			var dataSource = converter.DataSource;
			return dataSource;
		}

		private static DbDatabaseDifference GetDatabaseDifference(ContextModel model, ModelDescriptor modelDescriptor, ModelToDbObjectConverterBase converter, ServerInfoBase serverInfo, DbDataSource modelDataSource, DbDataSource dbDataSource)
		{
			// Functions, procedures and packages are left out, and column nullability differences
			// are ignored.
			var comparisonOptions = new ComparisonOptions(serverInfo.CaseSensitive)
			{
				CompareFunctions = false,
				CompareProcedures = false,
				ComparePackages = false,
				IgnoreColumnDifferenceElements = DbColumnDifferenceElements.IsNullable
			};

			// Comment differences are also ignored when the model does not use database comments
			// or the server cannot store them.
			if (!model.Settings.UseDatabaseComments || !serverInfo.IsCommentSupported)
			{
				comparisonOptions.IgnoreColumnDifferenceElements |= DbColumnDifferenceElements.Comments;
				comparisonOptions.IgnoreTableDifferenceElements |= DbTableDifferenceElements.Comments;
			}

			var databaseDifference = DbDatabaseDifference.GetDifference(modelDataSource, dbDataSource, comparisonOptions);

			// A general rejector runs first, then the model descriptor's own rejector, which also
			// receives the model and converter.
			if (databaseDifference != null)
			{
				new DatabaseUpdateDiffereciesRejector().Visit(databaseDifference);
			}

			if (databaseDifference != null)
			{
				modelDescriptor.CreateDifferenciesRejector().Visit(databaseDifference, model, converter);
			}

			return databaseDifference;
		}

		private string GetText(DatabaseUpdateService updateService, ServerInfoBase serverInfo, Version targetServerVersion)
		{
			// Builds a header with generation time, target server name and version name, then each
			// action as its comment line followed by its text.
			var text = new StringBuilder();

			text.AppendLine("-- Script was generated by Devart Entity Developer, Version 7.0.0.0");
			text.AppendLine($"-- Script date {System.DateTime.Now.ToString()}");
			text.AppendLine($"-- Target Server: {serverInfo.Name}");
			text.AppendLine($"-- Server Version: {serverInfo.GetSupportedVersionName(targetServerVersion)}");
			text.AppendLine();

			foreach (ScriptAction action in updateService.Actions)
			{
				text.AppendLine(updateService.TextProvider.GetActionComment(action));

				text.Append(updateService.TextProvider.GetActionText(action));

				// When an action's text already ends with a slash and CRLF, no separator is
				// appended after it.
				if (text.Length > 3 && text[text.Length - 3] == '/' && text[text.Length - 2] == '\r' && text[text.Length - 1] == '\n')
					continue;

				text.AppendLine(updateService.TextProvider.StatementsSeparator);
			}
			return text.ToString();
		}
	}
}
