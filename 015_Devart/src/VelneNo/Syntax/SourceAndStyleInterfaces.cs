/*
 * Declares the loading, parsing and styling contracts of the syntax layer. ITextSource and
 * ITextSink describe reading and writing through names, readers, writers, streams and files, and
 * IFileCollection joins both to a plain collection. IParseContext exposes line parsing driven by
 * an int state, symbol registration, settings, a revision number and parse handlers; ISyntaxState
 * extends it with token-by-token reading over a line collection. The remaining interfaces describe
 * named style collections, single styles, word sets, pattern providers and regex-backed highlight
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMember("Item")]
    internal interface IFileCollection : ICollection, IEnumerable, ITextSource, ITextSink
    {

        [System.Runtime.CompilerServices.SpecialName]
        string NameAt(int index);
        /// <summary>
        /// This ReadLine has the same parameter list as ITextSource.ReadLine but returns void
        /// rather than bool, so a class implementing IFileCollection has to implement at least one
        /// of the two explicitly.
        /// </summary>
        void ReadLine(string name);

        string get_FileName();
        void set_FileName(string value);
        string g();
    }

    internal interface ITextSource
    {
        bool ReadLine(string name);
        bool LoadFromReader(System.IO.TextReader reader);
        bool Load(Stream stream, Encoding encoding);
        bool Load(string file, Encoding encoding);
        bool Load(Stream stream);
    }
    internal interface ITextSink
    {
        bool WriteLine(string name);
        bool SaveToWriter(System.IO.TextWriter writer);
        bool Save(Stream stream, Encoding encoding);
    }
    internal interface IParseContext
    {

        /// <summary>
        /// ParseLine takes a line index, an incoming state and the line text, and returns an int.
        /// It receives styles by ref, so an implementation may replace the caller's array, not only
        /// fill it.
        /// </summary>
        int ParseLine(int index, int state, string text, ref short[] styles);
        /// <summary>
        /// Parse passes position, length and style back through ref arguments alongside its int
        /// result; as ref requires, the caller must hand in variables that are already assigned.
        /// </summary>
        int Parse(int index, int state, string text, ref int position, ref int length, ref int style);
        void DefineSymbol(string value);
        void AddSymbol(string value);
        void SaveToWriter(System.IO.TextWriter writer);
        void LoadFromReader(System.IO.TextReader reader);
        void Reset();
        [System.Runtime.CompilerServices.SpecialName]
        ISyntaxOptions Settings();
        [System.Runtime.CompilerServices.SpecialName]
        void SetSettings(ISyntaxOptions value);
        string Source { get; }
        [System.Runtime.CompilerServices.SpecialName]
        void ContainsSymbol(string value);
        [System.Runtime.CompilerServices.SpecialName]
        int Revision();
        [System.Runtime.CompilerServices.SpecialName]
        void SetRevision(int value);
        [System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void AddParseHandler(ParseEventHandler value);
        [System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void RemoveParseHandler(ParseEventHandler value);
    }
    internal interface IParseEvents
    {
        int get_TokenCount();
        int EndUpdate();

        void AddChanged(IParseListener listener);
        void RemoveChanged(IParseListener listener);
        void RaiseChanged();

        [System.Runtime.CompilerServices.SpecialName]
        int UpdateDepth();
    }

    internal interface ISyntaxState : IParseContext
    {
        void Reset3();
        void SetPosition(int startLine, int endLine, int indentSize);
        /// <summary>
        /// NextToken, PeekToken, PeekAcceptedToken and NextAcceptedToken each come in an int-only
        /// form and in a form that also returns text through an out string.
        /// </summary>
        int NextToken();
        int NextToken(out string text);
        int PeekToken();
        int PeekToken(out string text);
        int PeekAcceptedToken();
        int PeekAcceptedToken(out string text);
        int NextAcceptedToken();
        int NextAcceptedToken(out string text);
        void SaveState();
        void EndState();
        void RestoreCursorPosition(bool value);
        [System.Runtime.CompilerServices.SpecialName]
        int GetResultCode();
        [System.Runtime.CompilerServices.SpecialName]
        int GetCurrentOffset();
        [System.Runtime.CompilerServices.SpecialName]
        string GetCurrentText();
        [System.Runtime.CompilerServices.SpecialName]
        Point GetStartPoint();
        [System.Runtime.CompilerServices.SpecialName]
        Point GetEndPoint();
        [System.Runtime.CompilerServices.SpecialName]
        bool IsAtEnd();
        [System.Runtime.CompilerServices.SpecialName]
        IFileCollection GetLines();
        /// <summary>
        /// Lines can be set either as an IFileCollection or as a string array, and can be read back
        /// in both forms.
        /// </summary>
        void SetLines(IFileCollection value);
        [System.Runtime.CompilerServices.SpecialName]
        string[] GetLinesArray();
        void SetLinesFromArray(string[] value);
    }

    internal interface ICloneableSyntax : ICloneable
    {
        int GetBlockIndex();
        void SetBlockIndex(int value);
        IStyleCollection GetBlock();
        void SetBlock(IStyleCollection value);
        void AddBlock(IStyleCollection block);
        bool RemoveBlock(int index);

        IStyleCollection[] GetBlocks();
        void SetBlocks(IStyleCollection[] value);
        /// <summary>
        /// Dispose is declared here, but ICloneableSyntax does not extend IDisposable, so a using
        /// statement accepts such a value only after conversion to IDisposable, which requires the
        /// implementing class to implement that interface too.
        /// </summary>
        void Dispose();
    }

    internal interface IStyleCollection : ICloneable
    {
        string Name { get; set; }
        bool IsBuiltIn { get; set; }
        Font Font { get; set; }
        /// <summary>
        /// Styles holds concrete SyntaxStyle objects, while GetStyle and SetStyle work by name
        /// through the IStyle interface.
        /// </summary>
        SyntaxStyle[] Styles { get; set; }

        bool ContainsStyle(string styleName);
        IStyle GetStyle(string styleName);
        void SetStyle(string styleName, IStyle style);
    }

    /// <summary>
    /// IStyle is the only public interface in this file, so its members are visible outside the
    /// assembly, and changing them affects code there.
    /// </summary>
    public interface IStyle
    {
        void CopyFrom(IStyle source);
        void Apply();
        void ResetBackground();
        void ResetForeground();
        void ResetFontStyle();
        void ResetDefined();
        bool HasForeground();

        string Name { get; set; }
        string Description { get; set; }
        Color ForeColor { get; set; }
        Color BackColor { get; set; }
        string ForeColorName { get; set; }
        string BackColorName { get; set; }
        FontStyle FontStyle { get; set; }
        bool DefinedFlag { get; set; }
        bool AllowBold { get; set; }
        bool AllowItalic { get; set; }
        bool AllowUnderline { get; set; }
        bool AllowStrikethrough { get; set; }
        bool AllowBackground { get; set; }
        /// <summary>
        /// Index has no setter in this contract, so code holding only an IStyle cannot change it.
        /// </summary>
        int Index { get; }
        bool IsBlock { get; set; }
    }

    internal interface IStyleSet
    {

        int Find(string word);
        bool ContainsWord(string word);
        void RebuildLookup();


        string ClearWords();
        void SetName(string value);
        IStyle IsCaseSensitive();
        void SetStyle(IStyle value);
        string[] GetStyle();
       void SetWords(string[] value);
        int GetName();
    }
    
    internal interface IStyleProvider
    {
        int IndexOfSubPattern(string pattern);
        int AddAlternative(string pattern);
        string Name { get; }
        bool HasSubPatterns();
        string OpenPattern { get; }
        string ClosePattern { get; }
        IStyle TokenRule { get; }
        IHighlightRule LineRule { get; }
        IUnitList SubPatterns { get; }
        string[] AlternativeArray { get; }
        string CombinedPattern { get; }
        int ParentIndex { get; }
        bool Enabled { get; set; }
        int TokenIndex { get; set; }
    }

    internal interface IHighlightRule
    {
        void Build();
        string get_Pattern();
        void SetPattern(string value);
        string Refresh();
        void FindItem(string value);
        bool GetGroupMap();
        void SetCaseSensitive(bool value);


        string GetName();
        IWordList GetDescription();
        /// <summary>
        /// get_Regex hands back a System.Text.RegularExpressions.Regex, so matching runs with
        /// whatever options that Regex instance carries.
        /// </summary>
        System.Text.RegularExpressions.Regex get_Regex();
        int GetItems();

    }
}
