using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Shifts token positions on documentation comment lines
	/// </summary>
	[ToolboxItem(false)]
	internal class CommentOffsetAdjuster : XmlSyntaxHighlighter
	{
		// Characters stripped from each documentation comment line, by line number.
		private Hashtable m_positions;

		/// <summary>
		/// Initilizes the scanner
		/// </summary>
		public CommentOffsetAdjuster()
		{
			m_positions = new Hashtable();
		}

		/// <summary>
		/// Strips the leading whitespace and the three-character marker from a documentation line
		/// and reports how many characters were removed, so "    /// text" becomes " text" with
		/// chars = 7.
		/// </summary>
		bool IsComment(ref string line, out int chars)
		{
			chars = 0;
			// documentation line (///)?
			if(line.TrimStart().StartsWith("///"))
			{
				chars = line.Length;
				// chars holds the untrimmed length here, so subtracting the remainder leaves
				// indent plus marker length.
				line = line.TrimStart().Substring("///".Length);
				chars -= line.Length;

				return true;
			}

			// documentation line (''')?
			if(line.TrimStart().StartsWith("'''"))
			{
				chars = line.Length;
				line = line.TrimStart().Substring("'''".Length);
				chars -= line.Length;

				return true;
			}

			// chars stays 0 and line is left unchanged for ordinary lines.
			return false;
		}

		protected override void LoadLine(int line)
		{
			// let the base do it first
			base.LoadLine(line);

			// scan other lines
			while(m_sLine != null)
			{
				// Lines that are not documentation comments are skipped, so the loop only ends on
				// a comment line or when the base leaves m_line null.
				int chars;
				// comment?
				if(IsComment(ref m_sLine, out chars))
				{
					// store it
					m_positions[line] = chars;
					// Only the first comment line reached is recorded per call; the offset is
					// keyed by that line number.
					break;
				}

				// next in order
				line++;
				// Loading the next line replaces m_line, which is how the loop ends at the last
				// line.
				base.LoadLine(line);
			}
			// remembering
			m_nRowIndex = line;
		}
		/// <summary>
		/// Handles a single pair
		/// </summary>
		protected virtual void ShiftAnchor(ISyntaxPair token)
		{
			// check if we have any offset
			object offset = m_positions[token.Location.Y];
			// offset the 
			if(offset != null)
				token.Location = new Point(token.Location.X + (int)offset, token.Location.Y);
		}

		/// <summary>
		/// Handles a single range
		/// </summary>
		protected virtual void ShiftHandle(ISyntaxRange token)
		{
			// check if we have any offset
			object offset = m_positions[token.Location.Y];
			// offset 
			if(offset != null)
				token.Location = new Point(token.Location.X + (int)offset, token.Location.Y);
		}

		/// <summary>
		/// Handles a single token with its children
		/// </summary>
		protected virtual void ShiftBlock(ISyntaxToken token)
		{
			// reset the flags
			token.SetOptions(ModifierFlags.None);

			// check if we have any offset
			object offset = m_positions[token.GetBounds().a().Y];
			// offset the 
			if(offset != null)
				token.GetBounds().a(new Point(token.GetBounds().a().X + (int)offset, token.GetBounds().a().Y));


			// end token
			offset = m_positions[token.GetBounds().b().Y];
			// offset the 
			if(offset != null)
				token.GetBounds().b(new Point(token.GetBounds().b().X + (int)offset, token.GetBounds().b().Y));

			// check inner pairs
			if(token.HasTokens())
				foreach(ISyntaxPair item in token.GetTokenList())
					ShiftAnchor(item);

			// check inner ranges
			if(token.HasBlocks())
				foreach(ISyntaxRange keyword in token.GetBlockList())
					ShiftHandle(keyword);

			// check inner children
			if(token.HasChildren())
				foreach(ISyntaxToken pair in token.GetChildList())
					ShiftBlock(pair);

		}

		/// <summary>
		/// Clears the stored offsets and resets the state
		/// </summary>
		public override void ClearState()
		{
			// Offsets are keyed by line number, so stale entries from earlier text would shift
			// tokens on the wrong lines.
			m_positions.Clear();
			// do base pass
			base.ClearState();
		}

		/// <summary>
		/// Runs the base pass and shifts the parsed tokens
		/// </summary>
		protected override bool GetLinesArray()
		{
			// do base is process
			bool res = base.GetLinesArray();


			// the handle the root
			ShiftBlock(Tokens.Root());

			// return
			return res;
		}
	}
}
