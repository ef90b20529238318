/*
 * Counts separator occurrences in a string, checks whether a string contains every entry of a
 * list, and holds fixed lists of key strings. CountRecords and ContainsAll are plain string scans
 * and share no state. The key lists are static and reuse TablesKey, ViewsKey, FunctionsKey and
 * FunctionReturnColumnsKey, or repeat the same literal text in several places. Any change to one
 * entry's text therefore has to be made in every list that repeats it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Linq.Expressions;
using System.Transactions;

namespace Devart.Common.Entity
{
    internal class MetadataCatalog
    {
        #region Identifiers

        internal const string RecordSeparator = "{BFD32F32-EEE4-4826-9725-C489B0EE1ACC}";

        /// <summary>
        /// Returns how many times RecordSeparator occurs in item. Each pass of the loop adds one,
        /// including the last pass, whose search fails, and the decrement removes that extra count.
        /// With two separators the searches give two positions and then -1, so count reaches 3 and
        /// 2 is returned; with none, 0 is returned. A null item throws on the first IndexOf call.
        /// </summary>
        internal static int CountRecords(string item)
        {
            int pos = -1;
            int count = 0;
            do
            {
                // The first search starts at index 0, so a separator at the very start of the
                // string is counted.
                pos = item.IndexOf(RecordSeparator, pos + 1);
                count++;
            }
            while (pos > -1);
            count--;
            return count;
        }
        /// <summary>
        /// Returns true only if every entry of types occurs somewhere in source, using ordinal,
        /// case-sensitive substring matching, and stops at the first missing entry. An empty types
        /// list gives true.
        /// </summary>
        internal static bool ContainsAll(string source, List<string> types)
        {
            bool result = true;

            foreach (string type in types)
            {
                if (!source.Contains(type))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// These keys are mutable static fields, so the lists below capture the values they hold
        /// when the class is initialised. Changing a key later does not update the list entries
        /// built from it.
        /// </summary>
        internal static string TablesKey = "STables {C996CB0C-E37A-4f55-88AD-181F1989094D}";
        internal static string ViewsKey = "SViews {0B22944E-0F7B-48be-89B5-743B50E1FC06}";
        internal static string FunctionsKey = "SFunctions {18745F30-3BD4-4634-BECA-2AB086E94CBF}";
        internal static string FunctionReturnColumnsKey = "SFunctionReturnTableColumns {F44348BA-783E-4C5F-82A3-DB92EA6A207D}";
        internal static List<string> FunctionLookupTypes = new List<string> { FunctionsKey, "SProcedures {DCD84126-8BC2-4d7d-8E0B-25B9C21BE43E}" };
        internal static List<string> TableDependencyTypes = new List<string>
               {
                   TablesKey, "STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
                   "SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}", "SConstraints {B3F70AEA-8CC8-4da8-8008-2FFF4B9C1461}",
                   "SConstraintColumns {F2DCFD5C-8B38-4e6c-92A5-34493F5A9237}", "SViewConstraintColumns {5AA2F6A5-AA81-4724-8593-55D34067FFEC}"
               };
        internal static List<string> ViewDependencyTypes = new List<string>
                {
                    ViewsKey, "STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
                    "SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}"
                };
        internal static List<string> ViewConstraintDependencyTypes = new List<string>
                {
                    ViewsKey, "STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
                    "SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}",
                    "SViewConstraints {0C61BE7A-8D9D-4bf1-97B0-449F70A9470D}",
                    "SConstraintColumns {F2DCFD5C-8B38-4e6c-92A5-34493F5A9237}",
                    "SViewConstraintColumns {5AA2F6A5-AA81-4724-8593-55D34067FFEC}"
                };
        internal static List<string> RoutineDependencyTypes = new List<string>
                {
                    FunctionsKey, "SFunctionParameters {EE0BB03D-BAD4-4a14-80A9-54E25996D5B5}",
                    "SProcedureParameters {E21FF9A3-01B6-4e55-8EE6-C7DA75906698}", "SProcedures {DCD84126-8BC2-4d7d-8E0B-25B9C21BE43E}"
                };
        /// <summary>
        /// Unlike the lists above, this list spells out the tables and views keys as literals
        /// instead of using TablesKey and ViewsKey, so these copies must be kept identical to those
        /// keys.
        /// </summary>
        internal static List<string> ForeignKeyDependencyTypes = new List<string>
                {
                    "SForeignKeyConstraints {21680EF7-096B-4073-9A48-4E602398584E}", "SConstraints {B3F70AEA-8CC8-4da8-8008-2FFF4B9C1461}",
                    "STables {C996CB0C-E37A-4f55-88AD-181F1989094D}", "STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
                    "SForeignKeys {62BB3537-F32C-43b2-9B99-72AF5882622F}", "SViews {0B22944E-0F7B-48be-89B5-743B50E1FC06}",
                    "SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}", "SViewForeignKeys {CB8210CD-2FBF-450c-8D13-211E658EE998}"
                };
        internal static List<string> TableValuedFunctionTypes = new List<string> { FunctionsKey, FunctionReturnColumnsKey };
        #endregion
    }
}
