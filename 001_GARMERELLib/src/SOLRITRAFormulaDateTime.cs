using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe para manipular datas em fórmulas.
    /// </summary>
    [Serializable]
    public class SOLRITRAFormulaDateTime
    {
        /// <summary>
        /// Data interna.
        /// </summary>
        DateTime _internalDateTime;

        /// <summary>
        /// Construtor básico.
        /// </summary>
        public SOLRITRAFormulaDateTime()
        {
            _internalDateTime = DateTime.Today;
        }

        /// <summary>
        /// Inicializa uma data.
        /// </summary>
        /// <param name="value">Data a ser inicializada.</param>
        public SOLRITRAFormulaDateTime(DateTime value)
        {
            _internalDateTime = value;
        }

        #region Propriedades públicas
        /// <summary>
        /// Data interna desta classe.
        /// </summary>
        public DateTime Value
        {
            get
            {
                return _internalDateTime;
            }

            set
            {
                _internalDateTime = value;
            }
        }
        #endregion
        

        #region Operadores
        /// <summary>
        /// Soma uma data.
        /// </summary>
        /// <param name="data">Data de referência.</param>
        /// <param name="dias">Dias a serem somado.</param>
        /// <returns>Objeto com a mesma data somada.</returns>
        public static SOLRITRAFormulaDateTime operator +(SOLRITRAFormulaDateTime data, int dias)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(dias));
        }
        
        /// <summary>
        /// Soma uma data.
        /// </summary>
        /// <param name="dias">Dias a serem somados.</param>
        /// <param name="data">Data de referência.</param>
        /// <returns>Objeto com a mesma data somada.</returns>
        public static SOLRITRAFormulaDateTime operator +(int dias, SOLRITRAFormulaDateTime data)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(dias));
        }
        
        /// <summary>
        /// Soma uma data.
        /// </summary>
        /// <param name="data">Data de referência.</param>
        /// <param name="dias">Dias a serem somado.</param>
        /// <returns>Objeto com a mesma data somada.</returns>
        public static SOLRITRAFormulaDateTime operator +(SOLRITRAFormulaDateTime data, double dias)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(dias));
        }
        
        /// <summary>
        /// Soma uma data.
        /// </summary>
        /// <param name="dias">Dias a serem somados.</param>
        /// <param name="data">Data de referência.</param>
        /// <returns>Objeto com a mesma data somada.</returns>
        public static SOLRITRAFormulaDateTime operator +(double dias, SOLRITRAFormulaDateTime data)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(dias));
        }
        /// <summary>
        /// Subtrai uma data.
        /// </summary>
        /// <param name="data">Data de referência.</param>
        /// <param name="dias">Dias a serem subtraidos.</param>
        /// <returns>Objeto com a mesma data subtraida.</returns>
        public static SOLRITRAFormulaDateTime operator -(SOLRITRAFormulaDateTime data, int dias)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(-dias));
        }

        /// <summary>
        /// Subtrai uma data.
        /// </summary>
        /// <param name="dias">Dias a serem subtraidos.</param>
        /// <param name="data">Data de referência.</param>
        /// <returns>Objeto com a mesma data subtraida.</returns>
        public static SOLRITRAFormulaDateTime operator -(int dias, SOLRITRAFormulaDateTime data)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(-dias));
        }
        /// <summary>
        /// Subtrai uma data.
        /// </summary>
        /// <param name="data">Data de referência.</param>
        /// <param name="dias">Dias a serem subtraidos.</param>
        /// <returns>Objeto com a mesma data subtraida.</returns>
        public static SOLRITRAFormulaDateTime operator -(SOLRITRAFormulaDateTime data, double dias)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(-dias));
        }

        /// <summary>
        /// Subtrai uma data.
        /// </summary>
        /// <param name="dias">Dias a serem subtraidos.</param>
        /// <param name="data">Data de referência.</param>
        /// <returns>Objeto com a mesma data subtraida.</returns>
        public static SOLRITRAFormulaDateTime operator -(double dias, SOLRITRAFormulaDateTime data)
        {
            return new SOLRITRAFormulaDateTime(data.Value.AddDays(-dias));
        }
        
        /// <summary>
        /// Soma um texto ao final da data.
        /// </summary>
        /// <param name="data">Data com texto.</param>
        /// <param name="texto">Texto a ser somado.</param>
        /// <returns>Data mais o texto.</returns>
        public static string operator +(SOLRITRAFormulaDateTime data, string texto)
        {
            return data.ToString() + texto;
        }

        /// <summary>
        /// Soma um texto ao final da data.
        /// </summary>
        /// <param name="texto">Texto a ser somado.</param>
        /// <param name="data">Data com texto.</param>
        /// <returns>Data mais o texto.</returns>
        public static string operator +(string texto, SOLRITRAFormulaDateTime data)
        {
            return texto + data.ToString();
        }
        
        /// <summary>
        /// Número de dias entre duas datas.
        /// </summary>
        /// <param name="data1">Data copmo referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Quantidade de dias entre as duas datas</returns>
        public static int operator -(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return Math.Abs((data1.Value - data2.Value).Days);   
        }
        
        /// <summary>
        /// Verifica se uma data está antes de outra.
        /// </summary>
        /// <param name="data1">Data considerada como referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é menor que a data fornecida.</returns>
        public static bool operator <(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(data1.Value, data2.Value) < 0;
        }
        
        /// <summary>
        /// Verifica se uma data está antes de outra.
        /// </summary>
        /// <param name="data1">Data considerada como referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é menor que a data fornecida.</returns>
        public static bool operator <(SOLRITRAFormulaDateTime data1, string data2)
        {
            return DateTime.Compare(data1.Value, Convert.ToDateTime(data2)) < 0;
        }
        
        /// <summary>
        /// Verifica se uma data está antes de outra.
        /// </summary>
        /// <param name="data1">Data considerada como referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é menor que a data fornecida.</returns>
        public static bool operator <(string data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(Convert.ToDateTime(data1), data2.Value) < 0;
        }

        /// <summary>
        /// Verifica se uma data está antes da outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é menor ou igual que a data fornecida.</returns>
        public static bool operator <=(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(data1.Value, data2.Value) <= 0;
        }
        
        /// <summary>
        /// Verifica se uma data está antes da outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é menor ou igual que a data fornecida.</returns>
        public static bool operator <=(SOLRITRAFormulaDateTime data1, string data2)
        {
            return DateTime.Compare(data1.Value, Convert.ToDateTime(data2)) <= 0;
        }
        
        /// <summary>
        /// Verifica se uma data está antes da outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é menor ou igual que a data fornecida.</returns>
        public static bool operator <=(string data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(Convert.ToDateTime(data1), data2.Value) <= 0;
        }
        /// <summary>
        /// Verifica se uma data é maior que a outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada...</param>
        /// <returns>Indica se a data é maior que a dada fornecida.</returns>
        public static bool operator >(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(data1.Value, data2.Value) > 0;
        }
        
        /// <summary>
        /// Verifica se uma data é maior que a outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada...</param>
        /// <returns>Indica se a data é maior que a dada fornecida.</returns>
        public static bool operator >(SOLRITRAFormulaDateTime data1, string data2)
        {
            return DateTime.Compare(data1.Value, Convert.ToDateTime(data2)) > 0;
        }
        
        /// <summary>
        /// Verifica se uma data é maior que a outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada...</param>
        /// <returns>Indica se a data é maior que a dada fornecida.</returns>
        public static bool operator >(string data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(Convert.ToDateTime(data1), data2.Value) > 0;
        }

        /// <summary>
        /// Verifica se uma data é maior que a outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada...</param>
        /// <returns>Indica se a data é maior que a dada fornecida.</returns>
        public static bool operator >=(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(data1.Value, data2.Value) >= 0;
        }
        
        /// <summary>
        /// Verifica se uma data é maior que a outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada...</param>
        /// <returns>Indica se a data é maior que a dada fornecida.</returns>
        public static bool operator >=(SOLRITRAFormulaDateTime data1, string data2)
        {
            return DateTime.Compare(data1.Value, Convert.ToDateTime(data2)) >= 0;
        }
        
        /// <summary>
        /// Verifica se uma data é maior que a outra.
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada...</param>
        /// <returns>Indica se a data é maior que a dada fornecida.</returns>
        public static bool operator >=(string data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(Convert.ToDateTime(data1), data2.Value) >= 0;
        }
        /// <summary>
        /// Compara se uma data é igual a outra
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica que a data é igual a outra.</returns>
        public static bool operator ==(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(data1.Value, data2.Value) == 0;
        }
        
        /// <summary>
        /// Compara se uma data é igual a outra
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica que a data é igual a outra.</returns>
        public static bool operator ==(SOLRITRAFormulaDateTime data1, string data2)
        {
            return DateTime.Compare(data1.Value, Convert.ToDateTime(data2)) == 0;
        }

        /// <summary>
        /// Compara se uma data é igual a outra
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica que a data é igual a outra.</returns>
        public static bool operator ==(string data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(Convert.ToDateTime(data1), data2.Value) == 0;
        }
        /// <summary>
        /// Compara se uma data é diferente de outra
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é diferente da outra.</returns>
        public static bool operator !=(SOLRITRAFormulaDateTime data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(data1.Value, data2.Value) != 0;
        }
        
        /// <summary>
        /// Compara se uma data é diferente de outra
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é diferente da outra.</returns>
        public static bool operator !=(SOLRITRAFormulaDateTime data1, string data2)
        {
            return DateTime.Compare(data1.Value, Convert.ToDateTime(data2)) != 0;
        }
        
        /// <summary>
        /// Compara se uma data é diferente de outra
        /// </summary>
        /// <param name="data1">Data considerada referência.</param>
        /// <param name="data2">Data a ser comparada.</param>
        /// <returns>Indica se a data é diferente da outra.</returns>
        public static bool operator !=(string data1, SOLRITRAFormulaDateTime data2)
        {
            return DateTime.Compare(Convert.ToDateTime(data1), data2.Value) != 0;
        }
        #endregion
        

        #region Métodos para sobreescrever

        /// <summary>
        /// Devolve o texto da data.
        /// </summary>
        /// <returns>Um texto com a data.</returns>
        public override string ToString()
        {
            if (Value.TimeOfDay == TimeSpan.Zero)
                return Value.ToShortDateString();
            else
                return Value.ToString();
        }
    
        /// <summary>
        /// Sobreescreve o GetHash para dar-se bem com os outros coletores;
        /// </summary>
        public override int GetHashCode()
        {
            return _internalDateTime.GetHashCode();
        }
    
        /// <summary>
        /// Sobreescreve o Equals para dar-se bem com os outros coletores;
        /// </summary>
        /// <param name="obj">Objeto a ser comparado.</param>
        /// <returns>Indica se é um objeto igual a este.</returns>
        public override bool Equals(object obj)
        {
            return obj is SOLRITRAFormulaDateTime && _internalDateTime.Equals(((SOLRITRAFormulaDateTime)obj)._internalDateTime);
        }        
        #endregion
    }
}
