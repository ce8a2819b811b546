// Stand-in for the FullSerializer JSON library, handing on to Newtonsoft.Json: public fields in
// and out; a parse failure gives null data.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public class fsData
    {
        internal JToken token;
    }

    public struct fsResult
    {
        string error;

        internal static fsResult Fail(Exception e) => new fsResult { error = e.Message };

        public void AssertSuccessWithoutWarnings()
        {
            if (error != null) throw new Exception(error);
        }
    }

    public class fsSerializer
    {
        /// <summary>
        /// storageType is ignored here; the real FullSerializer compares it with the instance's
        /// type to decide whether to write type metadata.
        /// </summary>
        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            data = new fsData { token = instance == null ? JValue.CreateNull() : JToken.FromObject(instance) };
            return new fsResult();
        }

        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            try {
                result = data.token.ToObject(storageType);
                return new fsResult();
            } catch (Exception e) {
                return fsResult.Fail(e);
            }
        }
    }

    public static class fsJsonParser
    {
        public static fsResult Parse(string input, out fsData data)
        {
            data = null;
            try {
                var reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None };
                data = new fsData { token = JToken.ReadFrom(reader) };
                return reader.Read() ? fsResult.Fail(new JsonException("text after the value")) : new fsResult();
            } catch (Exception e) {
                data = null;
                return fsResult.Fail(e);
            }
        }

        public static fsData Parse(string input)
        {
            Parse(input, out fsData data);
            return data;
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data) => data.token.ToString(Formatting.None);
    }
}
