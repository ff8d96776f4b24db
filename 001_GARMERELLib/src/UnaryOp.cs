/*
 * Evaluates a one-operand expression node for None, Plus, Minus or Not. The operand's type is read
 * once at construction. ToDecimal, ToInteger and ToBool handle their own operators and defer the
 * other cases to BaseOperator.
 */
using System;

namespace GARMEREL.Lib
{
    class UnaryOp: BaseOperator
    {
        private SOLRITRABaseExpression unaryOperand;
        private SOLRITRAExprType unaryOperandType;
        private Operator unaryOperator;

        public UnaryOp(Operator oper, SOLRITRABaseExpression operand)
        {
            unaryOperator = oper;
            unaryOperand = operand;
            // The operand is dereferenced here, so it must be non-null.
            unaryOperandType = unaryOperand.ExprType;
            if (unaryOperator != Operator.None && unaryOperator != Operator.Plus && unaryOperator != Operator.Minus && unaryOperator != Operator.Not)
                throw new SOLRITRAExprParserException("{0} não é um operador unário simples.", new string[] { unaryOperator.ToString() });
        }

        public override SOLRITRAExprType ExprType
        {
            get
            {
                return GetResultType(unaryOperator, unaryOperandType);
            }
        }

        public override decimal? ToDecimal()
        {
            switch (unaryOperator)
            {
                case Operator.Minus:
                    // Lifted negation: a null operand value stays null.
                    return -unaryOperand.ToDecimal();
                case Operator.Plus:
                    return unaryOperand.ToDecimal();
            }
            // Not and None fall through to the base implementation.
            return base.ToDecimal();
        }

        public override int? ToInteger()
        {
            switch (unaryOperator)
            {
                case Operator.Minus:
                    return -(unaryOperand.ToInteger());
                case Operator.Plus:
                    return unaryOperand.ToInteger();
                case Operator.Not:
                    if (unaryOperandType == SOLRITRAExprType.Integer)
                        return Convert.ToInt16(!Convert.ToBoolean(unaryOperand.ToInteger()));
                    if (unaryOperandType == SOLRITRAExprType.Boolean)
                        return Convert.ToInt16(ToBool());
                    throw SOLRITRAExprParserException.IncompatibleTypes(unaryOperandType, unaryOperator);
            }
            return base.ToInteger();
        }

        public override bool? ToBool()
        {
            if (unaryOperator == Operator.Not)
                return !unaryOperand.ToBool();
            return base.ToBool();
        }
    }
}
