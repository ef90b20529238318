/*
 * Declares the contracts the editor's dialogs are reached through: a set of search option flags, a
 * host that shows or binds a search dialog against an ISearchEngine, a prompt that returns a
 * number through a ref argument, a modal dialog, and a settings object that reads and writes
 * itself as text. IDocumentSettings extends ITextPersistence, so any settings object can be copied
 * or serialized through the same five members. Members marked [SpecialName] come as getter and
 * setter overloads sharing one name, such as Owner() and Owner(Form).
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace VelneNo.Editor.Dialogs;

/// <summary>
/// Each value is a distinct power of two, so options combine with bitwise OR; MatchCase | Wrap is 1
/// + 4 = 5, and (opts &amp; FindOptions.Backwards) != 0 tests for one option.
/// </summary>
[Flags]
internal enum FindOptions
{
  /// <summary>
  /// None is zero, so opts.HasFlag(FindOptions.None) is true for every value; compare with opts ==
  /// FindOptions.None to detect an empty set.
  /// </summary>
  None = 0,
  MatchCase = 1,
  WholeWord = 2,
  Wrap = 4,
  Backwards = 8
}

internal interface IDialogHost
{
  DialogResult Show(ISearchEngine engine, bool first, bool second);

  void Bind(ISearchEngine engine);

  void SetBounds(Rectangle bounds);

  void Open();

  void Close();

  void Apply();

  void Cancel();

  void Reset();

  void Focus();

  /// <summary>
  /// IsModal has only a setter, so the modal state cannot be read back through this interface.
  /// </summary>
  [SpecialName]
  void IsModal(bool value);

  [SpecialName]
  Form Owner();

  [SpecialName]
  void Owner(Form value);
}

internal interface IPromptDialog
{
  /// <summary>
  /// Returns the dialog's result and passes a number back through result; because it is ref, the
  /// caller must assign the variable first, and the callee may read that value before replacing it.
  /// </summary>
  DialogResult Prompt(object o, int i, ref int result);
}

internal interface IModalDialog
{
  DialogResult ShowDialog();

  void Validate();

  void Load();

  [SpecialName]
  ScrollFlags Options();

  [SpecialName]
  void Options(ScrollFlags value);

  [SpecialName]
  ScrollFlags Settings();

  [SpecialName]
  void Settings(ScrollFlags value);

  [SpecialName]
  string Caption();

  [SpecialName]
  void Caption(string value);
}

internal interface ITextPersistence
{
  void CopyFrom(ITextPersistence source);

  void ReadText(string s);

  void WriteTo(TextWriter tw);

  void WriteText(string s);

  void ReadFrom(TextReader tr);
}

internal interface IDocumentSettings : ITextPersistence
{
  void AddProvider(ChartModel c);

  void RemoveProvider(ChartModel c);

  bool IsFlagSet(int t);

  bool ToggleFlag(int t);

  bool ClearFlag(int t);

  void ResetDefaults();

  [SpecialName]
  SyntaxStyle[] Fonts();

  [SpecialName]
  void Fonts(SyntaxStyle[] value);

  [SpecialName]
  ICloneableSyntax Colors();

  [SpecialName]
  void Colors(ICloneableSyntax value);

  [SpecialName]
  Font BaseFont();

  [SpecialName]
  void BaseFont(Font value);

  [SpecialName]
  DrawOptions Style();

  [SpecialName]
  void Style(DrawOptions value);

  [SpecialName]
  RichTextBoxScrollBars ScrollBars();

  [SpecialName]
  void ScrollBars(RichTextBoxScrollBars value);

  [SpecialName]
  ExportOptions Bookmarks();

  [SpecialName]
  void Bookmarks(ExportOptions value);

  [SpecialName]
  RenderFlags Breakpoints();

  [SpecialName]
  void Breakpoints(RenderFlags value);

  [SpecialName]
  PrintFlags Margins();

  [SpecialName]
  void Margins(PrintFlags value);

  [SpecialName]
  EditFlags Ruler();

  [SpecialName]
  void Ruler(EditFlags value);

  [SpecialName]
  bool ShowLineNumbers();

  [SpecialName]
  void ShowLineNumbers(bool value);

  [SpecialName]
  bool WordWrap();

  [SpecialName]
  void WordWrap(bool value);

  [SpecialName]
  bool AutoIndent();

  [SpecialName]
  void AutoIndent(bool value);

  [SpecialName]
  bool HighlightLine();

  [SpecialName]
  void HighlightLine(bool value);

  [SpecialName]
  bool ShowWhitespace();

  [SpecialName]
  void ShowWhitespace(bool value);

  [SpecialName]
  bool ShowTabs();

  [SpecialName]
  void ShowTabs(bool value);

  [SpecialName]
  bool ShowEndOfLine();

  [SpecialName]
  void ShowEndOfLine(bool value);

  [SpecialName]
  int TabSize();

  [SpecialName]
  void TabSize(int value);

  [SpecialName]
  int IndentSize();

  [SpecialName]
  void IndentSize(int value);

  [SpecialName]
  int[] Keywords();

  [SpecialName]
  void Keywords(int[] value);

  [SpecialName]
  string[] Comments();

  [SpecialName]
  void Comments(string[] value);

  [SpecialName]
  FontOption[] Regions();

  [SpecialName]
  void Regions(FontOption[] value);
}
