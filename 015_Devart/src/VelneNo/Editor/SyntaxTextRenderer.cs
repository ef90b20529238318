/*
 * Draws and measures lines of syntax-coloured text, where each character has a short state whose
 * low byte selects a style from the parse context and whose upper bits carry layout flags.
 * RenderSurface walks rows, and RenderAt loads each row through LoadLineText. RenderText then
 * groups adjacent columns that AreTokensEqual into runs, and PaintToken paints each run.
 * MeasureText walks the same runs through MeasureToken, either for a total width or, in fit mode,
 * for how many characters fit in a width. Each run's font and colours are set on the shared
 * graphics context just before it is measured or drawn, and listeners added with AddRenderListener
 * may take over drawing of each run.
 */
using System;
using System.Drawing;

using VelneNo.Common;
using VelneNo.Syntax;


namespace VelneNo.Editor
{
	class SyntaxTextRenderer : IRenderHost
	{
		/// <summary>
		/// Graphics context every run is measured and drawn with; its Style, TextColor and
		/// BackColor are overwritten run by run.
		/// </summary>
		private IGraphicsContext m_oEditor;
		/// <summary>
		/// Supplies the default font style and colours when a state has no style; when null those
		/// defaults are not applied.
		/// </summary>
		private System.Windows.Forms.Control m_oControl;
		/// <summary>
		/// One instance reused by every HitTestRender call, so its fields are overwritten on each
		/// call.
		/// </summary>
		private ChangeEventArgs m_oPaintEventArgs;
		private TokenState m_oPaintTokenArgs;
		/// <summary>
		/// When set, GetForeColor returns the control's fore colour and AreTokensEqual stops
		/// comparing colours.
		/// </summary>
		private bool m_bDisableHighlighter;
		/// <summary>
		/// When set, MeasureToken, PaintToken and AreTokensEqual ignore token styles and fall back
		/// to the control's font and colours.
		/// </summary>
		private bool m_bSuppressHighlighter;
		/// <summary>
		/// Its Settings().Styles table maps state bytes to styles; null means no styling at all.
		/// </summary>
		private IParseContext m_oAnalyzer;
		private ItemEventHandler m_oRenderHandler;

		public SyntaxTextRenderer(VelneNo.Common.IGraphicsContext A_0, System.Windows.Forms.Control A_1)
		{
			m_oEditor = A_0;
			m_oControl = A_1;
			m_oPaintEventArgs = new ChangeEventArgs();
			m_oPaintTokenArgs = new TokenState();
		}
		/// <summary>
		/// Measures columns A_2 through A_3 inclusive in the font of state A_1, so A_2=3 and A_3=7
		/// measure 5 characters. With A_6 it fits them into width A_4 and reports the fitted count
		/// in A_5; otherwise A_5 stays 0.
		/// </summary>
		private int MeasureToken(string A_0, int A_1, int A_2, int A_3, int A_4, out int A_5, bool A_6, bool A_7)
		{
			LayoutFlags l_nTokenType = LayoutFlags.None;
			IStyle l_oState = GetTokenStyle(A_1, ref l_nTokenType);
			A_5 = 0;
			if (l_oState!=null && !m_bSuppressHighlighter)
				m_oEditor.Style = GetFontStyle(l_oState.FontStyle, l_nTokenType);
			else if (m_oControl!=null)
				m_oEditor.Style = GetFontStyle(m_oControl.Font.Style, l_nTokenType);
			if (A_6)
				return m_oEditor.MeasureTextFitFull(A_0, A_2, A_3-A_2+1, A_4, out A_5, A_7);
			else
				return m_oEditor.MeasureTextRange(A_0, A_2, A_3-A_2+1);
		}
		/// <summary>
		/// Paints columns A_4 through A_5 inclusive at A_0 in the style of state A_2 and returns
		/// the pixel width, which the caller adds to X. A_4=0 with A_5=-1 paints the whole string.
		/// </summary>
		private int PaintToken(Point A_0, string A_1, int A_2, int A_3, int A_4, int A_5)
		{
			LayoutFlags l_nTokenType = LayoutFlags.None;
			IStyle l_oState = GetTokenStyle(A_2, ref l_nTokenType);

			if (m_bSuppressHighlighter)
				l_oState = null;

			// Example: text "return x" with A_4=0 and A_5=5 gives "return".
			String l_sToken = A_4 == 0 && A_5 == -1 ? A_1 : A_1.Substring(A_4, A_5 - A_4 + 1);
			
			if (l_oState!=null)
			{
				m_oEditor.Style = GetFontStyle(l_oState.FontStyle, l_nTokenType);
				m_oEditor.TextColor = GetForeColor(l_oState.ForeColor, l_nTokenType);
				// An empty style background falls back to the control's, so the previous run's
				// background is not carried over.
				if (l_oState.BackColor != Color.Empty)
					m_oEditor.BackColor = l_oState.BackColor;
				else if (m_oControl != null)
					m_oEditor.BackColor = m_oControl.BackColor;
			}
			else if (m_oControl!=null)
			{
				m_oEditor.Style = GetFontStyle(m_oControl.Font.Style, l_nTokenType);
				m_oEditor.TextColor = GetForeColor(m_oControl.ForeColor, l_nTokenType);
				m_oEditor.BackColor = m_oControl.BackColor;
			}

			// Measured after the style is set, so the width matches the font the run is drawn in.
			int l_nWidth = m_oEditor.MeasureText(l_sToken);
			Rectangle l_oRCClient = new Rectangle(A_0.X,A_0.Y,l_nWidth,m_oEditor.LineHeight);
			StyleFlags l_nPhase = StyleFlags.Flag2;

			m_oPaintTokenArgs.Reset();

			m_oPaintTokenArgs.Text = l_sToken;
			m_oPaintTokenArgs.Kind = (short)A_2;
			// The caller's row number goes into EndOffset and the run's start column into
			// StartOffset.
			m_oPaintTokenArgs.EndOffset = A_3;
			m_oPaintTokenArgs.StartOffset = A_4;


			// The first listener pass, with ScrollMode.Off, runs before drawing; if a listener
			// sets Handled, the default text drawing is skipped.
			if (!HitTestRender(m_oEditor,l_oRCClient,ScrollMode.Off,l_nPhase,m_oPaintTokenArgs))
				m_oEditor.DrawTextInRectWrapped(l_sToken,-1,l_oRCClient,true,false);
			
			// The second pass, with ScrollMode.On, runs whatever the first returned, so listeners
			// can draw over the text.
			HitTestRender(m_oEditor,l_oRCClient,ScrollMode.On,l_nPhase,m_oPaintTokenArgs);
			
			return l_nWidth;
        }

#region Member Functions

		/// <summary>
		/// The low byte is a style number, where 0 means none and n selects style n-1. Bits from 8
		/// up are returned in A_1 as LayoutFlags: 0x0203 gives flags 0x02 and style index 2. A
		/// negative state returns null with A_1 unchanged, and a number past the table also returns
		/// null.
		/// </summary>
		protected internal virtual VelneNo.Syntax.IStyle GetTokenStyle(int A_0, ref LayoutFlags A_1)
		{
			if (A_0<0)
				return null;

			byte l_nState = (byte)A_0;
			A_1 = (LayoutFlags)(A_0 >> 8);

			if (l_nState==0 || RenderMode()==null)
				return null;

			if (l_nState > 0 && (int)(l_nState - 1) < RenderMode().Settings().Styles.Count)
				return RenderMode().Settings().Styles.GetStyle(l_nState-1);
			else
				return null;
		}

		/// <summary>
		/// Empty here, so the text stays empty and the states stay null; rows get content only from
		/// an override.
		/// </summary>
		protected virtual void LoadLineText(int A_0, ref string A_1, ref short[] A_2)
		{

		}

		protected virtual bool IsSameTokenKind(LayoutFlags A_0, LayoutFlags A_1)
		{
			return (A_0 == A_1);
		}

		/// <summary>
		/// True when both colour styles are equal, or when either state carries Flag3 or Flag8.
		/// </summary>
		protected virtual bool IsWordBoundary(ColorStyle A_0, ColorStyle A_1, int A_2, int A_3)
		{
			if (A_0 ==A_1)
				return true;

			LayoutFlags l_nLeftState = LayoutFlags.None;
			LayoutFlags l_nRightState = LayoutFlags.None;

			this.GetTokenStyle(A_2,ref l_nLeftState);
			this.GetTokenStyle(A_3,ref l_nRightState);

			return ((l_nLeftState & LayoutFlags.Flag3) != 0 || (l_nLeftState & LayoutFlags.Flag8) != 0 || (l_nRightState & LayoutFlags.Flag3) != 0 || (l_nRightState & LayoutFlags.Flag8) != 0);
		}


        public virtual System.Drawing.FontStyle GetFontStyle(FontStyle A_0, LayoutFlags A_1)
		{
			return A_0;
		}

        /// <summary>
        /// With colouring disabled the control's fore colour wins; otherwise Empty falls back to
        /// the context's current text colour.
        /// </summary>
        public virtual System.Drawing.Color GetForeColor(System.Drawing.Color A_0, LayoutFlags A_1)
		{
			if (m_bDisableHighlighter && m_oControl!=null)
				return m_oControl.ForeColor;

			if (A_0 != System.Drawing.Color.Empty)
				return A_0;
			else
				return this.m_oEditor.TextColor;
		}

        public virtual System.Drawing.Color GetBackColor(System.Drawing.Color A_0, LayoutFlags A_1)
		{
			if (A_0 != System.Drawing.Color.Empty)
				return A_0;
			else
				return this.m_oEditor.BackColor;
		}
		
		/// <summary>
		/// Two states join one run when their layout flags match and their styles are the same
		/// object. They also join when both styles exist with equal font style and, if A_2 is set
		/// and colouring is not disabled, equal fore and back colours. With A_2 false, colour
		/// differences never split a run.
		/// </summary>
		public bool AreTokensEqual(int A_0, int A_1, bool A_2)
		{
            LayoutFlags l_nLeftState = LayoutFlags.None;
            LayoutFlags l_nRightState = LayoutFlags.None;

			VelneNo.Syntax.IStyle l_oLeftState = this.GetTokenStyle(A_0, ref l_nLeftState);
            VelneNo.Syntax.IStyle l_oRightState = this.GetTokenStyle(A_1, ref l_nRightState);

			if (m_bSuppressHighlighter)
			{
				l_oLeftState = null;
				l_oRightState = null;
			}

			return (this.IsSameTokenKind(l_nLeftState,l_nRightState) && (l_oLeftState == l_oRightState || (l_oLeftState!=null && l_oRightState!=null && l_oLeftState.FontStyle == l_oRightState.FontStyle && 
				(!A_2 || m_bDisableHighlighter || (l_oLeftState.ForeColor == l_oRightState.ForeColor && l_oLeftState.BackColor == l_oRightState.BackColor)))));
		}

		/// <summary>
		/// Renders rows A_1 up to but not including A_2, moving down one line height per row. It
		/// stops once Y passes A_4.Bottom, or reaches it exactly when A_5 is set. Example: height
		/// 16, bottom 40, Y 0 draws rows at 0, 16 and 32, then Y=48 stops.
		/// </summary>
		public virtual void RenderSurface(IGraphicsContext A_0, int A_1, int A_2, Point A_3, Rectangle A_4, bool A_5)
		{
			int hgt = A_0.LineHeight;

			for (int row_i = A_1; row_i < A_2; row_i++)
			{
				((IRenderHost)this).RenderAt(row_i, A_3, A_4);

				A_3.Y += hgt;

				if (A_3.Y > A_4.Bottom)
					break;

				if (A_3.Y == A_4.Bottom && A_5)
					break;
			}
		}

		public virtual void RenderAt(int A_0, Point A_1, Rectangle A_2)
		{
			string l_sStates = string.Empty;
			short[] l_nStates = null;
			this.LoadLineText(A_0, ref l_sStates, ref l_nStates);
			((IRenderHost)this).RenderText(A_0, l_sStates, l_nStates, A_1, A_2);
		}

		/// <summary>
		/// A_2 needs one state per character. Each time the state changes, the run ending at the
		/// previous column is painted, and painting stops at the right edge.
		/// </summary>
		public virtual void RenderText(int A_0, string A_1, short[] A_2, Point A_3, Rectangle A_4)
		{
			int l_nTreshold = A_4.Right;
			int l_nLength = A_1.Length;
			
			if (A_1 != string.Empty)
			{
				// States are read as unsigned 16-bit, so high flag bits never make them negative,
				// which would make GetTokenStyle return null.
				int l_nState = (ushort)A_2[0];
				int l_nState2 = l_nState;
				int col_j = 0;

				for (int state_n = 1; state_n < l_nLength; state_n++)
				{
					l_nState = (ushort)A_2[state_n];

					if (!this.AreTokensEqual(l_nState2, l_nState, true))
					{
						A_3.X += this.PaintToken(A_3, A_1, l_nState2, A_0, col_j, state_n-1);

						if (A_3.X >= l_nTreshold) // greater than or equal because there is at least one more state
							break;

						l_nState2 = l_nState;
						col_j = state_n;
					}
				}

				// Paints the last run, which the loop never closes. Example: "ab c" with states
				// 1,1,2,2 paints columns 0–1 in the loop and 2–3 here.
				if (col_j < l_nLength && A_3.X < l_nTreshold)
					A_3.X += this.PaintToken(A_3, A_1, l_nState2, A_0, col_j, l_nLength-1);
			}
		}

        /// <summary>
        /// Measures from column A_2 for A_3 columns; a negative A_3 runs to the end, and a count
        /// past the end is padded with spaces. In fit mode (A_6) the width is limited to A_4, and
        /// A_5 returns the fitted count. A_7 pads the fit with spaces, and A_8 goes to
        /// MeasureTextFitFull.
        /// </summary>
        public virtual int MeasureText(string A_0, short[] A_1, int A_2, int A_3, int A_4, out int A_5, bool A_6, bool A_7, bool A_8)
		{
			A_5 = 0;

			if (A_6)
			{
				// Int32.MaxValue as the limit or count returns MaxValue unmeasured; a MaxValue
				// limit also reports MaxValue characters.
				if (A_4 == Int32.MaxValue)
				{
					A_5 = Int32.MaxValue;
					return Int32.MaxValue;
				}
				else if (A_3 == Int32.MaxValue)
					return Int32.MaxValue;
			}
			else if (A_3 == Int32.MaxValue)
				return Int32.MaxValue;

			// Empty text measures A_3 spaces, or in fit mode as many spaces as fit in A_4.
			if (A_0 == string.Empty)
			{
				if (!A_6)
					return m_oEditor.MeasureChar(' ', A_3);
				else
					return m_oEditor.MeasureCharFit(' ', A_4, out A_5);
			}

            int l_nWidth = 0;
			int l_nRowLength = 0;

            // Example, text length 10 and A_2=4: A_3=-1 gives 6, A_3=3 gives 3, and A_3=20 gives 6
            // with 14 spaces padded later.
            int l_nLength = (A_3 < 0 ? (A_0.Length - A_2) : (System.Math.Min(A_3, A_0.Length - A_2)));

			// With no parse context or in the block margin the span is measured in one font,
			// with no runs.
			if (this.RenderMode()==null || m_oEditor.IsFixedPitch())
			{
				if (!A_6)
				{
					if (l_nLength >= 0)
						l_nWidth = m_oEditor.MeasureTextRange(A_0, A_2, l_nLength);
					else
						l_nWidth = m_oEditor.MeasureText(A_0);

					if (A_3 > l_nLength)
						l_nWidth += this.m_oEditor.MeasureChar(' ', A_3-l_nLength);

					return l_nWidth;
				}
				else
					l_nWidth = this.m_oEditor.MeasureTextFitFull(A_0, A_2, l_nLength, A_4, out A_5, A_8);
			}
			else
			{
				// The first run takes the style of the column the measurement starts at.
				int l_nState = (ushort)A_1[A_2];	
				int l_nState2 = l_nState;
				int col_j = A_2;

				// Proceed with each column.
				for (int state_n = A_2+1; state_n < A_2+l_nLength; state_n++)
				{
					l_nState = (ushort)A_1[state_n];
					
					// Only width matters here, so runs split only where font style or flags
					// differ; equal raw states skip the comparison.
					if (l_nState != l_nState2 && !this.AreTokensEqual(l_nState2,l_nState,false))
					{
						// Each run gets the width still left, so the limit applies across the
						// whole span.
						l_nWidth += this.MeasureToken(A_0, l_nState2, col_j, state_n-1, A_4-l_nWidth, out l_nRowLength, A_6, A_8);
						A_5 += l_nRowLength;

						l_nState2 = l_nState;
					
						// The measurement stops once the limit is passed or a run fits only
						// partly. A_4=-1 marks the stop, so the closing run and padding below are
						// skipped because A_4 > l_nWidth then fails.
						if (A_6)
							if (A_4 < l_nWidth || l_nRowLength < state_n-col_j)
							{
								A_4 = -1;
								break;
							}
						col_j = state_n;
					}
				}
				if (col_j < A_2+l_nLength)
				{
					if ((A_6 && A_4 > l_nWidth) || !A_6)
					{
						l_nWidth += this.MeasureToken(A_0, l_nState2, col_j, A_2+l_nLength-1, A_4-l_nWidth, out l_nRowLength, A_6, A_8);
						A_5 += l_nRowLength;

						if (A_6 && l_nRowLength < A_2+l_nLength-col_j)
							A_4 = -1;
					}
				}


				// Padding past the text uses the font of the last run's state.
				if (!A_6 && A_3 > l_nLength)
				{
                    LayoutFlags l_nType = LayoutFlags.None;
					IStyle l_oState = this.GetTokenStyle(l_nState2, ref l_nType);

					if (l_oState != null)
					{
						m_oEditor.Style = this.GetFontStyle(l_oState.FontStyle, l_nType);
						l_nWidth += m_oEditor.MeasureChar(' ', A_3 - l_nLength);
					}
					else
					{
						if (m_oControl != null)
							this.m_oEditor.Style = this.GetFontStyle(m_oControl.Font.Style, l_nType);
						l_nWidth += m_oEditor.MeasureChar(' ', A_3 - l_nLength);
					}
				}
			}
			
			// With A_7, the width left is filled with spaces, and those spaces are added to A_5.
			if (A_6 && A_7 && A_4 > l_nWidth)
			{
                l_nWidth += m_oEditor.MeasureCharFit(' ', A_4 - l_nWidth, out l_nRowLength);
				A_5 += l_nRowLength;
			}

			return l_nWidth;

		}


        public virtual int MeasureTextOut(string A_0, short[] A_1, int A_2, int A_3, int A_4, out int A_5, bool A_6)
		{
			return this.MeasureText(A_0, A_1, A_2, A_3, A_4, out A_5, A_6, true, true);
		}


		/// <summary>
		/// Width of A_2 columns of row A_0 from column A_1, with no limit.
		/// </summary>
		public virtual int MeasureLine(int A_0, int A_1, int A_2)
		{
			string l_sLine = string.Empty;
			short[] l_nStates = null;
			this.LoadLineText(A_0,ref l_sLine,ref l_nStates);

			int l_nRowLength;

			return this.MeasureTextOut(l_sLine,l_nStates,A_1,A_2,-1, out l_nRowLength,false);
		}

		int IRenderHost.MeasureSpan(int A_0, int A_1, int A_2)
		{
			return this.MeasureLine(A_0, A_1, A_2);
		}

		/// <param name="A_3">Specifies the maximum width in pixels for text.</param>
		public virtual int MeasureSpanOut(int A_0, int A_1, int A_2, int A_3, out int A_4, bool A_5)
		{
			// Fit-mode measure of a row, always padding with spaces up to the limit.
			string l_sLine = string.Empty;
			short[] l_nStates = null;
			this.LoadLineText(A_0,ref l_sLine,ref l_nStates);

			return this.MeasureText(l_sLine,l_nStates,A_1,A_2,A_3, out A_4, true, true, A_5);
		}

		public virtual int MeasureString(string A_0, short[] A_1, int A_2, int A_3)
		{
			int l_nRowLength;

			return this.MeasureTextOut(A_0,A_1,A_2,A_3,-1, out l_nRowLength,false);
		}

        int IRenderHost.MeasureText(string A_0, short[] A_1, int A_2, int A_3)
		{
			return this.MeasureString(A_0, A_1, A_2, A_3);
		}


        public virtual bool HitTestRender(IGraphicsContext A_0, Rectangle A_1, ScrollMode A_2, StyleFlags A_3, TokenState A_4)
		{
            if (this.m_oRenderHandler != null)
			{
				m_oPaintEventArgs.Scope = A_2;
				m_oPaintEventArgs.Token = A_3;
				m_oPaintEventArgs.State = A_4;
				m_oPaintEventArgs.Document = A_0;
				m_oPaintEventArgs.Bounds = A_1;
				// Cleared on every call, so an earlier listener's result never carries over.
				m_oPaintEventArgs.Handled = false;
				this.m_oRenderHandler(this,m_oPaintEventArgs);
				return m_oPaintEventArgs.Handled;
			}
			// With no listener PaintToken draws the text itself.
			return false;
		}



#endregion

#region Properties
		[System.Runtime.CompilerServices.SpecialName]
        public virtual VelneNo.Syntax.IParseContext RenderMode()
		{
			return m_oAnalyzer;
		}

		[System.Runtime.CompilerServices.SpecialName]
        public virtual void SetRenderMode(VelneNo.Syntax.IParseContext A_0)
		{
			m_oAnalyzer = A_0;
		}

		/// <summary>
		/// BeginRender clears the colouring-disable flag; EndRender clears the style-suppress flag.
		/// </summary>
		public virtual void BeginRender()
		{
			this.SetColoringEnabled(false);
		}

        public virtual void EndRender()
		{
			this.SetRenderDirty(false);
		}

		/// <summary>
		/// Returns the flag set by SetColoringEnabled, the one GetForeColor checks.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool IsRenderEnabled()
		{
			return m_bDisableHighlighter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetColoringEnabled(bool A_0)
		{
			// Set the internal member field.
			m_bDisableHighlighter = A_0;
		}
		
		void IRenderHost.SetRenderEnabled(bool A_0)
		{
			this.SetColoringEnabled(A_0);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool IsRenderDirty()
		{
			return m_bSuppressHighlighter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetRenderDirty(bool A_0)
		{
			m_bSuppressHighlighter = A_0;
		}
#endregion

#region Events
		/// <summary>
		/// Synchronized locks the instance, so the read-combine-write of the handler field cannot
		/// interleave with another add or remove.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), System.Runtime.CompilerServices.SpecialName]
		public void AddRenderListener(ItemEventHandler A_0)
		{
            this.m_oRenderHandler = (ItemEventHandler)System.Delegate.Combine(this.m_oRenderHandler, A_0);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), System.Runtime.CompilerServices.SpecialName]
		public void RemoveRenderListener(ItemEventHandler A_0)
		{
			this.m_oRenderHandler = (ItemEventHandler)System.Delegate.Remove(this.m_oRenderHandler, A_0);
		}
#endregion

	}
}
