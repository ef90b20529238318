/*
 * Token codes and lookup tables for a SqlPlus script tokenizer. The static constructor builds two
 * Hashtables once. AtSignAliases starts as a copy of SqlTokens.PunctuationTokens and gains "@" and
 * "@@". SqlPlusCommandTable starts as a copy of SqlTokens.KeywordTokens and gains Oracle keywords
 * with codes 3001 to 3025 and SqlPlus commands with codes from 5002. Each table maps token text to
 * an int code, and several spellings can share one code, as abbreviations and full command words
 * do.
 */
using System.Collections;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class SqlPlusTokens
  {
    /// <summary>
    /// Public and writable, so any change made through this field is visible to every user of the
    /// type; its entries come from the static constructor.
    /// </summary>
    public static Hashtable AtSignAliases;
    /// <summary>
    /// The Hashtable(IDictionary) constructor uses the default comparer, so lookups here are
    /// case-sensitive whatever comparer the source table used; the keys added below are upper case
    /// and match only upper-case text.
    /// </summary>
    public static Hashtable SqlPlusCommandTable;

    /// <summary>
    /// Oracle keyword codes run without gaps from 3001 to 3025, and each is added once to
    /// SqlPlusCommandTable.
    /// </summary>
    public const int SysdateToken = 3001;
    public const int UserToken = 3002;
    public const int SystimestampToken = 3003;
    public const int UidToken = 3004;
    public const int BeginToken = 3005;
    public const int EndToken = 3006;
    public const int DeclareToken = 3007;
    public const int ProcedureToken = 3008;
    public const int FunctionToken = 3009;
    public const int PackageToken = 3010;
    public const int TriggerToken = 3011;
    public const int ReplaceToken = 3012;
    public const int BodyToken = 3013;
    public const int TypeToken = 3014;
    public const int TimestampToken = 3015;
    public const int JavaToken = 3016;
    public const int CompileToken = 3017;
    public const int ResolveToken = 3018;
    public const int ForceToken = 3019;
    public const int NoForceToken = 3020;
    public const int TableToken = 3021;
    public const int ViewToken = 3022;
    public const int EditioningToken = 3023;
    public const int EditionableToken = 3024;
    public const int NonEditionableToken = 3025;
    /// <summary>
    /// No table entry uses SqlPlusCodeBase; the command codes begin one above it, at 5002.
    /// </summary>
    public const int SqlPlusCodeBase = 5001;
    public const int AcceptCommand = 5002;
    public const int AppendCommand = 5003;
    public const int ArchiveCommand = 5004;
    public const int AttributeCommand = 5005;
    public const int BreakCommand = 5006;
    public const int BtitleCommand = 5007;
    public const int ChangeCommand = 5008;
    public const int ClearCommand = 5009;
    public const int ColumnCommand = 5010;
    public const int ComputeCommand = 5011;
    public const int ConnectCommand = 5012;
    public const int CopyCommand = 5013;
    public const int DefineCommand = 5014;
    public const int DeleteCommand = 5015;
    public const int DescribeCommand = 5016;
    public const int DisconnectCommand = 5017;
    public const int EditCommand = 5018;
    public const int ExecuteCommand = 5019;
    public const int GetCommand = 5020;
    public const int HelpCommand = 5021;
    public const int HostCommand = 5022;
    public const int InputCommand = 5023;
    public const int ListCommand = 5024;
    public const int PasswordCommand = 5025;
    public const int PauseCommand = 5026;
    public const int PrintCommand = 5027;
    public const int PromptCommand = 5028;
    /// <summary>
    /// ExitCommand sits between PromptCommand and RecoverCommand by value, although its two keys,
    /// EXIT and QUIT, are added last.
    /// </summary>
    public const int ExitCommand = 5029;
    public const int RecoverCommand = 5030;
    public const int RemarkCommand = 5031;
    public const int RepfooterCommand = 5032;
    public const int RepheaderCommand = 5033;
    public const int RunCommand = 5034;
    public const int SaveCommand = 5035;
    public const int SetCommand = 5036;
    public const int ShowCommand = 5037;
    public const int ShutdownCommand = 5038;
    public const int SpoolCommand = 5039;
    /// <summary>
    /// StartCommand is reached by "STA" and "START" in SqlPlusCommandTable and by "@" in
    /// AtSignAliases.
    /// </summary>
    public const int StartCommand = 5040;
    /// <summary>
    /// AtAtCommand has no word key; only "@@" in AtSignAliases maps to it.
    /// </summary>
    public const int AtAtCommand = 5041;
    public const int StartupCommand = 5042;
    public const int StoreCommand = 5043;
    public const int TimingCommand = 5044;
    public const int TtitleCommand = 5045;
    public const int UndefineCommand = 5046;
    public const int VariableCommand = 5047;
    public const int WheneverCommand = 5048;
    /// <summary>
    /// WheneverAliasCommand equals WheneverCommand, 5048, so a looked-up code cannot tell them
    /// apart and a switch with both as case labels fails to compile; no table entry uses this
    /// constant.
    /// </summary>
    public const int WheneverAliasCommand = 5048;

    /// <summary>
    /// Creating an instance does nothing; every field and constant is static.
    /// </summary>
    public SqlPlusTokens()
    {
    }

    /// <summary>
    /// Runs once, before the first use of the type. If any Add below meets a key already present,
    /// including one copied from SqlTokens, Hashtable.Add throws ArgumentException, which surfaces
    /// as TypeInitializationException and leaves the type unusable for the rest of the application
    /// domain.
    /// </summary>
    static SqlPlusTokens()
    {
      // The Hashtable(IDictionary) constructor copies the entries, so the additions below do not
      // change the SqlTokens tables.
      AtSignAliases = new Hashtable((IDictionary) SqlTokens.PunctuationTokens);
      SqlPlusCommandTable = new Hashtable((IDictionary) SqlTokens.KeywordTokens);
      // The at-sign forms go into the punctuation-based table, and "@" shares StartCommand with
      // START.
      AtSignAliases.Add("@", StartCommand);
      AtSignAliases.Add("@@", AtAtCommand);
      // Oracle keywords come first, each under its full spelling only.
      SqlPlusCommandTable.Add("SYSDATE", SysdateToken);
      SqlPlusCommandTable.Add("USER", UserToken);
      SqlPlusCommandTable.Add("SYSTIMESTAMP", SystimestampToken);
      SqlPlusCommandTable.Add("UID", UidToken);
      SqlPlusCommandTable.Add("BEGIN", BeginToken);
      SqlPlusCommandTable.Add("END", EndToken);
      SqlPlusCommandTable.Add("DECLARE", DeclareToken);
      SqlPlusCommandTable.Add("PROCEDURE", ProcedureToken);
      SqlPlusCommandTable.Add("FUNCTION", FunctionToken);
      SqlPlusCommandTable.Add("PACKAGE", PackageToken);
      SqlPlusCommandTable.Add("TRIGGER", TriggerToken);
      SqlPlusCommandTable.Add("REPLACE", ReplaceToken);
      SqlPlusCommandTable.Add("BODY", BodyToken);
      SqlPlusCommandTable.Add("TYPE", TypeToken);
      SqlPlusCommandTable.Add("TIMESTAMP", TimestampToken);
      SqlPlusCommandTable.Add("JAVA", JavaToken);
      SqlPlusCommandTable.Add("COMPILE", CompileToken);
      SqlPlusCommandTable.Add("RESOLVE", ResolveToken);
      SqlPlusCommandTable.Add("FORCE", ForceToken);
      SqlPlusCommandTable.Add("NOFORCE", NoForceToken);
      SqlPlusCommandTable.Add("TABLE", TableToken);
      SqlPlusCommandTable.Add("VIEW", ViewToken);
      SqlPlusCommandTable.Add("EDITIONING", EditioningToken);
      SqlPlusCommandTable.Add("EDITIONABLE", EditionableToken);
      SqlPlusCommandTable.Add("NONEDITIONABLE", NonEditionableToken);
      // Commands follow. Where a short form is listed beside the full word, it comes first and
      // both yield the same code, so "ACC" and "ACCEPT" both give AcceptCommand, 5002.
      SqlPlusCommandTable.Add("ACC", AcceptCommand);
      SqlPlusCommandTable.Add("ACCEPT", AcceptCommand);
      // Single letters such as "A", "C", "I", "L" and "R" are keys as well, so a one-letter word
      // equal to one of them resolves to a command code.
      SqlPlusCommandTable.Add("A", AppendCommand);
      SqlPlusCommandTable.Add("APPEND", AppendCommand);
      SqlPlusCommandTable.Add("ARCHIVE", ArchiveCommand);
      SqlPlusCommandTable.Add("ATTRIBUTE", AttributeCommand);
      SqlPlusCommandTable.Add("BRE", BreakCommand);
      SqlPlusCommandTable.Add("BREAK", BreakCommand);
      SqlPlusCommandTable.Add("BTI", BtitleCommand);
      SqlPlusCommandTable.Add("BTITLE", BtitleCommand);
      SqlPlusCommandTable.Add("C", ChangeCommand);
      SqlPlusCommandTable.Add("CHANGE", ChangeCommand);
      SqlPlusCommandTable.Add("CL", ClearCommand);
      SqlPlusCommandTable.Add("CLEAR", ClearCommand);
      SqlPlusCommandTable.Add("COL", ColumnCommand);
      SqlPlusCommandTable.Add("COLUMN", ColumnCommand);
      SqlPlusCommandTable.Add("COMP", ComputeCommand);
      SqlPlusCommandTable.Add("COMPUTE", ComputeCommand);
      SqlPlusCommandTable.Add("CONN", ConnectCommand);
      SqlPlusCommandTable.Add("CONNECT", ConnectCommand);
      SqlPlusCommandTable.Add("COPY", CopyCommand);
      SqlPlusCommandTable.Add("DEF", DefineCommand);
      SqlPlusCommandTable.Add("DEFINE", DefineCommand);
      SqlPlusCommandTable.Add("DEL", DeleteCommand);
      SqlPlusCommandTable.Add("DESC", DescribeCommand);
      SqlPlusCommandTable.Add("DESCRIBE", DescribeCommand);
      SqlPlusCommandTable.Add("DISC", DisconnectCommand);
      SqlPlusCommandTable.Add("DISCONNECT", DisconnectCommand);
      SqlPlusCommandTable.Add("ED", EditCommand);
      SqlPlusCommandTable.Add("EDIT", EditCommand);
      SqlPlusCommandTable.Add("EXEC", ExecuteCommand);
      SqlPlusCommandTable.Add("EXECUTE", ExecuteCommand);
      SqlPlusCommandTable.Add("GET", GetCommand);
      SqlPlusCommandTable.Add("HELP", HelpCommand);
      SqlPlusCommandTable.Add("HO", HostCommand);
      SqlPlusCommandTable.Add("HOST", HostCommand);
      SqlPlusCommandTable.Add("I", InputCommand);
      SqlPlusCommandTable.Add("INPUT", InputCommand);
      SqlPlusCommandTable.Add("L", ListCommand);
      SqlPlusCommandTable.Add("LIST", ListCommand);
      SqlPlusCommandTable.Add("PASSW", PasswordCommand);
      SqlPlusCommandTable.Add("PASSWORD", PasswordCommand);
      SqlPlusCommandTable.Add("PAU", PauseCommand);
      SqlPlusCommandTable.Add("PAUSE", PauseCommand);
      SqlPlusCommandTable.Add("PRI", PrintCommand);
      SqlPlusCommandTable.Add("PRINT", PrintCommand);
      SqlPlusCommandTable.Add("PRO", PromptCommand);
      SqlPlusCommandTable.Add("PROMPT", PromptCommand);
      SqlPlusCommandTable.Add("RECOVER", RecoverCommand);
      SqlPlusCommandTable.Add("REM", RemarkCommand);
      SqlPlusCommandTable.Add("REMARK", RemarkCommand);
      SqlPlusCommandTable.Add("REPF", RepfooterCommand);
      SqlPlusCommandTable.Add("REPFOOTER", RepfooterCommand);
      SqlPlusCommandTable.Add("REPH", RepheaderCommand);
      SqlPlusCommandTable.Add("REPHEADER", RepheaderCommand);
      SqlPlusCommandTable.Add("R", RunCommand);
      SqlPlusCommandTable.Add("RUN", RunCommand);
      SqlPlusCommandTable.Add("SAV", SaveCommand);
      SqlPlusCommandTable.Add("SAVE", SaveCommand);
      // SET has no short form here and maps straight to SetCommand, 5036.
      SqlPlusCommandTable.Add("SET", SetCommand);
      SqlPlusCommandTable.Add("SHO", ShowCommand);
      SqlPlusCommandTable.Add("SHOW", ShowCommand);
      SqlPlusCommandTable.Add("SHUTDOWN", ShutdownCommand);
      SqlPlusCommandTable.Add("SPO", SpoolCommand);
      SqlPlusCommandTable.Add("SPOOL", SpoolCommand);
      SqlPlusCommandTable.Add("STA", StartCommand);
      SqlPlusCommandTable.Add("START", StartCommand);
      // STARTUP has its own code, 5042; whole-key matching keeps it apart from START and STA.
      SqlPlusCommandTable.Add("STARTUP", StartupCommand);
      SqlPlusCommandTable.Add("STORE", StoreCommand);
      SqlPlusCommandTable.Add("TIMI", TimingCommand);
      SqlPlusCommandTable.Add("TIMING", TimingCommand);
      SqlPlusCommandTable.Add("TTI", TtitleCommand);
      SqlPlusCommandTable.Add("TTITLE", TtitleCommand);
      SqlPlusCommandTable.Add("UNDEF", UndefineCommand);
      SqlPlusCommandTable.Add("UNDEFINE", UndefineCommand);
      SqlPlusCommandTable.Add("VAR", VariableCommand);
      SqlPlusCommandTable.Add("VARIABLE", VariableCommand);
      SqlPlusCommandTable.Add("WHENEVER", WheneverCommand);
      // EXIT and QUIT are synonyms mapped to ExitCommand, 5029, and are added last, out of the
      // numeric order used above.
      SqlPlusCommandTable.Add("EXIT", ExitCommand);
      SqlPlusCommandTable.Add("QUIT", ExitCommand);
    }
  }
}
