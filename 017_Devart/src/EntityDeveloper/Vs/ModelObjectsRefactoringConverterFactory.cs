/*
 * Hands out the refactoring converter that matches a model's ORM. Callers reach it through the
 * single Instance, which is created the first time it is read. Each request returns a new
 * converter chosen by the model descriptor's OrmDescription.
 */
using System;

using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
	internal sealed class ModelObjectsRefactoringConverterFactory
	{
		static ModelObjectsRefactoringConverterFactory instance;

		internal static ModelObjectsRefactoringConverterFactory Instance
		{
			get
			{
				// The factory is created on first access and reused afterwards.
				if (instance == null)
					instance = new ModelObjectsRefactoringConverterFactory();
				return instance;
			}
		}

		private ModelObjectsRefactoringConverterFactory()
		{
		}

		public ModelObjectsRefactoringConverter GetConverter(ContextModel model)
		{
			// The OrmDescription is compared with fixed strings. The first two descriptions share
			// the LINQ converter. Each call creates a new converter. A description that matches
			// none of the strings throws NotSupportedException.
			if (Services.GetModelDescriptor(model).OrmDescription == "LINQ to SQL" ||
				Services.GetModelDescriptor(model).OrmDescription == "Devart LinqConnect")
				return new LinqModelObjectsRefactoringConverter();
			else if (Services.GetModelDescriptor(model).OrmDescription == "Entity Framework")
				return new EFModelObjectsRefactoringConverter();
			else if (Services.GetModelDescriptor(model).OrmDescription == "EF Core")
				return new EFCoreModelObjectsRefactoringConverter();
			else if (Services.GetModelDescriptor(model).OrmDescription == "NHibernate")
				return new HibernateModelObjectsRefactoringConverter();
			else if (Services.GetModelDescriptor(model).OrmDescription == "Data Access")
				return new DataAccessModelObjectsRefactoringConverter();
			else
				throw new NotSupportedException("ModelObjectsRefactoringConverter");
		}
	}
}
