/*
 * Enumerates the token kinds of a C# lexer: a leading Unit member, the keywords, the contextual
 * words, the punctuators and operators, then the literal, comment, directive and whitespace kinds.
 * No member has an explicit value, so each is numbered by its position, starting from zero.
 */
using System;

namespace VelneNo.Syntax.Parsers
{
   /// <summary>
   /// Because the values are positional, adding, removing or reordering a member renumbers every
   /// member after it, which changes any value that has been stored or compared as an integer.
   /// </summary>
   internal enum CsLexerToken {
        /// <summary>
        /// Unit is 0 and is therefore also default(CsLexerToken), the value an unassigned field of
        /// this type holds.
        /// </summary>
        Unit, 

        Abstract, 
        As, 
        Add, 
        Assembly, 
        Base, 
        Bool, 
        Break, 
        Byte, 
        
        Case, 
        Catch, 
        Char, 
        Checked, 
        Class, 
        Consts, 
        Continue, 
        
        Decimal, 
        Default, 
        Delegate, 
        Do, 
        Double, 
        
        Else, 
        Enum, 
        Event, 
        Explicit, 
        Extern, 
        
        False, 
        Finally, 
        Fixed, 
        Float, 
        For, 
        Foreach, 
        
        Goto, 
        If, 
        Implicit, 
        In, 
        Int, 
        Interface, 
        Internal, 
        Is, 

        Lock, 
        Long, 

        Namespace, 
        New, 
        Null, 

        Object, 
        Operator, 
        Out, 
        Override, 

        Params, 
        Private, 
        Protected, 
        Public, 

        Readonly, 
        Ref, 
        Return, 
        Remove, 
        
        Sbyte, 
        Sealed, 
        Short, 
        Sizeof, 
        Stackalloc, 
        Static, 
        String, 
        Struct, 
        Switch, 

        This, 
        Throw, 
        True, 
        Try, 
        Typeof, 

        Uint, 
        Ulong, 
        Unchecked, 
        Unsafe, 
        Ushort, 
        Using, 

        Virtual, 
        Void, 
        Volatile, 

        While, 
        /// <summary>
        /// ArgList through Set come after While instead of inside the alphabetical run, so each has
        /// a higher value than every keyword above it.
        /// </summary>
        ArgList, 
        Partial, 
        Where, 
        Yield, 
        Value, 
        Alias, 
        Get, 
        Set, 

        Open_brace, // {
        Close_brace, // }
        Open_bracket,// [
        Close_bracket,// ]
        Open_parens, // (
        Close_parens, // )
        
        Dot, // .
        Comma, // ,
        Colon, // :
        DblColon, // ::
        Semicolon, // ;
        
        Tilde, // ~
        
        Plus, // +
        Minus, // -
        Bang, // !
        Assign, // =

        Op_lt, // <
        Op_gt, // >
        
        Bitwise_and, // &
        Bitwise_or, // |
        Star, // *
        Percent, // %
        Div, // /
        Carret, // ^

        Interr, // '?'
        /// <summary>
        /// Multi-character operators such as DblInterr, Op_inc or Op_shift_left_assign are members
        /// of their own, distinct from the single-character members they begin with.
        /// </summary>
        DblInterr, //'??'

        Op_inc, // ++
        Op_dec, // --
        Op_shift_left, // <<
        Op_shift_right, // >>
        Op_le, // <=
        Op_ge, // >=
        Op_eq, // ==
        Op_ne, // !=
        Op_and, // &&
        Op_or, // ||
        Op_mult_assign, // *=
        Op_div_assign, // /=
        Op_mod_assign, // %=
        Op_add_assign, // +=
        Op_sub_assign, // -=
        Op_shift_left_assign, // <<=
        Op_shift_right_assign, // >>=
        Op_and_assign, // &=
        Op_xor_assign, // ^=
        Op_or_assign, // |=
        Op_ptr, // ->

        /// <summary>
        /// XmlComment and Xmlcomment_Literal below are two distinct members with different values.
        /// </summary>
        XmlComment,

        Integer_Literal,
        Float_Literal,
        Double_Literal,
        Decimal_Literal,
        Character_Literal,
        String_Literal,

        Identifier_Literal,

        Comment_Literal,
        Xmlcomment_Literal,
        Directive_Literal,
        Whitespace_Literal
    }
   



}
