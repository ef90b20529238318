/*
 * Finds the parameters that a Reporting Services query needs by looking at the wrapped ADO.NET
 * command. For stored procedures it asks the provider for the procedure's input parameters. For
 * text commands it scans the text for '@' names and '?' markers and drops names that the batch
 * declares or assigns itself. Every scan uses the ShouldSkipCommandText helper so that quoted
 * text, bracketed names, comments and whitespace are never read as parameters. The static
 * constructor must build the shared regexes before any of these scans run.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.ReportingServices.DataProcessing;

namespace Devart.Data.ReportingServices
{

    /// <summary>
    /// Provides functionality for command to connection.
    /// </summary>
    internal partial class DbCommandAnalyzer
      : DbCommandWrapper, IDbCommandAnalysis
    {

        protected internal DbCommandAnalyzer(System.Data.IDbCommand command)
          : base(command)
        {
        }

        /// <summary>
        /// The result is always a new collection and is never the command's own Parameters. Each
        /// entry is a ParameterWrapper, so callers can set several values on it.
        /// </summary>
        public virtual IDataParameterCollection GetParameters()
        {
            IDataParameterCollection idataParameterCollection = new ParameterCollection();
            System.Data.IDbCommand cmd = this.GetUnderlyingCommand();
            // A TableDirect command has no parameters, so the collection comes back empty.
            if (!(CommandType != CommandType.TableDirect))
                return idataParameterCollection;
            if (CommandType == CommandType.StoredProcedure)
            {
                // These parameters already carry the names, types and directions that the provider
                // supplied. Only Input and InputOutput parameters reach this loop.
                foreach (object parameter in base.GetInputParameters())
                {
                    IDataParameter dataParameter = new ParameterWrapper((System.Data.IDataParameter)parameter);
                    idataParameterCollection.Add(dataParameter);
                }
                return idataParameterCollection;
            }
            const char private_prefix = '@';
            // Names are collected in order of first appearance. FilterParameters then removes the
            // local variables from that list.
            ArrayList parametrsMassive = DbCommandAnalyzer.GetUsedParameters(cmd.CommandText, private_prefix);
            foreach (string str in DbCommandAnalyzer.FilterParameters(cmd.CommandText, parametrsMassive))
            {
                System.Data.IDbDataParameter parameterStatic = cmd.CreateParameter();
                IDataParameter parameter = new ParameterWrapper(parameterStatic);
                parameter.ParameterName = str;
                // The name comes from the text alone and the type is unknown, so DbType.Object is
                // set and the provider resolves the type from the value later.
                parameterStatic.DbType = System.Data.DbType.Object;
                idataParameterCollection.Add(parameter);
            }
            return idataParameterCollection;
        }

        private static ArrayList GetUsedParameters(string commandText, char prefix)
        {
            ArrayList arrayList = new ArrayList();
            if (!string.IsNullOrEmpty(commandText) && commandText[0] != '=' && commandText.IndexOfAny(new char[2]
            {
        prefix,
        '?'
            }) >= 0)
            {
                // Builds a one-character class made of the identifier letters, digits and
                // connectors plus the prefix. It is used to test the character just before a
                // candidate token.
                string pattern1 = string.Format((IFormatProvider)CultureInfo.InvariantCulture, "([{0}{1}])", new object[2]
                {
          "\\p{Ll}\\p{Lu}\\p{Lt}\\p{Lm}\\p{Lo}\\p{Nl}\\p{Nd}\\p{Mn}\\p{Mc}\\p{Pc}\\p{Cf}",
          (object) prefix
                });
                Regex prefixAndIdentifierMaybeEndsWithSpaceChecker = new Regex(pattern1, RegexOptions.Multiline);
                // Anchored with \G so the token must begin exactly at i: the prefix followed by
                // one or more identifier characters, or a lone '?'.
                Regex tokenChecker = new Regex(string.Format((IFormatProvider)CultureInfo.InvariantCulture, "\\G([{0}][{1}]+|\\?)", new object[2]
                {
          (object) prefix,
          (object) "\\p{Ll}\\p{Lu}\\p{Lt}\\p{Lm}\\p{Lo}\\p{Nl}\\p{Nd}\\p{Mn}\\p{Mc}\\p{Pc}\\p{Cf}"
                }), RegexOptions.Multiline);
                int i = 0;
                while (i < commandText.Length)
                {
                    // When text is skipped, i has already moved past it, so the loop continues
                    // without reading a token.
                    if (!DbCommandAnalyzer.ShouldSkipCommandText(commandText, ref i))
                    {
                        Match match1 = tokenChecker.Match(commandText, i);
                        if (match1.Success && match1.Length > 0)
                        {
                            // A token glued to an identifier or to another prefix is not a
                            // parameter. For '@@ROWCOUNT', position 0 fails because '@' is not an
                            // identifier character. At position 1, '@ROWCOUNT' matches, but the
                            // '@' before it does, so i only steps forward by one.
                            if (i > 0)
                            {
                                Match match2 = prefixAndIdentifierMaybeEndsWithSpaceChecker.Match(commandText, i - 1, 1);
                                if (match2.Success && match2.Length > 0)
                                {
                                    ++i;
                                    continue;
                                }
                            }
                            string str = match1.Value;
                            // Repeated '?' entries keep the count of positional markers.
                            if (!arrayList.Contains((object)str) || str == "?")
                                arrayList.Add((object)str);
                            i += match1.Length;
                        }
                        else
                            ++i;
                    }
                }
            }
            return arrayList;
        }

        /// <summary>
        /// Returns the named parameters that no SET, SELECT or DECLARE in the text binds locally.
        /// '?' entries always stay. Empty text or an empty list is returned as it is.
        /// </summary>
        private static ArrayList FilterParameters(string commandText, ArrayList parameters)
        {
            if (commandText.Length == 0 || parameters.Count == 0)
                return parameters;
            ArrayList arrayList1 = new ArrayList();
            ArrayList arrayList2 = new ArrayList();
            int startIndex = 0;
            StringBuilder stringBuilder = new StringBuilder(commandText.Length);
            while (startIndex < commandText.Length)
            {
                int length = startIndex;
                if (DbCommandAnalyzer.ShouldSkipCommandText(commandText, ref startIndex))
                {
                    if (startIndex >= length + 4 && commandText.Substring(length, 2) == "/*")
                        stringBuilder.Append(" ");
                    else
                        stringBuilder.Append(commandText.Substring(length, startIndex - length));
                }
                else
                {
                    stringBuilder.Append(commandText[startIndex]);
                    ++startIndex;
                }
            }
            commandText = stringBuilder.ToString();
            int index1 = 0;
            // Second pass: records where command-start words begin. Those positions are the only
            // places the per-parameter regex below is tried.
            while (index1 < commandText.Length)
            {
                if (!DbCommandAnalyzer.ShouldSkipCommandText(commandText, ref index1))
                {
                    Match match1 = DbCommandAnalyzer.command_start_word_checker.Match(commandText, index1);
                    if (match1.Success && match1.Length > 0)
                    {
                        if (index1 > 0)
                        {
                            // The character before the word must be followed by a word boundary
                            // and a 'd' or 's', in any case. A match inside a longer word is
                            // skipped in one step.
                            Match match2 = DbCommandAnalyzer.know_s_and_d_first_symbols.Match(commandText, index1 - 1);
                            if (!match2.Success || match2.Length <= 0)
                            {
                                index1 += match1.Length;
                                continue;
                            }
                        }
                        arrayList2.Add((object)index1);
                        index1 += match1.Length;
                    }
                    else
                        ++index1;
                }
            }
            foreach (string str in parameters)
            {
                if (str == "?")
                {
                    arrayList1.Add((object)str);
                }
                else
                {
                    // At a recorded start, the regex accepts 'SET' or 'SELECT' followed by an
                    // optional 'name ='. It also accepts 'DECLARE' followed by a list of other
                    // variables with types and commas, and then this name. For @b in 'DECLARE @a
                    // INT, @b INT', the atomic group takes '@a INT,' and ' @b ' fills
                    // parameterName, so @b is dropped.
                    string str2 = "(?<parameterName>" + str + ")";
                    string stringToEscape1 = "(SET|SELECT)\\s+(" + str2 + "\\s*=)?";
                    string str3 = "(^|\\s)*((?!" + str + ")[@:]\\w+)";
                    string stringToEscape2 = "DECLARE\\s+(?>(" + str3 + "\\s+(AS\\s+)?\\w+(\\s*\\(\\s*\\d+\\s*\\))?\\s*,)*)((^|\\s)*" + str2 + "(\\s|$))?";
                    Regex regex = new Regex("\\G(" + stringToEscape1 + "|" + stringToEscape2 + ")", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    bool flag = false;
                    foreach (int index2 in arrayList2)
                    {
                        Match match = regex.Match(commandText, index2);
                        // The regex ignores case, but this check compares the captured name with
                        // the collected name exactly as written.
                        if (match.Success && match.Result("${parameterName}") == str)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                        arrayList1.Add((object)str);
                }
            }
            return arrayList1;
        }

        /// <summary>
        /// Returns true and moves index forward when the text at index matches one of the skip
        /// patterns. Those patterns include a bracketed name and any run of whitespace. At or past
        /// the end of the text, it returns false and leaves index unchanged.
        /// </summary>
        private static bool ShouldSkipCommandText(string value, ref int index)
        {
            if (index < value.Length)
            {
                Match match1 = DbCommandAnalyzer.valid_name_checker.Match(value, index);
                // A zero-length match, such as \s* matching nothing, does not count, so index
                // always moves when the method returns true.
                if (match1.Success && match1.Length > 0)
                {
                    index = index + match1.Length;
                    return true;
                }
                Match match2 = DbCommandAnalyzer.symbol_checker.Match(value, index);
                if (match2.Success && match2.Length > 0)
                {
                    index = value.Length;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pattern strings are built before the regexes that embed them: question_string_end and
        /// name_end before valid_name_checker_text, and that text before valid_name_checker.
        /// Reordering these assignments would compile regexes from unset strings.
        /// </summary>
        static DbCommandAnalyzer()
        {
            DbCommandAnalyzer.question_string_end = string.Format((IFormatProvider)CultureInfo.InvariantCulture, "({0}|{1})", new object[2]
            {
        DbCommandAnalyzer.statement_delimiters,
        DbCommandAnalyzer.line_comment_end
            });
            DbCommandAnalyzer.name_end = string.Format((IFormatProvider)CultureInfo.InvariantCulture, "({0}|{1})", new object[2]
            {
        DbCommandAnalyzer.identifier_end,
        DbCommandAnalyzer.quoted_name_end
            });
            DbCommandAnalyzer.command_start_word_checker = new Regex(DbCommandAnalyzer.valid_start, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            DbCommandAnalyzer.know_s_and_d_first_symbols = new Regex("\\G(\\s|\\S)\\b[ds]", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            DbCommandAnalyzer.valid_name_checker_text = string.Format((IFormatProvider)CultureInfo.InvariantCulture, "\\G({0}|{1}|{2}|\\s*)", new object[3]
            {
        DbCommandAnalyzer.name_end,
        "\\[[^\\[\\]]*\\]",
        DbCommandAnalyzer.question_string_end
            });
            DbCommandAnalyzer.valid_name_checker = new Regex(DbCommandAnalyzer.valid_name_checker_text, RegexOptions.Multiline);
            DbCommandAnalyzer.symbol_checker_text = "\\G([\"'[]|/\\*|--)";
            DbCommandAnalyzer.symbol_checker = new Regex(DbCommandAnalyzer.symbol_checker_text, RegexOptions.Multiline);
        }
    }
}
