/*
 * Turns an expression string into a tree of SOLRITRABaseExpression nodes by recursive descent.
 * Execute appends a terminator character and starts at ParseExpression, and each precedence level
 * calls the next tighter one through Chain, which folds any operators of its own level into
 * RelationalOp or BinaryOp nodes. The innermost level reads literals, unary operators,
 * parenthesized subexpressions, identifiers and function calls, then any dotted property access.
 * Identifiers are matched first against the operator enums of the StandardFunctions types and then
 * passed to the CustomFunction event. Every parsing method shares one position index passed by
 * ref, and all of them rely on the character sets that Initialize builds before any parse runs.
 */
using System;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe responsável por interpretar uma expressão lógica
    /// </summary>
    [Serializable()]
    [System.Runtime.Serialization.DataContract(Namespace = "http://www.vendor.example/", IsReference = true)]
    public class SOLRITRAExprParser
    {

        #region atributos  

        /// <summary>
        /// The character-set arrays are null until Initialize fills them, and both constructors
        /// call it first.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsWhitespace;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsDelimiters;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsSigns;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsRelational;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsOp;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsDigits ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsPrimaryIdent ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsIdent ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char[] charsHexDigits ;
        /// <summary>
        /// Execute appends this terminator, and every scanning loop stops on it because it is in
        /// none of the whitespace, digit or identifier sets. The whitespace range starts at code 1,
        /// so the terminator is never skipped as whitespace.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charEnd = (char)0 ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charDecimal = '.' ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charParamDelimiter = ',' ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charOpenSub = '(' ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charCloseSub = ')' ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charQuote = '\'' ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charHex = '$' ;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private char charNegative = '-' ;
        /// <summary>
        /// GetOperatorTest indexes this array with (int)Operator, so the entry at each enum value's
        /// index must be that operator's spelling.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        private string[] stringsTokens ;
        /// <summary>
        /// This is set only by the constructor. WorkFlow makes the factor level use
        /// ParseWFExpressionObjectProperty, which lets property names contain dots.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        private readonly SOLRITRAExprEnum ExprEnvironment = SOLRITRAExprEnum.Unknown;

        /// <summary>
        /// SimpleFactor compares these spellings against identifiers it has already upper-cased, so
        /// the setters below upper-case the values too.
        /// </summary>
        private string _trueString   = "TRUE";
        private string _falseString  = "FALSE";
        private string _nullString   = "NULL";

        /// <summary>
        /// Tipos de todas as funções que existem implementadas
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        protected Type[] StandardFunctions = new Type[]{typeof(LogicExpression),
                                                        typeof(TypeCast),
                                                        typeof(MathExpression), 
                                                        typeof(StringExpression),
                                                        typeof(DateExpression), 
                                                        typeof(FinancialExpression),
                                                        typeof(StatisticExpression)};

        #endregion


        public SOLRITRAExprParser()
        {
            this.Initialize();
        }
        /// <summary>
        /// Initialize runs before the environment is stored, and it does not read ExprEnvironment.
        /// </summary>
        public SOLRITRAExprParser(SOLRITRAExprEnum environment)
        {
            this.Initialize();
            ExprEnvironment = environment;
        }
        void Initialize()
        {
            //chars *******************************
            this.charsWhitespace =  GetCharRange(1, (int)' ');
            // EoE treats these as the end of the current expression: the terminator, ')' which
            // closes a subexpression or argument list, and ',' which separates arguments.
            this.charsDelimiters = new char[]{this.charEnd, this.charCloseSub, this.charParamDelimiter};
            this.charsSigns = new char[]{'+','-'};
            this.charsRelational = new char[]{'<','>','='};
            // The result is + - < > = ^ / *, which are the only characters GetOperator reads as
            // symbol operators.
            this.charsOp = JoinChars(charsSigns, JoinChars(this.charsRelational, new char[]{'^','/','*'}));
            this.charsDigits = GetCharRange((int)'0', (int)'9');
            // '$' is included here, but SimpleFactor checks charHex before it checks identifiers,
            // so '$' at the start of a factor always begins a hex number.
            this.charsPrimaryIdent = JoinChars(JoinChars(GetCharRange((int)'a',(int)'z'), GetCharRange((int)'A',(int)'Z')), new char[]{'á','é','í','ó','ú','ý','Á','É','Í','Ó','Ú','Ý','à','è','ì','ò','ù','À','È','Ì','Ò','Ù','â','ê','î','ô','û','Â','Ê','Î','Ô','Û','ã','õ','ñ','Ã','Õ','Ñ','ç','Ç','_','$'});
            this.charsIdent = JoinChars(this.charsPrimaryIdent, this.charsDigits);
            // The digit set is appended last, so hex parsing accepts 0-9, a-f and A-F.
            this.charsHexDigits = JoinChars(JoinChars(GetCharRange((int)'a',(int)'f'), GetCharRange((int)'A',(int)'F')), this.charsDigits);
            //strings *****************************
            this.stringsTokens = new string[]{"NOT","^","*","/","DIV","MOD","AND","SHL","SHR",
                                              "+","-","OR","XOR",
                                              "=","<>","<",">","<=",">="}; 

        }

        [System.ComponentModel.DefaultValue("TRUE")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TrueString
        {
            get 
            {
                return _trueString;
            }
            set 
            {
                // A null value becomes the empty string. An identifier always starts with at least
                // one letter, so an empty spelling can never match in SimpleFactor.
                _trueString = value?.ToUpper() ?? "";
            }
        }
        [System.ComponentModel.DefaultValue("FALSE")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FalseString
        {
            get
            {
                return _falseString;
            }
            set
            {
                _falseString = value?.ToUpper() ?? "";
            }
        }
        [System.ComponentModel.DefaultValue("NULL")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NullString
        {
            get 
            {
                return _nullString;
            }
            set 
            {
                _nullString = value?.ToUpper() ?? "";
            }
        }

        #region DELEGATES & EVENTOS

        /// <summary>
        /// Evento que a classe chama quando encontra uma função Customizada
        /// </summary>
        public event SOLRITRAExprParserEventHandler CustomFunction;
        /// <summary>
        /// Evento que a classe chama quando se trata de uma customização de Objeto
        /// </summary>
        public event SOLRITRAExprParserEventHandler CustomObject;

        #endregion 

        /// <summary>
        /// These overloads wrap CLR values as literal nodes. Overload resolution uses the static
        /// type of the argument, so an int goes to IntegerLiteral and an object-typed value goes to
        /// ObjectLiteral.
        /// </summary>
        public static SOLRITRABaseExpression ToParserValue(string value)
        {
            return new StringLiteral(value);
        }
        public static SOLRITRABaseExpression ToParserValue(object value)
        {
            return new ObjectLiteral(value);
        }
        public static SOLRITRABaseExpression ToParserValue(Type enumType, object value)
        {
            return new EnumLiteral(enumType, value);
        }
        public static SOLRITRABaseExpression ToParserValue(int value)
        {
            return new IntegerLiteral(value);
        }
        public static SOLRITRABaseExpression ToParserValue(decimal value)
        {
            return new DecimalLiteral(value);
        }
        public static SOLRITRABaseExpression ToParserValue(DateTime value)
        {
            return new DateTimeLiteral(value);
        }
        public static SOLRITRABaseExpression ToParserValue(bool value)
        {
            return new BooleanLiteral(value);
        }
        /// <summary>
        /// Faz a execução de uma expressão SOLRITRAExpr
        /// </summary>
        public SOLRITRABaseExpression Execute(string expresion) 
        {
            // A call to Random with nothing between its parentheses gets a default argument here.
            // An empty argument list would otherwise raise the end-of-expression error in
            // SimpleFactor.
            var exprCheck = this.SetDefaultParamCaseRandomExpression(expresion);
            // The terminator lets every later index expr[pos] stop inside the string.
            string expr = exprCheck + this.charEnd;

            int pos = 0;
            SOLRITRABaseExpression result = ParseExpression(expr, ref pos);
            // Parsing stops at the first delimiter it cannot use. For example, in "1)" the number
            // ends at ')', which EoE treats as the end, so pos is 1 and the error reports ')' at
            // position 1.
            if(expr[pos] != this.charEnd)
                throw new SOLRITRAExprParserException(Resources.OCaractere0NaPosicao1DaExpressaoNaoEValido, expr[pos].ToString(), pos.ToString());

            return result;
        }
        /// <summary>
        /// The expression must begin with the Random name followed directly by '(', compared
        /// without regard to case, and nothing may sit between the first '(' and the last ')'.
        /// Tracing "random()": '(' is at index 6, so the insertion point is 7, the last ')' is at
        /// 7, and the empty argument gives "random(2147483647)". Any text before '(' that is not
        /// exactly the name, even a trailing space, leaves the expression unchanged.
        /// </summary>
        private string SetDefaultParamCaseRandomExpression(string expresion)
        {
            try
            {
                int openParentesis = expresion.IndexOf("(")+1;
                int closeParentesis = expresion.LastIndexOf(")");

                if (openParentesis > 0 && closeParentesis != -1)
                {
                    var nameFunc = expresion.Substring(0, openParentesis - 1);
                    if (String.Equals(MathOperator.Random.ToString(), nameFunc, StringComparison.CurrentCultureIgnoreCase))
                    {
                        var paramRandom = expresion.Substring(openParentesis, closeParentesis - openParentesis);
                        if (String.IsNullOrEmpty(paramRandom))
                        {
                            var newExpre = expresion.Insert(openParentesis, Int32.MaxValue.ToString());
                            return newExpre;
                        }
                    }
                }
                return expresion;
            }
            catch
            {
                // Considera a expressão passada com erro de formato, retorna a expressão sem alteração e o o SOLRITRAExprParser emiti o Devido erro.
                return expresion;
            }
        }
        /// <summary>
        /// Retorna a lista de palavras reservadas
        /// </summary>
        public string[] GetReservedWords()
        {
            // The first three slots hold the current TRUE, FALSE and NULL spellings, followed by
            // the 19 operator tokens. The array is then grown by the enum member names of each
            // standard function type.
            string[] s = new string[this.stringsTokens.Length + 3];
            s[0] = this.TrueString;
            s[1] = this.FalseString;
            s[2] = this.NullString;
            Array.Copy(this.stringsTokens, 0, s, 3, this.stringsTokens.Length);
            foreach (Type t in this.StandardFunctions)
            {
                // Each StandardFunctions type must carry a FunctionOperatorAttribute. Without one,
                // indexing [0] throws.
                FunctionOperatorAttribute f = (FunctionOperatorAttribute)t.GetCustomAttributes(typeof(FunctionOperatorAttribute), false)[0];
                string[] st = Enum.GetNames(f.OperatorType);
                Array.Resize(ref s, s.Length+st.Length);
                Array.Copy(st, 0, s, s.Length-st.Length, st.Length);
            }
            return s;
        }
        /// <summary>
        /// Callers check that CustomFunction has a handler before they call this. A handler that
        /// leaves Result null makes SimpleFactor report an unknown identifier.
        /// </summary>
        protected virtual SOLRITRABaseExpression OnCustomFunction(string identifier, SOLRITRAExprParameters exprParams) 
        {
            SOLRITRAExprParserEventArgs e = new SOLRITRAExprParserEventArgs(identifier, exprParams);
            this.CustomFunction(this, e);
            return e.Result;
        }
        protected SOLRITRABaseExpression OnCustomObject(SOLRITRABaseExpression result, string identifier)
        {
            // Result is seeded with the object being accessed, so a handler can return it
            // unchanged or replace it with the property node it builds.
            SOLRITRAExprParserEventArgs e = new SOLRITRAExprParserEventArgs(identifier, null);
            e.Result = result;
            this.CustomObject(this, e);
            return e.Result;
        }

        private delegate SOLRITRABaseExpression ExprFunc(string expr, ref int pos);

        /// <summary>
        /// Parses one operand with nextFunction, then repeatedly takes an operator from ops and
        /// another operand, building a left-nested tree. For example, "1-2-3" gives BinaryOp(Minus,
        /// BinaryOp(Minus, 1, 2), 3). Operators in RelationalOps become RelationalOp nodes and all
        /// others become BinaryOp.
        /// </summary>
        private SOLRITRABaseExpression Chain(string expr, ref int pos, ExprFunc nextFunction, params Operator[] ops)
        {
            SOLRITRABaseExpression result = nextFunction(expr, ref pos);

            bool searchingOp = false;
            do
            {
                SwallowWhitespace(expr, ref pos);

                // GetOperator advances only the copy oldpos. An operator that belongs to a looser
                // level, such as '+' seen while parsing terms, is therefore left in place for the
                // caller's Chain to consume.
                int oldpos = pos;
                if (!EoE(expr, pos) && GetOperator(expr, ref oldpos, out Operator opLit) && BaseOperator.OperatorIn(opLit, ops))
                {
                    pos = oldpos;
                    // An operator with nothing after it, as in "1+", leaves pos on the terminator
                    // and raises the end-of-expression error.
                    if (EoE(expr, pos))
                        throw new SOLRITRAExprParserException(Resources.SLibFimInesperadoDaExpressao);

                    if (BaseOperator.OperatorIn(opLit, BaseOperator.RelationalOps))
                    {
                        result = new RelationalOp(opLit, result, nextFunction(expr, ref pos));
                    }
                    else
                    {
                        result = new BinaryOp(opLit, result, nextFunction(expr, ref pos));
                    }
                }
                else
                    searchingOp = true;
            } while (!searchingOp);

            return result;
        }


        /// <summary>
        /// This is the loosest level, holding the relational operators, so "a = b + 1" parses as a
        /// = (b + 1).
        /// </summary>
        private SOLRITRABaseExpression ParseExpression(string expr, ref int pos) 
            => Chain(expr, ref pos, new ExprFunc(ParseSimpleExpression), BaseOperator.RelationalOps);

        /// <summary>
        /// The additive level holds + - OR XOR. It binds tighter than comparison and looser than
        /// the term level, so "1 + 2 * 3" parses as 1 + (2 * 3).
        /// </summary>
        private SOLRITRABaseExpression ParseSimpleExpression(string expr, ref int pos) 
            => Chain(expr, ref pos, new ExprFunc(ParseTermExpression), Operator.Plus, Operator.Minus, Operator.Or, Operator.Xor);

        /// <summary>
        /// The multiplicative level holds * / DIV MOD AND SHL SHR. Because AND sits here and OR one
        /// level out, "a OR b AND c" parses as a OR (b AND c).
        /// </summary>
        private SOLRITRABaseExpression ParseTermExpression(string expr, ref int pos) 
            => Chain(expr, ref pos, new ExprFunc(ParseFactorExpression), Operator.Mult, Operator.Divide, Operator.Div, Operator.Mod, Operator.And, Operator.Shl, Operator.Shr);

        /// <summary>
        /// Exponent is the tightest binary level. Chain folds it left like the others, so "2^3^2"
        /// parses as (2^3)^2.
        /// </summary>
        private SOLRITRABaseExpression ParseFactorExpression(string expr, ref int pos)
        {
            switch (this.ExprEnvironment)
            {
                case SOLRITRAExprEnum.WorkFlow:
                    return Chain(expr, ref pos, new ExprFunc(ParseWFExpressionObjectProperty), Operator.Exp);
                default:
                    return Chain(expr, ref pos, new ExprFunc(ParseObjectProperty), Operator.Exp);
            }
        }
        /// <summary>
        /// After a factor whose node reports the Object type, each ".name" wraps the result in
        /// ObjectProperty, or passes it to CustomObject when that event has a handler. The loop
        /// repeats only while the new node still reports Object. A null result, as from NULL, or a
        /// dot after a non-object stops the loop and leaves the dot for Chain, so Execute then
        /// reports it as an invalid character.
        /// </summary>
        private SOLRITRABaseExpression ParseObjectProperty(string expr, ref int pos)
        {
            SwallowWhitespace(expr, ref pos);
            SOLRITRABaseExpression result = SimpleFactor(expr, ref pos);
            // Whitespace is skipped before looking for the dot, so "x . a" is accepted.
            SwallowWhitespace(expr, ref pos);

            while (result != null && result.ExprType == SOLRITRAExprType.Object && expr[pos] == '.')
            {
                pos++;
                SwallowWhitespace(expr, ref pos);
                if (this.CharIn(expr[pos], this.charsPrimaryIdent))
                {
                    string identifier = "";
                    while (this.CharIn(expr[pos], this.charsIdent))
                        identifier += expr[pos++].ToString();
                    
                    if (this.CustomObject == null)
                        result = new ObjectProperty(result, identifier);
                    else
                        result = OnCustomObject(result, identifier);
                }
                else
                    throw new SOLRITRAExprParserException(Resources.SLibPropriedadeDoObjetoInvalida0, result.ToObject().GetType().Name);
            }

            return result;
        }
        /// <summary>
        /// Works like ParseObjectProperty, but the name may contain further dots. "x.a.b" therefore
        /// yields one ObjectProperty(x, "a.b") rather than two nested nodes.
        /// </summary>
        private SOLRITRABaseExpression ParseWFExpressionObjectProperty(string expr, ref int pos)
        {
            SwallowWhitespace(expr, ref pos);
            SOLRITRABaseExpression result = SimpleFactor(expr, ref pos);
            SwallowWhitespace(expr, ref pos);

            while (result != null && result.ExprType == SOLRITRAExprType.Object && expr[pos] == '.')
            {
                pos++;
                SwallowWhitespace(expr, ref pos);
                if (this.CharIn(expr[pos], this.charsPrimaryIdent))
                {
                    string identifier = "";
                    if (this.CharIn(expr[pos], this.charsIdent))
                    {
                        while (this.CharIn(expr[pos], this.charsIdent) || expr[pos] == '.')
                        {
                            identifier += expr[pos++].ToString();
                        }
                    }
                    if (this.CustomObject == null)
                        result = new ObjectProperty(result, identifier);
                    else
                        result = OnCustomObject(result, identifier);
                }
                else
                    throw new SOLRITRAExprParserException(Resources.SLibPropriedadeDoObjetoInvalida0, result.ToObject().GetType().Name);
            }

            return result;
        }
        /// <summary>
        /// Picks the factor form from its first character. The order is unary operator, quote, '$',
        /// digit, '(' and then identifier letter.
        /// </summary>
        private SOLRITRABaseExpression SimpleFactor(string expr, ref int pos)
        {
            SOLRITRABaseExpression result = null;
            try
            {
                SwallowWhitespace(expr, ref pos);
                if (EoE(expr, pos))
                    throw new SOLRITRAExprParserException(Resources.SLibFimInesperadoDaExpressao);

                Operator op;
                if (GetOperator(expr, ref pos, out op))
                {
                    switch (op)
                    {
                        // A unary operator applies only to the next simple factor, and binary
                        // operators are handled by the enclosing Chain levels. So "-2^2" is (-2)^2
                        // and "NOT a = b" is (NOT a) = b. Any other operator at the start of a
                        // factor is rejected.
                        case Operator.Not:
                        case Operator.Minus:
                        case Operator.Plus:     result = new UnaryOp(op, SimpleFactor(expr, ref pos)); break;
                        default:
                            throw new SOLRITRAExprParserException(Resources.SLibOOperador0NaoEPermitido, op.ToString());
                    }
                }
                else if (expr[pos] == this.charQuote)
                    return SimpleFactorCharacterString(expr, ref pos);
                else if (expr[pos] == this.charHex) 
                    return SimpleFactorHexValue(expr, ref pos);
                else if (CharIn(expr[pos], this.charsDigits))
                    return SimpleFactorNumber(expr, ref pos);
                else if (expr[pos] == this.charOpenSub)
                {
                    // The inner ParseExpression stops at ')' because EoE treats it as a delimiter.
                    // A null inner result, as from "(NULL)", is rejected.
                    pos++;
                    result = ParseExpression(expr, ref pos);
                    if (result == null)
                        throw new SOLRITRAExprParserException(Resources.SLibSubExpressaoInvalida);

                    if (expr[pos] == this.charCloseSub)
                        pos++;
                    else
                        throw new SOLRITRAExprParserException(Resources.SLibEsperado);
                }
                else if (CharIn(expr[pos], this.charsPrimaryIdent))
                {
                    string ident = "";
                    // The identifier is upper-cased as it is read, so comparisons with TrueString,
                    // FalseString and NullString ignore case.
                    while (CharIn(expr[pos], this.charsIdent))
                        ident += Char.ToUpper(expr[pos++]);

                    if (String.Compare(ident, this.TrueString) == 0)
                        result = new BooleanLiteral(true);
                    else if (String.Compare(ident, this.FalseString) == 0)
                        result = new BooleanLiteral(false);
                    else if (String.Compare(ident, this.NullString) == 0)
                        result = null;
                    else
                    {
                        SwallowWhitespace(expr, ref pos);
                        SOLRITRAExprParameters parametros = null;
                        // Without a '(' the identifier is looked up with null parameters, which is
                        // how parameterless names resolve.
                        bool hasParentethis = expr[pos] == this.charOpenSub;
                        if (hasParentethis)
                        {
                            parametros = new SOLRITRAExprParameters();
                            // Each argument is a full expression ending at ',' or ')'. For "f(1,
                            // 2)" the loop adds 1, sees ',', adds 2 and then sees ')'. An empty
                            // list "f()" reaches SimpleFactor at ')' and raises the
                            // end-of-expression error.
                            while (hasParentethis)
                            {
                                pos++;
                                parametros.Add(ParseExpression(expr, ref pos));
                                hasParentethis = expr[pos] == this.charParamDelimiter;
                            }
                            if (expr[pos] == this.charCloseSub)
                                pos++;
                            else
                                throw new SOLRITRAExprParserException(Resources.SLibParametrosInformadosIncorretamente);
                        }

                        // Standard functions are tried before custom ones, so a custom function
                        // with a standard name never reaches the handler.
                        result = SimpleFactorStandardFunctions(ident, parametros);
                        if (result == null && this.CustomFunction != null)
                            result = OnCustomFunction(ident, parametros);

                        if (result == null)
                            throw new SOLRITRAExprParserException(Resources.SLibIdentificadorDesconhecido, ident);
                        // The node checks its own arguments. A false result means the argument
                        // count or types do not fit.
                        if (!result.TestParameters())
                            throw new SOLRITRAExprParserException(Resources.SLibParametroSInvalidoSParaAFuncao0, ident);
                    }
                }
                else
                {
                    if (EoE(expr, pos))
                        throw new SOLRITRAExprParserException(Resources.SLibFimInesperadoDaExpressao);
                    else
                        throw new SOLRITRAExprParserException(Resources.SLibErroDeSintaxeNaExpressao);
                }
            }
            catch
            {
                result = null;
                throw;
            }

            return result;
        }

        private enum SimpleFactorNumState {Mantissa, DPFound, ExpFound, Found};
        /// <summary>
        /// Reads digits with an optional single decimal point and an optional exponent. Tracing
        /// "12.5e-3": "12" is the mantissa, '.' moves the state to DPFound, 'e' and '-' are taken
        /// and the state becomes ExpFound, "3" is read, and the next non-digit ends the number as a
        /// decimal. "42" stays in Mantissa and becomes an IntegerLiteral, and a value beyond the
        /// Int32 range makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        private SOLRITRABaseExpression SimpleFactorNumber(string expr, ref int pos)
        {
            string numberBuffer = "";
            bool isInteger = false;
            SimpleFactorNumState state = SimpleFactorNumState.Mantissa;
            do
            {
                if (this.CharIn(expr[pos], this.charsDigits))
                    numberBuffer += expr[pos++];
                else if (expr[pos] == this.charDecimal)
                {
                    // A second decimal point, or a point after the exponent, is rejected.
                    if (state != SimpleFactorNumState.Mantissa)
                        throw SimpleFactorInvalidNumber();

                    numberBuffer += expr[pos++];
                    state = SimpleFactorNumState.DPFound;
                }
                else if (expr[pos] == 'e' || expr[pos] == 'E')
                {
                    if (state == SimpleFactorNumState.Mantissa || state == SimpleFactorNumState.DPFound)
                    {
                        numberBuffer += expr[pos++];
                        // Only '-' may follow the exponent letter, so "1e+5" fails because '+' is
                        // not a digit.
                        if (expr[pos] == this.charNegative) 
                            numberBuffer += expr[pos++];
                        state = SimpleFactorNumState.ExpFound;
                        if (!this.CharIn(expr[pos], this.charsDigits))
                            throw SimpleFactorInvalidNumber();
                    }
                    else
                        throw SimpleFactorInvalidNumber();
                }
                else
                {
                    isInteger = state == SimpleFactorNumState.Mantissa;
                    state = SimpleFactorNumState.Found;
                }
                // More than 28 buffered characters is rejected before any conversion is attempted.
                if (numberBuffer.Length > 28)
                    throw SimpleFactorInvalidNumber();
            } while (state != SimpleFactorNumState.Found);

            if (isInteger)
                return new IntegerLiteral(Convert.ToInt32(numberBuffer));
            else
            {
                // The current culture's format is cloned so that its decimal separator can be
                // forced to '.' without changing the thread's culture.
                System.Globalization.NumberFormatInfo fmt = 
                    (System.Globalization.NumberFormatInfo)System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
                fmt.NumberDecimalSeparator = this.charDecimal.ToString();
                decimal dec = new decimal(0);
                if (decimal.TryParse(numberBuffer, System.Globalization.NumberStyles.Any, fmt, out dec))
                    return new DecimalLiteral(dec);
                else
                    throw SimpleFactorInvalidNumber();
            }
        }
        private SOLRITRAExprParserException SimpleFactorInvalidNumber()
        {
            return new SOLRITRAExprParserException(Resources.SLibFormatoNumericoInvalido);
        }
        /// <summary>
        /// pos starts on the opening quote and ends one past the closing quote. A doubled quote
        /// inside the literal adds one quote, so 'it''s' gives it's. Reaching the terminator first
        /// raises the unterminated-string error.
        /// </summary>
        private SOLRITRABaseExpression SimpleFactorCharacterString(string expr, ref int pos)
        {
            string strBuffer = "";
            do
            {
                pos++;
                if (expr[pos] == this.charQuote)
                {
                    pos++;
                    if (expr[pos] != this.charQuote)
                        break;
                }

                if (expr[pos] == this.charEnd)
                    throw new SOLRITRAExprParserException(Resources.SLibStringNaoTerminadoCorretamente);

                strBuffer += expr[pos];
            } while (true);

            // A string containing '/' or ':' that DateTime.TryParse accepts under the current
            // culture becomes a DateTimeLiteral. Any other string, such as 'a/b', stays a
            // StringLiteral.
            if (strBuffer.Contains("/") || strBuffer.Contains(":"))
            {
                DateTime dt;
                if (DateTime.TryParse(strBuffer, out dt))
                    return new DateTimeLiteral(dt);
            }

            return new StringLiteral(strBuffer);
        }
        /// <summary>
        /// pos starts on '$' and stops at the first non-hex character. "$1F" gives 31, and
        /// "$FFFFFFFF" gives -1 because HexNumber parsing wraps into the sign bit. A bare "$" or
        /// more than eight digits fails and raises the hex error.
        /// </summary>
        private SOLRITRABaseExpression SimpleFactorHexValue(string expr, ref int pos)
        {
            string strBuffer = "";
            while (true)
            {
                pos++;
                if (!this.CharIn(expr[pos], this.charsHexDigits))
                    break;
                strBuffer += expr[pos];
            }
            try
            {
                return new IntegerLiteral(int.Parse(strBuffer, System.Globalization.NumberStyles.HexNumber));
            }
            catch
            {
                throw new SOLRITRAExprParserException(Resources.SLibNumeroHexadecimalInvalido);
            }
        }
		/// <summary>
		/// Searches each type's operator enum in StandardFunctions order, ignoring case, so the
		/// first type whose enum has the name wins. That type's first constructor from
		/// GetConstructors is invoked with the parameters and the enum value, in that order. The
		/// method returns null when no enum has the name.
		/// </summary>
		private SOLRITRABaseExpression SimpleFactorStandardFunctions(string ident, SOLRITRAExprParameters par)
        {
            SOLRITRABaseExpression result = null;
            foreach (Type t in this.StandardFunctions)
            {
                FunctionOperatorAttribute f = (FunctionOperatorAttribute)t.GetCustomAttributes(typeof(FunctionOperatorAttribute), false)[0];
                object opLit = null;
                string[] names = Enum.GetNames(f.OperatorType);
                for (int i = 0; i < names.Length; i++)
                    if (String.Compare(names[i], ident, true) == 0)
                    {
                        opLit = Enum.Parse(f.OperatorType, ident, true);
                        break;
                    }
                    
                if (opLit != null)
                {
                    System.Reflection.ConstructorInfo[] c = t.GetConstructors();
                    result = (SOLRITRABaseExpression)c[0].Invoke(new object[]{par, opLit});
                    break;
                }
            }
            return result;
        }
		private void SwallowWhitespace(string expr, ref int pos)
        {
            while (this.CharIn(expr[pos], this.charsWhitespace))
                pos++;
        }
		/// <summary>
		/// This is true at the terminator, ')' or ',', which are the points where an operand list
		/// or subexpression ends.
		/// </summary>
		private bool EoE(string expr, int pos)
        {
            return this.CharIn(expr[pos], this.charsDelimiters);
        }
		/// <summary>
		/// On success, pos moves past the operator and op holds it. On failure, pos is unchanged
		/// and op is set to And only because an out value must be assigned. Symbols take one
		/// character, or two for "&lt;=", "&lt;&gt;" and "&gt;=".
		/// </summary>
		private bool GetOperator(string expr, ref int pos, out Operator op)
        {
            bool result = false;
            op = Operator.And;
            if (this.CharIn(expr[pos], this.charsOp))
            {
                char c = expr[pos++];
                result = true;
                switch (c)
                {
                    case '*': op = Operator.Mult;               break;
                    case '+': op = Operator.Plus;               break;
                    case '-': op = Operator.Minus;              break;
                    case '/': op = Operator.Divide;             break;
                    case '<': if (expr[pos] != '=' && expr[pos] != '>') op = Operator.LessThan; 
                              else {op = expr[pos] == '=' ? Operator.LessThanOrEqual : Operator.NotEqual; pos++;} break;
                    case '=': op = Operator.Equal;              break;
                    case '>': if (expr[pos] != '=') op = Operator.GreaterThan;
                              else {op = Operator.GreaterThanOrEqual; pos++;}  break;
                    case '^': op = Operator.Exp;                break;
                }
            }
            else if (this.CharIn(Char.ToUpper(expr[pos]), new char[]{'A','D','M','N','O','S','X'}))
            {
                int oldpos = pos;
                String buffer = "";
                // The loop can read up to four identifier characters, so a longer word is never
                // taken as an operator. "ANDX" gives a four-character buffer and stays an
                // identifier, while "AND(" gives "AND" and matches.
                while (buffer.Length <=3 && this.CharIn(expr[oldpos], this.charsIdent))
                    buffer += Char.ToUpper(expr[oldpos++]);

                if (buffer.Length == 2 || buffer.Length == 3)
                {
                    Operator[] lst = new Operator[]{Operator.Not, Operator.Div, Operator.Mod, Operator.And, 
                                                    Operator.Shl, Operator.Shr, Operator.Or, Operator.Xor};
                    foreach(Operator testop in lst)
                        if (this.GetOperatorTest(testop, out op, buffer))
                        {
                            result = true;
                            break;
                        }
                }
                if (result)
                    pos += buffer.Length;
            }
            
            return result;
        }
		private bool GetOperatorTest(Operator testOp, out Operator op, string buffer) 
        {
            // The buffer is compared without regard to case against the token at the enum value's
            // index.
            if (string.Compare(this.stringsTokens[(int)testOp], buffer.Trim(), true) == 0)
            {
                op = testOp;
                return true;
            }
            else
            {
                op = Operator.And;
                return false;
            }
        }

		#region Char's manipulation
        private bool CharIn(char c, params char[] chars) 
        {
			int i = Array.IndexOf(chars, c);
			return i >= 0;
		}
        private char[] JoinChars(char[] chars1, params char[] chars2) 
        {
			char[] chars = new char[chars1.Length + chars2.Length];
			Array.Copy(chars1, chars, chars1.Length);
			Array.Copy(chars2, 0, chars, chars1.Length, chars2.Length);
			return chars;
		}
        /// <summary>
        /// Both bounds are inclusive, so ('0','9') gives 10 characters.
        /// </summary>
        private char[] GetCharRange(int rangeBegin, int rangeEnd)
        {
            char[] chars = new char[rangeEnd-rangeBegin+1];
            int j=0;
            for(int i=rangeBegin; i<=rangeEnd; i++)
                chars[j++] = (char)i;
            return chars;
        }
        #endregion
    }
}
