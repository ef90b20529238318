/*
 * Decides whether two expression trees match in shape and values. AreEqual negates Differ. Differ
 * first rejects nodes of different ExpressionKind, then switches on the kind to a typed overload
 * that compares the node's own data and recurses into its operands or argument lists. Every check
 * stops at the first difference it finds. Only the kinds named in the switch can ever compare
 * equal; any other kind, even the same instance passed twice, is reported as different.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents comparer for expressions.
	/// </summary>
	internal static class ExpressionComparer
	{
		public static bool AreEqual(ExpressionNode left, ExpressionNode right)
		{
            return (!ExpressionComparer.Differ(left, right));
		}

		private static bool Differ(ExpressionNode left, ExpressionNode right)
		{
			// The kind check comes first so that each cast in the switch below is applied to two
			// nodes of the same kind. For example, Equals against LessThan stops here as
			// different, even though both are EqualityExpression.
			if (left.ExpressionKind != right.ExpressionKind)
			{
				return true;
			}
			switch (left.ExpressionKind)
			{
			case DbExpressionKind.Equals:
			case DbExpressionKind.GreaterThan:
			case DbExpressionKind.GreaterThanOrEquals:
			case DbExpressionKind.LessThan:
			case DbExpressionKind.LessThanOrEquals:
			case DbExpressionKind.NotEquals: {
				return ExpressionComparer.Differ((EqualityExpression)left, (EqualityExpression)right);
			}
			// And nodes are compared through their BinaryExpression operands, left first and then
			// right.
			case DbExpressionKind.And: {
				return ExpressionComparer.Differ((BinaryExpression)left, (BinaryExpression)right);
			}
			case DbExpressionKind.Or: {
				return ExpressionComparer.Differ((OrExpression)left, (OrExpression)right);
			}
			case DbExpressionKind.Property: {
				return ExpressionComparer.Differ((PropertyExpression)left, (PropertyExpression)right);
			}
			case DbExpressionKind.Constant: {
				return ExpressionComparer.Differ((ConstantExpression)left, (ConstantExpression)right);
			}
			case DbExpressionKind.Not: {
				return ExpressionComparer.Differ((NotExpression)left, (NotExpression)right);
			}
			case DbExpressionKind.Function: {
				return ExpressionComparer.Differ((FunctionExpression)left, (FunctionExpression)right);
			}
			// The four arithmetic kinds compare only their argument lists, since the operator
			// already matched in the kind check.
			case DbExpressionKind.Divide:
			case DbExpressionKind.Minus:
			case DbExpressionKind.Multiply:
			case DbExpressionKind.Plus: {
				return ExpressionComparer.Differ((ArithmeticExpression)left, (ArithmeticExpression)right);
			}
			case DbExpressionKind.Cast: {
				return ExpressionComparer.Differ((CastExpression2)left, (CastExpression2)right);
			}
			case DbExpressionKind.IsNull: {
				return ExpressionComparer.Differ((IsNullExpression)left, (IsNullExpression)right);
			}
			case DbExpressionKind.ParameterReference: {
				return ExpressionComparer.Differ((ParameterReferenceExpression)left, (ParameterReferenceExpression)right);
			}
			}
			// Kinds not listed above, such as Case or Scan, are treated as different.
			return true;
		}

		private static bool Differ(BinaryExpression left, BinaryExpression right)
		{
			// The || operator short-circuits, so the right operands are compared only when the
			// left ones match.
			return (ExpressionComparer.Differ(left.GetLeft(), right.GetLeft())) || (ExpressionComparer.Differ(left.GetRight(), right.GetRight()));
		}

		private static bool Differ(OrExpression left, OrExpression right)
		{
			return (ExpressionComparer.Differ(left.GetLeft(), right.GetLeft())) || (ExpressionComparer.Differ(left.GetRight(), right.GetRight()));
		}

		private static bool Differ(EqualityExpression left, EqualityExpression right)
		{
			return (ExpressionComparer.Differ(left.GetLeft(), right.GetLeft())) || (ExpressionComparer.Differ(left.GetRight(), right.GetRight()));
		}

		private static bool Differ(PropertyExpression left, PropertyExpression right)
		{
			// Properties match on type kind and Identity alone; their Instance expressions are not
			// part of the comparison.
			return (left.GetTypeKind() != right.GetTypeKind()) || (left.Identity != right.Identity);
		}

		private static bool Differ(ConstantExpression left, ConstantExpression right)
		{
			// The type kinds must be equal before the values are unboxed, so both casts below
			// target the same CLR type.
			if (left.GetTypeKind() != right.GetTypeKind())
			{
				return true;
			}
			PrimitiveTypeKind kind;
			kind = left.GetTypeKind();
			switch (kind)
			{
			// Strings are compared by content, ordinal and case-sensitive, and two null strings
			// count as equal.
			case PrimitiveTypeKind.String: {
				string leftValue;
				leftValue = (string)left.Value;
				string rightValue;
				rightValue = (string)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Int32: {
				int leftValue;
				leftValue = (int)left.Value;
				int rightValue;
				rightValue = (int)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Byte: {
				byte leftValue;
				leftValue = (byte)left.Value;
				byte rightValue;
				rightValue = (byte)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.SByte: {
				sbyte leftValue;
				leftValue = (sbyte)left.Value;
				sbyte rightValue;
				rightValue = (sbyte)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Int16: {
				short leftValue;
				leftValue = (short)left.Value;
				short rightValue;
				rightValue = (short)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Int64: {
				long leftValue;
				leftValue = (long)left.Value;
				long rightValue;
				rightValue = (long)right.Value;
				return leftValue != rightValue;
			}
			// Uses IEEE comparison, so two NaN constants count as different, and 0.0 equals -0.0.
			case PrimitiveTypeKind.Double: {
				double leftValue;
				leftValue = (double)left.Value;
				double rightValue;
				rightValue = (double)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Single: {
				float leftValue;
				leftValue = (float)left.Value;
				float rightValue;
				rightValue = (float)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Decimal: {
				decimal leftValue;
				leftValue = (decimal)left.Value;
				decimal rightValue;
				rightValue = (decimal)right.Value;
				return leftValue != rightValue;
			}
			// The DateTime != operator compares ticks only, so the same clock time with Utc and
			// Local kinds counts as equal.
			case PrimitiveTypeKind.DateTime: {
				DateTime leftValue;
				leftValue = (DateTime)left.Value;
				DateTime rightValue;
				rightValue = (DateTime)right.Value;
				return leftValue != rightValue;
			}
			// The DateTimeOffset != operator compares the UTC instant, so 10:00 +02:00 equals
			// 08:00 +00:00.
			case PrimitiveTypeKind.DateTimeOffset: {
				DateTimeOffset leftValue;
				leftValue = (DateTimeOffset)left.Value;
				DateTimeOffset rightValue;
				rightValue = (DateTimeOffset)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Time: {
				TimeSpan leftValue;
				leftValue = (TimeSpan)left.Value;
				TimeSpan rightValue;
				rightValue = (TimeSpan)right.Value;
				return leftValue != rightValue;
			}
			case PrimitiveTypeKind.Guid: {
				Guid leftValue;
				leftValue = (Guid)left.Value;
				Guid rightValue;
				rightValue = (Guid)right.Value;
				return leftValue != rightValue;
			}
			}
			// Type kinds without a case here, such as Boolean or Binary, count as different even
			// when the values match.
			return true;
		}

		private static bool Differ(NotExpression left, NotExpression right)
		{
			return ExpressionComparer.Differ(left.GetOperand(), right.GetOperand());
		}

		private static bool Differ(FunctionExpression left, FunctionExpression right)
		{
			// Names are compared first, by ordinal string inequality; only functions with the same
			// name go on to compare their arguments.
			if (left.Name != right.Name)
			{
				return true;
			}
			return ExpressionComparer.Differ(left.Arguments, right.Arguments);
		}

		private static bool Differ(ArithmeticExpression left, ArithmeticExpression right)
		{
			return ExpressionComparer.Differ(left.GetArguments(), right.GetArguments());
		}

		private static bool Differ(CastExpression2 left, CastExpression2 right)
		{
			// The target type kind is checked before the operand, so casts of the same operand to
			// different types differ.
			if (left.GetTypeKind() != right.GetTypeKind())
			{
				return true;
			}
			return ExpressionComparer.Differ(left.GetOperand(), right.GetOperand());
		}

		private static bool Differ(IsNullExpression left, IsNullExpression right)
		{
			return ExpressionComparer.Differ(left.GetOperand(), right.GetOperand());
		}

		private static bool Differ(ParameterReferenceExpression left, ParameterReferenceExpression right)
		{
			// Parameters match by type kind and by name, with the name compared ordinal and
			// case-sensitive.
			return (left.GetTypeKind() != right.GetTypeKind()) || (left.ParameterName != right.ParameterName);
		}

		private static bool Differ(List<ExpressionNode> left, List<ExpressionNode> right)
		{
			// Lists of different length differ at once. Otherwise the items are compared pairwise
			// by index, so [a, b] and [b, a] differ, and two empty lists are equal.
			if (left.Count != right.Count)
			{
				return true;
			}
			for (int index = 0; index < left.Count; index++)
			{
				ExpressionNode leftItem;
				leftItem = left[index];
				ExpressionNode rightItem;
				rightItem = right[index];
				if (ExpressionComparer.Differ(leftItem, rightItem))
				{
					return true;
				}
			}
			return false;
		}
	}
}
