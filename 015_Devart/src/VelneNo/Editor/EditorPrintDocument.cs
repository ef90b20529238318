/*
 * Paginates one prepared print view and draws it one page per PrintPage event. Prepare fills a
 * separate print view from the editor view, using flags read from the print job, and can set
 * ToPage from a page-count estimate based on the default page margins. On the first PrintPage call
 * of a run, the page count is recomputed from the event's margin bounds and narrowed to any
 * FromPage..ToPage range. Each call then draws optional header and footer boxes, draws one page of
 * lines starting at lineOffset, and advances the counters. OnBeginPrint resets those counters, so
 * Prepare must have set printView before printing starts.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;
using System.ComponentModel;
using VelneNo.Common;

namespace VelneNo.Editor {
    [DesignTimeVisible( false )]
    [ToolboxItem( false )]
    class EditorPrintDocument : PrintDocument {

        /// <summary>
        /// Source of the flag word and of the two layout nodes drawn above and below the text;
        /// Prepare also casts it to EditorPrintService.
        /// </summary>
        IPrintJob   printJob;
        /// <summary>
        /// View that Prepare rebuilds with the text to print; OnPrintPage draws from it and fails
        /// if Prepare has not run.
        /// </summary>
        IEditorView printView;
        /// <summary>
        /// Set by OnBeginPrint so that only the first OnPrintPage call of a run does the layout and
        /// the range setup.
        /// </summary>
        bool        firstPage;
        int         printedPages;
        /// <summary>
        /// Pages to emit in this run, which can be fewer than the document total held in
        /// totalPages.
        /// </summary>
        int         pageCount;
        int         pageIndex;
        int         totalPages;
        /// <summary>
        /// Index of the first display line of the next page to draw.
        /// </summary>
        int         lineOffset;

        public EditorPrintDocument( IPrintJob printJob, PrinterSettings settings ) {
            this.printJob        = printJob;
            this.PrinterSettings = settings;
        }

        
        /// <summary>
        /// Lays the view out in the given bounds before counting its display lines, and also stores
        /// the result in the pageCount field. linesPerPage is the number of visible lines, kept at
        /// least 1 so the division below never divides by zero.
        /// </summary>
        int CalculatePageCount( IEditorView view, Rectangle bounds, out int linesPerPage ) {
            view.Bounds = bounds;
            ( (TextBuffer)view.DisplayLines() ).MoveCaretToEnd( true );
            int lineCount = view.DisplayLines().GetCount( );
            linesPerPage = Math.Max( view.VisibleLines(), 1 );
            // Ceiling division: 41 lines at 40 lines per page give 1 plus 1 for the remainder,
            // so 2 pages. No lines give 0, which callers raise to 1.
            this.pageCount = lineCount / linesPerPage;
            if ( lineCount % linesPerPage != 0 ) this.pageCount++;
            return this.pageCount;
        }

    
        /// <summary>
        /// Estimates the text area as paper size minus the margins, before any PrintPage event
        /// provides real bounds. Example: width 850 with left and right margins of 100 gives 650.
        /// </summary>
        int CalculatePageCount( IEditorView view ) {
            PageSettings pageSettings = this.PrinterSettings.DefaultPageSettings;
            Rectangle    bounds       = new Rectangle( 0,
                                                       0,
                                                       pageSettings.PaperSize.Width - pageSettings.Margins.Left - pageSettings.Margins.Right,
                                                       pageSettings.PaperSize.Height - pageSettings.Margins.Top - pageSettings.Margins.Bottom );
            int linesPerPage;
            return this.CalculatePageCount( view, bounds, out linesPerPage );
        }

        
        /// <summary>
        /// pageCount and totalPages are not reset here, because the first OnPrintPage call
        /// recomputes them.
        /// </summary>
        protected override void OnBeginPrint( PrintEventArgs e ) {
            base.OnBeginPrint( e );
            this.firstPage    = true;
            this.printedPages = 0;
            this.pageIndex    = 0;
            this.lineOffset   = 0;
        }

        
        protected override void OnEndPrint( PrintEventArgs e ) {
            base.OnEndPrint( e );
        }

        
        protected override void OnPrintPage( PrintPageEventArgs e ) {
            base.OnPrintPage( e );
            Rectangle marginBounds = e.MarginBounds;
            int       linesPerPage;

            if ( this.firstPage ) {
                linesPerPage    = 0;
                // Uses this page's actual margin bounds, so the result can differ from the
                // estimate made in Prepare.
                this.pageCount  = this.CalculatePageCount( this.printView, e.MarginBounds, out linesPerPage );
                this.totalPages = Math.Max( this.pageCount, 1 );
                // With a page range, printing starts at FromPage and covers at most
                // ToPage-FromPage+1 pages. Example: 10 pages, FromPage 3, ToPage 5 and 40 lines
                // per page give pageCount 3, pageIndex 2 and lineOffset 80.
                if ( this.PrinterSettings.PrintRange == PrintRange.SomePages ) {
                    this.pageCount = Math.Min( this.pageCount, this.PrinterSettings.ToPage - this.PrinterSettings.FromPage + 1 );
                    this.pageIndex = this.PrinterSettings.FromPage - 1;
                    this.lineOffset += linesPerPage * this.pageIndex;
                }

                // An empty document still produces one page.
                this.pageCount = Math.Max( this.pageCount, 1 );
                this.firstPage = false;
            }

            Rectangle textBounds = marginBounds;
            int       lineHeight = this.printView.Painter().LineHeight;

            // Cuts the height down to whole lines. Example: height 1000 at a line height of 18
            // gives 55 lines, so 990.
            if ( lineHeight != 0 )
                textBounds.Height = textBounds.Height / lineHeight * lineHeight;

            // Margin bounds are in hundredths of an inch, and DPI/100 converts them to device
            // pixels; 600 DPI gives a scale of 6.
            float scaleX = e.Graphics.DpiX / 100.0f;
            float scaleY = e.Graphics.DpiY / 100.0f;

            IGraphicsContext context = this.printView.Painter();
            context.BeginDrawing( e.Graphics );
            try {
                // The scale applies only to the header and footer. The finally clears the
                // transform so DrawPage, which receives the scales as arguments, starts with no
                // world transform.
                context.ApplyScale( 0, 0, scaleX, scaleY );
                try {
                    // Flag7 enables the header box just above the margin bounds. It is widened on
                    // each side by the node's X position and raised by its font height plus its Y
                    // position.
                    if ( ( this.printJob.HeaderFormat() & ScrollFlags.Flag7 ) != 0 ) {
                        Rectangle headerBounds = new Rectangle( marginBounds.Left - this.printJob.PageMargins().get_Position().X,
                                                                marginBounds.Top - ( this.printJob.PageMargins().get_Font().Height + this.printJob.PageMargins().get_Position().Y ),
                                                                marginBounds.Width + this.printJob.PageMargins().get_Position().X * 2,
                                                                this.printJob.PageMargins().get_Font().Height );
                        // Receives the zero-based pageIndex and totalPages, which is the document
                        // total, not the size of the printed range.
                        this.printJob.PageMargins().DrawBox( context, headerBounds, this.pageIndex, this.totalPages, false );
                    }

                    // Either Flag8 or Flag2 enables the footer box below the margin bounds; Flag2
                    // also sets the last DrawBox argument.
                    if ( ( this.printJob.HeaderFormat() & ScrollFlags.Flag8 ) != 0 || ( this.printJob.HeaderFormat() & ScrollFlags.Flag2 ) != 0 ) {
                        Rectangle footerBounds = new Rectangle( marginBounds.Left - this.printJob.PageRange().get_Position().X,
                                                                marginBounds.Bottom + this.printJob.PageRange().get_Position().Y,
                                                                marginBounds.Width + this.printJob.PageRange().get_Position().X * 2,
                                                                this.printJob.PageRange().get_Font().Height );
                        this.printJob.PageRange().DrawBox( context, footerBounds, this.pageIndex, this.totalPages, !( ( this.printJob.HeaderFormat() & ScrollFlags.Flag2 ) == 0 ) );
                    }
                }
                finally {
                    context.ClearWorldTransform();
                }

                ( (ChartModel)this.printView ).DrawPage( context,
                                                          this.lineOffset,
                                                          new Rectangle( new Point( 0, 0 ), textBounds.Size ),
                                                          marginBounds.Location,
                                                          scaleX, scaleY, true, true );
                // Advances by the visible line count, at least 1 as in CalculatePageCount, so each
                // page moves forward through the text.
                this.lineOffset += Math.Max( this.printView.VisibleLines(), 1 );
                this.printedPages++;
                this.pageIndex++;

                // Stops after pageCount pages counted from the first page printed in this run.
                e.HasMorePages = this.printedPages < this.pageCount;
            }
            finally {
                // Runs even if drawing throws, so every BeginDrawing is paired with EndDrawing.
                context.EndDrawing();
            }
        }

        
        /// <summary>
        /// Leaves ToPage as it is; used before page setup, preview and direct printing.
        /// </summary>
        public void PrepareDocument( IEditorView view ) {
            this.Prepare( view, false );
        }

        
        /// <summary>
        /// Rebuilds the print view on every call; FromPage and ToPage are raised to at least 1
        /// first.
        /// </summary>
        public void Prepare( IEditorView view, bool updatePageRange ) {
            this.PrinterSettings.MinimumPage = 1;
            this.PrinterSettings.FromPage = Math.Max( this.PrinterSettings.FromPage, 1 );
            this.PrinterSettings.ToPage = Math.Max( this.PrinterSettings.ToPage, 1 );
            // The view comes from a print listener, or is a new ChartModel if no listener supplies
            // one.
            this.printView = ( (EditorPrintService)this.printJob ).ShowPageSetup();

            // With Flag4 in the header flags and a non-empty selection, only the selected text is
            // loaded; otherwise the whole source is attached.
            if ( ( this.printJob.HeaderFormat() & ScrollFlags.Flag4 ) != 0 && !view.Selection().IsEmptySelection() ) {
                ( (IRenderHost)this.printView ).SetRenderMode( view.Lexer() );
                ( (TextBuffer2)this.printView.Lines() ).SetText( view.Selection().CommandLabel(), view.Source().IsHighlightLanguage( ) ? ( (SelectionController)view.Selection() ).SelectedTextRaw() : null );
            }
            else
                this.printView.SetDocumentHost( view.Source() );

            this.printView.SetViewTheme( TextAlignment.a );
            this.printView.Font = view.Font;
            ( (ChartModel)this.printView ).UpdateFontMetrics();
            ( (IGridState)this.printView ).set_IsDirty( !( ( this.printJob.HeaderFormat() & ScrollFlags.Flag3 ) == 0 ) );
            this.printView.Gutter().CopyFrom( view.Gutter() );
            this.printView.Gutter().SetShowLineNumbers( false );
            this.printView.Gutter().SetOptions( ( this.printJob.HeaderFormat() & ScrollFlags.Flag1 ) == 0 ? RenderFlags.None : RenderFlags.Flag1 );
            this.printView.Gutter().SetHighlightColor( this.printView.BackColor );
            // When printing a selection, shifts the gutter start line by the selection's top line.
            if ( ( this.printJob.HeaderFormat() & ScrollFlags.Flag4 ) != 0 && !view.Selection().IsEmptySelection() )
                this.printView.Gutter().SetStartLine( this.printView.Gutter().GetStartLine() + view.Selection().CommandBounds().Top );
            this.printView.Margin().IsVisible = false;

            ( (ISelectionProvider)this.printView.Braces()).SetSelectionFlags( TextFlags.None );
            
            // Clearing Flag6 makes the view call SetRenderDirty, and clearing Flag5 makes it call
            // SetRenderEnabled and set the number color to the view's text color.
            if ( !( ( this.printJob.HeaderFormat() & ScrollFlags.Flag6 ) != 0 ) )
                ( (IRenderHost)this.printView ).SetRenderDirty( true );

            if ( !( ( this.printJob.HeaderFormat() & ScrollFlags.Flag5 ) != 0 ) ) {
                ( (IRenderHost)this.printView ).SetRenderEnabled( true );
                this.printView.Gutter().SetNumberColor( this.printView.ForeColor );
            }

            // Resets the scroll position so layout and drawing start at the first line and column.
            this.printView.Scrolling().set_SelectionStart( 0 );
            this.printView.Scrolling().set_Column( 0 );
            
            // Only StartPrint passes true, which makes the print dialog show the estimated page
            // count as ToPage.
            if ( updatePageRange )
                this.PrinterSettings.ToPage = Math.Max( this.CalculatePageCount( this.printView ), 1 );

            ( (EditorPrintService)this.printJob ).ShowPrintPreview();
        }
    }
}
