/*
 * Holds the integer identifiers of the package's sub menus and commands as compile-time constants,
 * grouped by region into sub menus, tool windows and general commands, model, model item, diagram,
 * query, database explorer, search result and scaffolding commands. Each group has its own
 * hexadecimal block: sub menus lie between 0x05FF and 0x0632, and the command groups begin at
 * 0x2000, 0x2100, 0x2140, 0x2200, 0x2300, 0x2401, 0x2501 and 0x3000. The class has no state and no
 * methods. Because the values are const, they are compiled directly into every place that uses
 * them.
 */
namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// Command identifiers of the package menus and commands.
	/// </summary>
	internal static class PkgCmdIDList
	{
		#region Sub menus

		/// <summary>
		/// Sub menu IDs are not in numeric order here: the lowest is cmdidDbExplorerViewSubMenu at
		/// 0x05FF and the highest is cmdidModelClassScaffoldSubMenu at 0x0632. A new one must avoid
		/// all six values, not just the last one listed.
		/// </summary>
		public const int cmdidDiagramSubMenu = 0x061F;
		public const int cmdidShapeSubMenu = 0x0620;
		public const int cmdidZoomSubMenu = 0x0628;
		public const int cmdidDbExplorerViewSubMenu = 0x05FF;
		public const int cmdidModelAddSubMenu = 0x0601;
		public const int cmdidModelClassScaffoldSubMenu = 0x0632;

		#endregion

		#region Tool windows and general commands

		/// <summary>
		/// This block runs without gaps from 0x2000 to 0x2009. The next free value is 0x200A, and
		/// the block stays well below the model commands that start at 0x2100.
		/// </summary>
		public const int cmdidShowDatabaseExplorer = 0x2000;
		public const int cmdidShowModelExplorer = 0x2001;
		public const int cmdidShowDiagramOverview = 0x2002;
		public const int cmdidFindInModel = 0x2003;
		public const int cmdidShowModelSearchResults = 0x2004;
		public const int cmdidOptions = 0x2005;
		public const int cmdidHelp = 0x2006;
		public const int cmdidAbout = 0x2007;
		public const int cmdidSEContextMigrate = 0x2008;
		public const int cmdidSEContextRegenerateModels = 0x2009;

		#endregion

		#region Model commands

		/// <summary>
		/// Model commands run from 0x2100 to 0x2110, which is 17 values. The model item block
		/// starts at 0x2140, so this block has room to grow up to 0x213F.
		/// </summary>
		public const int cmdidUpdateFromDatabase = 0x2100;
		public const int cmdidUpdateToDatabase = 0x2101;
		public const int cmdidGenerateDatabaseScript = 0x2102;
		public const int cmdidAddClass = 0x2103;
		public const int cmdidAddAssociation = 0x2104;
		public const int cmdidAddInheritance = 0x2105;
		public const int cmdidAddMethod = 0x2106;
		public const int cmdidAddComplexType = 0x2107;
		public const int cmdidAddEnumType = 0x2108;
		public const int cmdidAddNote = 0x2109;
		public const int cmdidAddStamp = 0x210A;
		public const int cmdidAddDiagram = 0x210B;
		public const int cmdidAddTemplate = 0x210C;
		public const int cmdidValidateModel = 0x210D;
		public const int cmdidModelSettings = 0x210E;
		public const int cmdidRetrieveData = 0x210F;
		public const int cmdidRegenerateStorage = 0x2110;

		#endregion

		#region Model item commands

		/// <summary>
		/// Model item commands run without gaps from 0x2140 to 0x2165. The block must stay below
		/// 0x2200, where the diagram commands begin.
		/// </summary>
		public const int cmdidAddProperty = 0x2140;
		public const int cmdidAddRelation = 0x2141;
		public const int cmdidAddEnumMember = 0x2142;
		public const int cmdidRename = 0x2143;
		public const int cmdidEditAttributes = 0x2144;
		public const int cmdidAddOnDiagram = 0x2145;
		public const int cmdidFindOnDiagrams = 0x2146;
		public const int cmdidMappingDetails = 0x2147;
		public const int cmdidConfigureBehaviour = 0x2148;
		public const int cmdidMigrateProperties = 0x2149;
		public const int cmdidSelectAssociation = 0x214A;
		public const int cmdidSelectRelationClass = 0x214B;
		public const int cmdidOpenDiagram = 0x214C;
		public const int cmdidSetAsDefaultDiagram = 0x214D;
		public const int cmdidOpenTemplate = 0x214E;
		public const int cmdidDisableTemplate = 0x214F;
		public const int cmdidEnableTemplate = 0x2150;
		public const int cmdidCopyTemplateToModelFolder = 0x2151;
		public const int cmdidMakeTemplateShared = 0x2152;
		public const int cmdidStoreAddTable = 0x2153;
		public const int cmdidStoreAddProcedure = 0x2154;
		public const int cmdidStoreAddConstraint = 0x2155;
		public const int cmdidStoreAddDefiningQuery = 0x2156;
		public const int cmdidStoreAddCommandText = 0x2157;
		public const int cmdidStoreAddColumn = 0x2158;
		public const int cmdidStoreAddParameter = 0x2159;
		public const int cmdidStoreCreateClass = 0x215A;
		public const int cmdidStoreCreateMethod = 0x215B;
		public const int cmdidShowEditor = 0x215C;
		public const int cmdidResultMappingDetails = 0x215D;
		public const int cmdidAddComplexTypeAssociation = 0x215E;
		/// <summary>
		/// This ID is separate from cmdidAddDiagram (0x210B). Code that handles adding a diagram
		/// has to test each value on its own, because one never matches the other.
		/// </summary>
		public const int cmdidAddDiagram2 = 0x215F;
		public const int cmdidSelectStorage = 0x2160;
		public const int cmdidCreateStorage = 0x2161;
		public const int cmdidTransformClasses = 0x2162;
		public const int cmdidAddOnDiagramWithRelated = 0x2163;
		public const int cmdidAddBlankTemplate = 0x2164;
		public const int cmdidAddTemplateFromFile = 0x2165;

		#endregion

		#region Diagram commands

		/// <summary>
		/// Diagram commands run from 0x2200 to 0x2221, and the model item block ends at 0x2165,
		/// below them.
		/// </summary>
		public const int cmdidZoomToFitCmd = 0x2200;
		public const int cmdidActualZoomCmd = 0x2201;
		public const int cmdidZoomInCmd = 0x2202;
		public const int cmdidZoomOutCmd = 0x2203;
		public const int cmdidLayoutCmd = 0x2204;
		public const int cmdidShowPrintMarkupCmd = 0x2205;
		public const int cmdidZoomCmd = 0x2206;
		public const int cmdidExportAsImage = 0x2207;
		public const int cmdidCollapseAll = 0x2208;
		public const int cmdidExpandAll = 0x2209;
		public const int cmdidDiagramOptions = 0x220A;
		public const int cmdidCollapse = 0x220B;
		public const int cmdidExpand = 0x220C;
		public const int cmdidBringToFront = 0x220D;
		public const int cmdidSendToBack = 0x220E;
		public const int cmdidAlignToGrid = 0x220F;
		public const int cmdidChooseColor = 0x2210;
		public const int cmdidBestFit = 0x2211;
		public const int cmdidSetHyperlink = 0x2212;
		public const int cmdidAutoRoute = 0x2213;
		/// <summary>
		/// The twelve fixed zoom levels take consecutive IDs in falling percentage order: 400
		/// percent is 0x2214 and each next level adds one, down to 10 percent at 0x221F. Inserting
		/// a level in the middle would shift every later ID.
		/// </summary>
		public const int cmdidZoom400 = 0x2214;
		public const int cmdidZoom300 = 0x2215;
		public const int cmdidZoom200 = 0x2216;
		public const int cmdidZoom150 = 0x2217;
		public const int cmdidZoom125 = 0x2218;
		public const int cmdidZoom100 = 0x2219;
		public const int cmdidZoom75 = 0x221A;
		public const int cmdidZoom66 = 0x221B;
		public const int cmdidZoom50 = 0x221C;
		public const int cmdidZoom33 = 0x221D;
		public const int cmdidZoom25 = 0x221E;
		public const int cmdidZoom10 = 0x221F;
		/// <summary>
		/// These two follow directly after the zoom levels, so 0x2222 is the next free diagram
		/// value.
		/// </summary>
		public const int cmdidDeleteFromDiagram = 0x2220;
		public const int cmdidIncludeRelatedToDiagram = 0x2221;

		#endregion

		#region Query commands

		/// <summary>
		/// Query commands take 0x2300 to 0x2304.
		/// </summary>
		public const int cmdidRunQuery = 0x2300;
		public const int cmdidNewQuery = 0x2301;
		public const int cmdidOpenQuery = 0x2302;
		public const int cmdidChangeQuerySource = 0x2303;
		public const int cmdidChangeQueryType = 0x2304;

		#endregion

		#region Database explorer commands

		/// <summary>
		/// This block starts at 0x2401 rather than 0x2400 and runs to 0x2408. The value 0x2400 is
		/// not used by any constant here.
		/// </summary>
		public const int cmdidOpenConnection = 0x2401;
		public const int cmdidShowAllObjects = 0x2402;
		public const int cmdidRefreshObjects = 0x2403;
		public const int cmdidGroupByObjects = 0x2404;
		public const int cmdidGroupByShemas = 0x2405;
		public const int cmdidAddToModel = 0x2406;
		public const int cmdidAddToStorageModel = 0x2407;
		public const int cmdidAddToModelWithRelatedTables = 0x2408;

		#endregion

		#region Search results commands

		/// <summary>
		/// Like the database explorer block, this one starts at an offset of one: it covers 0x2501
		/// to 0x2504.
		/// </summary>
		public const int cmdidGotoResult = 0x2501;
		public const int cmdidGotoPrevResult = 0x2502;
		public const int cmdidGotoNextResult = 0x2503;
		public const int cmdidClearResults = 0x2504;

		#endregion

		#region Scaffolding

		/// <summary>
		/// This is the only constant in its region. Its value, 0x3000, sits far above every other
		/// ID in the class.
		/// </summary>
		public const int cmdidScaffoldStart = 0x3000;

		#endregion
	}
}
