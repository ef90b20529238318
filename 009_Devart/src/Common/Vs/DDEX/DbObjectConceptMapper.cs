#if !NET_4_0 && !NET_3_5 && !NET_2_0
#undef CODE_CONTRACTS
#endif

using System;
using System.Diagnostics.Contracts;

using Microsoft.VisualStudio.Data;

namespace Devart.Common.Vs.DDEX
{
	public abstract class DbObjectConceptMapper : DataObjectConceptMapper
	{
		internal abstract int GetProviderTypeFromNativeType(string nativeType);

		internal abstract System.Data.DbType GetDbTypeFromNativeType(string nativeType);

		internal abstract System.Type GetFrameworkTypeFromNativeType(string nativeType);

		public override object MapValuesToConcept(string typeName, string conceptName, object[] values)
		{
			if (typeName == null)
				throw new ArgumentNullException("typeName");

			if (conceptName == null)
				throw new ArgumentNullException("conceptName");

			if (values == null || values.Length != 1 || !(values[0] is string))
				throw new System.ArgumentException("The input values to this concept mapper are incorrect.", "values");

			if (conceptName.Equals("ProviderDataType", StringComparison.OrdinalIgnoreCase))
				return GetProviderTypeFromNativeType(values[0] as string);

			if (conceptName.Equals("ProviderDbType", StringComparison.OrdinalIgnoreCase))
				return GetDbTypeFromNativeType(values[0] as string);

			if (conceptName.Equals("FrameworkDataType", StringComparison.OrdinalIgnoreCase))
				return GetFrameworkTypeFromNativeType(values[0] as string);

			throw new NotImplementedException();
		}
	}
}
