using System;
using System.Globalization;
using System.Text;

namespace GARMEREL.Lib.SpreadSheet
{
  /// <summary>
  /// Conversões dos formatos de célula do Excel para o .NET.
  /// </summary>
  public static class SpreadSheetUtils
  {
    /// <summary>
    /// Converte um formato de número/data do Excel no formato equivalente do .NET. "General" (ou vazio) dá vazio;
    /// cores e condições entre colchetes saem; "m" é mês (M) fora de horas (após h ou antes de s, é minuto);
    /// "h" é 24 horas (H) quando não há AM/PM. Formatos de fração ("?/") ficam como estão.
    /// </summary>
    public static string ConvertToNativeFormat(string format)
    {
      if (String.IsNullOrEmpty(format) || string.Compare(format.Trim(), "General", true) == 0)
        return string.Empty;
      if (format.Contains("?/"))
        return format;

      bool ampm = format.IndexOf("AM/PM", StringComparison.OrdinalIgnoreCase) >= 0;
      StringBuilder result = new StringBuilder();
      char lastDatePart = ' ';
      int i = 0;
      while (i < format.Length)
      {
        char c = format[i];
        if (c == '[')
        {
          int end = format.IndexOf(']', i);
          string inner = end < 0 ? string.Empty : format.Substring(i + 1, end - i - 1).ToLowerInvariant();
          char unit = inner.Length > 0 ? inner[0] : ' ';
          if ((unit == 'h' || unit == 'm' || unit == 's') && inner.Trim(unit).Length == 0)
          {
            // tempo decorrido ([h], [mm], [ss]): mantém a parte de hora/minuto/segundo
            result.Append(unit == 'h' ? (ampm ? 'h' : 'H') : unit, inner.Length);
            lastDatePart = unit;
            i = end + 1;
            continue;
          }
          i = end < 0 ? format.Length : end + 1;
          continue;
        }
        if (c == '"' || c == '\\')
        {
          // literal: copiado como está
          int end = c == '"' ? format.IndexOf('"', i + 1) : i + 1;
          if (end < 0) end = format.Length - 1;
          result.Append(format, i, Math.Min(end, format.Length - 1) - i + 1);
          i = end + 1;
          continue;
        }
        if (ampm && string.Compare(format, i, "AM/PM", 0, 5, true) == 0)
        {
          result.Append("tt");
          i += 5;
          continue;
        }
        char lower = char.ToLowerInvariant(c);
        if (lower == 'm')
        {
          int j = i;
          while (j < format.Length && char.ToLowerInvariant(format[j]) == 'm') j++;
          bool minute = lastDatePart == 'h' || NextDatePart(format, j) == 's';
          result.Append(minute ? 'm' : 'M', j - i);
          lastDatePart = 'm';
          i = j;
          continue;
        }
        if (lower == 'h')
        {
          result.Append(ampm ? 'h' : 'H');
          lastDatePart = 'h';
        }
        else if (lower == 'd' || lower == 'y' || lower == 's')
        {
          result.Append(lower);
          lastDatePart = lower;
        }
        else
          result.Append(c);
        i++;
      }
      return result.ToString();
    }

    private static char NextDatePart(string format, int start)
    {
      for (int i = start; i < format.Length; i++)
      {
        char c = char.ToLowerInvariant(format[i]);
        if (c == 'd' || c == 'y' || c == 'h' || c == 's' || c == 'm')
          return c;
      }
      return ' ';
    }

    /// <summary>
    /// Formata <paramref name="value"/> como fração conforme um formato do Excel ("# ?/?", "# ??/??", "?/8"):
    /// com parte inteira quando o formato tem "#" ou "0" antes da fração; o denominador é o fixo do formato ou
    /// o melhor com até tantos dígitos quantos "?" houver.
    /// </summary>
    public static string FormatFraction(double value, string format)
    {
      int slash = format.IndexOf('/');
      string numeratorPart = format.Substring(0, slash).TrimEnd();
      string denominatorPart = format.Substring(slash + 1).Trim();
      int space = numeratorPart.LastIndexOf(' ');
      bool hasWhole = space >= 0 && (numeratorPart.Substring(0, space).Contains("#") || numeratorPart.Substring(0, space).Contains("0"));

      bool negative = value < 0;
      double abs = Math.Abs(value);
      long whole = hasWhole ? (long)Math.Floor(abs) : 0;
      double frac = abs - whole;

      long numerator, denominator;
      int fixedDenominator;
      if (int.TryParse(denominatorPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out fixedDenominator) && fixedDenominator > 0)
      {
        denominator = fixedDenominator;
        numerator = (long)Math.Round(frac * denominator);
      }
      else
      {
        int digits = Math.Max(1, denominatorPart.Length);
        long maxDenominator = (long)Math.Pow(10, digits) - 1;
        numerator = (long)Math.Round(frac);
        denominator = 1;
        double bestError = Math.Abs(frac - numerator);
        for (long d = 2; d <= maxDenominator && bestError > 0; d++)
        {
          long n = (long)Math.Round(frac * d);
          double error = Math.Abs(frac - (double)n / d);
          if (error < bestError)
          {
            bestError = error;
            numerator = n;
            denominator = d;
          }
        }
      }

      if (hasWhole && numerator == denominator)
      {
        whole++;
        numerator = 0;
      }

      string sign = negative ? "-" : string.Empty;
      if (hasWhole)
      {
        if (numerator == 0)
          return sign + whole.ToString(CultureInfo.CurrentCulture);
        if (whole == 0)
          return string.Format("{0}{1}/{2}", sign, numerator, denominator);
        return string.Format("{0}{1} {2}/{3}", sign, whole, numerator, denominator);
      }
      return string.Format("{0}{1}/{2}", sign, numerator, denominator);
    }
  }
}
