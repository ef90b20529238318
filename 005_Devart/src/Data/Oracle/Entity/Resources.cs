/*
 * Holds Oracle data dictionary SQL as constant templates: table and view listings, per-column
 * metadata for tables and views, and privilege lookups for the current session. Most listings come
 * in a current and an 8i form with the same result shape, so the results can be read the same way
 * whichever form runs. The table column queries share one primary key subquery, which is spliced
 * in as text.
 */
namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// The data dictionary queries of the design-time model factory. The table and view queries take
  /// the WHERE body as {0}; the column queries also take the CASE branches that name each column's
  /// type ({1}), extra joins ({2}) and the identity expressions ({3}, {4}). Column order is what the
  /// factory reads: key "OWNER.TABLE", -, owner, table, column, nullable, type, length, precision,
  /// byte length, scale, identity, identity (18c), primary key, column position. The 8i queries
  /// read the same views under the catalog names the 8i filters use (TBLOWNER, TBLNAME, COLTYPE with
  /// NUMBER = 25, SYS9/SYS10 with 39/128 for no precision/scale).
  /// </summary>
  internal static class Resources
  {
    /// <summary>
    /// The first column is the lookup key, for example owner HR and table EMP give "HR.EMP".
    /// Sorting by owner, then name, groups the rows by schema.
    /// </summary>
    public const string GetTablesOracle =
      "SELECT OWNER || '.' || TABLE_NAME, 'TABLE', OWNER, TABLE_NAME\r\n" +
      "  FROM ALL_TABLES\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY OWNER, TABLE_NAME";

    /// <summary>
    /// The inline view renames the columns so that the {0} filter can use TBLOWNER and TBLNAME.
    /// ORDER BY 3, 4 sorts by the output owner and table columns, and RTRIM drops trailing blanks
    /// from both the key and the names.
    /// </summary>
    public const string GetTablesOracle8i =
      "SELECT RTRIM(TBLOWNER) || '.' || RTRIM(TBLNAME), 'TABLE', RTRIM(TBLOWNER), RTRIM(TBLNAME)\r\n" +
      "  FROM (SELECT OWNER TBLOWNER, TABLE_NAME TBLNAME FROM ALL_TABLES)\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY 3, 4";

    /// <summary>
    /// Same shape as the table listing, with 'VIEW' in the second column.
    /// </summary>
    public const string GetViewsOracle =
      "SELECT OWNER || '.' || VIEW_NAME, 'VIEW', OWNER, VIEW_NAME\r\n" +
      "  FROM ALL_VIEWS\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY OWNER, VIEW_NAME";

    /// <summary>
    /// The inline view renames VIEW_NAME to NAME, so an 8i filter in {0} refers to NAME.
    /// </summary>
    public const string GetViewsOracle8i =
      "SELECT OWNER || '.' || NAME, 'VIEW', OWNER, NAME\r\n" +
      "  FROM (SELECT OWNER, VIEW_NAME NAME FROM ALL_VIEWS)\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY OWNER, NAME";

    /// <summary>
    /// Correlated on the COLS alias, so any query that splices this in must alias ALL_TAB_COLUMNS
    /// as COLS. It counts the primary key constraints that include the column, giving 0 for a
    /// non-key column. It ends with a comma and newline so that it fits between {4} and the final
    /// COLUMN_ID.
    /// </summary>
    private const string PrimaryKeyFlag =
      "       (SELECT COUNT(*) FROM ALL_CONSTRAINTS CON\r\n" +
      "          JOIN ALL_CONS_COLUMNS CC ON (CC.OWNER = CON.OWNER AND CC.CONSTRAINT_NAME = CON.CONSTRAINT_NAME)\r\n" +
      "         WHERE CON.CONSTRAINT_TYPE = 'P' AND CON.OWNER = COLS.OWNER AND CON.TABLE_NAME = COLS.TABLE_NAME\r\n" +
      "           AND CC.COLUMN_NAME = COLS.COLUMN_NAME),\r\n";

    /// <summary>
    /// The length column uses DATA_LENGTH for RAW and CHAR_LENGTH for every other type. {2} follows
    /// the join's closing parenthesis directly, so any joins inserted there need their own leading
    /// whitespace.
    /// </summary>
    public const string GetColumnsOracle =
      "SELECT TAB.OWNER || '.' || TAB.TABLE_NAME,\r\n" +
      "       COLS.COLUMN_ID,\r\n" +
      "       TAB.OWNER,\r\n" +
      "       TAB.TABLE_NAME,\r\n" +
      "       COLS.COLUMN_NAME,\r\n" +
      "       DECODE(COLS.NULLABLE, 'Y', 1, 0),\r\n" +
      "       CASE\r\n{1}" +
      "         ELSE COLS.DATA_TYPE\r\n" +
      "       END,\r\n" +
      "       DECODE(COLS.DATA_TYPE, 'RAW', COLS.DATA_LENGTH, COLS.CHAR_LENGTH),\r\n" +
      "       COLS.DATA_PRECISION,\r\n" +
      "       COLS.DATA_LENGTH,\r\n" +
      "       COLS.DATA_SCALE,\r\n" +
      "       {3},\r\n" +
      "       {4},\r\n" +
      PrimaryKeyFlag +
      "       COLS.COLUMN_ID\r\n" +
      "  FROM ALL_TABLES TAB\r\n" +
      "       JOIN ALL_TAB_COLUMNS COLS ON (COLS.OWNER = TAB.OWNER AND COLS.TABLE_NAME = TAB.TABLE_NAME){2}\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY TAB.OWNER, TAB.TABLE_NAME, COLS.COLUMN_ID";

    /// <summary>
    /// The COLS inline view adds COLTYPE, SYS9 and SYS10 for {0} and {1} to test. For example, a
    /// NUMBER column with no precision or scale gets COLTYPE 25, SYS9 39 and SYS10 128. ORDER BY 3,
    /// 4, 2 sorts by owner, table and column id.
    /// </summary>
    public const string GetColumnsOracle8i =
      "SELECT RTRIM(TAB.TBLOWNER) || '.' || RTRIM(TAB.TBLNAME),\r\n" +
      "       COLS.COLUMN_ID,\r\n" +
      "       RTRIM(TAB.TBLOWNER),\r\n" +
      "       RTRIM(TAB.TBLNAME),\r\n" +
      "       COLS.COLUMN_NAME,\r\n" +
      "       DECODE(COLS.NULLABLE, 'Y', 1, 0),\r\n" +
      "       CASE\r\n{1}" +
      "         ELSE COLS.DATA_TYPE\r\n" +
      "       END,\r\n" +
      "       DECODE(COLS.DATA_TYPE, 'RAW', COLS.DATA_LENGTH, COLS.CHAR_LENGTH),\r\n" +
      "       COLS.DATA_PRECISION,\r\n" +
      "       COLS.DATA_LENGTH,\r\n" +
      "       COLS.DATA_SCALE,\r\n" +
      "       {3},\r\n" +
      "       {4},\r\n" +
      PrimaryKeyFlag +
      "       COLS.COLUMN_ID\r\n" +
      "  FROM (SELECT OWNER TBLOWNER, TABLE_NAME TBLNAME FROM ALL_TABLES) TAB\r\n" +
      "       JOIN (SELECT C.*, DECODE(C.DATA_TYPE, 'NUMBER', 25, 0) COLTYPE, NVL(C.DATA_PRECISION, 39) SYS9, NVL(C.DATA_SCALE, 128) SYS10\r\n" +
      "               FROM ALL_TAB_COLUMNS C) COLS ON (COLS.OWNER = TAB.TBLOWNER AND COLS.TABLE_NAME = TAB.TBLNAME){2}\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY 3, 4, 2";

    /// <summary>
    /// Only {0} and {1} appear here. The identity and primary key positions are literal 0, keeping
    /// the column count equal to the table column queries.
    /// </summary>
    public const string GetViewColumnsOracle =
      "SELECT TAB.OWNER || '.' || TAB.VIEW_NAME,\r\n" +
      "       COLS.COLUMN_ID,\r\n" +
      "       TAB.OWNER,\r\n" +
      "       TAB.VIEW_NAME,\r\n" +
      "       COLS.COLUMN_NAME,\r\n" +
      "       DECODE(COLS.NULLABLE, 'Y', 1, 0),\r\n" +
      "       CASE\r\n{1}" +
      "         ELSE COLS.DATA_TYPE\r\n" +
      "       END,\r\n" +
      "       DECODE(COLS.DATA_TYPE, 'RAW', COLS.DATA_LENGTH, COLS.CHAR_LENGTH),\r\n" +
      "       COLS.DATA_PRECISION,\r\n" +
      "       COLS.DATA_LENGTH,\r\n" +
      "       COLS.DATA_SCALE,\r\n" +
      "       0,\r\n" +
      "       0,\r\n" +
      "       0,\r\n" +
      "       COLS.COLUMN_ID\r\n" +
      "  FROM ALL_VIEWS TAB\r\n" +
      "       JOIN ALL_TAB_COLUMNS COLS ON (COLS.OWNER = TAB.OWNER AND COLS.TABLE_NAME = TAB.VIEW_NAME)\r\n" +
      " WHERE {0}\r\n" +
      " ORDER BY TAB.OWNER, TAB.VIEW_NAME, COLS.COLUMN_ID";

    /// <summary>8i lists no views (its view filter is 1=0), so this gives the same columns and no rows.</summary>
    public const string GetViewColumnsOracle8i =
      "SELECT NULL, 0, NULL, NULL, NULL, 0, NULL, 0, 0, 0, 0, 0, 0, 0, 0 FROM DUAL WHERE 1 = 0";

    /// <summary>
    /// SESSION_PRIVS lists the system privileges enabled in the current session.
    /// </summary>
    public const string GetRolePrivileges =
      "SELECT PRIVILEGE FROM SESSION_PRIVS";

    /// <summary>
    /// Identical text to GetRolePrivileges.
    /// </summary>
    public const string GetRolePrivileges8I =
      "SELECT PRIVILEGE FROM SESSION_PRIVS";

    /// <summary>
    /// Lists only SELECT and EXECUTE grants made to the current user or to PUBLIC. IS_VIEW is 1
    /// when the granted object is a view.
    /// </summary>
    public const string GetTableObjectPrivilegesForUserDigest =
      "SELECT P.PRIVILEGE, P.TABLE_SCHEMA AS OWNER, P.TABLE_NAME, DECODE(O.OBJECT_TYPE, 'VIEW', 1, 0) AS IS_VIEW\r\n" +
      "  FROM ALL_TAB_PRIVS P\r\n" +
      "       JOIN ALL_OBJECTS O ON (O.OWNER = P.TABLE_SCHEMA AND O.OBJECT_NAME = P.TABLE_NAME)\r\n" +
      " WHERE P.GRANTEE IN (USER, 'PUBLIC') AND P.PRIVILEGE IN ('SELECT', 'EXECUTE')";

    /// <summary>
    /// Refers to the same constant, so the 8i and current forms always run identical SQL.
    /// </summary>
    public const string GetTableObjectPrivilegesForUserDigest8i = GetTableObjectPrivilegesForUserDigest;
  }
}
