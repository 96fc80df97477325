/*
 * Configures a fluorometric filter measurement step that reads through a list of filter pairs, and
 * reports its settings for display and comparison. Extract lists the base step's properties first
 * and then adds the beam and filter list. Diff checks the argument's type and hands off to
 * EntityDiff, which adds these fields to the base class's diff entries. The filter list is
 * reported under the key "FilterPairs", not under the property's own name, so anything reading
 * these entries by key must use that string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

#nullable disable

namespace Brimerel.MIP.Reader.Domain;

public class FluorometricFilterMeasurementStep : MeasurementStep,
    IExtendedEntity<FluorometricFilterMeasurementStep>
{
    /// <summary>
    /// A new step starts as a multipoint, fixed-path fluorometry step with an empty filter list, so
    /// Filters is non-null unless a caller replaces it.
    /// </summary>
    public FluorometricFilterMeasurementStep()
    {
        Type = StepType.OmegaFluorescence;
        TechnologyType = FilterTechnologyTypes.Fluorometry;
        Beam = BeamType.FixedPath; // default
        Filters = new List<FluorometricFilterPair>();
        IsMultipoint = true;
    }

    public BeamType Beam { get; set; }

    public virtual List<FluorometricFilterPair> Filters { get; set; }

    public override IList<IProperty> Extract()
    {
        IList<IProperty> properties = base.Extract();
        properties.Add(Property.Create("Beam", Beam));
        properties.Add(Property.Create("FilterPairs", Filters, changeToEntityReference: true));
        return properties;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        // A null argument gets through this check and reaches EntityDiff as null. A subclass of
        // this type also passes, because the test uses "is".
        if (other != null && !(other is FluorometricFilterMeasurementStep))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(FluorometricFilterMeasurementStep).Name} required.",
                "other");
        }

        return EntityDiff(other as FluorometricFilterMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(FluorometricFilterMeasurementStep other)
    {
        IList<IDiffProperty> diffList = base.EntityDiff(other);
        // When there is no other step, only the filter list is compared, against a null list. Beam
        // gets no entry in that case.
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("Beam", Beam, other.Beam));
            diffList.Add(DiffProperty.Create("FilterPairs", Filters, other.Filters, true));
        }
        else
        {
            diffList.Add(DiffProperty.Create("FilterPairs", Filters, null as List<FluorometricFilterPair>, true));
        }

        return diffList;
    }
}
