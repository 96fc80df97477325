namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.IO;
  using System.IO.Hashing;
  using System.Linq;
  using System.Runtime.Serialization;
  using System.Security.Cryptography;
  using System.Text;
  using System.Xml;
  using System.Xml.Serialization;
  using C1.C1Zip;

  /// <summary>
  /// Serialization of the domain: DataContract with preserved object references, since steps point at their parents
  /// and wells share their samples; XmlSerializer for plain headers. Hashes are SHA-256 of the bytes written.
  /// </summary>
  public static class SerializationMethods
  {
    /// <summary>
    /// A deep copy that keeps the shared references of the original inside the copy.
    /// </summary>
    public static T CloneEntity<T>(T entity, Type[] knownTypes)
    {
      return DcFromBytes<T>(DcToBytes(entity, knownTypes), knownTypes);
    }

    /// <summary>
    /// A deep copy of an object that is no entity (a container of entities, say).
    /// </summary>
    public static T CloneNonEntity<T>(T value, Type[] knownTypes)
    {
      return CloneEntity(value, knownTypes);
    }

    public static string DataContractSerializeToString<T>(T value)
    {
      return Encoding.UTF8.GetString(DcToBytes(value, null));
    }

    public static T DataContractDeSerializeFromString<T>(string text)
    {
      return DcFromBytes<T>(Encoding.UTF8.GetBytes(text), null);
    }

    /// <summary>
    /// Reads a DataContract file; none where it is missing or, when checked, its hash differs.
    /// </summary>
    public static T DcDeSerializeFromFileAndCheckHash<T>(string path, Type[] knownTypes, bool checkHash, byte[] hash)
    {
      var bytes = ReadFile(path, checkHash, hash);
      return bytes == null ? default(T) : DcFromBytes<T>(bytes, knownTypes);
    }

    /// <summary>
    /// Reads an XmlSerializer file; none where it is missing. A plain file has no hash stored to check against.
    /// </summary>
    public static T XmlDeSerializeFromFileAndCheckHash<T>(string path, Type[] extraTypes, bool checkHash)
    {
      var bytes = ReadFile(path, false, null);
      return bytes == null ? default(T) : XmlFromBytes<T>(bytes, extraTypes);
    }

    /// <summary>
    /// Reads a DataContract entry of the zip; none where it is missing or its hash differs from the given one.
    /// </summary>
    public static T DcGetFromZipFile<T>(C1ZipFile zip, string entryName, Type[] knownTypes, byte[] hash)
    {
      var entry = zip.Entries.Find(e => e.FileName.Equals(entryName));
      if (entry == null)
      {
        return default(T);
      }

      var bytes = ReadAll(entry.OpenReader());
      return hash != null && !Hash(bytes).SequenceEqual(hash) ? default(T) : DcFromBytes<T>(bytes, knownTypes);
    }

    /// <summary>
    /// The CRC-32 of a session file's content: the names and bytes of the parts it holds, in a fixed order.
    /// </summary>
    public static bool CalculateCrc(C1ZipFile zip, out uint crc)
    {
      var crc32 = new Crc32();
      var names = new[] { "Header.xml", "Session.xml", "Measurements.data", "Disableds.data", "Execution.log", "AuditTrail.xml", "Signatures.xml" };
      foreach (var name in names)
      {
        var entry = zip.Entries.Find(e => e.FileName == name);
        if (entry != null)
        {
          crc32.Append(Encoding.UTF8.GetBytes(name));
          crc32.Append(ReadAll(entry.OpenReader()));
        }
      }

      crc = crc32.GetCurrentHashAsUInt32();
      return true;
    }

    internal static byte[] DcToBytes<T>(T value, Type[] knownTypes)
    {
      using (var stream = new MemoryStream())
      {
        CreateSerializer(typeof(T), knownTypes).WriteObject(stream, value);
        return stream.ToArray();
      }
    }

    internal static byte[] XmlToBytes<T>(T value, Type[] extraTypes)
    {
      using (var stream = new MemoryStream())
      {
        new XmlSerializer(typeof(T), extraTypes).Serialize(stream, value);
        return stream.ToArray();
      }
    }

    internal static byte[] Hash(byte[] bytes)
    {
      return SHA256.HashData(bytes);
    }

    private static T DcFromBytes<T>(byte[] bytes, Type[] knownTypes)
    {
      using (var reader = XmlDictionaryReader.CreateTextReader(bytes, XmlDictionaryReaderQuotas.Max))
      {
        return (T)CreateSerializer(typeof(T), knownTypes).ReadObject(reader);
      }
    }

    private static T XmlFromBytes<T>(byte[] bytes, Type[] extraTypes)
    {
      using (var stream = new MemoryStream(bytes))
      {
        return (T)new XmlSerializer(typeof(T), extraTypes).Deserialize(stream);
      }
    }

    private static byte[] ReadFile(string path, bool checkHash, byte[] hash)
    {
      if (!File.Exists(path))
      {
        return null;
      }

      var bytes = File.ReadAllBytes(path);
      return checkHash && (hash == null || !Hash(bytes).SequenceEqual(hash)) ? null : bytes;
    }

    private static byte[] ReadAll(Stream stream)
    {
      using (stream)
      using (var copy = new MemoryStream())
      {
        stream.CopyTo(copy);
        return copy.ToArray();
      }
    }

    private static DataContractSerializer CreateSerializer(Type type, Type[] knownTypes)
    {
      return new DataContractSerializer(type, new DataContractSerializerSettings { KnownTypes = knownTypes, PreserveObjectReferences = true, MaxItemsInObjectGraph = int.MaxValue });
    }
  }
}
