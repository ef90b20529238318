/*
 * Picks how the query designer starts up from the command's type: text commands go through
 * InitQueryDesigner, while stored procedures and table-direct commands share the base
 * stored-procedure setup.
 */
using Devart.Data.Oracle;
using Microsoft.ReportingServices.QueryDesigners;
using Microsoft.ReportingServices.Interfaces;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.QueryDesigners.Extensions;

namespace Devart.Data.Oracle.ReportingServices.Design
{
	public class OracleQueryDesigner: VDTQueryDesigner
	{
		public override bool InitializeQueryDesigner()
		{
			// With no command there is no type to choose by, so setup reports false.
			if (m_command == null)
				return false;
			switch (m_command.CommandType)
			{
				case CommandType.Text:
					{
						return InitQueryDesigner();
					}
				case CommandType.StoredProcedure:
				case CommandType.TableDirect:
					{
						return base.InitializeStoredProcQueryDesigner();
					}
			}
			// Any other command type also reports false.
			return false;
		}            
	}
}
