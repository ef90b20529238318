/*
 * Enumerates the token kinds of a JavaScript lexer: the reserved and type words, further words
 * such as Internal, Get, Set and Undefined, the punctuators and operators, then the literal,
 * comment, directive and whitespace kinds. Values are implicit, so Abstract is 0 and each later
 * member is one higher than the one before it.
 */
using System;

namespace VelneNo.Syntax.Parsers
{
    /// <summary>
    /// Inserting or reordering a member renumbers everything after it. This enum is numbered
    /// independently of CsLexerToken, so equal names in the two enums need not have equal values.
    /// </summary>
    internal enum JavaScriptLexerToken
    {
        Abstract,
        Array,
        Assert,
        Boolean, // Data type
        Break,
        Byte, // Data type
        Case,
        Catch,
        Char, // Data type
        Class,
        Const,
        Continue,
        Debugger,
        Default,
        Delegate,
        Delete,
        Do,
        Double, // Data type
        Else,
        Enum,
        Export,
        Extends,
        False,
        Final,
        Finally,
        Float, // Data type
        For,
        Function,
        Goto,
        If,
        Implements,
        Import,
        In,
        Instanceof,
        Int, // Data type
        Interface,
        Long, // Data type
        Multicast,
        Native,
        New,
        Null,
        Number, // Data type
        Object, // Data type
        Package,
        Private,
        Protected,
        Public,
        Return,
        Short, // Data type
        Static,
        Strictfp,
        String, // Data type
        Super,
        Switch,
        Synchronized,
        This,
        Throw,
        Throws,
        Transient,
        True,
        Try,
        Typeof,
        Using,
        Var,
        Void,
        Volatile,
        While,
        With,

        /// <summary>
        /// Internal through Ushort follow the alphabetical run that ends at With, so each of them
        /// has a higher value than all of those words.
        /// </summary>
        Internal,
        Infinity,
        Override,
        Hide,
        Expando,

        Get,
        Set,

        Undefined,

        Decimal,
        Sbyte,
        Uint,
        Ulong,
        Ushort,

        Open_brace, // {
        Close_brace, // }
        Open_parens, // (
        Close_parens, // )
        Open_bracket, // [
        Close_bracket, // ]
        Dot, // .
        Comma, // ,
        Colon, // :
        Semicolon, // ;
        Interr, // ?

        /// <summary>
        /// Operators are grouped by family, with each assigning or doubled form next to its plain
        /// one, as Op_inc and Op_add_assign sit beside Plus.
        /// </summary>
        Op_inc, // ++
        Op_add_assign, // +=
        Plus, // + ; Operator for string concatenation.
        Op_dec, // --
        Op_sub_assign, // -=
        Minus, // -
        Op_le, // <=
        Op_lt, // <
        Op_ge, // >=
        Op_gt, // >
        /// <summary>
        /// Names do not match CsLexerToken by meaning: here Op_op_eq and Op_op_ne carry the '=='
        /// and '!=' comments, while Op_eq and Op_ne carry '===' and '!=='.
        /// </summary>
        Op_op_eq, // ==
        Op_op_ne, // !=
        Op_eq, // ===
        Assign, // =
		Op_ne, // !==
        Bang, // !
        Op_and, // &&
        Op_or, // ||
        Op_mult_assign, // *=
        Star, // * ; Operator for multiplication.
        Op_div_assign, // /=
        Div, // /
        Op_mod_assign, // %=
        Percent, // %
        Bitwise_or, // |
        Bitwise_xor, // ^
        Bitwise_and, // &
        Op_or_assign, // |=
        Op_and_assign, // &=
        Op_xor_assign, // ^=
        Op_shift_left, // <<
        Op_shift_right, // >>
        Op_shift_left_assign, // <<=
        Op_shift_right_assign, // >>=
        Op_unsigned_shift_right, // >>>
        Op_unsigned_shift_right_assign, // >>>=

        /// <summary>
        /// There is no Decimal_Literal or XML comment kind here, unlike CsLexerToken.
        /// </summary>
        Integer_Literal,
        Float_Literal,
        Double_Literal,
        Character_Literal,
        String_Literal,

        Identifier_Literal,

        Comment_Literal,
        Directive_Literal,
        Whitespace_Literal
    }
}
