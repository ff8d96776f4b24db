using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Data.Common;
using System.Linq;

namespace GARMEREL.Lib
{
    public class DataObjects : IDisposable
    {
        private Hashtable rowRef = new Hashtable();
        private Hashtable tabRef = new Hashtable();

        /// <summary>Obtém uma <see cref="DataTable"/> carregada na memória através de seu nome.</summary>
        /// <param name="tableName">Nome da <see cref="DataTable"/> a ser retornada.</param>
        /// <returns>Retorna a <see cref="DataTable"/> encontrada ou nulo caso não encontre.</returns>
        public DataTable GetTable(String tableName)
        {
            foreach (DictionaryEntry pair in tabRef)
                if (String.Compare(tableName, ((DataTable)pair.Value).TableName, true) == 0)
                    return (DataTable)pair.Value;

            return null;
        }//GetTable

        /// <summary>Obtém uma <see cref="DataTable"/> resultado da junção das <see cref="DataTable"/> carregadas na memória através de seu nome.</summary>
        /// <param name="tableName">Nome das <see cref="DataTable"/> a serem retornadas.</param>
        /// <returns>Retorna a <see cref="DataTable"/> encontrada ou nulo caso não encontre.</returns>
        public DataTable GetTableMerge(String tableName)
        {
            DataTable result = null;
            foreach (DictionaryEntry pair in tabRef)
            {
                if (String.Compare(tableName, ((DataTable)pair.Value).TableName, true) == 0)
                {
                    if (result == null)
                        result = ((DataTable)pair.Value).Copy();
                    else
                        result.Merge(((DataTable)pair.Value));
                }
            }

            return result;
        }//GetTableMerge

        /// <summary>Atribui os valores da <see cref="DataTable"/> a uma lista de <see cref="ObjectItem"/>.</summary>
        /// <remarks>Este método cria os objetos <see cref="ObjectItem"/> a partir dos valores contidos na tabela.</remarks>
        /// <param name="table"><see cref="DataTable"/> a ser carregada para uma lista de <see cref="ObjectItem"/>.</param>
        /// <returns>Retorna uma lista de <see cref="ObjectItem"/> com os valores carregados.</returns>
        public ObjectList<T> ReadFromTable<T>(DataTable table) where T : ObjectItem, new()
        {
            ObjectList<T> list = new ObjectList<T>();
            tabRef.Add(list, table);

            LoadDataList(list, table.Rows, null, true);
            return list;
        }//ReadFromTable

        /// <summary>Atribui os valores da <see cref="DataTable"/> a uma lista de <see cref="ObjectItem"/>.</summary>
        /// <remarks>Este método cria os objetos <see cref="ObjectItem"/> a partir dos valores contidos na tabela.
        /// O objeto resultante não possui referência para a tabela atual, e não poderá ser salvo novamente.\n
        /// Este método deve ser usado caso não seja necessário salvar o objeto.</remarks>
        /// <param name="table"><see cref="DataTable"/> a ser carregada para uma lista de <see cref="ObjectItem"/>.</param>
        /// <returns>Retorna uma lista de <see cref="ObjectItem"/> com os valores carregados.</returns>
        public ObjectList<T> GetFromTable<T>(DataTable table) where T : ObjectItem, new()
        {
            ObjectList<T> list = new ObjectList<T>();

            LoadDataList(list, table.Rows, null, false);
            return list;
        }//GetFromTable

        /// <summary>Atribui os valores do <see cref="DbDataReader"/> a uma lista de <see cref="ObjectItem"/>.</summary>
        /// <remarks>Este método cria os objetos <see cref="ObjectItem"/> a partir dos valores recebidos.
        /// O objeto resultante não possui referência para uma tabela, e não poderá ser salvo novamente.</remarks>
        /// <param name="reader"><see cref="DbDataReader"/> a ser carregado para uma lista de <see cref="ObjectItem"/>.</param>
        /// <returns>Retorna uma lista de <see cref="ObjectItem"/> com os valores carregados.</returns>
        public ObjectList<T> GetFromReader<T>(DbDataReader reader) where T : ObjectItem, new()
        {
            ObjectList<T> list = new ObjectList<T>();
            Type objectType = list.GetType().GetGenericArguments()[0];
            MemberInfo[] members = null;
            ColumnAttribute[] attributes = null;

            while (reader.Read())
            {
                if (members == null)
                    GetMembersAndAttributes(objectType, out members, out attributes);

                Object item = GetObject(null, reader, objectType, false, members, attributes);
                list.Add((T)item);
            }
            return list;
        }//GetFromReader

        private class ObjectItemReflection
        {
            public MemberInfo[] Members = null;
            public ColumnAttribute[] Attributes = null;

            public ObjectItemReflection(MemberInfo[] members, ColumnAttribute[] attributes)
            {
                Members = members;
                Attributes = attributes;
            }
        }//ObjectItemReflection

        private Hashtable _reflectionCache = new Hashtable();

        private ObjectItemReflection GetFromCache<T>() where T : ObjectItem
        {
            Type objectType = typeof(T);
            ObjectItemReflection reflInfo = (ObjectItemReflection)_reflectionCache[objectType];

            if (reflInfo == null)
            {
                MemberInfo[] members;
                ColumnAttribute[] attributes;
                
                GetMembersAndAttributes(objectType, out members, out attributes);

                reflInfo = new ObjectItemReflection(members, attributes);
                _reflectionCache[objectType] = reflInfo;
            }
            return reflInfo;
        }//GetFromCache

        private void GetMembersAndAttributes(Type type, out MemberInfo[] members, out ColumnAttribute[] attributes)
        {
            ObjectItem item = NewObject(type);

            members = SOLRITRAReflectionUtils.GetMembers(item);
            attributes = new ColumnAttribute[members.Length];

            for (int i = 0; i < members.Length; i++)
            {
                Type memberType = SOLRITRAReflectionUtils.GetMemberType(members[i]);

                if (IsValidMemberType(memberType))
                    attributes[i] = SOLRITRAReflectionUtils.GetAtrribute<ColumnAttribute>(members[i]);
            }
        }//GetMembersAndAttributes

        /// <summary>Atribui os valores da <see cref="DataRow"/> a um <see cref="ObjectItem"/>.</summary>
        /// <remarks>Este método cria o objeto <see cref="ObjectItem"/> a partir dos valores recebidos.</remarks>
        /// <param name="row"><see cref="DataRow"/> contendo os valores a ser atribuidos ao item.</param>
        /// <returns>Retorna um objeto <see cref="ObjectItem"/> com os valores carregados.</returns>
        public T ReadFromRow<T>(DataRow row) where T : ObjectItem, new()
        {
            ObjectItemReflection cache = GetFromCache<T>();
            return (T)GetObject(row, null, typeof(T), true, cache.Members, cache.Attributes);
        }//ReadFromRow

        /// <summary>Atribui os valores da <see cref="DataRow"/> a um <see cref="ObjectItem"/>.</summary>
        /// <remarks>Este método cria o objeto <see cref="ObjectItem"/> a partir dos valores recebidos.\n
        /// O objeto resultante não possui referência para a tabela atual, e não poderá ser salvo novamente.\n.
        /// Este método deve ser usado caso não seja necessário salvar o objeto.</remarks>
        /// <param name="row"><see cref="DataRow"/> contendo os valores a ser atribuidos ao item.</param>
        /// <returns>Retorna um objeto <see cref="ObjectItem"/> com os valores carregados.</returns>
        public T GetFromRow<T>(DataRow row) where T : ObjectItem, new()
        {
            ObjectItemReflection cache = GetFromCache<T>();
            return (T)GetObject(row, null, typeof(T), false, cache.Members, cache.Attributes);
        }//GetFromRow

        /// <summary>Salva uma lista de <see cref="ObjectItem"/> em uma <see cref="DataTable"/>.</summary>
        /// <remarks>Este método altera os valores no <see cref="DataTable"/> referente a lista de <see cref="ObjectItem"/>.</remarks>
        /// <param name="list">Lista de <see cref="ObjectItem"/> da referência da <see cref="DataTable"/>.</param>
        public void WriteToTable<T>(ObjectList<T> list) where T : ObjectItem, new()
        {
            DataTable table = (DataTable)tabRef[list];
            if (table == null)
                throw new Exception(GARMEREL.Lib.Properties.Resources.SLibValidNaoPossivelDefTabelaOrigemLista);

            foreach (T item in list)
                SaveObject(item, table);

            ApplyDelete(table.Rows, list);
        }//WriteToTable

        /// <summary>Salva uma lista de <see cref="ObjectItem"/> em uma <see cref="DataTable"/>.</summary>
        /// <remarks>Este método altera os valores no <see cref="DataTable"/> referente a lista de <see cref="ObjectItem"/> usando a junção das tabelas pelo nome.</remarks>
        /// <param name="list">Lista de <see cref="ObjectItem"/> da referência da <see cref="DataTable"/>.</param>
        public void WriteToTableMerge<T>(ObjectList<T> list) where T : ObjectItem, new()
        {
            DataTable table = (DataTable)tabRef[list];
            if (table == null)
                throw new Exception(GARMEREL.Lib.Properties.Resources.SLibValidNaoPossivelDefTabelaOrigemLista);

            table = this.GetTableMerge(table.TableName);

            foreach (T item in list)
                SaveObject(item, table);

            ApplyDelete(table.Rows, list);
        }//WriteToTableMerge

        /// <summary>Salva um <see cref="ObjectItem"/> em uma <see cref="DataRow"/>.</summary>
        /// <remarks>Este método altera os valores na <see cref="DataRow"/> referente ao <see cref="ObjectItem"/>.</remarks>
        /// <param name="item"><see cref="ObjectItem"/> da referência da <see cref="DataRow"/>.</param>
        public void WriteToRow<T>(T item) where T : ObjectItem, new()
        {
            DataRow row = (DataRow)rowRef[item];
            if (row == null)
                throw new Exception(GARMEREL.Lib.Properties.Resources.SLibValidNaoPossivelDefTabelaOrigemItem);

            SaveObject(item, row.Table);
        }//WriteToRow

        /// <summary>Move os valores de um objeto a outro.</summary>
        /// <remarks>Este método move os valores de todos os membros com o mesmo nome de um objeto para outro.</remarks>
        /// <param name="source">Objeto origem da movimentação.</param>
        /// <param name="target">Objeto destino da movimentação.</param>
        public void MoveValues(Object source, Object target)
        {
            MemberInfo[] targetMembers = SOLRITRAReflectionUtils.GetMembers(target);
            MemberInfo[] sourceMembers = SOLRITRAReflectionUtils.GetMembers(source);

            foreach (MemberInfo sourceInfo in sourceMembers)
            {
                MemberInfo targetInfo = targetMembers.FirstOrDefault(o => String.Compare(o.Name, sourceInfo.Name) == 0);

                if (targetInfo != null)
                {
                    Object value = SOLRITRAReflectionUtils.GetMemberValue(source, sourceInfo);
                    if (value != null)
                    {
                        Type objType = value.GetType();

                        Type listType = objType.GetInterfaces().FirstOrDefault(t =>
                            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>));
                        bool isList = listType != null;

                        //Como estamos lidando com Tipos que podem acessar DataContext, temos que fazer
                        //uma cópia em uma nova referência.
                        if (!objType.IsValueType && //não for struct
                            objType != typeof(String) && //não for string
                            ((!isList && objType.IsSerializable) || //tipo simples
                            (isList && listType.GetGenericArguments()[0].IsSerializable))) //lista de tipo simples
                        {
                            BinaryFormatter bf = new BinaryFormatter();
                            using (MemoryStream ms = new MemoryStream())
                            {
                                bf.Serialize(ms, value);
                                ms.Position = 0;
                                value = bf.Deserialize(ms);
                            }
                        }
                    }

                    SOLRITRAReflectionUtils.SetMemberValue(target, targetInfo, value);
                }
            }
        }//MoveValues

        /// <summary>Cria uma cópia da lista.</summary>
        /// <param name="oldList">Lista a ser copiada.</param>
        public List<T> CloneList<T>(List<T> oldList)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();

            bf.Serialize(ms, oldList);
            ms.Position = 0;
            return (List<T>)bf.Deserialize(ms);
        }//CloneList

        private static bool IsValidMemberType(Type memberType)
        {
            return memberType.IsValueType || memberType == typeof(String) || memberType == typeof(byte[]);
        }

        private void LoadDataList(IList list, IEnumerable rows, Object parent, bool keepReference)
        {
            Type objectType = list.GetType().GetGenericArguments()[0];
            ParentAttribute parentAttribute = SOLRITRAReflectionUtils.GetAtrribute<ParentAttribute>(objectType);
            MemberInfo[] members = null;
            ColumnAttribute[] attributes = null;

            foreach (DataRow row in rows)
                if (row.RowState != DataRowState.Deleted)
                {
                    if (members == null)
                        GetMembersAndAttributes(objectType, out members, out attributes);

                    Object item = GetObject(row, null, objectType, keepReference, members, attributes);
                    if (parentAttribute != null)
                    {
                        MemberInfo member = SOLRITRAReflectionUtils.GetMemberInfo(item, parentAttribute.ParentMember);
                        if (member != null)
                            SOLRITRAReflectionUtils.SetMemberValue(item, member, parent);
                    }
                    list.Add(item);
                }
        }//LoadDataList

        private Object GetObject(DataRow row, DbDataReader reader, Type objectType, bool keepReference, MemberInfo[] members, ColumnAttribute[] attributes)
        {
            if (row != null && rowRef.ContainsKey(row))
                return rowRef[row];

            ObjectItem item = NewObject(objectType);

            if (members == null)
                members = SOLRITRAReflectionUtils.GetMembers(item);
            if (row != null && keepReference)
                AddRowReference(row, item);

            for (int i = 0; i < members.Length; i++)
            {
                MemberInfo member = members[i];
                Type memberType = SOLRITRAReflectionUtils.GetMemberType(member);

                //Se for Tipo Nulleable, o tipo real fica em GenericArgument[0]
                if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    memberType = memberType.GetGenericArguments()[0];

                if (IsValidMemberType(memberType))
                {
                    #region Tipos simples

                    ColumnAttribute atribute;
                    if (attributes == null)
                        atribute = SOLRITRAReflectionUtils.GetAtrribute<ColumnAttribute>(member);
                    else
                        atribute = attributes[i];

                    if (atribute != null)
                    {
                        String colName = String.IsNullOrEmpty(atribute.Name) ? member.Name : atribute.Name;
                        int readerCol = -1;

                        if (reader != null)
                        {
                            for (int col = 0; col < reader.FieldCount; col++)
                                if (String.Compare(colName, reader.GetName(col), true) == 0)
                                    readerCol = col;
                        }

                        if ((row != null && row.Table.Columns.Contains(colName)) || (reader != null && readerCol >= 0))
                        {
                            Object value = null;
                            if (row != null)
                                value = row[colName];
                            else
                                value = reader.GetValue(readerCol);

                            ConvertMemberEventArgs e = new ConvertMemberEventArgs(memberType, member, item, value);
                            item.Format(this, e);

                            if (!Object.Equals(value, e.Value))
                                value = e.Value; //Já foi formatado no Format
                            else
                            {
                                if (value == DBNull.Value || value == null)
                                    value = null; //Será formatado corretamente no SetMemberValue com o PropertyDescriptor
                                else
                                {
                                    if (memberType == typeof(Boolean))
                                        value = FormatBoolValue(value, atribute.BoolValues);
                                    else if (memberType.IsEnum)
                                        value = FormatEnumValue(value, memberType);
                                    else
                                        value = Convert.ChangeType(value, memberType);
                                }
                            }

                            if (memberType == typeof(String) && value == null && !atribute.AllowStringNull)
                                value = "";

                            SOLRITRAReflectionUtils.SetMemberValue(item, member, value);
                        }
                    }

                    #endregion
                }
                else if (row != null && memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(ObjectList<>))
                {
                    #region Listas

                    IList list = (IList)SOLRITRAReflectionUtils.GetMemberValue(item, member);
                    String relation = SOLRITRAReflectionUtils.GetRelationName(member);

                    if (row.Table.ChildRelations.Contains(relation))
                    {
                        DataRow[] childs = row.GetChildRows(relation);
                        LoadDataList(list, childs, item, keepReference);

                        if (keepReference)
                            tabRef.Add(list, row.Table.ChildRelations[relation].ChildTable);
                    }

                    #endregion
                }
            }
            return item;
        }//GetObject

        private ObjectItem NewObject(Type objectType)
        {
            ObjectItem item = (ObjectItem)Activator.CreateInstance(objectType);

            MemberInfo[] lists = SOLRITRAReflectionUtils.GetLists(item);
            foreach (MemberInfo member in lists)
            {
                IList list = (IList)Activator.CreateInstance(SOLRITRAReflectionUtils.GetMemberType(member));
                SOLRITRAReflectionUtils.SetMemberValue(item, member, list);
            }

            return item;
        }//NewObject

        private void SaveObject(ObjectItem item, DataTable table)
        {
            DataRow row = (DataRow)rowRef[item];
            if (row != null && row.RowState == DataRowState.Deleted)
                throw new Exception(GARMEREL.Lib.Properties.Resources.SLibValidNaoPossivelAplicAltObjTabela);

            if (row == null)
                row = table.NewRow();

            bool modified = false;
            MemberInfo[] members = SOLRITRAReflectionUtils.GetMembers(item);
            foreach (MemberInfo member in members)
            {
                Type memberType = SOLRITRAReflectionUtils.GetMemberType(member);

                if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(Nullable<>)) //Nulleable!
                    memberType = memberType.GetGenericArguments()[0];

                if (IsValidMemberType(memberType))
                {
                    ColumnAttribute atribute = SOLRITRAReflectionUtils.GetAtrribute<ColumnAttribute>(member);

                    if (atribute != null)
                    {
                        String colName = String.IsNullOrEmpty(atribute.Name) ? member.Name : atribute.Name;
                        DataColumn col = row.Table.Columns[colName];

                        if (col != null)
                        {
                            Object value = SOLRITRAReflectionUtils.GetMemberValue(item, member);

                            ConvertMemberEventArgs e = new ConvertMemberEventArgs(col.DataType, member, item, value);
                            item.Parse(this, e);

                            if (!Object.Equals(value, e.Value))
                                value = e.Value;
                            else
                            {
                                if (value == null || value == DBNull.Value || (memberType == typeof(String) && String.IsNullOrEmpty((String)value)))
                                    value = DBNull.Value;
                                else if (memberType == typeof(Boolean) && col.DataType != typeof(Boolean))
                                    value = ParseBoolValue((Boolean)value, atribute.BoolValues);
                                else if (memberType.IsEnum)
                                    value = ParseEnumValue(value, memberType);
                                else
                                    value = Convert.ChangeType(value, col.DataType);
                            }

                            if (!Object.Equals(row[col], value))
                            {
                                if (!modified)
                                {
                                    row.BeginEdit();
                                    modified = true;
                                }
                                row[col] = value;
                            }
                        }
                    }
                }
            }
            if (modified)
                row.EndEdit();

            if (row.RowState == DataRowState.Detached)
            {
                table.Rows.Add(row);
                AddRowReference(row, item);
            }

            MemberInfo[] lists = SOLRITRAReflectionUtils.GetLists(item);
            foreach (MemberInfo member in lists)
            {
                IList list = (IList)SOLRITRAReflectionUtils.GetMemberValue(item, member);
                if (list != null)
                {
                    String relation = SOLRITRAReflectionUtils.GetRelationName(member);

                    if (row.Table.ChildRelations.Contains(relation))
                    {
                        DataTable childTable = row.Table.ChildRelations[relation].ChildTable;
                        foreach (ObjectItem objItem in list)
                            SaveObject(objItem, childTable);

                        ApplyDelete(row.GetChildRows(relation), list);
                    }
                }
            }
        }//SaveObject

        private bool FormatBoolValue(Object value, String boolValues)
        {
            if (value is Boolean)
                return (Boolean)value;

            String[] values = new String[] { "T", "F" };
            if (!String.IsNullOrEmpty(boolValues))
                values = boolValues.Split(';');

            return String.Compare(Convert.ToString(value), values[0]) == 0;
        }

        private Object FormatEnumValue(Object value, Type enumType)
        {
            FieldInfo[] fields = enumType.GetFields();
            foreach (FieldInfo field in fields)
            {
                if (!field.IsSpecialName)
                {
                    SOLRITRAEnumItemAttribute attr = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(field);
                    if (attr == null)
                        break;

                    if (String.Compare(attr.Code, Convert.ToString(value)) == 0)
                        return Enum.Parse(enumType, field.Name);
                }
            }

            return Enum.Parse(enumType, Convert.ToString(value));
        }

        private Object ParseBoolValue(Boolean value, String boolValues)
        {
            String[] values = new String[] { "T", "F" };
            if (!String.IsNullOrEmpty(boolValues))
                values = boolValues.Split(';');

            return value ? values[0] : values[1];
        }

        private Object ParseEnumValue(Object value, Type enumType)
        {
            if (Enum.IsDefined(enumType, value))
            {
                FieldInfo field = enumType.GetField(Enum.GetName(enumType, value));
                if (field != null)
                {
                    SOLRITRAEnumItemAttribute attr = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(field);
                    if (attr != null)
                        return attr.Code;
                }
                return Convert.ToInt32(value);
            }
            return value;
        }

        private void ApplyDelete(IEnumerable rows, IList list)
        {
            ArrayList refs = new ArrayList();

            foreach (ObjectItem item in list)
                refs.Add(rowRef[item]);

            List<DataRow> dataRows = rows.OfType<DataRow>().ToList();
            for (int i = 0; i < dataRows.Count(); i++)
            {
                if (dataRows[i].RowState != DataRowState.Deleted && !refs.Contains(dataRows[i]))
                    dataRows[i].Delete();
            }
        }

        private void AddRowReference(DataRow row, ObjectItem item)
        {
            rowRef.Add(row, item);
            rowRef.Add(item, row);
        }

        public void Dispose()
        {
            if (rowRef != null)
            {
                rowRef.Clear();
                rowRef = null;
            }
            if (tabRef != null)
            {
                tabRef.Clear();
                tabRef = null;
            }
        }
    }//DataObjects
}//RM.Lib
