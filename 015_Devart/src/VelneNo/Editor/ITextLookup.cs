/*
 * String lookup through TryGetValue, with configurable separators, case sensitivity and
 * token-change subscription.
 */
namespace VelneNo.Editor
{
	internal interface ITextLookup
	{
		bool TryGetValue(string key, out string value);

		void SetSeparators(char[] separators);

		void set_CaseSensitive(bool value);

		void AddTokenChanged(TokenChangedHandler handler);

		void RemoveTokenChanged(TokenChangedHandler handler);
	}
}
