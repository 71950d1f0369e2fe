// Stand-in for the NetworkComms.Net library's data processors and serializers (NetworkCommsDotNet.DPSBase),
// not served on NuGet. ProtobufSerializer hands on to protobuf-net; QuickLZ compresses with the framework's
// Deflate (System.IO.Compression) instead of the QuickLZ algorithm.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using NetworkCommsDotNet.DPSBase;
using ProtoBuf.Meta;

namespace NetworkCommsDotNet.DPSBase
{
    public abstract class DataSerializer
    {
        public abstract byte[] Serialize(object objectToSerialize);

        public abstract object Deserialize(byte[] data, Type resultType);
    }

    /// <summary>Transforms a packet's payload: Forward before sending, Reverse after receiving.</summary>
    public abstract class DataProcessor
    {
        public abstract byte[] Forward(byte[] data);

        public abstract byte[] Reverse(byte[] data);
    }

    /// <summary>Hands out one shared instance per serializer or processor type.</summary>
    public static class DPSManager
    {
        static readonly ConcurrentDictionary<Type, object> _instances = new ConcurrentDictionary<Type, object>();

        public static T GetDataProcessor<T>() where T : DataProcessor, new()
        {
            return (T)_instances.GetOrAdd(typeof(T), _ => new T());
        }

        public static T GetDataSerializer<T>() where T : DataSerializer, new()
        {
            return (T)_instances.GetOrAdd(typeof(T), _ => new T());
        }
    }

    public class ProtobufSerializer : DataSerializer
    {
        public override byte[] Serialize(object objectToSerialize)
        {
            using (var stream = new MemoryStream())
            {
                RuntimeTypeModel.Default.Serialize(stream, objectToSerialize);
                return stream.ToArray();
            }
        }

        public override object Deserialize(byte[] data, Type resultType)
        {
            using (var stream = new MemoryStream(data))
            {
                return RuntimeTypeModel.Default.Deserialize(stream, null, resultType);
            }
        }
    }
}

namespace NetworkCommsDotNet.Tools
{
    public class QuickLZ : DataProcessor
    {
        public override byte[] Forward(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionLevel.Fastest))
                {
                    deflate.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public override byte[] Reverse(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                {
                    deflate.CopyTo(output);
                }
                return output.ToArray();
            }
        }
    }
}
