/*
 * Evaluates a two-operand expression node. The constructor accepts only twelve simple binary
 * operators and fixes the operands' common type once. ExprType then derives the node's result type
 * from the operator and that common type. Each To* accessor branches on that result type and
 * evaluates both operands through their own matching accessors, so evaluation recurses down the
 * expression tree. ToString picks the accessor that matches ExprType, and ToDecimal and ToInteger
 * reuse ToInteger or ToBool for narrower result types.
 */
using System;

namespace GARMEREL.Lib
{
    class BinaryOp: BaseOperator
    {
        /// <summary>
        /// Either operand may be null when the node is built; a null operand counts as Undefined
        /// when the common type is computed.
        /// </summary>
        private SOLRITRABaseExpression binaryOperand1;
        private SOLRITRABaseExpression binaryOperand2;
        private Operator binaryOperator;
        /// <summary>
        /// Computed once in the constructor, so later changes to an operand's type do not change
        /// this node's ExprType.
        /// </summary>
        private SOLRITRAExprType binaryOperandType;

        public BinaryOp(Operator op, SOLRITRABaseExpression operand1, SOLRITRABaseExpression operand2)
        {
            binaryOperator = op;
            binaryOperand1 = operand1;
            binaryOperand2 = operand2;
            // Any operator outside the accepted list is rejected after the common type is
            // computed, so an invalid node is never returned to the caller.
            binaryOperandType = GetCommomType(binaryOperand1?.ExprType ?? SOLRITRAExprType.Undefined, binaryOperand2?.ExprType ?? SOLRITRAExprType.Undefined);
            if (!OperatorIn(op,
                Operator.Exp, Operator.Mult, Operator.Divide, Operator.Div, Operator.Mod, Operator.And, Operator.Shl, Operator.Shr,
                Operator.Plus, Operator.Minus, Operator.Or, Operator.Xor))
            {
                throw new SOLRITRAExprParserException("{0} não é um operador binário simples.", new string[] { op.ToString() });
            }
        }

        public override SOLRITRAExprType ExprType
        {
            get
            {
                return GetResultType(binaryOperator, binaryOperandType);
            }
        }

        public override string ToString()
        {
            // Dispatches on the computed result type, not on the operator. Only String is
            // restricted here: it accepts Plus alone, as concatenation, so "ab" plus "c" gives
            // "abc". An unhandled type yields an empty string.
            switch (ExprType)
            {
                case SOLRITRAExprType.String:
                    if (binaryOperator != Operator.Plus) 
                        throw SOLRITRAExprParserException.IncompatibleOperator(binaryOperator, ExprType);
                    // Convert.ToString calls each operand's own ToString, which recursively
                    // evaluates nested nodes; a null operand contributes an empty string.
                    return Convert.ToString(binaryOperand1) + Convert.ToString(binaryOperand2);

                case SOLRITRAExprType.Decimal:
                    return ToDecimal().ToString();

                case SOLRITRAExprType.DateTime:
                    return ToDateTime().ToString();

                case SOLRITRAExprType.Integer:
                    return ToInteger().ToString();

                case SOLRITRAExprType.Boolean:
                    return ToBool().ToString();

                case SOLRITRAExprType.Object:
                    return Convert.ToString(ToObject());

                default:
                    return "";
            }
        }

        public override DateTime? ToDateTime()
        {
            // A negative multiplier turns subtraction into adding negative days, so that both
            // branches can share AddDays.
            int sideSignal = -1;
            switch (ExprType)
            {
                case SOLRITRAExprType.DateTime:
                    {
                        switch (binaryOperator)
                        {
                            case Operator.Plus:
                                return binaryOperand1.ToDateTime().Value.AddDays((double)binaryOperand2.ToDecimal().Value);

                            case Operator.Minus:
                                // Date minus 3 becomes AddDays(3 * -1), that is AddDays(-3); the
                                // day count may be fractional because it comes from a decimal.
                                return binaryOperand1.ToDateTime().Value.AddDays((double)(binaryOperand2.ToDecimal() * sideSignal).Value);

                            default:
                                throw SOLRITRAExprParserException.IncompatibleOperator(binaryOperator, ExprType);
                        }
                    }
            }
            // Any result type other than DateTime falls through to today's date rather than
            // throwing.
            return DateTime.Today;
        }

        public override decimal? ToDecimal()
        {
            switch (ExprType)
            {
                case SOLRITRAExprType.Decimal:
                    switch (binaryOperator)
                    {
                        case Operator.Exp:
                            // Computed in double precision and cast back, so 2 Exp 10 gives 1024;
                            // a result outside the decimal range makes the cast throw
                            // OverflowException.
                            return (decimal)Math.Pow((double)binaryOperand1.ToDecimal().Value, (double)binaryOperand2.ToDecimal().Value);

                        case Operator.Plus:
                            return binaryOperand1.ToDecimal() + binaryOperand2.ToDecimal();

                        case Operator.Minus:
                            return binaryOperand1.ToDecimal() - binaryOperand2.ToDecimal();

                        case Operator.Mult:
                            return binaryOperand1.ToDecimal() * binaryOperand2.ToDecimal();

                        case Operator.Div:
                            // Div is floored division, unlike Divide: 7 Div 2 is 3.5 floored to 3,
                            // and -7 Div 2 is -3.5 floored to -4.
                            return Decimal.Floor((decimal)(binaryOperand1.ToDecimal() / binaryOperand2.ToDecimal()));

                        case Operator.Mod:
                            // Decimal remainder keeps fractions and the dividend's sign, so 7.5
                            // Mod 2 gives 1.5.
                            return (decimal)(binaryOperand1.ToDecimal() % binaryOperand2.ToDecimal());

                        case Operator.Divide:
                            return binaryOperand1.ToDecimal() / binaryOperand2.ToDecimal();

                        default:
                            throw SOLRITRAExprParserException.IncompatibleOperator(binaryOperator, ExprType);
                    }

                case SOLRITRAExprType.Integer:
                    return (decimal?)ToInteger();

                case SOLRITRAExprType.Boolean:
                    // A Boolean result converts to 1 for true and 0 for false.
                    return Convert.ToInt16(ToBool());
            }
            // Types other than Decimal, Integer and Boolean yield 0.
            return new decimal(0);
        }

        public override int? ToInteger()
        {
            switch (ExprType)
            {
                case SOLRITRAExprType.Integer:
                    switch (binaryOperator)
                    {
                        case Operator.Plus:
                            // Lifted int? arithmetic: if either operand returns null the result is
                            // null.
                            return binaryOperand1.ToInteger() + binaryOperand2.ToInteger();

                        case Operator.Minus:
                            return binaryOperand1.ToInteger() - binaryOperand2.ToInteger();

                        case Operator.Mult:
                            return binaryOperand1.ToInteger() * binaryOperand2.ToInteger();

                        case Operator.Div:
                            // Integer Div truncates toward zero, so -7 Div 2 gives -3 here but -4
                            // on the decimal path; a zero divisor throws DivideByZeroException.
                            return binaryOperand1.ToInteger() / binaryOperand2.ToInteger();

                        case Operator.Mod:
                            return binaryOperand1.ToInteger() % binaryOperand2.ToInteger();

                        case Operator.Shl:
                            // C# uses only the low five bits of an int shift count, so 1 Shl 3
                            // gives 8 and 1 Shl 33 gives 2.
                            return binaryOperand1.ToInteger() << binaryOperand2.ToInteger();

                        case Operator.Shr:
                            return binaryOperand1.ToInteger() >> binaryOperand2.ToInteger();

                        case Operator.And:
                            return binaryOperand1.ToInteger() & binaryOperand2.ToInteger();

                        case Operator.Or:
                            return binaryOperand1.ToInteger() | binaryOperand2.ToInteger();

                        case Operator.Xor:
                            return binaryOperand1.ToInteger() ^ binaryOperand2.ToInteger();

                        default:
                            throw SOLRITRAExprParserException.IncompatibleOperator(binaryOperator, ExprType);
                    }

                case SOLRITRAExprType.Boolean:
                    return Convert.ToInt16(ToBool());
            }
            // Types other than Integer and Boolean yield 0.
            return new int?(0);
        }

        public override bool? ToBool()
        {
            // Dispatches on the operator alone and ignores ExprType, so And, Or and Xor are always
            // evaluated as logic here, even on integer operands.
            switch (binaryOperator)
            {
                case Operator.And:
                    // The casts throw InvalidOperationException if an operand returns null; && and
                    // || skip the second operand when the first decides the result.
                    return (bool)binaryOperand1.ToBool() && (bool)binaryOperand2.ToBool();

                case Operator.Or:
                    return (bool)binaryOperand1.ToBool() || (bool)binaryOperand2.ToBool();

                case Operator.Xor:
                    return (bool)binaryOperand1.ToBool() ^ (bool)binaryOperand2.ToBool();

                default:
                    throw SOLRITRAExprParserException.IncompatibleOperator(binaryOperator, ExprType);
            }
        }
    }
}
