/*
 * Reads lines one token at a time, keeping the row, token start and end columns, a state code and
 * an offset that BeginParsing advances. NextToken skips empty rows and sets the state to -1 when
 * no lines remain. Peek methods push the scan position with SaveState and read ahead. They then
 * pop it with EndState in a finally block, so lookahead leaves the scanner where it was, even if
 * reading throws. The accepted-token methods read until AcceptToken approves a token or input
 * ends.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using VelneNo.Syntax;
using VelneNo.Common;


namespace VelneNo.Syntax
{
	/// <summary>
	/// Splits lines into tokens and keeps a stack of saved scan positions.
	/// </summary>
	[Serializable]
	[ToolboxItem(true)]
	class Tokenizer : SyntaxComponent, ISyntaxState, IParseContext
	{
		/// <summary>
		/// Stack of ScanState snapshots; the last element is the top.
		/// </summary>
		protected System.Collections.ArrayList m_oCachedSnapshots;
		protected int m_nRowIndex;
		protected int m_nTokenStart;
		protected int m_nTokenEnd;
		protected string m_sLine;
		/// <summary>
		/// Token state code; -1 once input is exhausted.
		/// </summary>
		protected int m_nState;
		/// <summary>
		/// Passed to BeginParsing and replaced by its result on each token.
		/// </summary>
		protected int m_nOffset;
		protected IFileCollection m_oLines;
		/// <summary>
		/// Private collection reused by SetLinesFromArray.
		/// </summary>
		protected LineCollection m_oDefaultLines;

		public Tokenizer()
		{
            m_oCachedSnapshots = new System.Collections.ArrayList(); // Create the cached states buffer.
		}

		protected internal bool IsStateStackEmpty()
		{
			return (m_oCachedSnapshots.Count==0);
        }

		protected virtual void LoadLine(int A_0)
		{
            // A missing collection or out-of-range row gives a null line, which NextToken treats
            // as consumed.
            m_sLine = this.m_oLines != null && A_0 >= 0 && A_0 < this.m_oLines.Count ? this.m_oLines.NameAt(A_0) : null;
		}

		/// <summary>
		/// Steps onto the next line that is not empty.
		/// </summary>
		protected virtual bool AdvanceToNonEmptyLine()
		{
			// The row is incremented before loading, so the current row is always skipped. If
			// lines run out, the row ends equal to Count, which IsAtEnd reports.
			m_nTokenEnd = 0;
			m_nTokenStart = 0;
			m_sLine = null;

			// Step onto next row.
			while (m_oLines != null && ((m_sLine == null || m_sLine == String.Empty) && m_nRowIndex < m_oLines.Count))
			{
                m_nRowIndex++;
				LoadLine(m_nRowIndex);
			}

			return (m_sLine != null && m_sLine != String.Empty);
		}

        /// <summary>
        /// Accepts every token, so accepted reads take exactly one token unless overridden.
        /// </summary>
        protected virtual bool AcceptToken(int A_0)
        {
            return true;
        }

		/// <summary>
		/// The state becomes 0 and the token is empty at column A_1, so the next NextToken starts
		/// there.
		/// </summary>
		public virtual void SetPosition(int A_0, int A_1, int A_2)
		{
            m_nRowIndex = A_0;
			m_nState = 0;
			m_nTokenStart = A_1;
			m_nTokenEnd = A_1;
			this.SetCurrentOffset(A_2);
			LoadLine(A_0);
		}

        protected virtual void OnPositionChanged()
        {
        }

        protected virtual Point ClampToBuffer(Point A_0)
        {
            // Example: three lines, last "abc": (5,7) becomes (3,2), and an empty collection gives
            // (0,0). Rows within range pass through even with a column past the line end.
            if (m_oLines != null && A_0.Y >= m_oLines.Count)
            {
                if (m_oLines.Count != 0)
                    return new Point(m_oLines.NameAt(m_oLines.Count - 1).Length, m_oLines.Count - 1);
                else
                    return new Point(0, 0);
            }
            return A_0;
        }

		public virtual void Reset3()
		{
			// Rewinds to row 0, column 0, with the current Revision as the offset.
			SetPosition(0,0,this.Revision);
		}

		/// <summary>
		/// Drops what the tokenizer has read and starts again at the top; subclasses also clear
		/// what they built from it.
		/// </summary>
		public virtual void ClearState()
		{
			Reset3();
		}

		public virtual int NextToken()
		{
			// The new token starts where the previous one ended.
			m_nTokenStart = m_nTokenEnd;
			// A new line is read only once the current one is used up.
			if ((m_sLine == null || m_nTokenEnd >= m_sLine.Length) && !AdvanceToNonEmptyLine())
			{
				m_nState = -1;
				return m_nState;
			}
			int l_nLength = 0;
			// BeginParsing gets the token start, length and state by reference; its return becomes
			// the new offset.
			this.SetCurrentOffset(this.BeginParsing(m_nOffset, m_nRowIndex, m_sLine, ref m_nTokenStart, ref l_nLength, ref m_nState));
			m_nTokenEnd = m_nTokenStart + l_nLength;
			return m_nState;
        }

		public int NextTokenWithText(out string A_0)
		{
            int l_nState = this.NextToken();
            A_0 = this.GetCurrentText();
            return l_nState;
		}

		int ISyntaxState.NextToken(out string A_0)
		{
            return this.NextTokenWithText(out A_0);
		}

		public int PeekToken()
		{
			this.SaveState();
			try
			{
				return this.NextToken();
			}
			finally
			{
				this.EndState();
			}
		}

		public int PeekTokenWithText(out string A_0)
		{
            this.SaveState();
			int l_nState;
			try
			{
                l_nState = this.NextToken();
                A_0 = this.GetCurrentText();
			}
            finally
			{
				this.EndState();
			}
			return l_nState;
		}

		int ISyntaxState.PeekToken(out string A_0)
		{
			return this.PeekTokenWithText(out A_0);
		}

		public int PeekAcceptedToken()
		{
			this.SaveState();
			try
			{
				return this.NextAcceptedToken();
			}
			finally
			{
				this.EndState();
			}
		}

		public int PeekAcceptedTokenWithText(out string A_0)
		{
            this.SaveState();
			try
			{
				int l_nState = this.NextAcceptedToken();
				A_0 = this.GetCurrentText();
                return l_nState;
			}
            finally
			{
				this.EndState();
			}
		}

		int ISyntaxState.PeekAcceptedToken(out string A_0)
		{
			return this.PeekAcceptedTokenWithText(out A_0);
		}

		protected virtual int SkipUntilAccepted()
		{
            int l_nState = this.NextToken();

            // At end the loop stops with the last code read, which may be -1.
            while (!this.IsAtEnd() && !this.AcceptToken(l_nState))
                l_nState = this.NextToken();

			return l_nState;
		}

		protected void SetCurrentCode(int A_0)
		{
			m_nState = A_0;
		}

		public virtual int NextAcceptedToken()
		{
			int l_nState = SkipUntilAccepted();
			return l_nState;
		}

		public int NextAcceptedTokenWithText(out string A_0)
		{
			int l_nState = NextAcceptedToken();
			A_0 = GetCurrentText();
			return l_nState;
		}

		int ISyntaxState.NextAcceptedToken(out string A_0)
		{
			return NextAcceptedTokenWithText(out A_0);
		}

		/// <summary>
		/// Pushes the current tokenizer state onto the stack.
		/// </summary>
		public virtual void SaveState()
		{
			// The line text is not saved; restoring reloads it from the row.
			ScanState l_oState = new ScanState();

			l_oState.RowIndex = m_nRowIndex;
			l_oState.State = m_nState;
			l_oState.TokenStart = m_nTokenStart;
			l_oState.TokenEnd = m_nTokenEnd;
			l_oState.Offset = m_nOffset;

			m_oCachedSnapshots.Add(l_oState);
		}

		/// <summary>
		/// Pops the last pushed tokenizer state and restores it.
		/// </summary>
		public void EndState()
		{
			((ISyntaxState)this).RestoreCursorPosition(true);
		}

		/// <summary>
		/// A_0 false drops the top snapshot without restoring it; an empty stack does nothing.
		/// </summary>
		public virtual void RestoreCursorPosition(bool A_0)
		{
			if (m_oCachedSnapshots.Count > 0)
			{
				if (A_0)
				{
                    ScanState l_oState = (ScanState)m_oCachedSnapshots[m_oCachedSnapshots.Count - 1];

					m_nRowIndex = l_oState.RowIndex;
					m_nState = l_oState.State;
					m_nTokenStart = l_oState.TokenStart;
					m_nTokenEnd = l_oState.TokenEnd;
					this.SetCurrentOffset(l_oState.Offset);

					LoadLine(m_nRowIndex);
				}
				// Remove last snapshot.
				m_oCachedSnapshots.RemoveAt(m_oCachedSnapshots.Count - 1);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected System.Collections.ArrayList GetSavedStates()
		{
			return m_oCachedSnapshots;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsAtEnd()
		{
			return m_nState == -1 || m_oLines == null || m_nRowIndex >= m_oLines.Count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetResultCode()
		{
			return m_nState;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetResultCode(int A_0)
		{
			m_nState = A_0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetCurrentOffset()
		{
			return m_nOffset;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCurrentOffset(int A_0)
		{
			// OnPositionChanged fires only when the value actually changes.
			if (m_nOffset!=A_0)
			{
				m_nOffset = A_0;

                this.OnPositionChanged();
			}
		}

        [System.Runtime.CompilerServices.SpecialName]
        public string GetCurrentText()
        {
            // The end is clamped to the line: "abc" with start 1 and end 5 gives "bc".
            if (m_sLine == null || m_nTokenStart >= m_sLine.Length)
                return String.Empty;
            else
                return m_sLine.Substring(m_nTokenStart, Math.Min(m_nTokenEnd, m_sLine.Length) - m_nTokenStart);
        }

		[System.Runtime.CompilerServices.SpecialName]
		public Point GetStartPoint()
		{
			return this.ClampToBuffer(new Point(m_nTokenStart, m_nRowIndex));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Point GetEndPoint()
		{
			return this.ClampToBuffer(new Point(m_nTokenEnd, m_nRowIndex));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual IFileCollection GetLines()
		{
			return this.m_oLines;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetLines(IFileCollection A_0)
		{
            this.m_oLines = A_0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string[] GetLinesArray()
		{
			if (m_oLines == null)
				return null;

			string[] l_oTokens = new string[m_oLines.Count];

			m_oLines.CopyTo(l_oTokens,0);

			return l_oTokens;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetLinesFromArray(string[] A_0)
		{
			// Points the tokenizer at its own collection, replacing any lines from an earlier
			// call.
			if (m_oDefaultLines==null)
				m_oDefaultLines = new LineCollection();

			this.m_oLines = m_oDefaultLines;

			// The given lines replace those of an earlier call.
			m_oDefaultLines.Clear();
			foreach (string l_sToken in A_0)
				m_oDefaultLines.Add(l_sToken);
		}

		private class ScanState
		{
			public int RowIndex;
			public int State;
			public int TokenStart;
			public int TokenEnd;
			public int Offset;
		}
	}
}
