using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>Classe usada como base por todas as listas de <see cref="ObjectItem"/></summary>
    [Serializable]
    [CollectionDataContract(Namespace = "http://www.valrelin.com/")]
    public class ObjectList<T> : List<T>  where T : ObjectItem, new()
    {
        /// <summary>Cria um <see cref="Predicate"/> a partir de uma sequencia de campos e valores.</summary>
        /// <remarks>Este método permite criar um <see cref="Predicate"/> usado para pesquisar um <see cref="ObjectItem"/> dentro da coleção com base no nome e valor dos campos.</remarks>
        /// <param name="columnNames">Nome dos campos a serem comparados, separados por ponto e vírgula ';'.</param>
        /// <param name="columnValues">Lista de valores corresponentes a lista de campos.</param>
        public Predicate<T> Predicate(String columnNames, params object[] columnValues)
        {
            MemberInfo[] members = SOLRITRAReflectionUtils.GetMemberInfos(typeof(T), columnNames.Split(';'));

            return delegate(T item)
            {
                Object[] objValues = SOLRITRAReflectionUtils.GetObjectValues(item, members);
                if (SOLRITRAReflectionUtils.CompareValues(objValues, columnValues))
                    return true;
                return false;
            };
        }//Predicate

        /// <summary>Cria um novo <see cref="ObjectItem"/> e o adiciona a coleção atual.</summary>
        public T NewObject()
        {
            T item = new T();
            Add(item);
            return item;
        }//NewObject
    }//ObjectList
}
