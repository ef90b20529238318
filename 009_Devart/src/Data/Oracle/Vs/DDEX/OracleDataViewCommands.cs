#if !NET_4_0 && !NET_3_5 && !NET_2_0
#undef CODE_CONTRACTS
#endif

using System;
using System.Diagnostics.Contracts;

namespace Devart.Data.Oracle.Vs.DDEX
{
	internal static class OracleDataViewCommands
	{
		public const int cmdidNewQuery = 0x3528;
		public const int cmdidBrowseData = 0x3060;
		public const int cmdidExecute = 0x3062;

		public static readonly Guid guidDataCmdSet = new Guid("{501822E1-B5AF-11d0-B4DC-00A0C91506EF}");
	}
}
