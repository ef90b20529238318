/*
 * Holds integer command identifiers as compile-time constants, grouped by value range: submenus
 * below 0x0700, then blocks at 0x20xx, 0x21xx, 0x22xx, 0x23xx, 0x24xx and 0x25xx, and a lone
 * 0x3000. Because they are const, each number is copied into every place that uses it at compile
 * time. The class has no logic, and no two constants in it share a value.
 */
namespace Devart.EntityDeveloper.Vs
{
  static class PkgCmdIDList
  {
    /// <summary>
    /// Submenu IDs lie in 0x05FF–0x0632, below every command block, and are not listed in numeric
    /// order: DbExplorerView (0x05FF) and ModelAdd (0x0601) come after three higher values.
    /// </summary>
    public const int cmdidDiagramSubMenu = 0x061F;
    public const int cmdidShapeSubMenu = 0x0620;
    public const int cmdidZoomSubMenu = 0x0628;
    public const int cmdidDbExplorerViewSubMenu = 0x05FF;
    public const int cmdidModelAddSubMenu = 0x0601;
    public const int cmdidModelClassScaffoldSubMenu = 0x0632;

    /// <summary>
    /// Ten consecutive IDs from 0x2000 to 0x2009; the two SEContext entries share this block with
    /// the Show, Options, Help and About entries.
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

    /// <summary>
    /// These IDs run consecutively from 0x2100 to 0x2110 and then jump to 0x2140, so 0x2111–0x213F
    /// and 0x2166–0x21FF are free within this class for new entries.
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
    /// cmdidAddDiagram2 (0x215F) is a separate value from cmdidAddDiagram (0x210B), so comparing
    /// IDs tells the two apart.
    /// </summary>
    public const int cmdidAddDiagram2 = 0x215F;
    public const int cmdidSelectStorage = 0x2160;
    public const int cmdidCreateStorage = 0x2161;
    public const int cmdidTransformClasses = 0x2162;
    public const int cmdidAddOnDiagramWithRelated = 0x2163;
    public const int cmdidAddBlankTemplate = 0x2164;
    public const int cmdidAddTemplateFromFile = 0x2165;

    /// <summary>
    /// Diagram view IDs fill 0x2200–0x2221 with no gaps.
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
    /// Twelve fixed zoom presets take consecutive IDs ordered from 400 down to 10, so the ID grows
    /// as the percent in the name shrinks; for example, 0x2219 is Zoom100 and 0x221F is Zoom10.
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
    public const int cmdidDeleteFromDiagram = 0x2220;
    public const int cmdidIncludeRelatedToDiagram = 0x2221;

    /// <summary>
    /// Query IDs occupy 0x2300–0x2304.
    /// </summary>
    public const int cmdidRunQuery = 0x2300;
    public const int cmdidNewQuery = 0x2301;
    public const int cmdidOpenQuery = 0x2302;
    public const int cmdidChangeQuerySource = 0x2303;
    public const int cmdidChangeQueryType = 0x2304;

    /// <summary>
    /// This block starts at 0x2401, which leaves 0x2400 unused, and runs to 0x2408.
    /// </summary>
    public const int cmdidOpenConnection = 0x2401;
    public const int cmdidShowAllObjects = 0x2402;
    public const int cmdidRefreshObjects = 0x2403;
    public const int cmdidGroupByObjects = 0x2404;
    public const int cmdidGroupByShemas = 0x2405;
    public const int cmdidAddToModel = 0x2406;
    public const int cmdidAddToStorageModel = 0x2407;
    public const int cmdidAddToModelWithRelatedTables = 0x2408;

    /// <summary>
    /// Result navigation likewise starts at 0x2501 rather than 0x2500.
    /// </summary>
    public const int cmdidGotoResult = 0x2501;
    public const int cmdidGotoPrevResult = 0x2502;
    public const int cmdidGotoNextResult = 0x2503;
    public const int cmdidClearResults = 0x2504;

    /// <summary>
    /// 0x3000 is the only value in its block and the highest value in the class.
    /// </summary>
    public const int cmdidScaffoldStart = 0x3000;
  }
}
