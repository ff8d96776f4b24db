/*
 * Implements three families of functions for the expression parser: aggregates and lookups over
 * collections, string functions, and type casts. Each class carries a FunctionOperator attribute
 * naming the enum whose value is passed to its constructor. That value is stored and drives every
 * member. GetParameterTypes lists the accepted argument signatures, ExprType reports the result
 * type, and the To* overrides compute from Params; operators a class does not handle fall through
 * to the base class. Collection work goes through a StatisticProvider looked up from the runtime
 * value of the first parameter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Collections;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    #region Statistic
    /// <summary>
    /// Aggregates, looks up, selects or tests emptiness over the collection in Params[0]; Params[1]
    /// is normally a field name read through the provider.
    /// </summary>
    [FunctionOperator(typeof(StatisticOperator))]
    internal class StatisticExpression : SOLRITRAFunctionExpression
    {
        /// <summary>
        /// Chosen once at construction; ExprType, GetParameterTypes and every To* method switch on
        /// it.
        /// </summary>
        StatisticOperator statisticOperator;
        public StatisticExpression(SOLRITRAExprParameters expParams, StatisticOperator op)
            : base(expParams)
        {
            this.statisticOperator = op;
            // One provider instance is registered for both DataTable and DataRow[], and again on
            // every construction, so GetProvider can resolve either type before any evaluation.
            DataTableStatisticProvider p = new DataTableStatisticProvider();
            StatisticProvider.Register(typeof(DataTable), p);
            StatisticProvider.Register(typeof(DataRow[]), p);
        }

        public override SOLRITRAExprType ExprType
        {
            get
            {
                switch (this.statisticOperator)
                {
                    case StatisticOperator.Lookup:
                        // For Lookup the result type is not fixed: it is asked of the provider for
                        // the named field, so it depends on the runtime value of Params[0].
                        StatisticProvider provider = StatisticProvider.GetProvider(this.Params[0].Value);
                        return provider.GetType(this.Params[0].Value, this.Params[1].ToString());
                    case StatisticOperator.Select:
                        return SOLRITRAExprType.Object;
                    case StatisticOperator.IsEmpty:
                        return SOLRITRAExprType.Boolean;
                    // Count, Sum, Avg, Min and Max all land here and report Decimal.
                    default:
                        return SOLRITRAExprType.Decimal;
                }
            }
        }
        protected override SOLRITRAExprType[][] GetParameterTypes()
        {
            switch (this.statisticOperator)
            {
                case StatisticOperator.Count:
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.Object }
                    };
                case StatisticOperator.Lookup:
                    // Two Lookup forms: (source, field, keyField, keyValue) matches on a named key
                    // field; (source, field, integer) passes only a number as the match value.
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType [] {SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Object},
                        new SOLRITRAExprType [] {SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.Integer}
                    };
                case StatisticOperator.IsEmpty:
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.Object }
                    };
                case StatisticOperator.Select:
                    // Select with two arguments passes an ordering text; with three it passes a
                    // field and a filter text.
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String },
                        new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.String }
                    };
                default:
                    // Sum, Avg, Min and Max take the source and the field name.
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String }
                    };
            }
        }

        /// <summary>
        /// Makes one pass over the provider's items. Count adds one per item without reading
        /// fields. The other aggregates read the field per item. An empty collection yields 0 for
        /// every aggregate.
        /// </summary>
        public override decimal? ToDecimal()
        {
            switch (this.statisticOperator)
            {
                case StatisticOperator.Count:
                case StatisticOperator.Sum:
                case StatisticOperator.Avg:
                case StatisticOperator.Min:
                case StatisticOperator.Max:
                    StatisticProvider provider = StatisticProvider.GetProvider(this.Params[0].Value);
                    string field = this.Params[1].ToString();
                    decimal result = 0;
                    int n = 0;
                    IEnumerable items = provider.GetItems(this.Params[0].Value);
                    foreach (object item in items)
                    {
                        if (this.statisticOperator.Equals(StatisticOperator.Count))
                        {
                            result++;
                        }
                        else
                        {
                            SOLRITRABaseExpression valueItem = provider.GetValue(this.Params[0].Value, item, field);
                            decimal valueItemDec = 0;

                            // A null field value counts as 0 and still increments n. Example:
                            // values 2, null, 4 give Sum 6, Avg 6/3 = 2, Min 0, Max 4.
                            if (valueItem != null)
                            {
                                decimal? valueItemDecNullable = valueItem.ToDecimal();
                                valueItemDec = valueItemDecNullable.Value;
                            }

                            switch (this.statisticOperator)
                            {
                                case StatisticOperator.Sum:
                                case StatisticOperator.Avg:
                                    result += valueItemDec;
                                    break;
                                case StatisticOperator.Max:
                                    // The n == 0 test seeds Max from the first item, so the
                                    // initial 0 does not win over all-negative values. Example:
                                    // -5, -2 gives -2, not 0.
                                    if (n == 0 || valueItemDec > result)
                                        result = valueItemDec;
                                    break;
                                case StatisticOperator.Min:
                                    // Same seeding for Min, so all-positive values such as 3, 7
                                    // give 3 rather than the starting 0.
                                    if (n == 0 || valueItemDec < result)
                                        result = valueItemDec;
                                    break;
                            }
                            n++;
                        }
                    }
                    // Dividing only when n > 0 keeps an empty collection at 0 instead of dividing
                    // by zero.
                    if (this.statisticOperator.Equals(StatisticOperator.Avg) && (n > 0))
                    {
                        result = result / (decimal)n;
                    }
                    return result;
                case StatisticOperator.Lookup:
                    // Lookup converts the matched raw value with Convert.ToDecimal; no match gives
                    // null.
                    SOLRITRABaseExpression res = DoLookup();
                    if (res != null)
                        return Convert.ToDecimal(res.Value);
                    return null;
            }
            // Select and IsEmpty have no decimal form and go to the base class.
            return base.ToDecimal();

        }
        /// <summary>
        /// Lookup returns the matched value unconverted. Select returns whatever the provider
        /// produces, choosing the overload by argument count.
        /// </summary>
        public override object ToObject()
        {
            switch (statisticOperator)
            {
                case StatisticOperator.Lookup:
                    SOLRITRABaseExpression exp = DoLookup();
                    if (exp != null)
                        return exp.Value;
                    return null;
                case StatisticOperator.Select:
                    StatisticProvider provider = StatisticProvider.GetProvider(this.Params[0].Value);
                    if (Params.Count == 3)
                    {
                        string field = this.Params[1].ToString();
                        string filter = this.Params[2].ToString();
                        return provider.Select(this.Params[0].Value, field, filter);
                    }
                    else
                    {
                        string orderby = this.Params[1].ToString();
                        return provider.Select(this.Params[0].Value, orderby);
                    }
            }
            return base.ToObject();
        }

        public override bool? ToBool()
        {
            // A null first argument counts as empty without consulting any provider.
            if (statisticOperator.Equals(StatisticOperator.IsEmpty))
            {
                if (Params[0] == null)
                    return true;
                else
                    return this.IsEmpty(this.Params[0].ToObject());
            }
            else if (statisticOperator.Equals(StatisticOperator.Lookup))
            {
                // Lookup results are converted with Convert.ToBoolean; no match gives null.
                SOLRITRABaseExpression exp = DoLookup();
                if (exp != null)
                    return Convert.ToBoolean(exp.Value);
                return null;
            }
            else
                return base.ToBool();
        }
        /// <summary>
        /// Lookup results are converted with Convert.ToDateTime; other operators defer to the base
        /// class.
        /// </summary>
        public override DateTime? ToDateTime()
        {
            if (statisticOperator.Equals(StatisticOperator.Lookup))
            {
                SOLRITRABaseExpression exp = DoLookup();
                if (exp != null)
                    return Convert.ToDateTime(exp.Value);
                return null;
            }
            else
                return base.ToDateTime();
        }
        /// <summary>
        /// Lookup results are converted with Convert.ToInt32; other operators defer to the base
        /// class.
        /// </summary>
        public override int? ToInteger()
        {
            if (statisticOperator.Equals(StatisticOperator.Lookup))
            {
                SOLRITRABaseExpression exp = DoLookup();
                if (exp != null)
                    return Convert.ToInt32(exp.Value);
                return null;
            }
            else
                return base.ToInteger();
        }
        public override string ToString()
        {
            // Unlike the other conversions, a failed Lookup gives an empty string here, not null.
            if (statisticOperator.Equals(StatisticOperator.Lookup))
            {
                SOLRITRABaseExpression exp = DoLookup();
                if (exp != null)
                    return Convert.ToString(exp.Value);
                return "";
            }
            else
                return base.ToString();
        }


        /// <summary>
        /// Finds the first item whose key matches and returns that item's field value, or null when
        /// nothing matches.
        /// </summary>
        private SOLRITRABaseExpression DoLookup()
        {
            StatisticProvider provider = StatisticProvider.GetProvider(this.Params[0].Value);
            IList items = provider.GetItems(this.Params[0].Value);
            string field = this.Params[1].ToString();
            // When the third argument is null, no scan happens. A default for the field's type is
            // returned instead: false, today's date, 0, 0, a null string or an empty string. Any
            // other type returns null.
            if (Params[2] == null)
            {
                switch (provider.GetType(this.Params[0].Value, field))
                {
                    case SOLRITRAExprType.Boolean:
                        return SOLRITRAExprParser.ToParserValue(false);
                    case SOLRITRAExprType.DateTime:
                        return SOLRITRAExprParser.ToParserValue(DateTime.Today.Date);
                    case SOLRITRAExprType.Decimal:
                        return SOLRITRAExprParser.ToParserValue(0.0M);
                    case SOLRITRAExprType.Integer:
                    case SOLRITRAExprType.Enum:
                        return SOLRITRAExprParser.ToParserValue(0);
                    case SOLRITRAExprType.Object:
                        return SOLRITRAExprParser.ToParserValue((string)null);
                    case SOLRITRAExprType.String:
                        return SOLRITRAExprParser.ToParserValue("");
                    default:
                        return null;
                }
            }
            // In the three-argument form the key name is empty and the match value is the third
            // argument's decimal cast to int, which truncates: 2.9 becomes 2. In the four-argument
            // form Params[2] names the key field and Params[3] is the value.
            string filterKey = Params.Count == 3 ? "" : Params[2].ToString();
            object filterValue = Params.Count == 3 ? (int)Params[2].ToDecimal().Value : Params[3].Value;
            foreach (object item in items)
            {
                object val = provider.GetValue(this.Params[0].Value, item, filterKey);
                // Keys are compared as text produced by Convert.ToString, so two values match only
                // when their string forms are equal.
                if (string.Compare(Convert.ToString(val), Convert.ToString(filterValue)) == 0)
                    return provider.GetValue(this.Params[0].Value, item, field);
            }
            return null;
        }
        /// <summary>
        /// Empty means the provider returns a list with zero items.
        /// </summary>
        private bool IsEmpty(object p)
        {
            StatisticProvider provider = StatisticProvider.GetProvider(p);
            IList items = provider.GetItems(p);
            return items.Count == 0;
        }
    }
    #endregion
    #region String

    /// <summary>
    /// Applies string functions to its arguments, each read through the parameter's ToString.
    /// </summary>
    [FunctionOperator(typeof(StringOperator))]
    internal class StringExpression : SOLRITRAFunctionExpression
    {
        StringOperator stringOperator;
        public StringExpression(SOLRITRAExprParameters expParams, StringOperator op)
            : base(expParams)
        {
            this.stringOperator = op;
        }

        /// <summary>
        /// Length, IndexOf and LastIndexOf are integers and StartsWith and EndsWith are booleans.
        /// Everything else, including Format, Split, Join and NewLine, is a string.
        /// </summary>
        public override SOLRITRAExprType ExprType
        {
            get
            {
                switch (this.stringOperator)
                {

                    case StringOperator.Length:
                    case StringOperator.IndexOf:
                    case StringOperator.LastIndexOf:
                        return SOLRITRAExprType.Integer;
                    case StringOperator.StartsWith:
                    case StringOperator.EndsWith:
                        return SOLRITRAExprType.Boolean;
                    default:
                        return SOLRITRAExprType.String;
                }
            }
        }
        protected override SOLRITRAExprType[][] GetParameterTypes()
        {
            switch (this.stringOperator)
            {
                // These six take one string argument; NewLine is not listed and gets the base
                // signatures.
                case StringOperator.Upper:
                case StringOperator.Lower:
                case StringOperator.Trim:
                case StringOperator.TrimEnd:
                case StringOperator.TrimStart:
                case StringOperator.Length:
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String } };

                // IndexOf and LastIndexOf optionally take a start index, and then a count.
                case StringOperator.IndexOf:
                case StringOperator.LastIndexOf:
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String }, 
                        new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Integer }, 
                        new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Integer, SOLRITRAExprType.Integer } 
                    };

                case StringOperator.StartsWith:
                case StringOperator.EndsWith:
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String } };

                case StringOperator.PadLeft:
                case StringOperator.PadRight:
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.Integer }, 
                        new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.Integer, SOLRITRAExprType.String } };
                
                case StringOperator.SubString:
                case StringOperator.Remove:
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.Integer }, new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.Integer, SOLRITRAExprType.Integer } };
                
                case StringOperator.Replace:
                case StringOperator.ReplaceAll:
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.String } };
                case StringOperator.StringBetween:
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String }, new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.String } };

                case StringOperator.Format:
                    // Format accepts a decimal, integer, date or string value followed by a format
                    // or mask text.
                    return new SOLRITRAExprType[][] { 
                        new SOLRITRAExprType[] { SOLRITRAExprType.Decimal, SOLRITRAExprType.String }, 
                        new SOLRITRAExprType[] { SOLRITRAExprType.Integer, SOLRITRAExprType.String }, 
                        new SOLRITRAExprType[] { SOLRITRAExprType.DateTime, SOLRITRAExprType.String }, 
                        new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String } };

                case StringOperator.Split:
                    // Split takes value, separator and zero-based position, with an optional text
                    // delimiter before the position.
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Integer }, new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Integer } };

                case StringOperator.Join:
                    return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.String } };

                default:
                    return base.GetParameterTypes();
            }
        }
        public override string ToString()
        {
            string v;
            switch (stringOperator)
            {
                case StringOperator.Upper:
                    return Params[0].ToString().ToUpper();
                case StringOperator.Lower:
                    return Params[0].ToString().ToLower();
                case StringOperator.Trim:
                    return Params[0].ToString().Trim();
                case StringOperator.TrimEnd:
                    return Params[0].ToString().TrimEnd();
                case StringOperator.TrimStart:
                    return Params[0].ToString().TrimStart();
                case StringOperator.PadLeft:
                    // The three-argument form uses Convert.ToChar on the pad text, which requires
                    // a string of exactly one character.
                    if (Params.Count == 2)
                        return Params[0].ToString().PadLeft(Params[1].ToInteger().Value);
                    else
                        return Params[0].ToString().PadLeft(Params[1].ToInteger().Value, Convert.ToChar(Params[2].ToString()));
                case StringOperator.PadRight:
                    if (Params.Count == 2)
                        return Params[0].ToString().PadRight(Params[1].ToInteger().Value);
                    else
                        return Params[0].ToString().PadRight(Params[1].ToInteger().Value, Convert.ToChar(Params[2].ToString()));
                case StringOperator.NewLine:
                    return Environment.NewLine;
                case StringOperator.Remove:
                    if (Params.Count == 2)
                        return Params[0].ToString().Remove(Params[1].ToInteger().Value);
                    else
                        return Params[0].ToString().Remove(Params[1].ToInteger().Value, Params[2].ToInteger().Value);
                case StringOperator.Replace:
                    return Params[0].ToString().Replace(Params[1].ToString(), Params[2].ToString());
                case StringOperator.ReplaceAll:
                    // Replaces repeatedly until the search text no longer appears, so matches
                    // created by a replacement are also replaced. Example: "aaab" with "ab" to "b"
                    // goes "aab", "ab", "b".
                    v = Params[0].ToString();
                    // An empty search text returns the input unchanged; String.Replace rejects an
                    // empty old value.
                    if (string.IsNullOrEmpty(Params[1].ToString()))
                        return v;
                    // If the replacement contains the search text, the loop below could never
                    // finish, so a single pass is done instead.
                    if (Params[2].ToString().Contains(Params[1].ToString()))
                        return v.Replace(Params[1].ToString(), Params[2].ToString());
                    while (v.Contains(Params[1].ToString()))
                        v = v.Replace(Params[1].ToString(), Params[2].ToString());
                    return v;

                case StringOperator.SubString:
                    if (Params.Count == 2)
                        return Params[0].ToString().Substring(Params[1].ToInteger().Value);

                    // In the three-argument form, a length running past the end is cut to what
                    // remains. Example: "hello", 2, 10 gives Substring(2, 3), which is "llo".
                    if (Params[1].ToInteger().Value <= Params[0].ToString().Length &&
                        Params[0].ToString().Length < Params[1].ToInteger().Value + Params[2].ToInteger().Value &&
                        Params[0].ToString().Length - Params[1].ToInteger().Value > 0)
                        return Params[0].ToString().Substring(Params[1].ToInteger().Value, (Params[0].ToString().Length - Params[1].ToInteger().Value));
                    else
                        return Params[0].ToString().Substring(Params[1].ToInteger().Value, Params[2].ToInteger().Value);

                case StringOperator.StringBetween:
                    // With two arguments the end marker is empty, which means "to the end of the
                    // text".
                    if (Params.Count == 2)
                        return this.StringBetween(Params[0].ToString(), Params[1].ToString(), "");
                    else
                        return this.StringBetween(Params[0].ToString(), Params[1].ToString(), Params[2].ToString());

                case StringOperator.Format:
                    // The branch follows the declared type of the first argument. Numbers and
                    // dates use a .NET format string, while any other value is applied to a
                    // MaskedTextProvider mask.
                    if (Params[0].ExprType == SOLRITRAExprType.Decimal)
                        return Params[0].ToDecimal().Value.ToString(Params[1].ToString());
                    else if (Params[0].ExprType == SOLRITRAExprType.Integer)
                        return Params[0].ToInteger().Value.ToString(Params[1].ToString());
                    else if (Params[0].ExprType == SOLRITRAExprType.DateTime)
                        return Params[0].ToDateTime().Value.ToString(Params[1].ToString());
                    else
                        return this.FormatString(Params[0].ToString(), Params[1].ToString());

                case StringOperator.Split:
                    // Without a delimiter argument, quoting is disabled by passing an empty
                    // delimiter.
                    if (Params.Count == 3)
                        return this.StringSplit(Params[0].ToString(), Params[1].ToString(), "", Params[2].ToInteger().Value);
                    else
                        return this.StringSplit(Params[0].ToString(), Params[1].ToString(), Params[2].ToString(), Params[3].ToInteger().Value);
                case StringOperator.Join:
                    // The first argument is the separator, not a value.
                    return Join(Params[0].ToString(), Params[1].ToString(), Params[2].ToString());
                default:
                    return base.ToString();
            }
        }
        /// <summary>
        /// Takes the text after the first occurrence of start, up to the next end found after it.
        /// Example: "a[bc]d", "[", "]" gives start 1+1 = 2, end 4, and "bc". Any of these gives an
        /// empty string: start is missing, end is missing (index -1), or nothing lies between.
        /// </summary>
        private string StringBetween(string value, string start, string end)
        {
            int starIndex = value.IndexOf(start);

            if (starIndex >= 0)
            {
                starIndex = starIndex + start.Length;
                int endIndex = string.IsNullOrEmpty(end) ? value.Length : value.IndexOf(end, starIndex);
                if (endIndex >  starIndex)
                    return value.Substring(starIndex, endIndex - starIndex);
            }
            return string.Empty;            
        }

        /// <summary>
        /// Returns the token at a zero-based position, or an empty string when the value is empty
        /// or the position is past the last token.
        /// </summary>
        private string StringSplit(string value, string separator, string strDelimiter, int position)
        {
            string[] tokens = null;

            if (!string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(strDelimiter))
                {
                    // Without a delimiter, the whole separator string is used and empty tokens are
                    // kept.
                    tokens = value.Split(new string[] { separator }, StringSplitOptions.None);
                }
                else
                {
                    // With a delimiter, only the first character of the separator is used.
                    char delimiter = separator[0];
                    //Usa apenas até o primeiro digito do delimitador de texto
                    char strDel = strDelimiter[0];

                    List<string> splits = new List<string>();
                    bool startDelimiter = false;
                    StringBuilder split = new StringBuilder();

                    foreach (char c in value)
                    {
                        // Delimiter characters toggle a quoted state and are dropped. Separators
                        // inside quotes are kept as text. Example: a,"b,c",d at position 1 gives
                        // b,c.
                        if (c == strDel)
                        {
                            startDelimiter = !startDelimiter;
                        }
                        else if (c == delimiter && !startDelimiter)
                        {
                            splits.Add(split.ToString());
                            split = new StringBuilder();

                            // Stops scanning once the wanted position has been filled, since later
                            // tokens are never read.
                            if (splits.Count > position)
                            {
                                break;
                            }
                        }
                        else
                        {
                            split.Append(c);
                        }
                    }

                    // The last token is added only if it is non-empty, so a trailing separator
                    // adds no empty token in this mode.
                    if (split.Length > 0) splits.Add(split.ToString());

                    tokens = splits.ToArray();
                }
            }

            if (tokens != null && tokens.Length > position)
            {
                return tokens[position];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The mask string defines the layout; the value is placed into its editable positions and
        /// the display string is returned.
        /// </summary>
        private string FormatString(string value, string mask)
        {
            MaskedTextProvider maskedProvider = new MaskedTextProvider(mask);
            maskedProvider.Set(value);
            return maskedProvider.ToDisplayString();
        }

        /// <summary>
        /// Adds the separator only when both parts are non-empty. Examples: ("-", "a", "b") gives
        /// "a-b" and ("-", "", "b") gives "b".
        /// </summary>
        private string Join(string separator, string value1, string value2)
        {
            string result = value1;
            if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(value2))
                result += separator;
            if (!string.IsNullOrEmpty(value2))
                result += value2;
            return result;
        }

        public override int? ToInteger()
        {
            switch (stringOperator)
            {
                // Argument count picks the String.IndexOf overload: search text, then start index,
                // then count. Not found gives -1.
                case StringOperator.IndexOf:
                    if (Params.Count == 2)
                        return Params[0].ToString().IndexOf(Params[1].ToString());
                    else if (Params.Count == 3)
                        return Params[0].ToString().IndexOf(Params[1].ToString(), Params[2].ToInteger().Value);
                    else
                        return Params[0].ToString().IndexOf(Params[1].ToString(), Params[2].ToInteger().Value, Params[3].ToInteger().Value);
                case StringOperator.LastIndexOf:
                    // Same overload choice for LastIndexOf, which searches backward from the given
                    // start index.
                    if (Params.Count == 2)
                        return Params[0].ToString().LastIndexOf(Params[1].ToString());
                    else if (Params.Count == 3)
                        return Params[0].ToString().LastIndexOf(Params[1].ToString(), Params[2].ToInteger().Value);
                    else
                        return Params[0].ToString().LastIndexOf(Params[1].ToString(), Params[2].ToInteger().Value, Params[3].ToInteger().Value);
                case StringOperator.Length:
                    return Params[0].ToString().Length;
                default:
                    return base.ToInteger();
            }
        }


        public override bool? ToBool()
        {
            switch (stringOperator)
            {
                // StartsWith and EndsWith use String.StartsWith and String.EndsWith on the first
                // two arguments.
                case StringOperator.StartsWith:
                    return Params[0].ToString().StartsWith(Params[1].ToString());
                case StringOperator.EndsWith:
                    return Params[0].ToString().EndsWith(Params[1].ToString());
                default:
                    return base.ToBool();
            }
        }


    }


    #endregion

    /// <summary>
    /// Converts its single argument to the type given as the operator value. The operand's declared
    /// type decides how the conversion is done.
    /// </summary>
    [FunctionOperator(typeof(SOLRITRAExprType))]
    internal class TypeCast : SOLRITRAFunctionExpression
    {
        /// <summary>
        /// Threshold for decimal-to-boolean casts. It is below the smallest nonzero decimal
        /// magnitude, so every nonzero decimal is true and zero is false.
        /// </summary>
        private static readonly decimal Eps30 = 0.000000000000000000000000000001m;
        /// <summary>
        /// The operand's declared type, captured at construction; a null first parameter is treated
        /// as Object.
        /// </summary>
        private SOLRITRAExprType castOperandType;
        private SOLRITRAExprType castOperator;
        public TypeCast(SOLRITRAExprParameters exprParams, SOLRITRAExprType op)
            : base(exprParams)
        {
            // A cast with no argument is rejected at parse time, not at evaluation.
            if (exprParams == null || exprParams.Count == 0)
                throw new SOLRITRAExprParserException(Resources.SLibNenhumParametroFoiInformadoParaFazerAConversao);

            if (exprParams[0] != null)
                this.castOperandType = exprParams[0].ExprType;
            else
                castOperandType = SOLRITRAExprType.Object;

            // Object is compatible only with Object or String. Example: casting an Object operand
            // to Decimal, or a Decimal operand to Object, throws IncompatibleTypes.
            if (op == SOLRITRAExprType.Object && castOperandType != SOLRITRAExprType.Object)
                throw SOLRITRAExprParserException.IncompatibleTypes(op, castOperandType);
            if (castOperandType == SOLRITRAExprType.Object && op != SOLRITRAExprType.Object && op != SOLRITRAExprType.String)
                throw SOLRITRAExprParserException.IncompatibleTypes(op, castOperandType);
            castOperator = op;
        }

        public override SOLRITRAExprType ExprType
        {
            get { return castOperator; }
        }

        /// <summary>
        /// Any one argument of the six listed types is accepted; the constructor narrows what is
        /// allowed.
        /// </summary>
        protected override SOLRITRAExprType[][] GetParameterTypes()
        {
            return new SOLRITRAExprType[][] { 
                new SOLRITRAExprType[] { SOLRITRAExprType.Boolean },
                new SOLRITRAExprType[] { SOLRITRAExprType.DateTime },
                new SOLRITRAExprType[] { SOLRITRAExprType.Decimal },
                new SOLRITRAExprType[] { SOLRITRAExprType.Integer },
                new SOLRITRAExprType[] { SOLRITRAExprType.Object },
                new SOLRITRAExprType[] { SOLRITRAExprType.String }
            };
        }
        public override object ToObject()
        {
            // Only an Object target passes the operand's object through; other targets use the
            // base conversion.
            if (castOperator == SOLRITRAExprType.Object)
                return this.Params[0].ToObject();
            return base.ToObject();
        }
        public override string ToString()
        {
            if (castOperator == SOLRITRAExprType.String)
            {
                // A null operand casts to a null string instead of throwing.
                if (this.Params[0] != null)
                {
                    return this.Params[0].ToString();
                }
                else
                {
                    return null;
                }
            }

            return base.ToString();
        }
        public override DateTime? ToDateTime()
        {
            if (castOperator == SOLRITRAExprType.DateTime)
            {
                switch (this.castOperandType)
                {
                    // Strings are parsed with DateTime.TryParse using the current culture. Failure
                    // throws a parser exception carrying the text, and other operand types use
                    // their own ToDateTime.
                    case SOLRITRAExprType.String:
                        string valueString = this.Params[0].ToString();
                        DateTime valueDate;
                        if (DateTime.TryParse(valueString, out valueDate))
                            return valueDate;
                        throw new SOLRITRAExprParserException(Resources.SLibNaoEPossivelConverterOTipo0Para1, valueString, "data/hora");
                }
                return Params[0].ToDateTime();
            }
            return base.ToDateTime();
        }
        public override decimal? ToDecimal()
        {
            if (castOperator == SOLRITRAExprType.Decimal)
            {
                switch (this.castOperandType)
                {
                    // Strings are parsed with decimal.TryParse and fail with a parser exception;
                    // other operand types use their own ToDecimal.
                    case SOLRITRAExprType.String:
                        string valueString = this.Params[0].ToString();
                        decimal valueDec;
                        if (decimal.TryParse(valueString, out valueDec))
                            return valueDec;
                        throw new SOLRITRAExprParserException(Resources.SLibNaoEPossivelConverterOTipo0Para1, valueString, "decimal");
                }
                return Params[0].ToDecimal();
            }
            return base.ToDecimal();
        }
        public override int? ToInteger()
        {
            if (castOperator == SOLRITRAExprType.Integer)
            {
                switch (this.castOperandType)
                {
                    case SOLRITRAExprType.String:
                        string valueString = this.Params[0].ToString();
                        int valueInt;
                        // Strings must parse as whole numbers, so "3.5" fails rather than being
                        // truncated.
                        if (int.TryParse(valueString, out valueInt))
                            return valueInt;
                        throw new SOLRITRAExprParserException(Resources.SLibNaoEPossivelConverterOTipo0Para1, valueString, "inteiro");
                    case SOLRITRAExprType.Decimal:
                        // Decimals are truncated toward zero: 3.9 gives 3 and -3.9 gives -3.
                        return (int)this.Params[0].ToDecimal().Value;
                }
                return Params[0].ToInteger();
            }
            return base.ToInteger();
        }
        public override bool? ToBool()
        {
            if (castOperator == SOLRITRAExprType.Boolean)
            {
                switch (this.castOperandType)
                {
                    case SOLRITRAExprType.String:
                        string valueString = this.Params[0].ToString();
                        bool valueBool;
                        // bool.TryParse accepts "true" or "false" in any letter case; other text
                        // throws.
                        if (bool.TryParse(valueString, out valueBool))
                            return valueBool;
                        throw new SOLRITRAExprParserException(Resources.SLibNaoEPossivelConverterOTipo0Para1, valueString, "lógico");
                    case SOLRITRAExprType.Decimal:
                        return Math.Abs(this.Params[0].ToDecimal().Value) > Eps30;
                    case SOLRITRAExprType.Integer:
                        // An integer is true when it is not zero.
                        return this.Params[0].ToInteger() != 0;
                }
                return Params[0].ToBool();
            }
            return base.ToBool();
        }

    }
}
