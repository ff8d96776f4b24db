/*
 * Sets display metadata on the GDATASERVERWORKFLOWITEM table of a given DataSet, all inside the
 * constructor. It first sets the table's caption, key column and read-only flag, then gives each
 * listed column either a resource caption or the pair Visible false and AllowFilter false.
 */
using System.Data;

namespace GARMEREL.Lib.DataServerWorkflow {
	internal class SOLRITRADataServerWorkflowItemDataSetProps {
		private const string TableName = "GDATASERVERWORKFLOWITEM";

		public SOLRITRADataServerWorkflowItemDataSetProps (DataSet dataSet) {
			// The DataSet must already hold a table by this exact name, because the name indexer
			// returns null when none matches.
			DataTable dataTable = dataSet.Tables[TableName];

			dataTable.SetProps(
				TabProps.Caption, Properties.Resources.SLibCaptionGDATASERVERWORKFLOWITEM,
				TabProps.Id, "IDDATASERVERWORKFLOWITEM",
				TabProps.ReadOnly, true
			);

			dataTable.SetProps("IDDATASERVERWORKFLOWITEM",
				ColProps.Caption, Properties.Resources.SLibCaptionIDDATASERVERWORKFLOWITEM
			);

			// This column and the other columns given this same pair are hidden and left out of
			// filtering.
			dataTable.SetProps("IDDATASERVERWORKFLOW",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			dataTable.SetProps("DATASERVER",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			dataTable.SetProps("ACTION",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			dataTable.SetProps("PK",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			// This column, the key column and the last one are the only columns here given
			// captions.
			dataTable.SetProps("ATIVO",
				ColProps.Caption, Properties.Resources.SLibCaptionATIVO
			);

			dataTable.SetProps("CODCOLIGADAATENDIMENTO",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			dataTable.SetProps("CODLOCALATENDIMENTO",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			dataTable.SetProps("CODATENDIMENTO",
				ColProps.Visible, false,
				ColProps.AllowFilter, false
			);

			dataTable.SetProps("FLUIGPROCESSID",
				ColProps.Caption, Properties.Resources.SLibCaptionFLUIGPROCESSID
			);
		}
	}
}
