/*
 * Models a session's plate layout: plates of wells, where a well holds an optional replicate whose
 * first content is its sample, plus the sample groups and the well coordinate types.
 * Plate.CreateWells fills a plate from its template. PlateLayout answers queries across plates:
 * samples in use, well locations in plate-number order, and each well's plate. A well counts as
 * empty when it has no replicate.
 */
namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Brimerel.MIP.Platform.Common;

  /// <summary>
  /// A well position on a plate: X is the 0-based column, Y the 0-based row (A1 is 0,0).
  /// </summary>
  public class WellCoordinate
  {
    public WellCoordinate()
    {
    }

    public WellCoordinate(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X { get; set; }

    public int Y { get; set; }

    /// <summary>
    /// Coordinates compare by value, and GetHashCode combines the same X and Y, so equal
    /// coordinates match in sets and dictionaries.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is WellCoordinate other && other.X == X && other.Y == Y;
    }

    public override int GetHashCode()
    {
      return HashCode.Combine(X, Y);
    }
  }

  /// <summary>
  /// A well of a given plate.
  /// </summary>
  public class WellLocation : Entity, IExtendedEntity<WellLocation>
  {
    public virtual Plate Plate { get; set; }

    public WellCoordinate Coordinate { get; set; }

    public IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create("Plate", Plate, false),
        Property.Create("Coordinate", Coordinate)
      };
    }

    public IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      // A null other passes this check and yields an empty list; any other type than WellLocation
      // throws.
      if (other != null && !(other is WellLocation))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(WellLocation).Name} required.",
          nameof(other));
      }

      var location = other as WellLocation;
      var list = new RejectNullList();
      if (location != null)
      {
        list.Add(DiffProperty.Create("Plate", Plate, location.Plate, false));
        list.Add(DiffProperty.Create("Coordinate", Coordinate, location.Coordinate));
      }

      return list;
    }
  }

  /// <summary>
  /// A well position on a given plate.
  /// </summary>
  public class WellCoordinateEx
  {
    public Guid PlateId { get; set; }

    public int X { get; set; }

    public int Y { get; set; }
  }

  /// <summary>
  /// The plates and sample groups of a session.
  /// </summary>
  public class PlateLayout : Entity
  {
    public PlateLayout()
    {
      Plates = new List<Plate>();
      SampleGroups = new List<SampleGroup>();
    }

    public virtual PlateTemplate DefaultPlateTemplate { get; set; }

    public virtual List<Plate> Plates { get; set; }

    public virtual List<SampleGroup> SampleGroups { get; set; }

    /// <summary>
    /// The samples in the wells, each once, with their specific blanks where asked.
    /// </summary>
    public IEnumerable<Sample> GetAllSamples(bool includeSpecificBlanks)
    {
      // Plain Replicate objects yield no sample, so only replicates that override Sample
      // contribute.
      var samples = GetAllWells().Select(w => w.Replicate?.Sample).Where(s => s != null).ToList();
      if (includeSpecificBlanks)
      {
        samples.AddRange(samples.Where(s => s.SpecificBlank != null).Select(s => s.SpecificBlank).ToList());
      }
      else
      {
        // Without specific blanks, any sample flagged as a specific blank is dropped, even when it
        // sits in a well itself.
        samples.RemoveAll(s => s.IsSpecificBlank);
      }

      // Duplicates are removed by Id, keeping the first: a sample in three wells appears once.
      return samples.GroupBy(s => s.Id).Select(g => g.First()).ToList();
    }

    public IEnumerable<WellLocation> GetAllWellLocations()
    {
      // Each call builds new WellLocation objects with new ids, so ids differ from call to call.
      return Plates.OrderBy(p => p.PlateNumber).SelectMany(p => p.GetWellLocations(p.Wells)).ToList();
    }

    /// <summary>
    /// The wells with content on the first plate, or all its wells where it is empty.
    /// </summary>
    public IEnumerable<WellLocation> GetNonEmptyWellLocationsFromFirstPlate()
    {
      var plate = Plates.OrderBy(p => p.PlateNumber).FirstOrDefault();
      // With no plates the result is empty; with an empty first plate it is every well of that
      // plate.
      return plate == null ? new List<WellLocation>() : plate.IsEmpty() ? plate.GetWellLocations(plate.Wells) : plate.GetNonEmptyWellLocations();
    }

    public IEnumerable<Well> GetAllWells()
    {
      return Plates.SelectMany(p => p.Wells).ToList();
    }

    public Dictionary<Guid, Guid> GetPlatesByWellId()
    {
      // ToDictionary throws if two wells share an Id, even on different plates.
      return Plates.SelectMany(p => p.Wells.Select(w => new { Well = w.Id, Plate = p.Id })).ToDictionary(x => x.Well, x => x.Plate);
    }

    public bool HasBlankInAnyPlate()
    {
      // AssayBlank has the same value as Blank, so samples of type Blank count. Specific blanks
      // are included.
      return GetAllSamples(true).Any(s => s.SampleType == SampleType.AssayBlank);
    }
  }

  public class Plate : Entity
  {
    public Plate()
    {
      Wells = new List<Well>();
    }

    public string Name { get; set; }

    public int PlateNumber { get; set; }

    public virtual PlateTemplate PlateTemplate { get; set; }

    public virtual List<Well> Wells { get; set; }

    /// <summary>
    /// Creates an empty well for every position of the plate's template.
    /// </summary>
    public void CreateWells()
    {
      // Replaces the well list, dropping existing wells and their replicates; PlateTemplate must
      // be set. Wells are added column by column, 96 for a 12 by 8 template.
      Wells = new List<Well>();
      for (var x = 0; x < PlateTemplate.WellCountX; x++)
      {
        for (var y = 0; y < PlateTemplate.WellCountY; y++)
        {
          Wells.Add(new Well { Id = Guid.NewGuid(), WellLocationX = x, WellLocationY = y });
        }
      }
    }

    public bool IsEmpty()
    {
      // A plate with no wells counts as empty, since All is true on an empty list.
      return Wells.All(w => w.IsEmpty());
    }

    public IEnumerable<Point2D> GetAllWellPositions()
    {
      return Wells.Select(w => new Point2D(w.WellLocationX, w.WellLocationY));
    }

    public IEnumerable<Point2D> GetNonEmptyWellPositions()
    {
      return Wells.Where(w => !w.IsEmpty()).Select(w => new Point2D(w.WellLocationX, w.WellLocationY));
    }

    public IEnumerable<WellLocation> GetNonEmptyWellLocations()
    {
      return GetWellLocations(Wells.Where(w => !w.IsEmpty()));
    }

    internal List<WellLocation> GetWellLocations(IEnumerable<Well> wells)
    {
      return wells.Select(w => new WellLocation { Id = Guid.NewGuid(), Plate = this, Coordinate = new WellCoordinate(w.WellLocationX, w.WellLocationY) }).ToList();
    }
  }

  public class Well : Entity
  {
    public int WellLocationX { get; set; }

    public int WellLocationY { get; set; }

    public virtual Replicate Replicate { get; set; }

    public bool IsEmpty()
    {
      // A replicate with no contents still makes the well non-empty.
      return Replicate == null;
    }
  }

  public enum SampleType
  {
    Unknown,
    Standard,
    Control,
    Blank,

    /// <summary>
    /// The assay blank, shown as "Blank".
    /// </summary>
    AssayBlank = Blank,
  }

  public class Sample : Entity
  {
    public Sample()
    {
      Groups = new List<SampleGroup>();
    }

    public string Name { get; set; }

    public SampleType SampleType { get; set; }

    public decimal Concentration { get; set; }

    public decimal Dilution { get; set; }

    public string Unit { get; set; }

    public virtual List<SampleGroup> Groups { get; set; }

    public bool IsSpecificBlank { get; set; }

    /// <summary>
    /// The sample's own blank, if it has one.
    /// </summary>
    public virtual Sample SpecificBlank { get; set; }

    public string GetSpecificBlankName()
    {
      // For a sample named "Std1" this gives "Std1 Blank".
      return Name + " Blank";
    }

    public void SetName(string name)
    {
      Name = name;
      // Renaming a sample renames its specific blank along with it.
      if (SpecificBlank != null)
      {
        SpecificBlank.Name = GetSpecificBlankName();
      }
    }

    public void SetSampleType(SampleType sampleType)
    {
      SampleType = sampleType;
    }

    public void AddSampleGroup(SampleGroup group)
    {
      // Groups are matched by Id, so adding the same group twice keeps one entry.
      if (!Groups.Any(g => g.Id == group.Id))
      {
        Groups.Add(group);
      }
    }

    /// <summary>
    /// The first well holding the sample: lowest plate number, then row, then column.
    /// </summary>
    public Well GetTopLeftWell(PlateLayout layout, out Plate plate)
    {
      foreach (var p in layout.Plates.OrderBy(x => x.PlateNumber))
      {
        // Row is compared before column: of B1 (0,1) and A2 (1,0), A2 is chosen. When no plate
        // holds the sample, both the well and the plate are null.
        var well = p.Wells.Where(w => w.Replicate?.Sample?.Id == Id).OrderBy(w => w.WellLocationY).ThenBy(w => w.WellLocationX).FirstOrDefault();
        if (well != null)
        {
          plate = p;
          return well;
        }
      }

      plate = null;
      return null;
    }
  }

  public class SampleGroup : Entity
  {
    public string Name { get; set; }
  }

  public class Replicate : Entity
  {
    /// <summary>
    /// The sample the replicate holds.
    /// </summary>
    public virtual Sample Sample => null;
  }

  /// <summary>
  /// The replicate of a reader well: the samples it holds.
  /// </summary>
  public class ReaderReplicate : Replicate
  {
    public ReaderReplicate()
    {
      Contents = new List<Entity>();
    }

    public virtual List<Entity> Contents { get; set; }

    /// <summary>
    /// Only the first content is taken: if it is not a Sample, the result is null even when later
    /// contents are samples.
    /// </summary>
    public override Sample Sample => Contents.Count > 0 ? Contents[0] as Sample : null;
  }

  public static class SampleExtensions
  {
    /// <summary>
    /// A change between two sample types that keeps the sample: neither is the assay blank.
    /// </summary>
    public static bool IsSimpleChange(this SampleType current, SampleType changed)
    {
      // Because AssayBlank and Blank share a value, any change to or from Blank is not a simple
      // change.
      return current != SampleType.AssayBlank && changed != SampleType.AssayBlank;
    }

    public static bool AreSampleGroupsEqual(this IEnumerable<SampleGroup> groups, IEnumerable<SampleGroup> others)
    {
      // Compares sets of group ids, so order and repeats do not matter: {a, a, b} equals {b, a}.
      return groups.Select(g => g.Id).ToHashSet().SetEquals(others.Select(g => g.Id));
    }

    public static Sample GetFirstSampleBySampleGroups(this IEnumerable<Sample> samples, IEnumerable<SampleGroup> groups)
    {
      // The sample's groups must match the given groups exactly; a sample with extra groups is not
      // chosen.
      return samples.FirstOrDefault(s => s.Groups.AreSampleGroupsEqual(groups));
    }
  }
}
