using System;

namespace GARMEREL.Lib.KVStorage
{
    /// <summary>
    /// Proveedor que retorna um KVStorage. Através deste provedor
    /// vai ser possível acessar o storage referente a implementação
    /// e configuração existente na aplicação.
    /// </summary>
    public interface IKVStorageProvider: IDisposable
    {
        IKVStorage GetStorage();
    }
}
