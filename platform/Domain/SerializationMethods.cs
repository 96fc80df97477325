namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.IO;
  using System.Runtime.Serialization;

  /// <summary>
  /// Serialization of the domain: DataContract with preserved object references, since steps point at their parents
  /// and wells share their samples.
  /// </summary>
  public static class SerializationMethods
  {
    /// <summary>
    /// A deep copy that keeps the shared references of the original inside the copy.
    /// </summary>
    public static T CloneEntity<T>(T entity, Type[] knownTypes)
    {
      var serializer = CreateSerializer(typeof(T), knownTypes);
      using (var stream = new MemoryStream())
      {
        serializer.WriteObject(stream, entity);
        stream.Position = 0;
        return (T)serializer.ReadObject(stream);
      }
    }

    private static DataContractSerializer CreateSerializer(Type type, Type[] knownTypes)
    {
      return new DataContractSerializer(type, new DataContractSerializerSettings { KnownTypes = knownTypes, PreserveObjectReferences = true });
    }
  }
}
