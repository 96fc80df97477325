namespace Brimerel.MIP.Reader.Domain
{
  using System.Collections.Generic;
  using System;
  using Brimerel.MIP.Platform.Domain;
  using System.Runtime.Serialization;
  using System.Xml.Serialization;

  /// <summary>
  /// Base for measurement steps. The wells to measure are kept as a sparse list of points inside an
  /// X by Y by Z layout.
  /// </summary>
  public class MeasurementStep: ProtocolStep, IExtendedEntity<MeasurementStep>
  {
    #region IExtendedEntity implementation

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      ret.Add(Property.Create("WellPointsXDimension", WellPointsXDimension));
      ret.Add(Property.Create("WellPointsYDimension", WellPointsYDimension));
      ret.Add(Property.Create("WellPointsZDimension", WellPointsZDimension));
      ret.Add(Property.Create("MeasureGroupSize", MeasureGroupSize));
      ret.Add(Property.Create("LagTime", LagTime));
      ret.Add(Property.Create("FilterInterval", FilterInterval));
      ret.Add(Property.Create("KineticCount", KineticCount));
      ret.Add(Property.Create("KineticInterval", KineticInterval));
      ret.Add(Property.Create("SamplingTime", SamplingTime));
      ret.Add(Property.Create("GroupInterval", GroupInterval));
      ret.Add(Property.Create("ContinuousMode", ContinuousMode));
      ret.Add(Property.Create("TechnologyType", TechnologyType));
      ret.Add(Property.Create("IsMultipoint", IsMultipoint));
      ret.Add(Property.Create("IsFluoroSpotEquivalentMeasurement", IsFluoroSpotEquivalentMeasurement));
      ret.Add(Property.Create("WellPoints", WellPoints, true));
      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      // Null passes through to EntityDiff. Any other object that is not a MeasurementStep throws.
      if (other != null && !(other is MeasurementStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(MeasurementStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as MeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(MeasurementStep other)
    {
      IList<IDiffProperty> ret = base.EntityDiff(other);
      // With a null other, ProtocolStep still contributes its entries and the point list is
      // compared against null, so it appears in the diff even without a counterpart.
      if (other != null)
      {
        ret.Add(DiffProperty.Create("WellPointsXDimension", WellPointsXDimension, other.WellPointsXDimension));
        ret.Add(DiffProperty.Create("WellPointsYDimension", WellPointsYDimension, other.WellPointsYDimension));
        ret.Add(DiffProperty.Create("WellPointsZDimension", WellPointsZDimension, other.WellPointsZDimension));
        ret.Add(DiffProperty.Create("MeasureGroupSize", MeasureGroupSize, other.MeasureGroupSize));
        ret.Add(DiffProperty.Create("LagTime", LagTime, other.LagTime));
        ret.Add(DiffProperty.Create("FilterInterval", FilterInterval, other.FilterInterval));
        ret.Add(DiffProperty.Create("KineticCount", KineticCount, other.KineticCount));
        ret.Add(DiffProperty.Create("KineticInterval", KineticInterval, other.KineticInterval));
        ret.Add(DiffProperty.Create("SamplingTime", SamplingTime, other.SamplingTime));
        ret.Add(DiffProperty.Create("GroupInterval", GroupInterval, other.GroupInterval));
        ret.Add(DiffProperty.Create("ContinuousMode", ContinuousMode, other.ContinuousMode));
        ret.Add(DiffProperty.Create("TechnologyType", TechnologyType, other.TechnologyType));
        ret.Add(DiffProperty.Create("IsMultipoint", IsMultipoint, other.IsMultipoint));
        ret.Add(DiffProperty.Create("IsFluoroSpotEquivalentMeasurement", IsFluoroSpotEquivalentMeasurement, other.IsFluoroSpotEquivalentMeasurement));
        ret.Add(DiffProperty.Create("WellPoints", WellPoints, other.WellPoints, true));
      }
      else
      {
        //Add WellPoints only
        ret.Add(DiffProperty.Create("WellPoints", WellPoints, null as List<WellGridPoint>, true));
      }
      return ret;
    }

    #endregion

    /// <summary>
    /// Dimensions start at 1 and the list starts empty, so WellPointGrid can be read at once and
    /// gives a 1x1x1 grid with no cell set.
    /// </summary>
    public MeasurementStep()
    {
      WellPointsXDimension = 1;
      WellPointsYDimension = 1;
      WellPointsZDimension = 1;
      WellPoints = new List<WellGridPoint>();
    }

    /// <summary>
    /// Shortcut to parse a thruth-table layout grid into the WellPoint list
    /// </summary>
    [XmlIgnore]
    [IgnoreDataMember]
    public bool[,,] WellPointGrid
    {
      get
      {
        // Rebuilt on every read, so editing the returned array changes nothing; assign it back
        // through the setter. A point outside the current dimensions throws
        // IndexOutOfRangeException.
        var arr = new bool[WellPointsXDimension, WellPointsYDimension, WellPointsZDimension];

        foreach (var point in WellPoints)
        {
          arr[point.X, point.Y, point.Z] = true;
        }

        return arr;
      }

      set
      {
        // A null value fails at GetLength before any property changes.
        var arr = value;

        WellPointsXDimension = arr.GetLength(0);
        WellPointsYDimension = arr.GetLength(1);
        WellPointsZDimension = arr.GetLength(2);
        // The old list is replaced, not cleared, and every set cell gets a fresh Id, so Ids never
        // survive a trip through the grid.
        WellPoints = new List<WellGridPoint>();

        // Example: a 2x1x1 array with only [1,0,0] set gives dimensions 2, 1, 1 and one point X=1,
        // Y=0, Z=0. Points are added with X outermost and Z varying fastest.
        for (var x = 0; x < WellPointsXDimension; x++)
        {
          for (var y = 0; y < WellPointsYDimension; y++)
          {
            for (var z = 0; z < WellPointsZDimension; z++)
            {
              if (arr[x, y, z])
              {
                WellPoints.Add(new WellGridPoint { Id = Guid.NewGuid(), X = x, Y = y, Z = z });
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Optional list of well positions within Dimensions to measure
    /// </summary>
    public virtual List<WellGridPoint> WellPoints { get; set; }
    /// <summary>
    /// The well-grid layout range in X, telling the runer how large the area is where wells are placed
    /// </summary>
    public int WellPointsXDimension { get; set; }
    /// <summary>
    /// The well-grid layout range in Y, telling the runer how large the area is where wells are placed
    /// </summary>
    public int WellPointsYDimension { get; set; }
    /// <summary>
    /// The well-grid layout range in Z, telling the runer how large the area is where wells are placed
    /// </summary>
    public int WellPointsZDimension { get; set; }
    /// <summary>
    /// Just for debugging and compat with LSW  - Value which will be displayed in the reader frontend.
    /// </summary>
    public int? MeasureGroupSize { get; set; }
    /// <summary>
    /// delay after filter change
    /// </summary>
    public TimeSpan? LagTime { get; set; }
    /// <summary>
    /// for multipoint measurements: delay per grid point to prevent vibrations etc.
    /// </summary>
    public TimeSpan? FilterInterval { get; set; }
    /// <summary>
    /// expected number of points of the kinetic + predefined kinetic fields (needed by LSW to this day, even tho count is of no use)
    /// </summary>
    public int? KineticCount { get; set; }
    /// <summary>
    /// delay after point measures to give them time to do the work
    /// </summary>
    public TimeSpan? KineticInterval { get; set; }
    /// <summary>
    /// OLD: LSW compatibility only
    /// </summary>
    public TimeSpan? SamplingTime { get; set; }

    public TimeSpan? GroupInterval { get; set; }
    /// <summary>
    /// for photometric stuff
    /// </summary>
    public virtual bool ContinuousMode { get; set; }

    public FilterTechnologyTypes TechnologyType { get; set; }

    /// <summary>
    /// STEP TYPE INDICATING A CONTINUOUS MEASUREMENT USING X/Y Move for Sweeps.
    /// </summary>
    public bool IsMultipoint { get; set; }
    /// <summary>
    /// STEP TYPE INDICATING A ONE-PHOTON MULTIWELL SCAN.
    /// </summary>
    public bool? IsFluoroSpotEquivalentMeasurement { get; set; }
  }
}
