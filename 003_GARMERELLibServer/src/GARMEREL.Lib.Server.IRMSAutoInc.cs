/*
 * Declares the contract for an auto-increment number service. Each value is keyed by a system code
 * string, a company integer and an auto-increment code string, and is read through the current
 * IDbServices held in _dbServices. Every GetNewValue overload without table and column names is
 * marked Obsolete with error set to true, so callers must use the overloads that take the optional
 * nomeTabela and nomeColuna.
 */
using System;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Implementers must also be IDisposable, so a holder should dispose the instance after use;
	/// _dbServices has a setter, so the same instance can be pointed at another data service
	/// between calls.
	/// </summary>
	public interface IRMSAutoInc : System.IDisposable, GARMEREL.Lib.IFactoryItem
	{
        #region Propriedades

        /// <summary>
        /// Obtém ou atribui o DbServices corrente nesse módulo.
        /// </summary>	
        GARMEREL.Lib.Data.IDbServices _dbServices { get; set; }
        #endregion


		#region Métodos 

		/// <summary>
		/// Takes the same three-part key as GetNewValue.
		/// </summary>
		void Delete(string codSistema, int codColigada, string codAutoInc);

		/// <summary>
		/// Obsolete with error set to true makes any call that resolves here a compile error, but
		/// implementers must still provide the member. A three-argument call such as
		/// GetNewValue("S", 1, "ID") binds here rather than to the overload taking optional table
		/// and column names, because C# prefers a candidate that needs no default arguments.
		/// </summary>
		[Obsolete("O Método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg) está obsoleto, por favor usar o método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg, [string nomeTabela = null], [string nomeColuna = null]) pois considera os campos NOMETABELA e NOMECOLUNA (Para maior controle de qual Tabela e qual campo está sendo gerado e/ou atualizado o valor Auto Incremento).", true)]
		int GetNewValue(string codSistema, int codColigada, string codAutoInc);

		/// <summary>
		/// A four-argument call with an int, such as GetNewValue("S", 1, "ID", 10), binds here for
		/// the same reason and fails to compile.
		/// </summary>
		[Obsolete("O Método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg) está obsoleto, por favor usar o método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg, [string nomeTabela = null], [string nomeColuna = null]) pois considera os campos NOMETABELA e NOMECOLUNA (Para maior controle de qual Tabela e qual campo está sendo gerado e/ou atualizado o valor Auto Incremento).", true)]
		int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue);

		/// <summary>
		/// Any five-argument call whose fifth argument is an int lands here and is rejected at
		/// compile time.
		/// </summary>
		[Obsolete("O Método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg) está obsoleto, por favor usar o método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg, [string nomeTabela = null], [string nomeColuna = null]) pois considera os campos NOMETABELA e NOMECOLUNA (Para maior controle de qual Tabela e qual campo está sendo gerado e/ou atualizado o valor Auto Incremento).", true)]
		int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg);

		/// <summary>
		/// Only reachable when at least nomeTabela is passed, for example GetNewValue("S", 1, "ID",
		/// 10, "TAB"), where nomeColuna stays null.
		/// </summary>
		int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, string nomeTabela = null, string nomeColuna = null);

		/// <summary>
		/// A string fourth argument, as in GetNewValue("S", 1, "ID", "TAB"), binds to this
		/// overload, since the int-taking overloads cannot accept it.
		/// </summary>
		int GetNewValue(string codSistema, int codColigada, string codAutoInc, string nomeTabela = null, string nomeColuna = null);

		/// <summary>
		/// Browsable(false) hides the member from designer property grids, and the Obsolete error
		/// blocks every call.
		/// </summary>
		[Obsolete("Este método esta sendo descontinuado!", true)]
		[System.ComponentModel.Browsable(false)]
		int GetOldValue(string codSistema, int codColigada, string codAutoInc);

		/// <summary>
		/// Informa um número inicial
		/// </summary>
		/// <param name="numReg"></param>
		/// <param name="initValue"></param>
		/// <param name="codAutoInc"></param>
		/// <param name="codColigada"></param>
		/// <param name="codSistema"></param>
		/// <param name="nomeColuna"></param>
		/// <param name="nomeTabela"></param>
		/// <returns></returns>
		int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg, string nomeTabela = null, string nomeColuna = null);

		#endregion
	}
}
