// Stand-in do General SQL Parser (gudusoft.gsqlparser, Gudu Software), biblioteca comercial que nenhum
// registro serve. Só os membros que SOLRITRAConsSQLModule chama (VerificarSintaxeSql e FormatSql).
// Não há gramática aqui: Parse() aponta apenas os erros que uma leitura léxica acha com certeza
// (literal ou comentário sem fim, parêntese sem par, texto vazio); PrettyPrint() devolve o SQL recebido,
// sem reformatação, como texto formatado.
using System.Collections.Generic;
using System.Text;

namespace gudusoft.gsqlparser
{
	/// <summary>Banco de destino do parser.</summary>
	public enum TDbVendor
	{
		DbVMssql,
		DbVOracle,
		DbVDB2
	}

	/// <summary>Texto SQL do parser (entrada ou saída).</summary>
	public class TSourceText
	{
		public string Text { get; set; } = string.Empty;
	}

	/// <summary>Um erro de sintaxe achado por Parse().</summary>
	public class TSyntaxError
	{
		public string ErrorType { get; set; }
		public string Token { get; set; }
		/// <summary>Coluna (1..n) do erro; -1 quando não há posição.</summary>
		public int XPosition { get; set; } = -1;
		/// <summary>Linha (1..n) do erro.</summary>
		public int YPosition { get; set; } = -1;
		public string Hint { get; set; } = string.Empty;
	}

	public class TGSqlParser
	{
		private readonly List<TSyntaxError> _syntaxErrors = new List<TSyntaxError>();

		public TGSqlParser(TDbVendor dbVendor)
		{
		}

		public TSourceText SqlText { get; } = new TSourceText();

		public TSourceText FormattedSqlText { get; } = new TSourceText();

		public IList<TSyntaxError> SyntaxErrors => _syntaxErrors;

		public int ErrorCount => _syntaxErrors.Count;

		public string ErrorMessages
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (TSyntaxError error in _syntaxErrors)
					sb.AppendLine(string.Format("{0} ({1},{2}): {3}", error.ErrorType, error.YPosition, error.XPosition, error.Token));
				return sb.ToString().TrimEnd();
			}
		}

		/// <summary>Verifica o texto de SqlText; devolve 0 sem erros, senão o número de erros.</summary>
		public int Parse()
		{
			_syntaxErrors.Clear();
			string sql = SqlText.Text ?? string.Empty;
			if (sql.Trim().Length == 0)
			{
				AddError("syntax error", string.Empty, -1, -1, "empty statement");
				return _syntaxErrors.Count;
			}

			Stack<int> openParens = new Stack<int>();
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (c == '\'' || c == '"' || c == '[')
				{
					char close = c == '[' ? ']' : c;
					int start = i++;
					bool closed = false;
					while (i < sql.Length)
					{
						if (sql[i] == close)
						{
							// aspas dobradas dentro do literal
							if (close != ']' && i + 1 < sql.Length && sql[i + 1] == close) { i += 2; continue; }
							closed = true;
							i++;
							break;
						}
						i++;
					}
					if (!closed)
						AddError(start, sql, "unterminated literal", "close the literal with " + close);
					continue;
				}
				if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					while (i < sql.Length && sql[i] != '\n') i++;
					continue;
				}
				if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					int end = sql.IndexOf("*/", i + 2);
					if (end < 0)
					{
						AddError(i, sql, "unterminated comment", "close the comment with */");
						break;
					}
					i = end + 2;
					continue;
				}
				if (c == '(')
					openParens.Push(i);
				else if (c == ')')
				{
					if (openParens.Count == 0)
						AddError(i, sql, "syntax error", "')' without '('");
					else
						openParens.Pop();
				}
				i++;
			}
			foreach (int pos in openParens)
				AddError(pos, sql, "syntax error", "'(' without ')'");

			return _syntaxErrors.Count;
		}

		/// <summary>Formata SqlText em FormattedSqlText: 0 ok, &gt; 0 erros de sintaxe. O texto é devolvido como recebido.</summary>
		public int PrettyPrint()
		{
			int res = Parse();
			FormattedSqlText.Text = res == 0 ? SqlText.Text : string.Empty;
			return res;
		}

		private void AddError(int index, string sql, string errorType, string hint)
		{
			int line = 1, col = 1;
			for (int k = 0; k < index; k++)
			{
				if (sql[k] == '\n') { line++; col = 1; }
				else col++;
			}
			int len = 1;
			while (index + len < sql.Length && len < 20 && !char.IsWhiteSpace(sql[index + len])) len++;
			AddError(errorType, sql.Substring(index, len), col, line, hint);
		}

		private void AddError(string errorType, string token, int x, int y, string hint)
		{
			_syntaxErrors.Add(new TSyntaxError { ErrorType = errorType, Token = token, XPosition = x, YPosition = y, Hint = hint });
		}
	}

	#region Opções de formatação

	public enum TAlignOption { AlignRight }

	public enum TAlignStyle { CompactWithNewLine }

	public enum TCaseOption { cLower }

	public enum TEmptyLinesOption { NoKeep }

	public enum TLinefeedsAndOrOption { linfeedsBeforeAndOr }

	public enum TLinefeedsCommaOption { lcoAfterComma }

	/// <summary>Opções de formatação lidas por PrettyPrint (o stand-in as guarda, não reformata).</summary>
	public class TFmtOpt
	{
		public TAlignOption Select_keywords_alignOption;
		public TCaseOption case_keywords;
		public TCaseOption case_funcname;
		public TCaseOption case_identifier;
		public TAlignStyle Select_Columnlist_Style;
		public TAlignOption Insert_keywords_alignOption;
		public TAlignStyle Insert_Columnlist_Style;
		public TAlignStyle Insert_Valuelist_Style;
		public TAlignStyle Select_fromclause_Style;
		public TAlignStyle Select_Orderby_Style;
		public TAlignStyle Select_Groupby_Style;
		public TLinefeedsCommaOption LinefeedsComma_option;
		public TLinefeedsAndOrOption LinefeedsAndOr_option;
		public TAlignOption Delete_keywords_alignOption;
		public TAlignOption Update_keywords_alignOption;
		public TAlignStyle Update_Columnlist_Style;
		public TAlignStyle Expression_Align_Style;
		public TAlignOption VarAlign_option;
		public TAlignStyle Parameters_Style;
		public TAlignOption Parameters_align_option;
		public TLinefeedsCommaOption Parameters_Comma;
		public TAlignStyle Createtable_Fieldlist_Style;
		public TAlignOption Createtable_Fieldlist_Align_option;
		public TLinefeedsCommaOption Createtable_Fieldlist_Comma_option;
		public bool AndOrUnderWhere;
		public bool AlignAliasInSelectList;
		public TEmptyLinesOption EmptyLines;
	}

	#endregion
}

namespace gudusoft.gsqlparser.Units
{
	public static class lzbasetype
	{
		/// <summary>Opções globais de formatação.</summary>
		public static TFmtOpt gFmtOpt = new TFmtOpt();
	}
}
