using System;
using System.Collections;

namespace VelneNo.Syntax;

/// <summary>
/// Represents a class used to manage the syntax block lists.
/// </summary>
internal class SyntaxState : ICloneableSyntax, ICloneable
{
	private int m_current = -1;

	private ArrayList m_listSets = new ArrayList();

	/// <summary>
	/// Initializes a new instance of the <see cref="T:VelneNo.Syntax.SyntaxState" /> class.
	/// </summary>
	public SyntaxState()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetBlockIndex()
	{
		return m_current;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBlockIndex(int value)
	{
		m_current = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public IStyleCollection GetBlock()
	{
		// Reading or writing the current block with the position at -1 or past the end throws from
		// the list.
		return (IStyleCollection)m_listSets[m_current];
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBlock(IStyleCollection value)
	{
		m_listSets[m_current] = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public IStyleCollection[] GetBlocks()
	{
		// The array is created with element type SyntaxScheme2, so storing any other
		// IStyleCollection in it fails at run time.
		IStyleCollection[] array = new SyntaxScheme2[m_listSets.Count];
		for (int i = 0; i < m_listSets.Count; i++)
		{
			array[i] = (IStyleCollection)m_listSets[i];
		}
		return array;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBlocks(IStyleCollection[] value)
	{
		m_listSets.Clear();
		for (int i = 0; i < value.Length; i++)
		{
			m_listSets.Add(value[i]);
		}
	}

	/// <summary>
	/// Adds item to the syntax block list.
	/// </summary>
	/// <param name="set"> Added item.</param>
	public void AddBlock(IStyleCollection set)
	{
		m_listSets.Add(set);
	}

	/// <summary>
	/// Removes item from the syntax block list.
	/// </summary>
	/// <param name="index"> Index of the removed item.</param>
	/// <returns> 
	/// True if the item was removed from the list,
	/// False otherwise.
	/// </returns>
	public bool RemoveBlock(int index)
	{
		// Out-of-range indexes are reported by returning false instead of throwing.
		if (index >= 0 && index < m_listSets.Count)
		{
			m_listSets.RemoveAt(index);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes all items from the syntax block list.
	/// </summary>
	public void Dispose()
	{
		m_listSets.Clear();
	}

	/// <summary>
	/// Creates a new object that is a copy of the current instance.
	/// </summary>
	/// <returns>
	/// A new object that is a copy of this instance.
	/// </returns>
	public object Clone()
	{
		SyntaxState obj = new SyntaxState();
		// The copy keeps the same position and clones each block, so editing the copy does not
		// touch these blocks; each block must be a SyntaxScheme2 or the cast throws.
		obj.m_current = m_current;
		foreach (SyntaxScheme2 list in m_listSets)
		{
			obj.AddBlock((IStyleCollection)list.Clone());
		}
		return obj;
	}
}
