/*
 * Evaluates a comparison between two operand nodes and always reports Boolean as its type. The
 * constructor only stores the operator and operands and fixes their common type; it checks no
 * operator. ToBool picks the comparison from that common type and converts both operands to
 * integer, decimal, date, string, or an object's string form before comparing. ToString, ToDecimal
 * and ToInteger all go through ToBool.
 */
using System;
using System.Linq.Expressions;

namespace GARMEREL.Lib
{
    class RelationalOp: BaseOperator
    {
        private SOLRITRABaseExpression relOperand1;
        private SOLRITRABaseExpression relOperand2;
        private Operator relOperator;
        private SOLRITRAExprType relOperandType;

        public RelationalOp(Operator op, SOLRITRABaseExpression operand1, SOLRITRABaseExpression operand2)
        {
            relOperator = op;
            relOperand1 = operand1;
            relOperand2 = operand2;
            // A null operand counts as Undefined here, and the ?. reads in ToBool turn it into a
            // null value.
            relOperandType = GetCommomType(relOperand1?.ExprType ?? SOLRITRAExprType.Undefined, relOperand2?.ExprType ?? SOLRITRAExprType.Undefined);
        }

        /// <summary>
        /// Fixed as Boolean, so GetResultType never runs. An operator that does not fit the
        /// operands either throws inside ToBool or makes it return false.
        /// </summary>
        public override SOLRITRAExprType ExprType
        {
            get
            {
                return SOLRITRAExprType.Boolean;
            }
        }

        public override string ToString()
        {
            return ToBool().ToString();
        }

        public override decimal? ToDecimal()
        {
            // true gives 1 and false gives 0; a null bool? goes through Convert.ToInt16(object)
            // and gives 0.
            return Convert.ToInt16(ToBool());
        }

        public override int? ToInteger()
        {
            return Convert.ToInt16(ToBool());
        }

        public override bool? ToBool()
        {
            // The comparison follows the common type, not each operand's own type: an Integer
            // compared with an Object is compared as two integers.
            switch (relOperandType)
            {
                case SOLRITRAExprType.Boolean:
                    {
                        // Boolean operands allow only Equal and NotEqual; any other operator
                        // throws, whereas the other branches return false.
                        bool? op1 = relOperand1?.ToBool();
                        bool? op2 = relOperand2?.ToBool();

                        switch (relOperator)
                        {
                            case Operator.Equal:
                                return op1 == op2;

                            case Operator.NotEqual:
                                return op1 != op2;

                            default:
                                throw SOLRITRAExprParserException.IncompatibleOperator(relOperator, relOperandType);
                        }
                    }

                case SOLRITRAExprType.Integer:
                    int? i1 = relOperand1?.ToInteger();
                    int? i2 = relOperand2?.ToInteger();
                    switch (relOperator)
                    {
                        case Operator.LessThan:
                            // Lifted comparison: when either side is null, <, <=, > and >= give
                            // false, and == is true only when both sides are null.
                            return i1 < i2;

                        case Operator.LessThanOrEqual:
                            return i1 <= i2;

                        case Operator.GreaterThan:
                            return i1 > i2;

                        case Operator.GreaterThanOrEqual:
                            return i1 >= i2;

                        case Operator.Equal:
                            return i1 == i2;

                        case Operator.NotEqual:
                            return i1 != i2;

                        default:
                            return false;
                    }

                case SOLRITRAExprType.Decimal:
                    // Compares by numeric value, so 1.0 equals 1.00.
                    decimal? d1 = relOperand1?.ToDecimal();
                    decimal? d2 = relOperand2?.ToDecimal();
                    switch (relOperator)
                    {
                        case Operator.LessThan:
                            return d1 < d2;

                        case Operator.LessThanOrEqual:
                            return d1 <= d2;

                        case Operator.GreaterThan:
                            return d1 > d2;

                        case Operator.GreaterThanOrEqual:
                            return d1 >= d2;

                        case Operator.Equal:
                            return d1 == d2;

                        case Operator.NotEqual:
                            return d1 != d2;

                        default:
                            return false;
                    }

                case SOLRITRAExprType.DateTime:
                    // Dates compare by their full value, including the time of day, with the same
                    // null rules as the Integer branch.
                    DateTime? dt1 = relOperand1?.ToDateTime();
                    DateTime? dt2 = relOperand2?.ToDateTime();
                    switch (relOperator)
                    {
                        case Operator.LessThan:
                            return dt1 < dt2;

                        case Operator.LessThanOrEqual:
                            return dt1 <= dt2;

                        case Operator.GreaterThan:
                            return dt1 > dt2;

                        case Operator.GreaterThanOrEqual:
                            return dt1 >= dt2;

                        case Operator.Equal:
                            return dt1 == dt2;

                        case Operator.NotEqual:
                            return dt1 != dt2;

                        default:
                            return false;
                    }

                case SOLRITRAExprType.String:
                    {
                        // string.Compare with two arguments is case-sensitive and uses the current
                        // culture. A null string sorts before any other: Compare(null, "a") is
                        // negative.
                        string s1 = relOperand1?.ToString();
                        string s2 = relOperand2?.ToString();
                        switch (relOperator)
                        {
                            case Operator.LessThan:
                                return string.Compare(s1, s2) < 0;

                            case Operator.LessThanOrEqual:
                                return (string.Compare(s1, s2) <= 0);

                            case Operator.GreaterThan:
                                return (string.Compare(s1, s2) > 0);

                            case Operator.GreaterThanOrEqual:
                                return (string.Compare(s1, s2) >= 0);

                            case Operator.Equal:
                                return string.Compare(s1, s2) == 0;

                            case Operator.NotEqual:
                                return string.Compare(s1, s2) != 0;

                            default:
                                return false;
                        }
                    }

                case SOLRITRAExprType.Object:
                    {
                        // Object values are compared by their string forms, so 10 sorts before 9
                        // because "1" comes before "9". Convert.ToString turns null into an empty
                        // string.
                        string s1 = Convert.ToString(relOperand1?.ToObject());
                        string s2 = Convert.ToString(relOperand2?.ToObject());
                        switch (relOperator)
                        {
                            case Operator.LessThan:
                                return string.Compare(s1, s2) < 0;

                            case Operator.LessThanOrEqual:
                                return (string.Compare(s1, s2) <= 0);

                            case Operator.GreaterThan:
                                return (string.Compare(s1, s2) > 0);

                            case Operator.GreaterThanOrEqual:
                                return (string.Compare(s1, s2) >= 0);

                            case Operator.Equal:
                                return string.Compare(s1, s2) == 0;

                            case Operator.NotEqual:
                                return string.Compare(s1, s2) != 0;

                            default:
                                return false;
                        }
                    }
            }
            // Undefined and any other common type end here as false.
            return false;
        }
    }
}
