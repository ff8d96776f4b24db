/*
 * Converts objects to and from JSON text with Newtonsoft.Json. A new JsonSerializer is built for
 * every call by CreateSerializer, so no state is shared between calls. Serialize writes into a
 * string, and Deserialize reads a string into the requested type. Null settings mean default
 * settings. Only UseCustomConverters adds the dataset converter, which takes SingleRowHandling,
 * together with the ExpandoObjectConverter.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Serialização JSON (Newtonsoft) usada pelos serviços REST do FrameHTML.
    /// </summary>
    public static class SOLRITRAJsonSerializer
    {
        #region Metodos

        /// <summary>
        /// Serializa um objeto em JSON.
        /// </summary>
        public static string Serialize(object value, SOLRITRAJsonSerializerSettings settings)
        {
            JsonSerializer serializer = CreateSerializer(settings);
            // The writer's format provider is fixed to the invariant culture instead of the
            // thread's culture.
            using (StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Desserializa um JSON num objeto do tipo indicado.
        /// </summary>
        public static object Deserialize(string json, Type type, SOLRITRAJsonSerializerSettings settings)
        {
            JsonSerializer serializer = CreateSerializer(settings);
            using (StringReader reader = new StringReader(json))
            using (JsonTextReader jsonReader = new JsonTextReader(reader))
            {
                // The result is typed as object, and the caller casts it to the type passed in.
                return serializer.Deserialize(jsonReader, type);
            }
        }

        private static JsonSerializer CreateSerializer(SOLRITRAJsonSerializerSettings settings)
        {
            // Null settings behave like a new default settings object, where UseCustomConverters
            // is false, so plain Json.NET behaviour applies.
            if (settings == null)
                settings = new SOLRITRAJsonSerializerSettings();

            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings());
            if (settings.UseCustomConverters)
            {
                // The dataset converter is added before the ExpandoObjectConverter.
                // SingleRowHandling is captured here, so it only matters when custom converters
                // are on.
                serializer.Converters.Add(new SOLRITRAJsonDataSetConverter(settings.SingleRowHandling));
                serializer.Converters.Add(new ExpandoObjectConverter());
            }
            return serializer;
        }

        #endregion
    }
}
