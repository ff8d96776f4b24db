/*
 * Resolves dotted binding paths over a tree of binding descriptors, then reads row lists and cell
 * values through them. The abstract base walks the tree one name segment at a time and asks the
 * subclass for the children at each level. It caches paths that resolve and stamps each returned
 * descriptor with itself as manager. The DataSet subclass builds a three-level tree: registered
 * DataSets at the root, their tables as list bindings, and columns under tables. Values come from
 * a given row or, when none is given, from a per-table default row or the first row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;

namespace GARMEREL.Lib.SpreadSheet
{
  public abstract class SpreadSheetBinding
  {
    /// <summary>
    /// Keyed by the exact path string passed to Find. Only successful lookups are stored, so a path
    /// that fails is walked again on every call.
    /// </summary>
    private Dictionary<string, SpreadSheetBindingInfo> BindingsCache = 
      new Dictionary<string, SpreadSheetBindingInfo>();

    protected abstract string OnGetName();
    protected abstract SpreadSheetBindingInfo[] OnGetBindings(SpreadSheetBindingInfo binding);
    protected abstract IList OnGetList(SpreadSheetBindingInfo binding, object masterRow);
    protected abstract object OnGetBindingValue(SpreadSheetBindingInfo binding, object row);

    public string Name
    {
      get
      {
        return OnGetName();
      }
    }

    /// <summary>
    /// Walks the path from the root, one segment per pass. For "Sales.Orders.Total" it matches
    /// "Sales" among the roots, then "Orders" among its children, then "Total". Names are compared
    /// case-sensitively, and any unmatched segment makes the result null.
    /// </summary>
    public SpreadSheetBindingInfo Find(string fullName)
    {
      SpreadSheetBindingInfo result = null;

      if (BindingsCache.ContainsKey(fullName))
        result = BindingsCache[fullName];
      else
      {
        string original = fullName;

        do
        {
          int pointIndex = fullName.IndexOf(".");
          if (pointIndex < 0)
            pointIndex = fullName.Length;
          string findName = fullName.Substring(0, pointIndex);
          // If nothing follows the dot, or no dot remains, the remainder becomes empty and the
          // loop ends, so a trailing dot is ignored.
          if (fullName.Length > pointIndex + 1)
            fullName = fullName.Remove(0, pointIndex + 1);
          else
            fullName = "";

          bool found = false;
          // On the first pass result is still null, so the root bindings are listed; later passes
          // list the children of the last match.
          SpreadSheetBindingInfo[] list = GetBindings(result);
          foreach (SpreadSheetBindingInfo info in list)
            if (string.Compare(info.Name, findName) == 0)
            {
              found = true;
              result = info;
              break;
            }

          if (!found)
          {
            result = null;
            break;
          }
        }
        while (!String.IsNullOrEmpty(fullName));

        if (result != null)
          BindingsCache.Add(original, result);
      }

      return result;
    }

    public SpreadSheetBindingInfo[] GetBindings()
    {
      return GetBindings(null);
    }

    public SpreadSheetBindingInfo[] GetBindings(SpreadSheetBindingInfo binding)
    {
      SpreadSheetBindingInfo[] result = OnGetBindings(binding);

      // Sets Manager on each descriptor so it can call back into this binding.
      foreach (SpreadSheetBindingInfo info in result)
        info.Manager = this;

      return result;
    }

    public IList GetList(SpreadSheetBindingInfo binding, object masterRow)
    {
      return OnGetList(binding, masterRow);
    }

    public object GetBindingValue(SpreadSheetBindingInfo binding, object row)
    {
      return OnGetBindingValue(binding, row);
    }
  }

  public class SpreadSheetDataSetBinding : SpreadSheetBinding
  {
    /// <summary>
    /// Parallel lists in which index i pairs a DataSet with its description. Both are created
    /// together on the first registration.
    /// </summary>
    private List<DataSet> DataSetList = null;
    private List<string> DataSetNames = null;
    private Dictionary<string, int> DefaultRows = null;

    public void RegisterDataSet(string description, DataSet dataSet)
    {
      if (DataSetNames == null)
      {
        DataSetList = new List<DataSet>();
        DataSetNames = new List<string>();
      }

      DataSetNames.Add(description);
      DataSetList.Add(dataSet);
    }

    public void SetDefaultRow(string tableName, int rowIndex)
    {
      if (DefaultRows == null)
        DefaultRows = new Dictionary<string, int>();

      // Dictionary.Add throws if the same table name is given twice.
      DefaultRows.Add(tableName, rowIndex);
    }

    protected override string OnGetName()
    {
      return "Tabelas";
    }

    protected override SpreadSheetBindingInfo[] OnGetBindings(SpreadSheetBindingInfo binding)
    {
      List<SpreadSheetBindingInfo> result = new List<SpreadSheetBindingInfo>();

      if (binding == null)
      {
        if (DataSetList != null)
        {
          for (int i = 0; i < DataSetList.Count; i++)
            result.Add(new SpreadSheetBindingInfo(binding, DataSetList[i], DataSetList[i].DataSetName, DataSetNames[i]));
        }
      }
      else
      {
        if (binding.BindingObject is DataSet)
        {
          foreach (DataTable table in ((DataSet)binding.BindingObject).Tables)
          {
            string caption = table.TableName;
            // A "$Caption" extended property replaces the table name as the caption.
            if (table.ExtendedProperties.Contains("$Caption"))
              caption = Convert.ToString(table.ExtendedProperties["$Caption"]);
            SpreadSheetBindingInfo spreadSheetBindingInfo = 
              new SpreadSheetBindingInfo(binding, table, table.TableName, caption);
            // Marking tables as lists is what lets OnGetList return rows for them.
            spreadSheetBindingInfo.IsList = true;
            result.Add(spreadSheetBindingInfo);
          }
        }
        else if (binding.BindingObject is DataTable)
        {
          foreach (DataColumn column in ((DataTable)binding.BindingObject).Columns)
            result.Add(new SpreadSheetBindingInfo(binding, column, column.ColumnName, column.Caption));
        }
      }

      return result.ToArray();
    }

    protected override object OnGetBindingValue(SpreadSheetBindingInfo binding, object row)
    {
      // The binding is expected to be a column whose parent binding holds the DataTable.
      DataRow rw = (DataRow)row;
      DataTable table = (DataTable)binding.Parent.BindingObject;
      int rowIndex = 0;
      // Used only when no row is given. After SetDefaultRow("Orders", 3), a 5-row table reads row
      // 3, while a 2-row table falls back to row 0. An empty table yields null.
      if (rw == null && table.Rows.Count > 0)
      {
        if (DefaultRows != null && DefaultRows.ContainsKey(table.TableName))
        {
          int index = DefaultRows[table.TableName];
          if (table.Rows.Count > index)
            rowIndex = index;
        }
        rw = table.Rows[rowIndex];
      }

      return rw == null ? null : rw[binding.Name];
    }

    protected override IList OnGetList(SpreadSheetBindingInfo binding, object masterRow)
    {
      if (binding == null || !binding.IsList)
        return null;

      // With a master row, returns the child rows of the relation whose child table name equals
      // the binding name, or null if there is no such relation.
      if (masterRow is DataRow)
      {
        foreach (DataRelation relation in ((DataRow)masterRow).Table.ChildRelations)
          if (string.Compare(relation.ChildTable.TableName, binding.Name) == 0)
            return ((DataRow)masterRow).GetChildRows(relation);
        return null;
      }
      else
      {
        // Without a DataRow master, all rows of the table are copied into a new array.
        DataTable table = (DataTable)binding.BindingObject;
        DataRow[] result = new DataRow[table.Rows.Count];
        table.Rows.CopyTo(result, 0);
        return result;
      }
    }
  }
}
