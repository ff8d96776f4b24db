using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Base dos objetos de fluxo de trabalho de DataServer persistidos nas tabelas
	/// GDATASERVERWORKFLOW, GDATASERVERWORKFLOWSTATE e GDATASERVERWORKFLOWITEM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public abstract class SOLRITRADataServerWorkflowBase {
		/// <summary>
		/// Carrega o objeto a partir de um registro.
		/// </summary>
		/// <param name="row">Registro.</param>
		public void LoadFromRow(DataRow row) {
			this.OnLoadFromRow(row);
		}

		/// <summary>
		/// Grava o objeto no registro.
		/// </summary>
		/// <param name="row">Registro.</param>
		public void SaveToRow(DataRow row) {
			this.OnSaveToRow(row);
		}

		/// <summary>
		/// Atribui o valor à coluna do registro apenas se ele mudou, para não marcar
		/// como alterado um registro que não mudou. Nulo é gravado como DBNull.
		/// </summary>
		/// <param name="row">Registro.</param>
		/// <param name="columnName">Nome da coluna.</param>
		/// <param name="value">Valor.</param>
		public static void SetRowValue(DataRow row, string columnName, object value) {
			object newValue = value ?? DBNull.Value;
			object oldValue = row[columnName];
			if (oldValue == DBNull.Value || newValue == DBNull.Value) {
				if (oldValue != newValue)
					row[columnName] = newValue;
				return;
			}
			if (!object.Equals(Convert.ChangeType(newValue, oldValue.GetType()), oldValue))
				row[columnName] = newValue;
		}

		#region Métodos para sobrescrita
		protected abstract void OnLoadFromRow(DataRow row);

		protected abstract void OnSaveToRow(DataRow row);
		#endregion
	}
}
