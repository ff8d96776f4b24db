using System;
using System.Runtime.Remoting.Messaging;

namespace GARMEREL.Lib.KVStorage
{
    /// <summary>
    /// Delegate que representa um método que retorna um KVSValue 
    /// </summary>
    public delegate KVSValue LetFunc(params object[] parameters);

    public delegate T LetFuncSerialized<T>(params object[] parameters);
}
