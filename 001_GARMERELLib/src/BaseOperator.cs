/*
 * Holds the type rules shared by operator nodes: it can test whether an operator is in a list,
 * merge two operand types into one, and map an operator and that merged type to a result type.
 * Subclasses fix their operand type once with GetCommomType and call GetResultType from their
 * ExprType getter, so a pair that does not fit throws each time the type is read.
 */
using System;

namespace GARMEREL.Lib
{
    abstract class BaseOperator: SOLRITRABaseExpression
    {
        /// <summary>
        /// Linear scan over the params array; an empty list gives false.
        /// </summary>
        internal static bool OperatorIn(Operator op, params Operator[] operators)
        {
            foreach (Operator c in operators) if (c == op) return true;
            return false;
        }

        /// <summary>
        /// In GetResultType these six map String, Decimal, DateTime and Integer operands to
        /// Boolean; Boolean and Object accept only Equal and NotEqual.
        /// </summary>
        internal static Operator[] RelationalOps = { Operator.Equal, Operator.NotEqual, Operator.LessThan, Operator.GreaterThan, Operator.LessThanOrEqual, Operator.GreaterThanOrEqual };

        /// <summary>
        /// Object gives way to the other type, so Object with Integer gives Integer. Otherwise the
        /// type with the lower enum value wins, so the result follows the declaration order of
        /// SOLRITRAExprType.
        /// </summary>
        protected SOLRITRAExprType GetCommomType(SOLRITRAExprType type1, SOLRITRAExprType type2)
        {
            if (type1 == SOLRITRAExprType.Object) return type2;
            else if (type2 == SOLRITRAExprType.Object) return type1;
            else if (type1 < type2) return type1;
            return type2;
        }

        /// <summary>
        /// Example: Integer with Divide or Exp gives Decimal, while Integer with Div gives Integer.
        /// Any pair not listed, including an Undefined operand type, reaches the exception at the
        /// end.
        /// </summary>
        protected SOLRITRAExprType GetResultType(Operator op, SOLRITRAExprType operandType)
        {
            switch (operandType)
            {
                case SOLRITRAExprType.String:
                    if (op == Operator.Plus) return SOLRITRAExprType.String;
                    if (OperatorIn(op, RelationalOps)) return SOLRITRAExprType.Boolean;
                    break;

                case SOLRITRAExprType.Decimal:
                    if (OperatorIn(op, Operator.Exp, Operator.Mult, Operator.Div, Operator.Mod, Operator.Divide, Operator.Plus, Operator.Minus)) return SOLRITRAExprType.Decimal;
                    if (OperatorIn(op, RelationalOps)) return SOLRITRAExprType.Boolean;
                    break;

                case SOLRITRAExprType.DateTime:
                    if (OperatorIn(op, Operator.Plus, Operator.Minus)) return SOLRITRAExprType.DateTime;
                    if (OperatorIn(op, RelationalOps)) return SOLRITRAExprType.Boolean;
                    break;

                case SOLRITRAExprType.Integer:
                    if (OperatorIn(op, Operator.Not, Operator.Mult, Operator.Div, Operator.Mod, Operator.And, Operator.Shl, Operator.Shr, Operator.Plus, Operator.Minus, Operator.Or, Operator.Xor)) return SOLRITRAExprType.Integer;
                    if (OperatorIn(op, Operator.Exp, Operator.Divide)) return SOLRITRAExprType.Decimal;
                    if (OperatorIn(op, RelationalOps)) return SOLRITRAExprType.Boolean;
                    break;

                case SOLRITRAExprType.Boolean:
                    if (OperatorIn(op, Operator.Not, Operator.And, Operator.Or, Operator.Xor, Operator.Equal, Operator.NotEqual)) return SOLRITRAExprType.Boolean;
                    break;

                case SOLRITRAExprType.Object:
                    if (OperatorIn(op, Operator.Equal, Operator.NotEqual)) return SOLRITRAExprType.Boolean;
                    break;
            }
            throw SOLRITRAExprParserException.IncompatibleOperator(op, operandType);
        }

        protected BaseOperator() { }
    }
}
