using System.Collections;
using System.Runtime.CompilerServices;

namespace VelneNo.Syntax;

/// <summary>
/// Represents a class that is used to manage the resword set lists.
/// </summary>
public class ReswordSet : IStyleSet
{
	private IStyle m_style;

	/// <summary>
	/// Words in insertion order, duplicates kept; GetWords returns this list.
	/// </summary>
	private ArrayList listReswords;

	/// <summary>
	/// Lookup keys, lowercased when the set is not case sensitive, so "Select" and "SELECT" share
	/// one key.
	/// </summary>
	private Hashtable listReswordsHash;

	private ISyntaxOptions m_syntaxScheme;

	private IUnitList m_parent;

	private bool m_csense;

	private int m_styleNumber = -1;

	private string m_name = string.Empty;

	/// <summary>
	/// Initializes a new instance of the <see cref="T:VelneNo.Syntax.ReswordSet" /> class.
	/// </summary>
	public ReswordSet()
	{
		listReswords = new ArrayList();
		listReswordsHash = new Hashtable();
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="T:VelneNo.Syntax.ReswordSet" /> class.
	/// </summary>
	/// <param name="scheme">The scheme.</param>
	/// <param name="collection">The collection.</param>
	/// <param name="cs">if set to <c>true</c> [cs].</param>
	internal ReswordSet(ISyntaxOptions scheme, IUnitList collection, bool cs)
		: this()
	{
		m_syntaxScheme = scheme;
		m_parent = collection;
		m_csense = cs;
	}

	/// <summary>
	/// Case sensitivity is set before the style index so the lookup is rebuilt under the new rule,
	/// then the stored style number is resolved against the new scheme.
	/// </summary>
	internal void Attach(ISyntaxOptions scheme, IUnitList collection, bool cs)
	{
		m_syntaxScheme = scheme;
		m_parent = collection;
		SetCaseSensitive(cs);
		StyleIndex = m_styleNumber;
	}

	/// <summary>Resets list items.</summary>
	protected internal void RebuildLookup()
	{
		listReswordsHash.Clear();
		foreach (string listResword in listReswords)
		{
			string text = ((!m_csense) ? listResword.ToLower() : listResword);
			if (!listReswordsHash.Contains(text))
			{
				listReswordsHash.Add(text, text);
			}
		}
	}

	/// <summary>
	/// Adds item to the resword set list.
	/// </summary>
	/// <param name="name">The String value of the added item.</param>
	/// <returns>
	/// The index of added item.
	/// </returns>
	public int Find(string name)
	{
		listReswords.Add(name);
		string reswordStr = ((!m_csense) ? name.ToLower() : name);
		if (!listReswordsHash.Contains(reswordStr))
		{
			listReswordsHash.Add(reswordStr, reswordStr);
		}
		return listReswords.Count - 1;
	}

	/// <summary>Removes all items from the list.</summary>
	public void ClearWords()
	{
		listReswords.Clear();
		listReswordsHash.Clear();
	}

	/// <summary>
	/// Through the interface, this call empties the set rather than rebuilding it.
	/// </summary>
	void IStyleSet.RebuildLookup()
	{
		ClearWords();
	}

	/// <summary>
	/// Determines whether contains the specified resword.
	/// </summary>
	/// <param name="resword">The resword.</param>
	/// <returns>
	/// 	<c>true</c> if contains the specified resword; otherwise, <c>false</c>.
	/// </returns>
	public bool ContainsWord(string resword)
	{
		// The probe is folded the same way as the keys, so a case-insensitive set finds "select"
		// for "SELECT".
		return listReswordsHash.Contains(m_csense ? resword : resword.ToLower());
	}

	[SpecialName]
	public bool IsCaseSensitive()
	{
		return m_csense;
	}

	[SpecialName]
	public void SetCaseSensitive(bool value)
	{
		// Rebuilding only on a real change avoids clearing and refilling the lookup needlessly.
		if (m_csense != value)
		{
			m_csense = value;
			RebuildLookup();
		}
	}

	[SpecialName]
	public IStyle GetStyle()
	{
		return m_style;
	}

	IStyle IStyleSet.IsCaseSensitive()
	{
		return this.GetStyle();
	}

	[SpecialName]
	public void SetStyle(IStyle value)
	{
		m_style = value;
	}

	public string Name
	{
		get { return m_name; }
		set { m_name = value; }
	}

	string IStyleSet.ClearWords()
	{
		return Name;
	}

	void IStyleSet.SetName(string value)
	{
		Name = value;
	}

	[SpecialName]
	public int GetIndex()
	{
		if (m_parent == null)
		{
			return -1;
		}
		return m_parent.IndexOf(this);
	}

	int IStyleSet.GetName()
	{
		return GetIndex();
	}

	/// <summary>
	/// Number of the syntax block style (token rule) of the set. With no resolved style, the
	/// stored number is returned, which stays -1 until one is set.
	/// </summary>
	public int StyleIndex
	{
		get
		{
			if (m_style == null)
			{
				return m_styleNumber;
			}
			return m_style.Index;
		}
		set
		{
			m_styleNumber = value;
			// Negative numbers and a missing scheme only record the number; the current style
			// object is then left as it was.
			if (m_syntaxScheme != null && value >= 0)
			{
				m_style = ((SyntaxScheme)m_syntaxScheme).GetTokenRule(value);
			}
		}
	}

	public string[] Words
	{
		get
		{
			string[] array = new string[listReswords.Count];
			listReswords.CopyTo(array);
			return array;
		}
		set
		{
			// Replaces the whole set; each word passes through Find so the lookup stays in step
			// with the list.
			ClearWords();
			string[] array = value;
			foreach (string str in array)
			{
				Find(str);
			}
		}
	}

	string[] IStyleSet.GetStyle()
	{
		return Words;
	}

	void IStyleSet.SetWords(string[] value)
	{
		Words = value;
	}
}
