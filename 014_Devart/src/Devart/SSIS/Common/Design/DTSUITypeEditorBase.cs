/*
 * Provides a drop-down property editor for a design-time property grid. DropDownTypeEditorBase
 * asks a subclass for candidate items, turns each into a display name, and hands values and names
 * to a ListEditorBase (by default a DropDownListEditor showing an owner-drawn list box). The list
 * is rebuilt on the first edit, or on every edit when the refresh flag is set; Populate runs
 * before SetItemsWithImages because Populate creates the list box that SetItems fills. Each edit
 * then preselects the current value, shows the drop-down, and passes the chosen item to ApplyValue
 * only when the selection changed. Values and display names are parallel ArrayLists indexed alike.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.SqlServer.Dts.Design;
using System.CodeDom.Compiler;
using Microsoft.Win32;
using System.Collections;

#endregion

namespace  Devart.SSIS.Common.Design
{
	/// <summary>
	/// Holds the parallel value and display-name lists for one list editor; subclasses supply the
	/// visible control and map a selection back to a value.
	/// </summary>
	abstract class ListEditorBase
	{

		protected const string NoneLabel = "(none)";
		protected const string NewLabel = "New...";

		protected IWindowsFormsEditorService editorService;
		protected ArrayList displayNames;
		protected ArrayList values;

		/// <summary>
		/// The image list and indices are ignored here, so editors that do not override this show
		/// plain items.
		/// </summary>
		public virtual void SetItemsWithImages ( ArrayList values, ArrayList displayNames, ImageList imageList, ArrayList imageIndices )
		{
			this.SetItems ( values, displayNames );
		}

		public virtual void SetItems ( ArrayList values, ArrayList displayNames )
		{
			this.displayNames = displayNames;
			this.values = values;
		}

		/// <summary>
		/// Only records the editor service, which the drop-down later uses to close itself, and
		/// returns false, meaning no new value was chosen; overrides call it before showing their
		/// control.
		/// </summary>
		public virtual bool ShowEditor ( IWindowsFormsEditorService editorService )
		{
			this.editorService = editorService;
			return false;
		}

		/// <summary>
		/// A null value matches a null item, an empty string or the "(none)" label, so an unset
		/// property selects the none entry. Components are matched by reference, everything else by
		/// ToString, so the string "5" matches the integer 5.
		/// </summary>
		protected bool ValuesEqual ( object a, object b )
		{
			if ( a == null )
				return b == null || ( b as String == "" ) || ( b as String == "(none)" );

			if ( b == null )
				return false;

			if ( a is IComponent && b is IComponent )
				return ( a == b );

			return ( a.ToString () == b.ToString () );
		}

		public abstract object GetSelectedValue ();

		public abstract void SetSelectedValue ( object value );

		public abstract void Populate ();

	}


	abstract class DropDownTypeEditorBase : UITypeEditor
	{
		public const string NoneText = "(none)";
		public const string NewText = "New...";
		public const string ExistingText = "Existing";

		/// <summary>
		/// Kept across edits; it is rebuilt only when isPopulated is false or the refresh flag is
		/// set.
		/// </summary>
		ListEditorBase listEditor;
		/// <summary>
		/// When true, EditValue rebuilds the item list on every open instead of only the first.
		/// </summary>
		private bool reloadOnEachShow;
		protected bool isPopulated;
		protected IServiceProvider serviceProvider;
		protected IWindowsFormsEditorService editorService;
		protected IComponentChangeService changeService;
		protected object editedInstance;

		protected abstract ArrayList GetItems ( object instance );

		public DropDownTypeEditorBase () : this ( new DropDownListEditor () ) { }

		protected DropDownTypeEditorBase ( ListEditorBase listEditor )
		{
			this.listEditor = listEditor;
		}

		/// <summary>
		/// Drop-down style only when there is an instance being edited; otherwise the base style
		/// applies and the grid shows no button.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle ( ITypeDescriptorContext context )
		{
			if ( context != null && context.Instance != null )
				return UITypeEditorEditStyle.DropDown;

			return base.GetEditStyle ( context );
		}

		protected bool IsRefreshNeeded()
		{
			return reloadOnEachShow;
		}

		protected void SetRefreshNeeded(bool value)
		{
			reloadOnEachShow = value;
		}

		public override Boolean IsDropDownResizable
		{
			get { return true; }
		}

		/// <summary>
		/// EditValue in this class does not call it; the base returns null.
		/// </summary>
		protected virtual int[] GetSelectedIndices ( object value )
		{
			return null;
		}

		/// <summary>
		/// The base stores the selected item unchanged; overrides can change what ends up as the
		/// property value.
		/// </summary>
		protected virtual void ApplyValue ( ITypeDescriptorContext context, object value, ref object newValue )
		{
			newValue = value;
		}

		/// <summary>
		/// Returns the incoming value unchanged when context, instance, provider or editor service
		/// is missing, or when the user cancels or keeps the same selection.
		/// </summary>
		public override object EditValue ( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			if ( context != null && context.Instance != null && provider != null ) {
				serviceProvider = provider;
				editorService = (IWindowsFormsEditorService) provider.GetService ( typeof ( IWindowsFormsEditorService ) );

				if ( editorService != null ) {
					if ( !isPopulated || this.IsRefreshNeeded ()) {
						// In DropDownListEditor this creates a fresh list box, discarding earlier
						// items, which SetItemsWithImages then fills.
						listEditor.Populate ();

						// The instance is captured only on a rebuild, so without refresh later
						// edits keep the items built for the first instance.
						editedInstance = context.Instance;
						isPopulated = true;

				        ArrayList items = GetItems(editedInstance );

						ArrayList items2 = new ArrayList();
						int i;
            
						// Display names are built parallel to items, so index i in both lists
						// refers to the same entry; the list box draws names by this index.
						for( i = 0; i < items.Count; i++) {
							items2.Add( GetDisplayName (items[i]));
						}

						ImageList imageList;
						ArrayList imageIndices;
						GetImages ( out imageList, out imageIndices );
						listEditor.SetItemsWithImages(items,items2, imageList, imageIndices);
              
					}

					// Preselecting the current value lets ShowEditor tell whether the user picked
					// something different.
					listEditor.SetSelectedValue ( value );

					if ( listEditor.ShowEditor ( editorService ) ) {
						ApplyValue ( context, listEditor.GetSelectedValue (), ref value );
					}
				}
			}

			return value;
		}

		protected virtual void GetImages( out ImageList imageList, out ArrayList imageIndices )
		{
			imageList = null;
			imageIndices = null;
		}

		/// <summary>
		/// Null shows as "(none)", a sited component as its site name, anything else as its
		/// ToString.
		/// </summary>
		protected virtual String GetDisplayName( object Item)
		{
			if ( Item == null )
				return NoneText;

			if ( Item is IComponent && ((IComponent)Item).Site != null )
				return ((IComponent)Item).Site.Name;

			return Item.ToString();
		}

		public ListEditorBase GetListEditor ()
		{
			return this.listEditor;
		}
	}

	/// <summary>
	/// Stores the raw values in an owner-drawn list box and paints the matching display names.
	/// </summary>
	class DropDownListEditor : ListEditorBase
	{
		/// <summary>
		/// Created anew by each Populate call; the other members expect Populate to have run.
		/// </summary>
		EscapeAwareListBox listBox;

		public override object GetSelectedValue ()
		{
			return listBox.Items [ listBox.SelectedIndex ];
		}

		/// <summary>
		/// Clearing first means a value matching no item leaves nothing selected; if several items
		/// match, the first wins.
		/// </summary>
		public override void SetSelectedValue ( object value )
		{
			listBox.SelectedIndex = -1;
			if ( listBox.Items.Count > 0 )
			{
				for ( int i = 0; i < listBox.Items.Count; i++ )
					if ( ValuesEqual ( value, listBox.Items[i] ) )
					{
						listBox.SelectedIndex = i;
						break;
					}
			}
		}

		public override void SetItems ( ArrayList values, ArrayList displayNames )
		{
			base.SetItems ( values, displayNames );

			for ( int i = 0; i < values.Count; i++ )
				listBox.Items.Add ( values [ i ] );
		}

		/// <summary>
		/// An empty list returns false without opening. Otherwise it returns true only when an item
		/// is selected after the drop-down closes and it differs from the one selected before;
		/// Escape sets the index to -1, so cancelling yields false.
		/// </summary>
		public override bool ShowEditor( IWindowsFormsEditorService editorService )
		{
			if ( listBox.Items.Count == 0 )
			    return false;

			int oldIndex = listBox.SelectedIndex;
			base.ShowEditor ( editorService );
			// Blocks until the drop-down closes, either by a left click on an item or by the user
			// dismissing it.
			editorService.DropDownControl ( listBox );

			return ( ( listBox.SelectedIndex >= 0) && !( oldIndex == listBox.SelectedIndex ) );
		}

		public override void Populate()
		{
			listBox = new EscapeAwareListBox ();

			listBox.BorderStyle = BorderStyle.None;
			// Owner drawing lets the box hold values while painting display names; variable mode
			// makes MeasureItem run so row height can follow the host font.
			listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;

			listBox.MeasureItem += new MeasureItemEventHandler ( ListBoxEx_MeasureItem );
			listBox.DrawItem += new DrawItemEventHandler ( ListBoxEx_DrawItem );
			listBox.MouseDown += new MouseEventHandler ( listBox_MouseDown );
		}

		/// <summary>
		/// A left click that leaves an item selected closes the drop-down, so a single click
		/// commits the choice.
		/// </summary>
		void listBox_MouseDown ( object sender, MouseEventArgs e )
		{
			if ( ( e.Button == MouseButtons.Left ) && ( listBox.SelectedIndex >= 0 ) )
			{
				editorService.CloseDropDown ();
			}
		}

		/// <summary>
		/// Row height is the container font height plus 2. The box shrinks to all rows plus a third
		/// of a row when that is smaller than the container: a 13-pixel font and 4 items give rows
		/// of 15 and a height of 15*4+5 = 65.
		/// </summary>
		private void ListBoxEx_MeasureItem ( object sender, MeasureItemEventArgs e )
		{
			ContainerControl cc = (ContainerControl) listBox.GetContainerControl ();
			listBox.Font = cc.Font;

			e.ItemHeight = cc.Font.Height + 2;
			int con = ( e.ItemHeight * listBox.Items.Count ) + ( e.ItemHeight / 3 );
			if ( con < cc.Height )
				listBox.Height = con;
		}

		private void ListBoxEx_DrawItem ( object sender, DrawItemEventArgs e )
		{
			e.DrawBackground ();
			Brush brush;
			if ( ( e.State & DrawItemState.Selected ) != 0 )
				brush = SystemBrushes.HighlightText;
			else
				brush = SystemBrushes.WindowText;

			StringFormat strF = new StringFormat ();
			strF.LineAlignment = StringAlignment.Center;

			// Index is -1 when an empty box is painted; otherwise the name at the same index as
			// the stored value is drawn.
			if ( e.Index >= 0 )
				e.Graphics.DrawString ( (string)this.displayNames [ e.Index ], e.Font, brush, e.Bounds, strF );
		}

		/// <summary>
		/// Escape clears the selection before normal key handling, so ShowEditor sees no selection
		/// and reports no change.
		/// </summary>
		class EscapeAwareListBox : ListBox
		{
			protected override bool ProcessDialogKey ( Keys keyData )
			{
				if ( keyData == Keys.Escape )
				{
					this.SelectedIndex = -1;
				}
				return base.ProcessDialogKey ( keyData );
			}
		}

	}
}
