/*
 * Declares the contracts for a node tree: INodeList is an indexable, enumerable collection whose
 * lookups by index return INode, and each INode points back to the INodeList holding it through
 * get_Parent and SetParent. INode extends IComparable, so lists of nodes can be ordered through
 * CompareTo. IStringNodeList is a separate collection contract that adds just a string getter and
 * a method taking a string.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace VelneNo.Syntax
{
    /// <summary>
    /// DefaultMember("Item") records Item as the type's default member, the name that reflection
    /// and late-bound callers use for indexed access; the indexer itself is inherited from IList.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    internal interface INodeList : ISyntaxCollection, IList, ICollection, IEnumerable
    {

        INode ItemType();
        INode CanEdit();
        INode GetAt(int index);
        INode GetNodeAt(int index);
        void Clear();
        void GetNames();
        void GetLevels();
        void GetValues();
        /// <summary>
        /// SpecialName sets the metadata specialname flag on the method it marks, the flag
        /// compilers normally place on property and event accessors.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        INode GetLevelAt(int index);
        [System.Runtime.CompilerServices.SpecialName]
        bool GetReadOnly();
        [System.Runtime.CompilerServices.SpecialName]
        void SetCanInsert(bool value);
        [System.Runtime.CompilerServices.SpecialName]
        bool SelectedIndex();
        [System.Runtime.CompilerServices.SpecialName]
        void ShowHeader(bool value);
        [System.Runtime.CompilerServices.SpecialName]
        bool GetCanMove();
        [System.Runtime.CompilerServices.SpecialName]
        void AllowEdit(bool value);
        [System.Runtime.CompilerServices.SpecialName]
        bool GetCanInsert();
        [System.Runtime.CompilerServices.SpecialName]
        void IsSorted2(bool value);
    }

    internal interface INode : IComparable
    {
        string GetText2();
        void Reset();
        string GetTextWithOptions(bool full);
        

        string get_Name();
        
        void set_Name(string value);
        
        string GetFullSignature();
        void SetCaption(string value);
        string GetTooltip();
        void SetTooltip(string value);

        string GetLabel();
        void SetDescription(string value);
        string GetCaption();
        void SetKey(string value);
        int get_Depth();
        void SetPosition(int value);
        object GetFullDescription();
        void SetValue(object value);
        string GetPosition();
        void SetDisplayText(string value);
        ISyntaxStyle[] get_Children();
        void SetChildren(ISyntaxStyle[] value);
        int GetTag();
        void SetDepth(int value);
        bool GetText();
        void GetDisplayText(bool value);
        string GetChildren();
        void SetHint(string value);
        int GetChildArray();
        void SetChildIndex(int value);
        /// <summary>
        /// The parent is an INodeList rather than an INode, so code walking upward from a node
        /// reaches the list that contains it.
        /// </summary>
        INodeList get_Parent();
        void SetParent(INodeList value);
    }


    internal interface IStringNodeList : ISyntaxCollection, IList, ICollection, IEnumerable
    {
        string get_Label();
        void Caption(string value);

    }
}
