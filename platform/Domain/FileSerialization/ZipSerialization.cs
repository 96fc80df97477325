namespace Brimerel.MIP.Platform.Domain.FileSerialization
{
  using System;
  using System.IO;
  using C1.C1Zip;

  /// <summary>
  /// Writes objects as entries of a zip file; each call returns the SHA-256 hash of the bytes written.
  /// </summary>
  public static class ZipSerialization
  {
    public static byte[] DcSaveToZipFile<T>(this T value, C1ZipFile zip, string entryName, Type[] knownTypes = null)
    {
      return Save(SerializationMethods.DcToBytes(value, knownTypes), zip, entryName);
    }

    public static byte[] XmlSaveToZipFile<T>(this T value, C1ZipFile zip, string entryName, Type[] extraTypes)
    {
      return Save(SerializationMethods.XmlToBytes(value, extraTypes), zip, entryName);
    }

    private static byte[] Save(byte[] bytes, C1ZipFile zip, string entryName)
    {
      using (var stream = new MemoryStream(bytes))
      {
        zip.Entries.Add(stream, entryName);
      }

      return SerializationMethods.Hash(bytes);
    }
  }
}
