/*
 * Builds a table of public delegate fields so that editor commands can be called by field name.
 * The constructor binds each field to one of three kinds of target: a method on the selection
 * command sink, a method on the view, or a wrapper method in this class. The wrappers re-fetch
 * their targets from the stored view on every call, reaching its source, document style, search
 * engine or search dialog state. GetCommandNames reads the public instance fields back through
 * reflection and returns their names with the first letter upper-cased.
 */
using System;
using System.Collections.Generic;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Only the constructor writes the fields, so a command can be called at any time after
	/// construction. Callers invoke the delegate stored in a field rather than the methods behind
	/// it.
	/// </summary>
	internal class EditorCommands
	{
		/// <summary>
		/// The view passed to the constructor. Every wrapper method reads it again on each call, so
		/// wrappers act on whatever Selection(), Source() or SearchDialogState() return at that
		/// moment.
		/// </summary>
		private IEditorView editorView;
		/// <summary>
		/// VoidAction fields hold commands that take no argument. The number in a field name does
		/// not follow assignment order: CommandSlot28 to 31 are bound after 32 to 40.
		/// </summary>
		public VoidAction CommandSlot01;
		public VoidAction CommandSlot02;
		public VoidAction CommandSlot03;
		public VoidAction CommandSlot04;
		public VoidAction CommandSlot05;
		public VoidAction CommandSlot06;
		public VoidAction CommandSlot07;
		public VoidAction CommandSlot08;
		public VoidAction CommandSlot09;
		public VoidAction CommandSlot10;
		public VoidAction CommandSlot11;
		public VoidAction CommandSlot12;
		public VoidAction CommandSlot13;
		public VoidAction CommandSlot14;
		public VoidAction CommandSlot15;
		public VoidAction CommandSlot16;
		public VoidAction CommandSlot17;
		public VoidAction CommandSlot18;
		public VoidAction CommandSlot19;
		public VoidAction CommandSlot20;
		public VoidAction CommandSlot21;
		public VoidAction CommandSlot22;
		/// <summary>
		/// ObjectAction fields take one object argument. Each target unboxes it to a fixed type, so
		/// a caller must pass a boxed value of exactly that type.
		/// </summary>
		public ObjectAction CommandGroup01;
		public ObjectAction CommandGroup02;
		public ObjectAction CommandGroup03;
		public ObjectAction CommandGroup04;
		public ObjectAction CommandGroup05;
		public ObjectAction CommandGroup06;
		public ObjectAction CommandGroup07;
		public ObjectAction CommandGroup08;
		public ObjectAction CommandGroup09;
		public ObjectAction CommandGroup10;
		public ObjectAction CommandGroup11;
		public ObjectAction CommandGroup12;
		public ObjectAction CommandGroup13;
		public ObjectAction CommandGroup14;
		public VoidAction CommandSlot23;
		public VoidAction CommandSlot24;
		public VoidAction CommandSlot25;
		public VoidAction CommandSlot26;
		public VoidAction CommandSlot27;
		public ObjectAction CommandGroup15;
		public ObjectAction CommandGroup16;
		public VoidAction CommandSlot28;
		public VoidAction CommandSlot29;
		public VoidAction CommandSlot30;
		public VoidAction CommandSlot31;
		public VoidAction CommandSlot32;
		public VoidAction CommandSlot33;
		public VoidAction CommandSlot34;
		public VoidAction CommandSlot35;
		public VoidAction CommandSlot36;
		public VoidAction CommandSlot37;
		public VoidAction CommandSlot38;
		public VoidAction CommandSlot39;
		public VoidAction CommandSlot40;
		public VoidAction CommandSlot41;
		public VoidAction CommandSlot42;
		public VoidAction CommandSlot43;
		public VoidAction CommandSlot44;
		public VoidAction CommandSlot45;
		public VoidAction CommandSlot46;
		public VoidAction CommandSlot47;
		public VoidAction CommandSlot48;
		public VoidAction CommandSlot49;
		public VoidAction CommandSlot50;
		public VoidAction CommandSlot51;
		public VoidAction CommandSlot52;
		public VoidAction CommandSlot53;
		public VoidAction CommandSlot54;
		public VoidAction CommandSlot55;
		public VoidAction CommandSlot56;
		public VoidAction CommandSlot57;
		public VoidAction CommandSlot58;
		public VoidAction CommandSlot59;
		public VoidAction CommandSlot60;
		public VoidAction CommandSlot61;
		public VoidAction CommandSlot62;
		public VoidAction CommandSlot63;
		public VoidAction CommandSlot64;
		public VoidAction CommandSlot65;
		public VoidAction CommandSlot66;
		public VoidAction CommandSlot67;
		public VoidAction CommandSlot68;
		public VoidAction CommandSlot69;
		public VoidAction CommandSlot70;
		public VoidAction CommandSlot71;
		public VoidAction CommandSlot72;
		public VoidAction CommandSlot73;
		public VoidAction CommandSlot74;
		public VoidAction CommandSlot75;
		public VoidAction CommandSlot76;
		public VoidAction CommandSlot77;
		public VoidAction CommandSlot78;
		public VoidAction CommandSlot79;
		public VoidAction CommandSlot80;
		public VoidAction CommandSlot81;
		public VoidAction CommandSlot82;
		public VoidAction CommandSlot83;
		public VoidAction CommandSlot84;
		public ObjectAction CommandGroup17;
		/// <summary>
		/// Binds every public delegate field once; nothing here invokes a command. view must not be
		/// null, and its Selection() and Outlining() must return non-null objects, or creating a
		/// delegate from their method groups fails.
		/// </summary>
		public EditorCommands(IEditorView view)
		{
			this.editorView = view;
			// Selection() is called once, and every delegate bound through commands keeps this
			// instance as its target. If the view later returns a different selection object,
			// these slots still act on the first one, whereas the wrapper methods fetch a fresh
			// one on each call.
			ICommandSink commands = view.Selection();
			this.CommandSlot01 = new VoidAction(commands.CommandWordLeft);
			this.CommandSlot02 = new VoidAction(commands.CommandWordRight);
			this.CommandSlot03 = new VoidAction(commands.CommandDeleteLine);
			this.CommandSlot04 = new VoidAction(commands.CommandDuplicateLine);
			this.CommandSlot05 = new VoidAction(commands.ToggleComment);
			this.CommandSlot06 = new VoidAction(commands.RemoveSelectionWhitespace);
			this.CommandSlot07 = new VoidAction(commands.CommandMoveLeft);
			this.CommandSlot08 = new VoidAction(commands.CommandMoveRight);
			this.CommandSlot09 = new VoidAction(view.MoveToLineStart);
			this.CommandSlot10 = new VoidAction(view.MoveToLineEnd);
			this.CommandSlot11 = new VoidAction(view.MoveToPageStart);
			this.CommandSlot12 = new VoidAction(view.MoveToPageEnd);
			this.CommandSlot13 = new VoidAction(view.MoveToDocumentStart);
			this.CommandSlot14 = new VoidAction(view.MoveToDocumentEnd);
			this.CommandSlot15 = new VoidAction(view.MoveToMatchingBracket);
			this.CommandSlot16 = new VoidAction(view.MoveToNextChange);
			this.CommandSlot17 = new VoidAction(view.MoveToPreviousChange);
			this.CommandSlot18 = new VoidAction(view.MoveToNextBookmark);
			this.CommandSlot19 = new VoidAction(view.MoveToNextWord);
			this.CommandSlot20 = new VoidAction(view.MoveToParagraphEnd);
			this.CommandSlot21 = new VoidAction(view.MoveToNextBracket);
			this.CommandSlot22 = new VoidAction(view.MoveToPreviousBracket);
			// These slots go through wrapper methods instead of straight to the selection. Each
			// wrapper unboxes the object argument to SelectionType and then calls Selection()
			// again at invocation time.
			this.CommandGroup01 = new ObjectAction(this.SetSelectionType);
			this.CommandGroup02 = new ObjectAction(this.SetSelectionType2);
			this.CommandGroup03 = new ObjectAction(this.SetSelectionType3);
			this.CommandGroup04 = new ObjectAction(this.SetSelectionType4);
			this.CommandGroup05 = new ObjectAction(this.SetSelectionType5);
			this.CommandGroup06 = new ObjectAction(this.SetSelectionType6);
			this.CommandGroup07 = new ObjectAction(this.SetSelectionType7);
			this.CommandGroup08 = new ObjectAction(this.SetSelectionType8);
			this.CommandGroup09 = new ObjectAction(this.SetSelectionType9);
			this.CommandGroup10 = new ObjectAction(this.SetSelectionType10);
			this.CommandGroup11 = new ObjectAction(this.SetSelectionType11);
			this.CommandGroup12 = new ObjectAction(this.SetSelectionType12);
			this.CommandGroup13 = new ObjectAction(this.SetSelectionType13);
			this.CommandGroup14 = new ObjectAction(this.SetSelectionType14);
			// These five slots point at wrappers in this class. Four of the wrappers act on the
			// document style of the view's source.
			this.CommandSlot23 = new VoidAction(this.ResetEditorState);
			this.CommandSlot24 = new VoidAction(this.RunPrimaryAction);
			this.CommandSlot25 = new VoidAction(this.RunSecondaryAction);
			this.CommandSlot26 = new VoidAction(this.RunTertiaryAction);
			this.CommandSlot27 = new VoidAction(this.RunQuaternaryAction);
			this.CommandGroup15 = new ObjectAction(this.SetPrimaryValue);
			this.CommandGroup16 = new ObjectAction(this.SetSecondaryValue);
			// CommandSlot32 picks its behaviour at call time from the current search state; see
			// ConfirmOrCommit.
			this.CommandSlot32 = new VoidAction(this.ConfirmOrCommit);
			this.CommandSlot33 = new VoidAction(commands.DeleteWordBack);
			this.CommandSlot34 = new VoidAction(commands.DeleteWordForward);
			this.CommandSlot35 = new VoidAction(commands.DeleteForward);
			this.CommandSlot36 = new VoidAction(commands.CommandToggleBookmark);
			this.CommandSlot37 = new VoidAction(this.NavigateBack);
			this.CommandSlot38 = new VoidAction(commands.CommandPreviousBookmark);
			this.CommandSlot39 = new VoidAction(commands.CommandFoldAll);
			this.CommandSlot40 = new VoidAction(commands.CommandUnfoldAll);
			// Outlining() is evaluated here, once for each of the two slots that use it, and the
			// delegates stay bound to the objects returned now.
			this.CommandSlot28 = new VoidAction(view.Outlining().InvertSelection);
			this.CommandSlot29 = new VoidAction(commands.ToggleOutlining);
			this.CommandSlot30 = new VoidAction(view.Outlining().SelectAll);
			this.CommandSlot31 = new VoidAction(commands.ToggleAllOutlining);
			this.CommandSlot41 = new VoidAction(this.RefreshPrimaryView);
			this.CommandSlot42 = new VoidAction(this.RefreshSecondaryView);
			this.CommandSlot43 = new VoidAction(this.RunEditorMain);
			this.CommandSlot44 = new VoidAction(this.ApplyPrimaryGuard);
			this.CommandSlot45 = new VoidAction(this.ApplySecondaryGuard);
			this.CommandSlot46 = new VoidAction(this.ApplyThirdGuard);
			this.CommandSlot47 = new VoidAction(this.ApplyFourthGuard);
			this.CommandSlot48 = new VoidAction(this.ToggleLeftPanel);
			this.CommandSlot49 = new VoidAction(this.ToggleRightPanel);
			this.CommandSlot50 = new VoidAction(view.ResetSearch);
			this.CommandSlot51 = new VoidAction(this.ShowSidebar);
			this.CommandSlot52 = new VoidAction(commands.CopyLine);
			this.CommandSlot53 = new VoidAction(commands.CutLine);
			this.CommandSlot54 = new VoidAction(commands.PasteText);
			this.CommandSlot55 = new VoidAction(view.CompleteWord);
			this.CommandSlot56 = new VoidAction(view.ListMembers);
			this.CommandSlot57 = new VoidAction(view.QuickInfo);
			// CommandSlot59 is assigned before CommandSlot58. The two are independent fields, so
			// this order has no effect.
			this.CommandSlot59 = new VoidAction(view.ParameterInfo);
			this.CommandSlot58 = new VoidAction(view.ListSnippets);
			this.CommandSlot60 = new VoidAction(commands.CommandHome);
			this.CommandSlot61 = new VoidAction(commands.CommandPageDown);
			this.CommandSlot62 = new VoidAction(commands.CommandRedoAll);
			this.CommandSlot63 = new VoidAction(commands.CommandUndoAll);
			this.CommandSlot64 = new VoidAction(commands.CommandFormatDocument);
			this.CommandSlot65 = new VoidAction(this.ActivateFirstItem);
			this.CommandSlot66 = new VoidAction(this.ActivateSecondItem);
			this.CommandSlot67 = new VoidAction(this.ActivateThirdItem);
			this.CommandSlot68 = new VoidAction(this.ActivateFourthItem);
			this.CommandSlot69 = new VoidAction(this.ActivateFifthItem);
			this.CommandSlot70 = new VoidAction(view.MoveToPreviousBookmark);
			this.CommandSlot71 = new VoidAction(view.MoveToNextError);
			this.CommandSlot72 = new VoidAction(view.MoveToPreviousError);
			this.CommandSlot73 = new VoidAction(commands.SwapCaretEnd);
			this.CommandSlot74 = new VoidAction(view.MoveToNextSelection);
			this.CommandSlot75 = new VoidAction(commands.CommandMoveUp);
			this.CommandSlot76 = new VoidAction(view.MoveToPreviousSelection);
			this.CommandSlot77 = new VoidAction(commands.CommandMoveDown);
			this.CommandSlot78 = new VoidAction(commands.ReindentCurrentLine);
			this.CommandSlot79 = new VoidAction(commands.ReindentAll);
			this.CommandSlot80 = new VoidAction(commands.SelectWordAtCaret);
			this.CommandSlot81 = new VoidAction(commands.CommandToggleOverwrite);
			this.CommandSlot82 = new VoidAction(commands.DeleteLineOrSelection);
			this.CommandSlot83 = new VoidAction(view.SaveAs);
			this.CommandSlot84 = new VoidAction(view.Save);
			// The one ObjectAction whose argument is a boxed char rather than an int or a
			// SelectionType.
			this.CommandGroup17 = new ObjectAction(this.SendCharacter);
		}
		/// <summary>
		/// Resets the document style of the view's current source. Source() and DocumentStyle() are
		/// looked up fresh on each call.
		/// </summary>
		public void RunPrimaryAction()
		{
			this.editorView.Source().DocumentStyle().Reset();
		}
		/// <summary>
		/// (int)value unboxes, so only a boxed int works. A boxed long, a string or null throws
		/// before SetCapacity runs.
		/// </summary>
		public void SetPrimaryValue(object value)
		{
			// For example, a caller passing the object 10 ends up calling SetCapacity(10) on the
			// current document style.
			this.editorView.Source().DocumentStyle().SetCapacity((int)value);
		}
		public void RunSecondaryAction()
		{
			// Same lookup chain as RunPrimaryAction, ending in Sort2 on the document style.
			this.editorView.Source().DocumentStyle().Sort2();
		}
		public void RunTertiaryAction()
		{
			this.editorView.Source().DocumentStyle().Refresh();
		}
		public void RunQuaternaryAction()
		{
			this.editorView.Source().DocumentStyle().Commit();
		}
		public void SetSecondaryValue(object value)
		{
			// value must be a boxed int for the same unboxing reason as in SetPrimaryValue.
			this.editorView.Source().DocumentStyle().GotoItem((int)value);
		}
		/// <summary>
		/// Does one of two things depending on search state. When search is enabled with a pattern,
		/// it asks the search engine to select a match. Otherwise it moves the selection's caret
		/// back.
		/// </summary>
		public void ConfirmOrCommit()
		{
			// != on strings compares values, so only a pattern equal to "" goes to the else
			// branch. A null pattern is not equal to string.Empty and therefore takes the search
			// branch.
			if (this.editorView.SearchEnabled() && this.editorView.SearchPattern() != string.Empty)
			{
				((ISearchEngine)this.editorView).SelectMatch(string.Empty, true);
			}
			else
			{
				// Reached when search is disabled or the pattern is empty.
				this.editorView.Selection().MoveCaretBack();
			}
		}
		/// <summary>
		/// Despite its name, this delegates to Undo on the view's current source.
		/// </summary>
		public void RefreshPrimaryView()
		{
			this.editorView.Source().Undo();
		}
		public void RefreshSecondaryView()
		{
			// Delegates to Redo on the current source, the counterpart of RefreshPrimaryView.
			this.editorView.Source().Redo();
		}
		public void RunEditorMain()
		{
			// Opens the view's find dialog; CommandSlot43 reaches it.
			this.editorView.ShowFindDialog();
		}
		/// <summary>
		/// This and the next three guard methods share one shape: check search state on the view,
		/// then possibly set the search text. The cast to ISearchEngine requires the view object to
		/// implement that interface, or the call throws InvalidCastException.
		/// </summary>
		public void ApplyPrimaryGuard()
		{
			// The text is set only when no search is active. Running this while a search is active
			// does nothing.
			if (!this.editorView.IsSearchActive())
			{
				((ISearchEngine)this.editorView).SetSearchText(LocalizedStrings.FindTitle);
			}
		}
		public void ApplySecondaryGuard()
		{
			// The text is set only when the search has not wrapped.
			if (!this.editorView.IsSearchWrapped())
			{
				((ISearchEngine)this.editorView).SetSearchText(LocalizedStrings.FindTitle);
			}
		}
		public void ApplyThirdGuard()
		{
			// Both conditions must hold: a result was found and the search is not running
			// backward.
			if (this.editorView.IsSearchFound() && !this.editorView.IsSearchBackward())
			{
				((ISearchEngine)this.editorView).SetSearchText(LocalizedStrings.FindTitle);
			}
		}
		public void ApplyFourthGuard()
		{
			// Sets the text only for a completed search that is not case-sensitive.
			if (this.editorView.IsSearchComplete() && !this.editorView.IsSearchCaseSensitive())
			{
				((ISearchEngine)this.editorView).SetSearchText(LocalizedStrings.FindTitle);
			}
		}
		public void ToggleLeftPanel()
		{
			// Despite the name, this opens the replace dialog.
			this.editorView.ShowReplaceDialog();
		}
		public void ToggleRightPanel()
		{
			// Despite the name, this opens the go-to-line dialog.
			this.editorView.ShowGotoLineDialog();
		}
		/// <summary>
		/// While search is enabled, this only clears the search results and returns early. Only
		/// when search is off does it move to the next bookmark through a freshly fetched
		/// selection.
		/// </summary>
		public void NavigateBack()
		{
			if (this.editorView.SearchEnabled())
			{
				this.editorView.ClearSearchResults();
				return;
			}
			this.editorView.Selection().CommandNextBookmark();
		}
		/// <summary>
		/// This and the next four methods call SearchDialogState() twice: once for the null check
		/// and once for the call. With no dialog state they do nothing instead of throwing.
		/// </summary>
		public void ActivateFirstItem()
		{
			if (this.editorView.SearchDialogState() != null)
			{
				this.editorView.SearchDialogState().Open();
			}
		}
		public void ActivateSecondItem()
		{
			if (this.editorView.SearchDialogState() != null)
			{
				this.editorView.SearchDialogState().Close();
			}
		}
		public void ActivateThirdItem()
		{
			if (this.editorView.SearchDialogState() != null)
			{
				this.editorView.SearchDialogState().Apply();
			}
		}
		public void ActivateFourthItem()
		{
			if (this.editorView.SearchDialogState() != null)
			{
				this.editorView.SearchDialogState().Cancel();
			}
		}
		public void ActivateFifthItem()
		{
			if (this.editorView.SearchDialogState() != null)
			{
				this.editorView.SearchDialogState().Reset();
			}
		}
		/// <summary>
		/// The fourteen SetSelectionType methods all unbox value to SelectionType and pass it to
		/// one selection command. Cut, copy, select, indent, paste, delete, outdent, comment,
		/// uncomment, case changes, sort and trim each get one method.
		/// </summary>
		public void SetSelectionType(object value)
		{
			// The argument must be a boxed SelectionType (or its underlying type); null throws
			// when unboxed.
			this.editorView.Selection().CommandCutSelection((SelectionType)value);
		}
		public void SetSelectionType2(object value)
		{
			this.editorView.Selection().CommandCopySelection((SelectionType)value);
		}
		public void SetSelectionType3(object value)
		{
			this.editorView.Selection().CommandSelectAllOf((SelectionType)value);
		}
		public void SetSelectionType4(object value)
		{
			this.editorView.Selection().CommandIndentSelection((SelectionType)value);
		}
		public void SetSelectionType5(object value)
		{
			this.editorView.Selection().CommandPasteSelection((SelectionType)value);
		}
		public void SetSelectionType6(object value)
		{
			this.editorView.Selection().CommandDeleteSelection((SelectionType)value);
		}
		public void SetSelectionType7(object value)
		{
			this.editorView.Selection().CommandOutdentSelection((SelectionType)value);
		}
		public void SetSelectionType8(object value)
		{
			this.editorView.Selection().CommandCommentSelection((SelectionType)value);
		}
		public void SetSelectionType9(object value)
		{
			this.editorView.Selection().CommandUncommentSelection((SelectionType)value);
		}
		public void SetSelectionType10(object value)
		{
			this.editorView.Selection().CommandUpperCaseSelection((SelectionType)value);
		}
		public void SetSelectionType11(object value)
		{
			this.editorView.Selection().CommandLowerCaseSelection((SelectionType)value);
		}
		public void SetSelectionType12(object value)
		{
			this.editorView.Selection().CommandTitleCaseSelection((SelectionType)value);
		}
		public void SetSelectionType13(object value)
		{
			this.editorView.Selection().CommandSortSelection((SelectionType)value);
		}
		public void SetSelectionType14(object value)
		{
			this.editorView.Selection().CommandTrimSelection((SelectionType)value);
		}
		/// <summary>
		/// The order matters: the view first moves to the previous bracket, and then the whole
		/// selection is selected. The final state is therefore a full selection rather than a caret
		/// at the bracket.
		/// </summary>
		public void ResetEditorState()
		{
			this.editorView.MoveToPreviousBracket();
			this.editorView.Selection().SelectAll();
		}
		public void ShowSidebar()
		{
			((ISearchEngine)this.editorView).SetSearchBackward(true);
		}
		public void SendCharacter(object value)
		{
			// value must be a boxed char. A boxed int such as 65 throws instead of being converted
			// to 'A'.
			this.editorView.InsertChar((char)value);
		}
		/// <summary>
		/// Returns one name per public instance field, which here are the delegate fields only; the
		/// private editorView is excluded. Names are not tied to fixed array positions, so callers
		/// should not assume a fixed index per command.
		/// </summary>
		public string[] GetCommandNames()
		{
			// base.GetType() returns the runtime type, so a derived class would also contribute
			// its public instance fields.
			System.Reflection.FieldInfo[] fields = base.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			string[] names = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				string name = fields[i].Name;
				// An empty name would be copied unchanged; the guard keeps name[0] from throwing.
				if (name != string.Empty)
				{
					char first = name[0];
					// Upper-cases the first character through a one-character string. For
					// "CommandSlot01" this yields 'C' and the name stays the same.
					char upper = first.ToString().ToUpper()[0];
					// Swaps in the upper-cased character, e.g. "commandSlot01" would become
					// "CommandSlot01".
					name = name.Remove(0, 1).Insert(0, upper.ToString());
					// Finds the last occurrence of "Event" in the name. None of the current field
					// names contains it, so index is -1 for all of them.
					int index = name.LastIndexOf("Event", name.Length);
					if (index >= 0)
					{
						// Cuts everything from that occurrence to the end. A name like
						// "ClickEvent" would become "Click", and "EventX" would become empty.
						name = name.Remove(index, name.Length - index);
					}
				}
				// Each slot in names is filled from the field at the same index, so both arrays
				// have the same length and order.
				names[i] = name;
			}
			return names;
		}
	}
}
