using System.Text.RegularExpressions;

namespace Devart.Data.ReportingServices
{

    /// <summary>
    /// The patterns DbCommandAnalyzer scans command text with. The five constants are the pieces
    /// of text that ShouldSkipCommandText steps over as a whole, so that an '@' or '?' inside them
    /// is never taken for a parameter; the static constructor joins them into the checkers below.
    /// </summary>
    internal partial class DbCommandAnalyzer
    {
        /// <summary>A block comment, /* ... */, across lines.</summary>
        private const string statement_delimiters = "/\\*[\\s\\S]*?\\*/";
        /// <summary>A line comment, from -- to the end of its line.</summary>
        private const string line_comment_end = "--.*";
        /// <summary>A name in double quotes; a doubled quote stays inside it.</summary>
        private const string identifier_end = "(\"[^\"]*\")+";
        /// <summary>A string in single quotes; a doubled quote stays inside it.</summary>
        private const string quoted_name_end = "('[^']*')+";
        /// <summary>A word that starts a statement which can declare or assign a variable.</summary>
        private const string valid_start = "\\G(DECLARE|SET|SELECT)\\b";

        private static string question_string_end;
        private static string name_end;
        private static string valid_name_checker_text;
        private static string symbol_checker_text;
        private static Regex command_start_word_checker;
        private static Regex know_s_and_d_first_symbols;
        private static Regex valid_name_checker;
        private static Regex symbol_checker;

        /// <summary>
        /// The command type as the Report Server sees it; the wrapper implements it explicitly.
        /// </summary>
        private Microsoft.ReportingServices.DataProcessing.CommandType CommandType
        {
            get { return ((Microsoft.ReportingServices.DataProcessing.IDbCommand)this).CommandType; }
        }
    }
}
