/*
 * Holds the text markers used to recognise schema content, and two helpers that scan a string for
 * them. CountMarkers counts occurrences of MarkerGuid. ContainsAllKeys tests whether a string
 * holds every key in a list. The static key lists pair a name with a braced GUID and group the
 * keys that ContainsAllKeys requires together. Several lists share entries, so one key can appear
 * in more than one group.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
	internal class SchemaMarkers
	{
		/// <summary>
		/// The only string CountMarkers searches for; the key fields and lists are matched
		/// separately through ContainsAllKeys.
		/// </summary>
		internal const string MarkerGuid = "{BFD32F32-EEE4-4826-9725-C489B0EE1ACC}";

		/// <summary>
		/// Each search resumes one character after the previous match. The final failed search also
		/// increments count, so it ends one too high before the decrement. With two markers, the
		/// searches find the first, find the second, then return -1, giving 3, which is reduced to
		/// 2.
		/// </summary>
		internal static int CountMarkers(string text)
		{
			int index = -1;
			int count = 0;
			do
			{
				// The first pass searches from position 0, so a marker there is counted.
				index = text.IndexOf(SchemaMarkers.MarkerGuid, index + 1);
				count++;
			}
			while (index > -1);
			// Removes the count added by the last failed search. Text with no marker yields 0.
			count--;
			return count;
		}

		/// <summary>
		/// Matching is ordinal and case-sensitive, as string.Contains is. The loop stops at the
		/// first missing key. An empty key list leaves result true.
		/// </summary>
		internal static bool ContainsAllKeys(string text, List<string> keys)
		{
			bool result = true;
			foreach (string key in keys)
			{
				if (!text.Contains(key))
				{
					result = false;
					break;
				}
			}
			return result;
		}

		internal static string TablesKey = "STables {C996CB0C-E37A-4f55-88AD-181F1989094D}";

		internal static string ViewsKey = "SViews {0B22944E-0F7B-48be-89B5-743B50E1FC06}";

		internal static string FunctionsKey = "SFunctions {18745F30-3BD4-4634-BECA-2AB086E94CBF}";

		internal static string FunctionReturnColumnsKey = "SFunctionReturnTableColumns {F44348BA-783E-4C5F-82A3-DB92EA6A207D}";

		/// <summary>
		/// Both entries must be present for ContainsAllKeys to succeed. The entries repeat the key
		/// strings above, so a change to a key must be made in every list that holds it.
		/// </summary>
		internal static List<string> FunctionSearchKeys = new List<string>(new string[]
		{
			"SFunctions {18745F30-3BD4-4634-BECA-2AB086E94CBF}",
			"SProcedures {DCD84126-8BC2-4d7d-8E0B-25B9C21BE43E}"
		});

		internal static List<string> TableSearchKeys = new List<string>(new string[]
		{
			"STables {C996CB0C-E37A-4f55-88AD-181F1989094D}",
			"STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
			"SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}",
			"SConstraints {B3F70AEA-8CC8-4da8-8008-2FFF4B9C1461}",
			"SConstraintColumns {F2DCFD5C-8B38-4e6c-92A5-34493F5A9237}",
			"SViewConstraintColumns {5AA2F6A5-AA81-4724-8593-55D34067FFEC}"
		});

		internal static List<string> ViewSearchKeys = new List<string>(new string[]
		{
			"SViews {0B22944E-0F7B-48be-89B5-743B50E1FC06}",
			"STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
			"SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}"
		});

		internal static List<string> ViewConstraintSearchKeys = new List<string>(new string[]
		{
			"SViews {0B22944E-0F7B-48be-89B5-743B50E1FC06}",
			"STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
			"SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}",
			"SViewConstraints {0C61BE7A-8D9D-4bf1-97B0-449F70A9470D}",
			"SConstraintColumns {F2DCFD5C-8B38-4e6c-92A5-34493F5A9237}",
			"SViewConstraintColumns {5AA2F6A5-AA81-4724-8593-55D34067FFEC}"
		});

		internal static List<string> FunctionParameterSearchKeys = new List<string>(new string[]
		{
			"SFunctions {18745F30-3BD4-4634-BECA-2AB086E94CBF}",
			"SFunctionParameters {EE0BB03D-BAD4-4a14-80A9-54E25996D5B5}",
			"SProcedureParameters {E21FF9A3-01B6-4e55-8EE6-C7DA75906698}",
			"SProcedures {DCD84126-8BC2-4d7d-8E0B-25B9C21BE43E}"
		});

		internal static List<string> ForeignKeySearchKeys = new List<string>(new string[]
		{
			"SForeignKeyConstraints {21680EF7-096B-4073-9A48-4E602398584E}",
			"SConstraints {B3F70AEA-8CC8-4da8-8008-2FFF4B9C1461}",
			"STables {C996CB0C-E37A-4f55-88AD-181F1989094D}",
			"STableColumns {4D35D67E-B0EE-45e6-BA55-3238B93342FB}",
			"SForeignKeys {62BB3537-F32C-43b2-9B99-72AF5882622F}",
			"SViews {0B22944E-0F7B-48be-89B5-743B50E1FC06}",
			"SViewColumns {02C89419-DB97-4abb-9F1A-6B313FAE7866}",
			"SViewForeignKeys {CB8210CD-2FBF-450c-8D13-211E658EE998}"
		});

		internal static List<string> FunctionColumnSearchKeys = new List<string>(new string[]
		{
			"SFunctions {18745F30-3BD4-4634-BECA-2AB086E94CBF}",
			"SFunctionReturnTableColumns {F44348BA-783E-4C5F-82A3-DB92EA6A207D}"
		});
	}
}
