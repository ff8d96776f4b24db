using GARMEREL.Lib.KVStorage.Serialization;
using System;

namespace GARMEREL.Lib.KVStorage
{
    /// <summary>
    /// Represent a storage that can be accessed by Key and Value.
    /// </summary>
    public interface IKVStorage
    {
        #region Propriedades
        /// <summary>
        /// Represent a instance of Serializer for serializa and deserialize objects
        /// in this storage.
        /// </summary>
        ISerializer Serializer { get; set; }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Retreives the value for a given key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <returns>Value with the given key or null if there is no value for this key.</returns>
        KVSValue Get(KVSKey key);
        /// <summary>
        /// Retreives the value for a given key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        /// <returns>Value with the given key or null if there is no value for this key.</returns>
        KVSValue Get(KVSKey key, params object[] extraKeys);
        /// <summary>
        /// Retrieves the value with given expected type.
        /// </summary>
        /// <param name="type">Type of value expected.</param>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        /// <returns>Value with the given key or null if there is no value for this key.</returns>
        object Get(Type type, KVSKey key, params object[] extraKeys);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        void Set(KVSKey key, KVSValue value);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        void Set(KVSKey key, KVSValue value, params object[] extraKeys);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="expiry">Time for the register to expires including automatic deletion.</param>
        void Set(KVSKey key, KVSValue value, Expiry expiry);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="expiry">Time for the register to expires including automatic deletion.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        void Set(KVSKey key, KVSValue value, Expiry expiry, params object[] extraKeys);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="expiry">Time for the register to expires including automatic deletion.</param>
        void Set(KVSKey key, KVSValue value, TimeSpan? expiry);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="expiry">Time for the register to expires including automatic deletion.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        void Set(KVSKey key, KVSValue value, TimeSpan? expiry, params object[] extraKeys);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="type">Type of the value stored.</param>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        void Set(Type type, KVSKey key, object value, params object[] extraKeys);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="type">Type of the value stored.</param>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="expiry">Time for the register to expires including automatic deletion.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        void Set(Type type, KVSKey key, object value, Expiry expiry, params object[] extraKeys);
        /// <summary>
        /// Sets the value with the given key overwriting any existing value on this key.
        /// </summary>
        /// <param name="type">Type of the value stored.</param>
        /// <param name="key">Unique identification for this value.</param>
        /// <param name="value">Value to be associated with the given key.</param>
        /// <param name="expiry">Time for the register to expires including automatic deletion.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        void Set(Type type, KVSKey key, object value, TimeSpan? expiry, params object[] extraKeys);
        /// <summary>
        /// Determine if a given key exists in this storage.
        /// </summary>
        /// <param name="key">Unique identification for the value.</param>
        /// <param name="extraKeys">Additional keys passed to compound the final key.</param>
        /// <returns>True if the value wiht given key exists in this storage. False otherwise.</returns>
        bool KeyExists(KVSKey key, params object[] extraKeys);
        /// <summary>
        /// Removes the value with the given key from this storage.
        /// </summary>
        /// <param name="key">Unique identification for the value.</param>
        void Remove(KVSKey key);
        #endregion

    }
}
