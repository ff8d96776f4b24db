/*
 * Computes 16-bit checksums by folding bytes one at a time into a running value with IncCRC.
 * Helpers convert strings, integers, longs and dates into the bytes that get folded. Verification
 * recomputes a checksum with retirabrancos false, so strings are hashed as stored, and on a
 * mismatch recomputes it with retirabrancos true, so strings are trimmed. Either result is
 * accepted. The flag is instance state shared by every calculation on the same object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.Properties;


namespace GARMEREL.Lib.Server.CrcBase
{
  public class SOLRITRACrcBase
  {
    protected delegate short TFuncCRC<T>(T obj);
    protected delegate short TFuncCRC(DataRow dr);

    /// <summary>
    /// Variável que indica se devem ser utilizadas as funções para retirar brancos a direita e esquerda antes de calcular o crc.
    /// Caso esteja com a variável em True firma o processo de recalculo para verificar a mudança de geração de CRC.
    /// </summary>
    protected bool retirabrancos = true;

    /// <summary>
    /// Set by SetDbServices, cleared by UnSetDbServices and returned by GetDbServices; none of the
    /// calculations shown read it.
    /// </summary>
    protected GARMEREL.Lib.Data.IDbServices _DBS = null;

    public void SetDbServices(IDbServices DBS)
    {
      _DBS = DBS;
    }

    public void UnSetDbServices()
    {
      _DBS = null;
    }

    public IDbServices GetDbServices()
    {
      return _DBS;
    }

    /// <summary>
    /// A null controle is compared as 0. If the untrimmed pass fails, retirabrancos is left true
    /// after the method returns.
    /// </summary>
    protected bool CheckCRC<T>(T obj, int? controle, TFuncCRC<T> funcCRC)
    {
      bool isControleValid = false;
      int nControle = controle.GetValueOrDefault();
      retirabrancos = false;
      isControleValid = (nControle == funcCRC(obj));

      if (!isControleValid)
      {
        retirabrancos = true;
        isControleValid = (nControle == funcCRC(obj));
      }

      return isControleValid;
    }

    /// <summary>
    /// The stored value is widened to int and compared with the short result, so a stored -1
    /// matches a computed 0xFFFF, which is -1 as a short.
    /// </summary>
    protected bool CheckCRC(DataRow row, string col, TFuncCRC funcCRC)
    {
      bool isControleValid = false;
      retirabrancos = false;
      isControleValid = (SOLRITRAConvert.ToInt32(row[col]) == funcCRC(row));

      if (!isControleValid)
      {
        retirabrancos = true;
        isControleValid = (SOLRITRAConvert.ToInt32(row[col]) == funcCRC(row));
      }

      return isControleValid;
    }

    /// <summary>
    /// Returns false at the first row that fails both passes; an empty table returns true.
    /// </summary>
    protected bool CheckCRC(DataTable table, string col, TFuncCRC funcCRC)
    {
      foreach (DataRow row in table.Rows)
      {
        if (!CheckCRC(row, col, funcCRC))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Always sets retirabrancos to true, so strings are trimmed here. Fields are folded in the
    /// order given, so reordering them changes the result. A name not in the table leaves
    /// Columns[field] null, and reading DataType then throws.
    /// </summary>
    protected short CalcCRCForStrAndIntFields(System.Data.DataRow row, params string[] fields)
    {
      ushort crc = 0x42C6;
      retirabrancos = true;

      foreach (string field in fields)
        if (row.Table.Columns[field].DataType == typeof(string))
          IncCRC_String(SOLRITRAConvert.ToString(row[field]), ref crc);
        else
          IncCRC_Integer(SOLRITRAConvert.ToInt32(row[field]), ref crc);

      return (short)crc;
    }

    /// <summary>
    /// Splits crc into its high and low bytes and mixes the input with the low byte; the old high
    /// byte ends up xored into the low position. Example: crc 0x1234 with value 0x34 makes i zero,
    /// temp zero, and the result 0x0012.
    /// </summary>
    protected void IncCRC(byte value, ref ushort crc)
    {
      ushort i;
      ushort high = (ushort)((crc >> 8) & 0xff);
      ushort low = (ushort)(crc & 0xff);

      i = (ushort)(value ^ low);
      i = (ushort)((((i << 1) ^ i) & 0xff) << 6);
      ushort temp = (ushort)((i << 2) ^ i);
      temp = (ushort)((temp << 4) ^ temp);
      temp = (ushort)((temp << 2) & 0xC000);
      temp = (ushort)(temp | (temp >> 15));

      crc = (ushort)(high ^ (temp ^ i));
    }

    /// <summary>
    /// When strng is null, the bound strng?.Length - 1 is null and the comparison is false, so crc
    /// is unchanged. Each char is cut to its low byte.
    /// </summary>
    protected void IncCRC_String(string strng, ref ushort crc)
    {
      if (retirabrancos)
        strng = strng?.Trim();

      for (int i = 0; i <= strng?.Length - 1; i++)
        this.IncCRC((byte)strng[i], ref crc);
    }

    /// <summary>
    /// BitConverter uses machine byte order; on little-endian hardware only the low 16 bits count,
    /// so 0x00010005 feeds 0x05, then 0x00.
    /// </summary>
    protected void IncCRC_Integer(int vlr, ref ushort crc)
    {
      byte[] words = BitConverter.GetBytes(vlr);
      IncCRC(words[0], ref crc);
      IncCRC(words[1], ref crc);
    }

    /// <summary>
    /// Only the low 32 bits take part: 0x12345678 feeds 0x5678 and then 0x1234, each through
    /// IncCRC_Integer.
    /// </summary>
    protected void IncCRC_LongInt(long vlr, ref ushort crc)
    {
      ushort i = 0;
      ushort j = 0;

      i = (ushort)(vlr & 0xFFFF);
      j = (ushort)((vlr & 0xFFFF0000) >> 16);

      IncCRC_Integer(i, ref crc);
      IncCRC_Integer(j, ref crc);
    }

    /// <summary>
    /// A date is hashed as its formatted text, so trimming still follows retirabrancos.
    /// </summary>
    protected void IncCRC_Datetime(object value, ref ushort crc)
    {
      string dtString = ConvertToDateTimeStr(value);

      IncCRC_String(dtString, ref crc);
    }

    /// <summary>
    /// The slashes are escaped so they stay literal whatever the culture's date separator; DBNull
    /// gives the fixed default string.
    /// </summary>
    protected string ConvertToDateTimeStr(object value)
    {
      string format = @"dd\/MM\/yyyy";
      string defaultDtString = "30/12/1899";
      var pt = new CultureInfo("pt-BR");

      if (value == DBNull.Value)
        return defaultDtString;
      else
        return SOLRITRAConvert.ToDateTime(value).ToString(format, pt.DateTimeFormat);
    }
  }
}
