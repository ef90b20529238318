/*
 * Single matching call: the position passes by ref, while the length and the Match come back
 * through out parameters.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface IRegexMatcher
	{
		bool MatchAt(string text, SearchOptions2 options, Regex regex, ref Point position, out int length, out Match match);
	}
}
