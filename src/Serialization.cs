/*
 * Turns an object into bytes and back by running a DataContractSerializer over the binary
 * XmlDictionary writer and reader. A round trip needs FromBinXml called with a type whose data
 * contract matches what ToBinXml wrote.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace ToolBox
{
    /// <summary>
    /// Binary XML: a DataContractSerializer written through the binary XmlDictionaryWriter.
    /// </summary>
    public static class Serialization
    {
        public static byte[] ToBinXml(object obj)
        {
            // The contract comes from the runtime type, so a derived object is written with its
            // own members; a null obj throws here.
            var serializer = new DataContractSerializer(obj.GetType());
            using (var ms = new MemoryStream())
            {
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(ms))
                {
                    serializer.WriteObject(writer, obj);
                }
                // ToArray runs only after the inner using block has closed the writer, so all of
                // its buffered output has reached the stream.
                return ms.ToArray();
            }
        }

        public static T FromBinXml<T>(byte[] data)
        {
            var serializer = new DataContractSerializer(typeof(T));
            // Max quotas lift the binary reader's limits on sizes and nesting depth.
            using (var reader = XmlDictionaryReader.CreateBinaryReader(data, XmlDictionaryReaderQuotas.Max))
            {
                return (T)serializer.ReadObject(reader);
            }
        }
    }
}
