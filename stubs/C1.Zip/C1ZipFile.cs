// Stand-in for ComponentOne's C1.C1Zip library (C1ZipFile, C1ZipEntry, C1ZipEntryCollection), which NuGet does not serve.
// Only the members the project calls; a real zip file on disk, written through System.IO.Compression, every change at once.
namespace C1.C1Zip
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Compression;
  using System.Linq;

  /// <summary>
  /// A zip file on disk.
  /// </summary>
  public class C1ZipFile
  {
    public C1ZipFile()
    {
      Entries = new C1ZipEntryCollection(this);
    }

    /// <summary>
    /// Opens the zip file, creating an empty one where there is none.
    /// </summary>
    public C1ZipFile(string fileName)
      : this()
    {
      if (!File.Exists(fileName))
      {
        using (ZipFile.Open(fileName, ZipArchiveMode.Create))
        {
        }
      }

      Open(fileName);
    }

    public string FileName { get; private set; }

    public C1ZipEntryCollection Entries { get; }

    public void Open(string fileName)
    {
      FileName = fileName;
    }

    internal ZipArchive OpenArchive(ZipArchiveMode mode)
    {
      return ZipFile.Open(FileName, mode);
    }
  }

  /// <summary>
  /// A file inside the zip.
  /// </summary>
  public class C1ZipEntry
  {
    private readonly C1ZipFile _zip;

    internal C1ZipEntry(C1ZipFile zip, string fileName)
    {
      _zip = zip;
      FileName = fileName;
    }

    public string FileName { get; }

    /// <summary>
    /// The entry's content, uncompressed.
    /// </summary>
    public Stream OpenReader()
    {
      using (var archive = _zip.OpenArchive(ZipArchiveMode.Read))
      using (var stream = archive.GetEntry(FileName).Open())
      {
        var copy = new MemoryStream();
        stream.CopyTo(copy);
        copy.Position = 0;
        return copy;
      }
    }
  }

  /// <summary>
  /// The entries of a zip file; adding and removing change the file on disk.
  /// </summary>
  public class C1ZipEntryCollection
  {
    private readonly C1ZipFile _zip;

    internal C1ZipEntryCollection(C1ZipFile zip)
    {
      _zip = zip;
    }

    public C1ZipEntry Find(Predicate<C1ZipEntry> match)
    {
      return All().Find(match);
    }

    /// <summary>
    /// Adds a file from disk under its own name.
    /// </summary>
    public void Add(string fileName)
    {
      using (var stream = File.OpenRead(fileName))
      {
        Add(stream, Path.GetFileName(fileName));
      }
    }

    /// <summary>
    /// Adds the stream's content under the entry name, replacing an entry of that name.
    /// </summary>
    public void Add(Stream stream, string entryName)
    {
      using (var archive = _zip.OpenArchive(ZipArchiveMode.Update))
      {
        archive.GetEntry(entryName)?.Delete();
        using (var target = archive.CreateEntry(entryName).Open())
        {
          stream.CopyTo(target);
        }
      }
    }

    /// <summary>
    /// Removes the entries of those names that are there.
    /// </summary>
    public void Remove(string[] entryNames)
    {
      using (var archive = _zip.OpenArchive(ZipArchiveMode.Update))
      {
        foreach (var entry in archive.Entries.Where(e => entryNames.Contains(e.FullName)).ToList())
        {
          entry.Delete();
        }
      }
    }

    private List<C1ZipEntry> All()
    {
      using (var archive = _zip.OpenArchive(ZipArchiveMode.Read))
      {
        return archive.Entries.Select(e => new C1ZipEntry(_zip, e.FullName)).ToList();
      }
    }
  }
}
