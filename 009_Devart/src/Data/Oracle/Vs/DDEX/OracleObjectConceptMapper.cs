#if !NET_4_0 && !NET_3_5 && !NET_2_0
#undef CODE_CONTRACTS
#endif

using System;
using System.Data;
using System.Diagnostics.Contracts;

using Devart.Common.Vs.DDEX;

namespace Devart.Data.Oracle.Vs.DDEX
{
	/// <summary>
	/// Maps Oracle native type names to provider types, DbType values and framework types.
	/// </summary>
	public class OracleObjectConceptMapper : DbObjectConceptMapper
	{
		internal override int GetProviderTypeFromNativeType(string nativeType)
		{
			string t = nativeType.ToUpper();
			object objectdbType = OracleTypeMap.FromNativeType[t];
			if (objectdbType == null)
			{
				if (t.StartsWith(@"VARRAY"))
                    return (int)OracleDbType.Array;
				if (t.StartsWith(@"INTERVAL"))
					if (t.Contains(@"DAY"))
                        return (int)OracleDbType.IntervalDS;
					else
                        return (int)OracleDbType.IntervalYM;
				if (t.StartsWith(@"OBJECT"))
					return (int)OracleDbType.Object;
				if (t.StartsWith(@"REF CURSOR"))
					return (int)OracleDbType.Cursor;
				if (t.StartsWith(@"REF"))
                    return (int)OracleDbType.Ref;
				if (t.StartsWith(@"TABLE"))
                    return (int)OracleDbType.Table;
				if (t.StartsWith(@"TIMESTAMP"))
					if (t.Contains(@"ZONE"))
						if (t.Contains(@"LOCAL"))
                            return (int)OracleDbType.TimeStampLTZ;
						else
                            return (int)OracleDbType.TimeStampTZ;
					else
                        return (int)OracleDbType.TimeStamp;

				// object
				return (int)OracleDbType.Object;
			}
			Contract.Assume(objectdbType != null);
			return (int)objectdbType;
		}

		internal override DbType GetDbTypeFromNativeType(string nativeType)
		{
			return OracleUtils.OracleDbTypeToDbType((OracleDbType)GetProviderTypeFromNativeType(nativeType));
		}

		internal override Type GetFrameworkTypeFromNativeType(string nativeType)
		{
			return OracleUtils.OracleDbTypeToType((OracleDbType)GetProviderTypeFromNativeType(nativeType));
		}
	}
}
