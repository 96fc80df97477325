/*
 * Configures a time-resolved fluorescence step that reads through a list of filter pairs. Extract
 * and EntityDiff each add the dynamic range and the filter list after the base step's entries.
 * Diff checks the argument's type and then calls EntityDiff. The filter list goes under the key
 * "Filters", and each pair in it is a TRFFilterPair, which in turn refers to two TRFFilter
 * objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

public class TRFFilterMeasurementStep : MeasurementStep, IExtendedEntity<TRFFilterMeasurementStep>
{
    /// <summary>
    /// The constructor sets the step and technology types. It starts Filters as an empty list and
    /// leaves DynamicRange at its enum default.
    /// </summary>
    public TRFFilterMeasurementStep()
    {
        Type = StepType.TimeResolvedFluorescenceFilter;
        TechnologyType = FilterTechnologyTypes.TimeResolvedFluorometry;
        Filters = new List<TRFFilterPair>();
    }

    /// <summary>
    /// The dynamic range here uses the type LuminometricDynamicRangeType, not the DynamicRangeType
    /// used by TRFMeasurementStep, so the two kinds of step do not share a range setting.
    /// </summary>
    public LuminometricDynamicRangeType DynamicRange { get; set; }

    public virtual List<TRFFilterPair> Filters { get; set; }

    public override IList<IProperty> Extract()
    {
        IList<IProperty> properties = base.Extract();
        properties.Add(Property.Create("DynamicRange", DynamicRange));
        properties.Add(Property.Create("Filters", Filters, changeToEntityReference: true));
        return properties;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        if (other != null && !(other is TRFFilterMeasurementStep))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(TRFFilterMeasurementStep).Name} required.",
                "other");
        }

        return EntityDiff(other as TRFFilterMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(TRFFilterMeasurementStep other)
    {

        IList<IDiffProperty> diffList = base.EntityDiff(other);
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("DynamicRange", DynamicRange, other.DynamicRange));
            diffList.Add(DiffProperty.Create("Filters", Filters, other.Filters, true));
        }
        else
        {
            diffList.Add(DiffProperty.Create("Filters", Filters, null as List<TRFFilterPair>, true));
        }

        return diffList;
    }
}
