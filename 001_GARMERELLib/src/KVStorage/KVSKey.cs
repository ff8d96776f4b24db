using System;

namespace GARMEREL.Lib.KVStorage
{
    /// <summary>
    /// Chave de um valor no KVStorage.
    /// Converte-se de e para string, de modo que o cache passa as chaves como texto.
    /// </summary>
    [Serializable]
    public struct KVSKey
    {
        #region Campos
        private readonly string _key;
        #endregion

        #region Construtores
        private KVSKey(string key)
        {
            _key = key;
        }
        #endregion

        #region Conversões
        /// <summary>
        /// Cria a chave a partir do texto informado.
        /// </summary>
        public static implicit operator KVSKey(string key)
        {
            return new KVSKey(key);
        }

        /// <summary>
        /// Retorna o texto da chave (nulo para a chave padrão).
        /// </summary>
        public static implicit operator string(KVSKey key)
        {
            return key._key;
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Retorna o texto da chave.
        /// </summary>
        public override string ToString()
        {
            return _key ?? string.Empty;
        }
        #endregion
    }
}
