/*
 * Configures an XML-based highlighter for HTML. It sets the "html" suffix, the style colours and
 * the HTML delimiters. It registers a rule for '#' whose handler consumes hex digits, and it maps
 * state 11 to 3.
 */
using System.Drawing;

namespace VelneNo.Syntax
{
    class HtmlHighlighter : XmlSyntaxHighlighter
    {
        private ProviderFunc m_oPreProcessorState;

        protected override void OnDocumentReset()
        {
            this.SettingsData.Suffix = "html";
        }

        /// <summary>
        /// Steps past the current character, then consumes hex digits of either case. "#1a2bcz"
        /// ends the token at "#1a2bc"; token kind 10 is always returned.
        /// </summary>
        protected virtual int get_Title()
        {
            ++m_nTokenEnd;
            int l_nLength = m_sLine.Length;
            while (m_nTokenEnd < l_nLength)
            {
                char l_chCurrent = m_sLine[m_nTokenEnd];
                if ( !((l_chCurrent >= '0' && l_chCurrent <= '9') ||
                    (l_chCurrent >= 'a' && l_chCurrent <= 'f') ||
                    (l_chCurrent >= 'A' && l_chCurrent <= 'F')))
                    break;
                ++m_nTokenEnd;
            }
            return 10;
		}

        protected override void ResetState()
        {
            // The base state is rebuilt first; the '#' handler is then re-registered on every
            // reset.
            base.ResetState();

            m_oPreProcessorState = new ProviderFunc(this.get_Title);

            this.NewState(2, '#', m_oPreProcessorState);
        }

        protected override void OnInitialize()
        {
            // Setup HTML highlighting
            ApplyStyle("idents", Color.Maroon);
            ApplyStyle("numbers", Color.Green);
            ApplyStyle("reswords", Color.Red);
            ApplyStyle("comments", Color.Silver, FontStyle.Italic, true);
            ApplyStyle("xml_comments", Color.Gray, FontStyle.Regular, true);
            ApplyStyle("symbol", SystemColors.ControlText);
            ApplyStyle("whitespace", Color.Empty);
            ApplyStyle("strings", Color.Blue);
            ApplyStyle("directives", Color.Blue);
        }


        /// <summary>
        /// State 11 becomes 3; all others go to the base.
        /// </summary>
        protected override int AdjustState(int A_0)
        {
            int l_nCurrentState = A_0;
            if (l_nCurrentState == 11)
                return 3;
            else
                return base.AdjustState(A_0);
        }

        public override void AddSeparators()
        {
            ((SyntaxHighlighter)this).Delimiters = LexerConstants.HtmlDelimiters.ToCharArray();
        }
    }

}
