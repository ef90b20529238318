/*
 * Validates a loaded model and prints the outcome. Execute resolves and loads the model file,
 * stopping quietly on an empty path or a null model. ValidateModel runs the validator, prints OK
 * or failure status, lists every error through the error writer, and lists warnings whether or not
 * errors were found. Any exception is reported as a failure using the message of its innermost
 * exception.
 */
using System;

namespace EntityDeveloper.ConsoleApp
{
	class ValidateModelCommand : CommandBase
	{
		private ValidateModelOptions _options;

		public ValidateModelCommand(ValidateModelOptions options)
		{
			_options = options;
		}

		protected override void Execute()
		{
			var filePath = ResolveModelFile(_options.ModelFile, true);

			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			var model = LoadModel(filePath);
			if (model != null)
			{
				ValidateModel(model);
			}
		}

		private static void ValidateModel(ContextModel model)
		{
			ConsoleOutput.Write("Validation is running... ");

			try
			{
				((Validator)model.Validator).Validate();
				// Result is read after Validate, so it reflects this run.
				var validationResult = ((Validator)model.Validator).Result;

				if (!validationResult.HasErrors)
				{
					ConsoleOutput.ConsoleStatus.WriteOk();
					ConsoleOutput.WriteLine("Model validation finished successfully.");
				}
				else
				{
					ConsoleOutput.ConsoleStatus.WriteFailed();
					ConsoleOutput.WriteLine("Model validation failed.");
					ConsoleOutput.WriteEmptyLine();
					ConsoleOutput.WriteError("Model errors:");
					foreach (string error in validationResult.ErrorMessages)
					{
						ConsoleOutput.WriteError("* " + error);
					}
				}

				// Warnings are printed in both the success and failure cases.
				if (validationResult.WarningMessages.Count > 0)
				{
					ConsoleOutput.WriteEmptyLine();
					ConsoleOutput.WriteLine("Model warnings:");
					foreach (string warning in validationResult.WarningMessages)
					{
						ConsoleOutput.WriteLine("* " + warning);
					}
				}
			}
			catch (Exception ex)
			{
				ConsoleOutput.ConsoleStatus.WriteFailed();
				ConsoleOutput.WriteLine("Model validation failed.");
				// Walks down to the innermost exception so the printed message is the root cause,
				// not a wrapper.
				while (ex.InnerException != null)
				{
					ex = ex.InnerException;
				}
				ConsoleOutput.WriteError(ex.Message);
			}
		}
	}
}
