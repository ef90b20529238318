/*
 * Implements the print job for one editor view. It owns one shared PrinterSettings, one
 * EditorPrintDocument, and print, page setup, preview and options dialogs that are created lazily
 * and bound to that document and those settings. The print, page setup, preview and direct-print
 * paths each prepare the document from the view first; exceptions thrown while a dialog is shown
 * come back as Cancel. Interface members map to public methods with different names, for example
 * IPrintJob.ShowPageSetup runs StartPrint. While the print dialog is open, a message hook renames
 * its buttons, and a Help click opens the options dialog, whose result replaces the header flags.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using VelneNo.Common;
using VelneNo.Editor.Dialogs;

namespace VelneNo.Editor {
    [ToolboxItem(false)]
    class EditorPrintService : IPrintJob {
    
        IEditorView         view;
        EditorPrintDocument document;
        /// <summary>
        /// Flag word the document reads through IPrintJob.HeaderFormat; PageMargins reports whether
        /// it differs from the default.
        /// </summary>
        ScrollFlags         headerFormat = EditorDefaults.KeywordTokenFlagsValue;
        /// <summary>
        /// Returned through IPrintJob.FooterFormat, with Flag4 added when the view has a selection.
        /// </summary>
        ScrollFlags         footerFormat = EditorDefaults.KeywordTokenFlagsValue;
        MarginHandle        pageMargins;
        MarginHandle        pageRange;
        /// <summary>
        /// The single settings object shared by the document and all three system dialogs.
        /// </summary>
        PrinterSettings     printerSettings = new PrinterSettings();
        PrintDialog         printDialog;
        PageSetupDialog     pageSetupDialog;
        PrintPreviewDialog  printPreviewDialog;
        IModalDialog        optionsDialog;
        /// <summary>
        /// Keeps the hook delegate referenced for as long as the hook is installed; RemoveHelpHook
        /// releases it.
        /// </summary>
        HelpHookProc        helpHook;
        IntPtr              hookHandle = IntPtr.Zero;
        IntPtr              optionsButton = IntPtr.Zero;
        /// <summary>
        /// Limits HookProc to one relabeling per InstallHelpHook call.
        /// </summary>
        bool                hookHandled;

        public EditorPrintService( IEditorView view ) {
            this.view        = view;
            this.pageMargins = new MarginHandle( view.Pages().GetItem( 0 ) );
            this.pageRange   = new MarginHandle( view.Pages().GetItem( 0 ) );
            this.document    = new EditorPrintDocument( this, this.printerSettings );
            this.document.PrinterSettings = this.printerSettings;
        }

        
        /// <summary>
        /// Called for each child window. If its text is &amp;Help (case-insensitive), the button is
        /// renamed, optionsButton is cleared and enumeration stops by returning false. Otherwise
        /// the last Button-class window seen is kept, so optionsButton ends up nonzero only when
        /// there is no Help button and at least one button exists.
        /// </summary>
        bool OnChildWindow( IntPtr handle, IntPtr param ) {
            if ( string.Compare( WindowHelper.GetWindowText( handle ), "&Help", true ) == 0 ) {
                WindowHelper.SetWindowText( handle, LocalizedStrings.PrintOptionsButtonText );
                this.optionsButton = IntPtr.Zero;
                return false;
            }


            if ( string.Compare( WindowHelper.GetClassName( handle ), "Button", true ) == 0 )
                this.optionsButton = handle;

            return true;
        }

        
        /// <summary>
        /// For code 0 only, reads lParam as NativeBufferInfo. When Length is 0x110, it searches the
        /// windows under Cookie once and labels the remembered button &amp;Options. Every call is
        /// passed on to the next hook.
        /// </summary>
        IntPtr HookProc( int code, IntPtr wParam, IntPtr lParam ) {
            if ( code == 0 && !this.hookHandled ) {
                NativeBufferInfo info = (NativeBufferInfo)Marshal.PtrToStructure( lParam, typeof( NativeBufferInfo ) );
                if ( info.Length == 0x110 ) {
                    this.optionsButton = IntPtr.Zero;
                    WindowHelper.EnumerateChildWindows( info.Cookie, new ChildWindowCallback( this.OnChildWindow ), IntPtr.Zero );
                    if ( this.optionsButton != IntPtr.Zero )
                        WindowHelper.SetWindowText( this.optionsButton, "&Options" );
                    this.hookHandled = true;
                }
            }
            return WindowHelper.CallNextHook( this.hookHandle, code, wParam, lParam );
        }

        
        /// <summary>
        /// Resets hookHandled so that each time the dialog is shown it gets relabeled once.
        /// </summary>
        void InstallHelpHook() {
            this.hookHandled = false;
            this.helpHook    = new HelpHookProc( this.HookProc );
            this.hookHandle  = WindowHelper.InstallMessageHook( this.helpHook );
        }

        
        /// <summary>
        /// Does nothing when no hook is installed, so it can be called more than once.
        /// </summary>
        void RemoveHelpHook() {
            if ( this.hookHandle != IntPtr.Zero ) {
                WindowHelper.RemoveHook( this.hookHandle );
                this.hookHandle = IntPtr.Zero;
                this.helpHook   = null;
            }
        }

        
        /// <summary>
        /// On OK from the options dialog, its Options value replaces the header flags that Prepare
        /// and OnPrintPage read.
        /// </summary>
        void OnHelpRequest( object sender, EventArgs e ) {
            if ( this.OptionsDialog() != null && this.PrinterSettings() == DialogResult.OK )
                this.SetHeaderFormat( this.OptionsDialog().Options() );
        }


        PrintRequestEventHandler printListener;

        /// <summary>
        /// Handlers share one args object, so the last value set in args.Editor wins; with no handler or
        /// no value, a new ChartModel is used.
        /// </summary>
        public ChartModel ShowPageSetup() {
            if ( this.printListener != null ) {
                PrintRequestEventArgs args = new PrintRequestEventArgs();
                this.printListener.Invoke( this, args );
                if ( args.Editor != null )
                    return args.Editor;
            }

            return new ChartModel();
        }

        EventHandler printCompleted;

        /// <summary>
        /// Raised at the end of EditorPrintDocument.Prepare, after the print view is built and
        /// before any dialog is shown.
        /// </summary>
        public void ShowPrintPreview() {
            if ( this.printCompleted != null )
                this.printCompleted.Invoke( this, EventArgs.Empty );
        }

        
        /// <summary>
        /// Prints with the current settings and shows no dialog. ToPage is not recomputed, and
        /// exceptions from Print are not caught here.
        /// </summary>
        public void ShowOptionsDialog() {
            this.document.PrepareDocument( this.view );
            this.document.Print();
        }

        void IPrintJob.ResetPrintJob() { this.ShowOptionsDialog( ); }

    
        
        /// <summary>
        /// The only path that recomputes ToPage. The hook is installed only while ShowHelp is true,
        /// which PrintDialog sets on creation, and the inner finally removes the hook even if
        /// ShowDialog throws.
        /// </summary>
        public DialogResult StartPrint() {
            this.document.Prepare( this.view, true );
            try {
                if ( this.PrintDialog().ShowHelp ) {
                    this.InstallHelpHook();
                    try {
                        return this.PrintDialog().ShowDialog();
                    }
                    finally {
                        this.RemoveHelpHook();
                    }
                }
                else
                    return this.PrintDialog().ShowDialog();
            }
            catch {
                return DialogResult.Cancel;
            }
        }
        DialogResult IPrintJob.ShowPageSetup()  { return this.StartPrint( ); }

        
        /// <summary>
        /// Shows the page setup dialog, whose page settings are the document's DefaultPageSettings.
        /// </summary>
        public DialogResult CancelPrint() {
            this.document.PrepareDocument( this.view );
            try {
                return this.PageSetupDialog().ShowDialog();
            }
            catch {
                return DialogResult.Cancel;
            }
        }
        DialogResult IPrintJob.ShowPrintPreview() { return this.CancelPrint( ); }

        
        /// <summary>
        /// Shows the preview dialog, which prints the prepared document.
        /// </summary>
        public DialogResult Document() {
            this.document.PrepareDocument( this.view );
            try {
                return this.PrintPreviewDialog().ShowDialog();
            }
            catch {
                return DialogResult.Cancel;
            }
        }
        DialogResult IPrintJob.ShowPrintDialog() { return this.Document( ); }

        
        /// <summary>
        /// Returns None when no options dialog exists. Otherwise it loads the dialog with the
        /// header flags, the footer flags from DefaultPrintFlags and the document path, then
        /// returns the dialog's result.
        /// </summary>
        public DialogResult PrinterSettings() {
            if ( this.OptionsDialog() == null )
                return DialogResult.None;

            this.OptionsDialog().Options( this.PrintPreviewView() );
            this.OptionsDialog().Settings( this.DefaultPrintFlags() );
            this.OptionsDialog().Caption( this.view.Source().DocumentPath() );
            return this.OptionsDialog().ShowDialog();
        }
        DialogResult IPrintJob.ShowOptionsDialog() { return this.PrinterSettings(); }

        
        /// <summary>
        /// Margins and range are added as children to this job's existing nodes instead of
        /// replacing them. A source that is an EditorPrintService reports Flag4 in its footer flags
        /// whenever its view has a selection.
        /// </summary>
        public void CopyPrintJob( IPrintJob source ) {
            this.SetPageRange( source.PageRange() );
            this.SetPageMargins( source.PageMargins() );
            this.SetHeaderFormat( source.HeaderFormat() );
            this.SetFooterFormat( source.FooterFormat() );
        }

        
        /// <summary>
        /// Resets the header flags to the default; IPrintJob.StartPrint maps here.
        /// </summary>
        public virtual void HeaderFormat() {
            this.SetHeaderFormat( EditorDefaults.KeywordTokenFlagsValue );
        }

        void IPrintJob.StartPrint() { this.HeaderFormat( ); }

        
        /// <summary>
        /// Resets the footer flags to the default; IPrintJob.CancelPrint maps here.
        /// </summary>
        public virtual void FooterFormat() {
            this.SetFooterFormat( EditorDefaults.KeywordTokenFlagsValue );
        }

        void IPrintJob.CancelPrint() { this.FooterFormat( ); }

    
        public bool PageMargins() { return !( this.headerFormat == EditorDefaults.KeywordTokenFlagsValue ); }

        public bool PageRange() { return !( this.footerFormat == EditorDefaults.KeywordTokenFlagsValue ); }

        public PrinterSettings PrintDialogView() { return this.printerSettings; }
        PrinterSettings IPrintJob.PrinterSettings() { return this.PrintDialogView( ); }

        public PrintDocument PageSetupView() { return this.document; }
        PrintDocument IPrintJob.Document() { return this.PageSetupView( ); }

        public ScrollFlags PrintPreviewView() { return this.headerFormat; }
        ScrollFlags IPrintJob.HeaderFormat() { return this.PrintPreviewView( ); }
        public void SetHeaderFormat( ScrollFlags value ) { this.headerFormat = value; }

        public ILayoutNode PrintOptionsPanel() { return this.pageMargins; }
        ILayoutNode IPrintJob.PageMargins() { return this.PrintOptionsPanel( ); }
        /// <summary>
        /// The margins node is assigned only in the constructor; setting margins adds a child to
        /// it.
        /// </summary>
        public void SetPageMargins( ILayoutNode value ) { this.pageMargins.AddChild( value ); }

        public ILayoutNode FooterFormat2() { return this.pageRange; }
        ILayoutNode IPrintJob.PageRange() { return this.FooterFormat2( ); }
        public void SetPageRange( ILayoutNode value ) { this.pageRange.AddChild( value ); }

        /// <summary>
        /// Created once and reused. AllowSomePages enables the FromPage/ToPage range the document
        /// reads, and ShowHelp makes StartPrint install the hook.
        /// </summary>
        public PrintDialog PrintDialog() {
            if ( this.printDialog == null ) {
                this.printDialog                 = new PrintDialog();
                this.printDialog.Document        = this.document;
                this.printDialog.PrinterSettings = this.printerSettings;
                this.printDialog.AllowSomePages  = true;
                this.printDialog.ShowHelp        = true;
                this.printDialog.HelpRequest     += new EventHandler( this.OnHelpRequest );
            }
            return this.printDialog;
        }
        PrintDialog IPrintJob.PrintDialogView() { return this.PrintDialog( ); }

        
        /// <summary>
        /// Shares the document's DefaultPageSettings, which the ToPage estimate in
        /// CalculatePageCount reads.
        /// </summary>
        public PageSetupDialog PageSetupDialog() {
            if ( this.pageSetupDialog == null ) {
                this.pageSetupDialog                 = new PageSetupDialog();
                this.pageSetupDialog.Document        = this.document;
                this.pageSetupDialog.PrinterSettings = this.printerSettings;
                this.pageSetupDialog.PageSettings    = this.document.DefaultPageSettings;
            }
            return this.pageSetupDialog;
        }
        PageSetupDialog IPrintJob.PageSetupView() { return this.PageSetupDialog( ); }

        public PrintPreviewDialog PrintPreviewDialog() {
            if ( this.printPreviewDialog == null ) {
                this.printPreviewDialog          = new PrintPreviewDialog();
                this.printPreviewDialog.Document = this.document;
            }
            return this.printPreviewDialog;
        }
        PrintPreviewDialog IPrintJob.PrintPreviewView() { return this.PrintPreviewDialog( ); }

        /// <summary>
        /// Creates the default dialog lazily unless SetPrintOptionsPanel supplied one; setting it
        /// to null makes the next call create a new one.
        /// </summary>
        public IModalDialog OptionsDialog() {
            if ( this.optionsDialog == null )
                this.optionsDialog = new OptionsDialog();
            return this.optionsDialog;
        }
        IModalDialog IPrintJob.PrintOptionsPanel() { return this.OptionsDialog( ); }
        
        public void SetPrintOptionsPanel( IModalDialog value ) { this.optionsDialog = value; }

        /// <summary>
        /// The options dialog receives these flags through Settings; Flag4 is added only while the
        /// view has a selection.
        /// </summary>
        public ScrollFlags DefaultPrintFlags() {
            if ( !this.view.Selection().IsEmptySelection() )
                return this.footerFormat | ScrollFlags.Flag4;
            return this.footerFormat;
        }
        ScrollFlags IPrintJob.FooterFormat() { return this.DefaultPrintFlags( ); }

        public void SetFooterFormat( ScrollFlags value ) { this.footerFormat = value; }

        public object CreateState() { return new PrintJobMemento( this ); }

        /// <summary>
        /// Expects an object made by CreateState; any other type makes the cast throw.
        /// </summary>
        public void RestoreState( object state ) { ( (PrintJobMemento)state ).Apply( this ); }

        /// <summary>
        /// Handlers added here decide which view ShowPageSetup returns for the print view.
        /// </summary>
        public void AddPrintListener( PrintRequestEventHandler handler ) { this.printListener += handler; }
        public void RemovePrintListener( PrintRequestEventHandler handler ) { this.printListener -= handler; }
        public void AddPrintCompleted( EventHandler handler ) { this.printCompleted += handler; }
        public void RemovePrintCompleted( EventHandler handler ) { this.printCompleted -= handler; }
    }
}
