// Stand-in for GH_IO's chunks (not the real host): a chunk keeps every item written to it by name and
// index, and its nested chunks, so that an object's Write followed by a fresh object's Read restores it.
using System;
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        GH_IWriter CreateChunk(string chunk_name, int chunk_index);
        void SetBoolean(string item_name, bool item_value);
        void SetBoolean(string item_name, int item_index, bool item_value);
        void SetByteArray(string item_name, int item_index, byte[] data);
        void SetDouble(string item_name, double item_value);
        void SetDouble(string item_name, int item_index, double item_value);
        void SetDoubleArray(string item_name, int item_index, double[] data);
        void SetInt32(string item_name, int item_value);
        void SetInt32(string item_name, int item_index, int item_value);
        void SetString(string item_name, string item_value);
        void SetString(string item_name, int item_index, string item_value);
    }

    public interface GH_IReader
    {
        GH_IReader FindChunk(string name, int index);
        bool ItemExists(string name);
        bool ItemExists(string name, int index);
        bool GetBoolean(string item_name, int item_index);
        bool TryGetBoolean(string item_name, ref bool value);
        byte[] GetByteArray(string item_name, int item_index);
        double GetDouble(string item_name, int item_index);
        double[] GetDoubleArray(string item_name, int item_index);
        int GetInt32(string item_name);
        int GetInt32(string item_name, int item_index);
    }

    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<(string, int), object> items = new Dictionary<(string, int), object>();
        private readonly Dictionary<(string, int), GH_LooseChunk> chunks = new Dictionary<(string, int), GH_LooseChunk>();
        public GH_LooseChunk(string name) { Name = name; }
        public string Name { get; }

        private void Set(string name, int index, object value) => items[(name, index)] = value;
        private T Get<T>(string name, int index)
        {
            if (!items.TryGetValue((name, index), out object v)) throw new KeyNotFoundException($"Item {name}({index}) not found in chunk {Name}");
            return (T)v;
        }

        public GH_IWriter CreateChunk(string chunk_name, int chunk_index) => chunks[(chunk_name, chunk_index)] = new GH_LooseChunk(chunk_name);
        public GH_IReader FindChunk(string name, int index) => chunks.TryGetValue((name, index), out var c) ? c : null;
        public bool ItemExists(string name) => items.ContainsKey((name, -1));
        public bool ItemExists(string name, int index) => items.ContainsKey((name, index));

        public void SetBoolean(string item_name, bool item_value) => Set(item_name, -1, item_value);
        public void SetBoolean(string item_name, int item_index, bool item_value) => Set(item_name, item_index, item_value);
        public void SetByteArray(string item_name, int item_index, byte[] data) => Set(item_name, item_index, data);
        public void SetDouble(string item_name, double item_value) => Set(item_name, -1, item_value);
        public void SetDouble(string item_name, int item_index, double item_value) => Set(item_name, item_index, item_value);
        public void SetDoubleArray(string item_name, int item_index, double[] data) => Set(item_name, item_index, (double[])data.Clone());
        public void SetInt32(string item_name, int item_value) => Set(item_name, -1, item_value);
        public void SetInt32(string item_name, int item_index, int item_value) => Set(item_name, item_index, item_value);
        public void SetString(string item_name, string item_value) => Set(item_name, -1, item_value);
        public void SetString(string item_name, int item_index, string item_value) => Set(item_name, item_index, item_value);

        public bool GetBoolean(string item_name, int item_index) => Get<bool>(item_name, item_index);
        public bool TryGetBoolean(string item_name, ref bool value)
        {
            if (!ItemExists(item_name)) return false;
            value = Get<bool>(item_name, -1);
            return true;
        }
        public byte[] GetByteArray(string item_name, int item_index) => Get<byte[]>(item_name, item_index);
        public double GetDouble(string item_name, int item_index) => Get<double>(item_name, item_index);
        public double[] GetDoubleArray(string item_name, int item_index) => Get<double[]>(item_name, item_index);
        public int GetInt32(string item_name) => Get<int>(item_name, -1);
        public int GetInt32(string item_name, int item_index) => Get<int>(item_name, item_index);
    }
}

namespace GH_IO.Types { internal static class NamespacePlaceholder { } }
