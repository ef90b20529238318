/*
 * Holds property proxies that can live detached and later be bound to a live object:
 * EditorViewProxy over a RichTextScrollManager, FontStyleProxy over HyperTextSettings and
 * TextListProxy over a KeywordsDialog. Each one caches its values in fields, reads and writes
 * through the target while it is bound, copies the target's state back in Load and pushes its
 * cached state out in Attach. StyleRuleCollection is an ArrayList of HelpTooltip rows that binds
 * each added row to its view and calls back into that view around changes. SyntaxStyle keeps the
 * colours, font style and allow flags of one syntax element and calls Apply only when a visual
 * value really changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using VelneNo.Common;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;

//		Note:
//		
//		Field default values must be equal global default values !!!
//

/// <summary>
/// Editor property classes.
/// </summary>
namespace VelneNo.Editor
{
	/// <summary>
	/// Summary description for EditorViewProxy.
	/// </summary>
	internal class EditorViewProxy
	{
        /// <summary>
        /// Null while detached, so every property falls back to its cached field.
        /// </summary>
        private RichTextScrollManager scrollManager;

        // Type
        private int leftMargin;
        private int rightMargin;
        private SelectionFlags mode;
        private RichTextBoxScrollBars scrollBars = RichTextBoxScrollBars.Both;
        private int indent = EditorDefaults.MaxColorValue;
        /// <summary>
        /// The cached rule lists have no view, so adding to them or clearing them never calls into
        /// a scroll manager.
        /// </summary>
        private StyleRuleCollection primaryRules = new StyleRuleCollection(null);
        private StyleRuleCollection secondaryRules = new StyleRuleCollection(null);

        public EditorViewProxy()
        {
        }

        public EditorViewProxy( RichTextScrollManager scrollManager ) : this()
        {
            this.scrollManager = scrollManager;
        }


        #region Interface

        /// <summary>
        /// Returns early when detached. The rule lists are filled element by element into the
        /// proxy's own collections instead of taking the manager's references, so later changes on
        /// the manager do not show up in the cache.
        /// </summary>
        public virtual void Load()
        {
            if( scrollManager == null )
                return;

            leftMargin = LeftMargin;
            rightMargin = RightMargin;
            scrollBars = ScrollBars;	
            indent = Indent;
            mode = Mode;
            primaryRules.CopyFrom( PrimaryRules );
            secondaryRules.CopyFrom( SecondaryRules );
        }	

        /// <summary>
        /// The manager is bound first so that each setter forwards its value. Passing the cached
        /// rule collections to their setters copies their rows into the manager's collections, and
        /// the setters' ReferenceEquals check stops a cached collection from being copied onto
        /// itself.
        /// </summary>
        public virtual void Attach( RichTextScrollManager scrollManager )
        {
            this.scrollManager = scrollManager;
            
            LeftMargin = leftMargin;
            RightMargin = rightMargin;
            ScrollBars = scrollBars;	
            Indent = indent;
            Mode = mode;
            PrimaryRules = primaryRules;
            SecondaryRules = secondaryRules;
        }

        #endregion 

        #region Properties

        // 1 -----------------------------------------------------------------
        //
        public int LeftMargin
        {
            get 
            {
                if( scrollManager == null )
                    return leftMargin;
                else
                    return scrollManager.get_HorizontalOffset(); 
            }
            set
            {
                leftMargin = value;
                if( scrollManager != null )
                    scrollManager.set_HorizontalOffset(value);
            }
        }

        // 2 -----------------------------------------------------------------
        //
        public int RightMargin
        {
            get 
            {
                if( scrollManager == null )
                    return rightMargin;
                else
                    return scrollManager.get_VerticalOffset(); 
            }
            set
            {
                rightMargin = value;
                if( scrollManager != null )
                    scrollManager.set_VerticalOffset(value);
            }
        }

        // 3 -----------------------------------------------------------------
        //
        public RichTextBoxScrollBars ScrollBars
        {
            get 
            {
                if( scrollManager == null )
                    return scrollBars;
                else
                    return ((IScrollableText)scrollManager).get_ScrollBars(); 
            }
            set
            {
                scrollBars = value;
                if( scrollManager != null )
                    scrollManager.set_ScrollBars(value);
            }
        }

        // 4 -----------------------------------------------------------------
        //
        public int Indent
        {
            get 
            {
                if( scrollManager == null )
                    return indent;
                else
                    return scrollManager.get_FallbackExtent(); 
            }
            set
            {
                indent = value;
                if( scrollManager != null )
                    scrollManager.set_FallbackExtent(value);
            }

        }

        // 5 -----------------------------------------------------------------
        //
        public SelectionFlags Mode
        {
            get 
            {
                if( scrollManager == null )
                    return mode;
                else
                    return scrollManager.get_Options(); 
            }
            set
            {
                mode = value;
                if( scrollManager != null )
                    scrollManager.set_Alignment(value);
            }

        }


        // 6 -----------------------------------------------------------------
        //
        public StyleRuleCollection PrimaryRules
        {
            get
            { 
                if( scrollManager == null )
                    return primaryRules;
                else 
                    return scrollManager.get_VerticalItemCollection();
            }

            set 
            {
                // CopyFrom clears the list before it reads the source, so copying a collection
                // onto itself would leave it empty; this check skips that case.
                if( !object.ReferenceEquals(primaryRules, value) )
                    primaryRules.CopyFrom(value);

                // The manager's own collection is refilled in place rather than replaced, so
                // anything holding a reference to it sees the new rows.
                if( scrollManager != null )
                    scrollManager.get_VerticalItemCollection().CopyFrom(value);
            }
        }
        
        // 7 -----------------------------------------------------------------
        //
        public StyleRuleCollection SecondaryRules
        {
            get
            { 
                if( scrollManager == null )
                    return secondaryRules;
                else 
                    return scrollManager.get_HorizontalItemCollection();
            }

            set 
            {
                if( !object.ReferenceEquals(secondaryRules, value) )
                    secondaryRules.CopyFrom( value );

                if( scrollManager != null )
                    scrollManager.get_HorizontalItemCollection().CopyFrom( value );
            }
        }
        #endregion 
    }

	/// <summary>
	/// Summary description for StyleRuleCollection.
	/// </summary>
    [Serializable]
    internal class StyleRuleCollection : ArrayList, IRowList, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Null for collections that belong to no view. When it is set, each added row is bound to
        /// it, and it must be a RichTextScrollManager because the methods below cast it.
        /// </summary>
        IScrollableText view;

        public StyleRuleCollection( IScrollableText view )
        {
            this.view = view;
        }

        public override void RemoveAt( int index )
        {
            base.RemoveAt (index);
        }

        /// <summary>
        /// After the base list is emptied, a bound view is called through get_Redo.
        /// </summary>
        public override void Clear()
        {
            base.Clear ();
            if( view != null )
                ((RichTextScrollManager)view).get_Redo();
        }

        /// <summary>
        /// While a view is bound, value must be a HelpTooltip because of the cast. The row is bound
        /// before it is stored, and the view is called once it has been added.
        /// </summary>
        public override int Add ( object value )
        {
            if( view != null )
                ((HelpTooltip)value).SetTarget( view );
            
            int result = base.Add ( value );

            if( view != null )
                ((RichTextScrollManager)view).get_Redo();

            return result;
        }

        #region Interface

        /// <summary>
        /// A bound view is called through get_IsWordWrap before the copy and through get_Undo in
        /// the finally block, so the closing call runs even when a row fails to copy. Every source
        /// row is copied into a new HelpTooltip, so no row object is shared with the source list.
        /// Rows go in through AddRule, which skips the per-row view call that Add makes; for
        /// example, copying three rows leaves three new tooltips bound to this view. Each element
        /// of rows must be an IIconSource or the foreach cast throws.
        /// </summary>
        public virtual void CopyFrom( IRowList rows )
        {
            if( view != null )
                ((RichTextScrollManager)view).get_IsWordWrap();

            try
            {
                Clear();

                foreach( IIconSource source in rows )
                {
                    HelpTooltip tooltip = new HelpTooltip();
                    tooltip.CopyFrom( source );
                    AddRule( tooltip );
                }
            }
            finally
            {
                if( view != null )
                    ((RichTextScrollManager)view).get_Undo();
            }
        }

		/// <summary>
		/// Binds the row and appends it but, unlike Add, makes no call to the view afterwards.
		/// </summary>
		public int AddRule ( HelpTooltip value ) 
		{
			if( view != null )
                value.SetTarget( view );

			return base.Add( value ); 
		}

		/// <summary>
		/// The rows are added to the list first and bound to the view afterwards, with no call to
		/// the view.
		/// </summary>
		public void AddRules ( HelpTooltip[] array ) 
		{
			base.AddRange( array );

            if( view != null )
                foreach( HelpTooltip tooltip in array )
                    tooltip.SetTarget( view );
		}
		
		public int AddRule()
		{
            return AddRule(new HelpTooltip());
		}
		
		/// <summary>
		/// Builds a new row from the key, caption and index and appends it through AddRule,
		/// returning its position; no existing row is searched.
		/// </summary>
		public int FindRow( string key, string caption, int index )
		{
            HelpTooltip tooltip = new HelpTooltip();
			tooltip.set_Key(key);
			tooltip.set_Caption(caption);
			tooltip.set_Index(index);
			return AddRule( tooltip );
		}
		
		/// <summary>
		/// An index out of range throws from the ArrayList indexer, and an element that is not a
		/// HelpTooltip throws at the cast.
		/// </summary>
		public IIconSource GetRow( int index )
		{
			return this[index];
		}
		
		/// <summary>
		/// Hides the ArrayList indexer with a typed one; the setter stores the row without binding
		/// it to the view or calling the view.
		/// </summary>
		public new HelpTooltip this[int index] 
		{
			get { return (HelpTooltip)base[index]; }
			set { base[index] = value; }
		}

		#endregion
    }
}

namespace VelneNo.Editor
{
	/// <summary>
	/// Summary description for FontStyleProxy.
	/// </summary>
	internal class FontStyleProxy
	{
        /// <summary>
        /// Null while detached, so both properties return their cached fields.
        /// </summary>
        HyperTextSettings source;

        // Type
        private FontStyle style = EditorDefaults.UnderlineStyle;
        /// <summary>
        /// Starts as the Name of EditorDefaults.LinkColor, in keeping with the header note on
        /// global defaults.
        /// </summary>
        private string fontName = EditorDefaults.LinkColor.Name;
        
        public FontStyleProxy()
        {
        }

        public FontStyleProxy( HyperTextSettings source ) : this()
        {
            this.source = source;
        }


        #region Interface

        /// <summary>
        /// Returns early when detached; otherwise both fields take the target's current values
        /// through the properties.
        /// </summary>
        public virtual void Load()
        {
            if( source == null )
                return;

            style = Style;
            fontName = FontName;	       
        }	

        /// <summary>
        /// The target is bound first, so that setting each property forwards the cached value to
        /// it.
        /// </summary>
        public virtual void Attach( HyperTextSettings source )
        {
            this.source = source;
            
            Style = style;
            FontName = fontName;
        }

        #endregion 
    
        #region Properties

        // 1 -----------------------------------------------------------------
        //
        public FontStyle Style
        {
            get 
            {
                if( source == null )
                    return style;
                else
                    return source.get_FontStyle(); 
            }
            set
            {
                style = value;

                if( source != null )
                    source.set_FontStyle(value);
            }

        }


        // 2 -----------------------------------------------------------------
        //
        public string FontName
        {
            // While bound, the value is the target's text colour turned into text by ColorCodec.
            // The setter turns it back with ColorCodec.FromText, so only strings that codec can
            // read can be stored.
            get 
            {
                if( source == null )
                    return fontName;
                else
                    return ColorCodec.ToText(source.get_TextColor()); 
            }
            set
            {
                fontName = value;

                if( source != null )
                    source.set_TextColor(ColorCodec.FromText( value ));
            }

        }
        #endregion 
    }
}

namespace VelneNo.Syntax
{
	/// <summary>
	/// Summary description for SyntaxStyle.
	/// </summary>
    public class SyntaxStyle : IStyle
    {
        private string				name;
        private string				description;
        private Color				foreColor;
        private Color				backColor;
        private FontStyle			fontStyle;
        private bool				definedFlag;
        /// <summary>
        /// Used only by Index; styles made with the parameterless constructor have no owner, and
        /// CopyFrom does not copy one.
        /// </summary>
        private ISyntaxOptions		owner;
        /// <summary>
        /// All five allow flags start as true, so a new style permits every font-style option and a
        /// background.
        /// </summary>
        private bool				allowBold = true;
        private bool				allowItalic = true;
        private bool				allowUnderline = true;
        private bool				allowStrikethrough = true;
        private bool				allowBackground = true;

        /// <summary>
        /// The foreground starts at the palette's window text colour and the background at
        /// Color.Empty, which HasBackground reads as no background.
        /// </summary>
        public SyntaxStyle()
        {
            foreColor = Palette.WindowTextColor;
            backColor = Color.Empty;
        }

        internal SyntaxStyle( ISyntaxOptions owner ) : this()
        {
            this.owner = owner;
        }

        #region Interface

        /// <summary>
        /// Called by the ForeColor, BackColor and FontStyle setters only when a value actually
        /// changes; its body is empty.
        /// </summary>
        public void Apply()
        {}

        /// <summary>
        /// Writes the fields directly and bypasses the setters, so Apply is not called. The owner
        /// and IsBlock are not copied.
        /// </summary>
        public void CopyFrom( IStyle style )
        {
            name = style.Name;
            description = style.Description;
            foreColor = style.ForeColor;
            backColor = style.BackColor;
            fontStyle = style.FontStyle;

            definedFlag = style.DefinedFlag;
            allowBold = style.AllowBold;
            allowItalic = style.AllowItalic;
            allowUnderline = style.AllowUnderline;
            allowStrikethrough = style.AllowStrikethrough;
            allowBackground = style.AllowBackground;
        }

        #endregion

        #region Methods
        
        public virtual void ResetBackground()
        {
            BackColor = Color.Empty;
        }

        /// <summary>
        /// Goes through the property, so Apply runs only if the colour was not already the default.
        /// </summary>
        public virtual void ResetForeground()
        {
            ForeColor = Palette.WindowTextColor;
        }

        public virtual void ResetFontStyle()
        {
            FontStyle = FontStyle.Regular;
        }
        
        public virtual void ResetDefined()
        {
            DefinedFlag = false;
        }

        /// <summary>
        /// Only Color.Empty counts as no foreground, so the default window text colour counts as a
        /// set foreground.
        /// </summary>
        public bool HasForeground()
        {
            return foreColor != Color.Empty;
        }

        public bool HasBackground()
        {
            return backColor != Color.Empty;
        }

        public bool HasDefinedFlag()
        {
            return definedFlag;
        }

        /// <summary>
        /// Regular counts as no style; any other value, such as Bold alone, returns true.
        /// </summary>
        public bool HasFontStyle()
        {
            return fontStyle != FontStyle.Regular;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set 
            {
                if( foreColor != value )
                {
                    foreColor = value;
                    Apply();
                }
            }
        }

        public Color BackColor
        {
            get { return backColor; }
            set 
            {
                if( backColor != value )
                {
                    backColor = value;
                    Apply();
                }
            }
        }

        /// <summary>
        /// Reads and writes the colour as text through ColorCodec; the setter goes through
        /// ForeColor, so Apply runs when the parsed colour differs.
        /// </summary>
        public string ForeColorName
        {
            get { return ColorCodec.ToText( ForeColor ); }
            set { ForeColor = ColorCodec.FromText( value ); }
        }

        public string BackColorName
        {
            get { return ColorCodec.ToText( BackColor ); }
            set { BackColor = ColorCodec.FromText( value ); }
        }

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set 
            {
                if( fontStyle != value )
                {
                    fontStyle = value;
                    Apply();
                }
            }
        }

        /// <summary>
        /// Returns -1 when there is no owner; otherwise returns the style's position in the owner's
        /// Styles list.
        /// </summary>
        public int Index
        {
            get 
            { 
                if ( owner == null )
                    return -1;
                else
                    return owner.Styles.IndexOf( this ); 
            }
        }

        // ---------------------------------------------------------

        public bool DefinedFlag
        {
            get { return definedFlag; }
            set { definedFlag = value; }
        }

        internal ISyntaxOptions Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        
        public bool AllowBold
        {
            get { return allowBold; }
            set { allowBold = value; }
        }

        public bool AllowItalic
        {
            get { return allowItalic; }
            set { allowItalic = value; }
        }
        
        public bool AllowUnderline
        {
            get { return allowUnderline; }
            set { allowUnderline = value; }
        }
        
        public bool AllowStrikethrough
        {
            get { return allowStrikethrough; }
            set { allowStrikethrough = value; }
        }

        public bool AllowBackground
        {
            get { return allowBackground; }
            set { allowBackground = value; }
        }

        #endregion

        /// <summary>
        /// Set on comment and string styles: brackets inside them are not matched.
        /// </summary>
        public bool IsBlock { get; set; }
    }
}

namespace VelneNo.Editor
{
	/// <summary>
	/// Summary description for TextListProxy.
	/// </summary>
	internal partial class TextListProxy
	{
        // options
        private SearchOptions2 language = EditorDefaults.SymbolKindFlagsValue;

        /// <summary>
        /// Both lists start empty rather than null, so Attach can enumerate them before Load has
        /// run.
        /// </summary>
        private string[] keywords = new string[0];
        
        private string[] delimiters = new string[0];

		public TextListProxy()
		{
		}

		public TextListProxy( KeywordsDialog dialog ) : this()
		{
            this.dialog = dialog;
		}
		

		#region Interface

		/// <summary>
		/// Returns early when detached; otherwise the properties return the dialog's lists and
		/// language, which replace the cached values.
		/// </summary>
		public virtual void Load()
		{
			if( dialog == null )
				return;

            keywords = Keywords;
            delimiters = Delimiters;
            language = Language;
		}	

		/// <summary>
		/// The dialog is bound first, so that each setter rewrites the dialog's lists and language
		/// from the cached values.
		/// </summary>
		public virtual void Attach( KeywordsDialog dialog )
		{
			this.dialog = dialog;
            
            Keywords = keywords;
            Delimiters = delimiters;
            Language = language;
		}
    
		#endregion 
		
		#region Properties

        // ---------------------------------------------------------

        public string[] Keywords
        {
            // While bound, a new array is built from the dialog's list on every read, with each
            // item cast to string, so changing the returned array does not change the dialog.
            get 
            {
                if( dialog == null )
                    return keywords;
                else 
                {
                    string[] strs = new string[dialog.KeywordList.Count];

                    for( int i = 0; i < dialog.KeywordList.Count; i++)
                        strs[i] = (string)dialog.KeywordList[i];

                    return strs;
                }
            }
            // While bound, the dialog's list is cleared and refilled in order, so value must not
            // be null because it is enumerated.
            set
            {
                keywords = value;

                if( dialog != null )
                {
                    dialog.KeywordList.Clear();
                    foreach( string str in value )
                        dialog.KeywordList.Add(str);
                }
            }
        }

        /// <summary>
        /// Works like Keywords: a fresh string array built from the dialog's delimiter list while
        /// bound, and the cached array while detached.
        /// </summary>
        public string[] Delimiters
        {
            get 
            {
                if( dialog == null )
                    return delimiters;
                else 
                {
                    string[] strs = new string[dialog.DelimiterList.Count];

                    for( int i = 0; i < dialog.DelimiterList.Count; i++)
                        strs[i] = (string)dialog.DelimiterList[i];

                    return strs;
                }
            }
            // Clears the dialog's delimiter list and adds each string in order; a null value
            // throws while bound.
            set
            {
                delimiters = value;

                if( dialog != null )
                {
                    dialog.DelimiterList.Clear();
                    foreach( string str in value )
                        dialog.DelimiterList.Add(str);
                }
            }
        }

        // ---------------------------------------------------------

        public SearchOptions2 Language
        {
            get 
            {
                if( dialog == null )
                    return language;
                else
                    return dialog.Language; 
            }
            set
            {
                language = value;

                if( dialog != null )
                    dialog.Language = value;
            }

        }
		#endregion

		/// <summary>
		/// Null means detached, and every property tests it to choose between the dialog and the
		/// cached field.
		/// </summary>
		private KeywordsDialog dialog;
	}
	
}
