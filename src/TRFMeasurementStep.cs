/*
 * Abstract base for time-resolved fluorescence steps that use wavelength settings, shared by the
 * multi-wavelength and spectrum steps. It holds the reading type, the excitation and emission
 * bandwidths and the dynamic range. Extract and EntityDiff add these four after the
 * MeasurementStep entries. Each subclass's EntityDiff calls this one first and then adds its own
 * fields, so in a diff the entries run from MeasurementStep to this class to the subclass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

public abstract class TRFMeasurementStep : MeasurementStep, IExtendedEntity<TRFMeasurementStep>
{
    /// <summary>
    /// The constructor sets neither Type nor TechnologyType, so each concrete subclass must assign
    /// them, as both subclasses here do.
    /// </summary>
    protected TRFMeasurementStep()
    {
    }

    public ReadingType Reading { get; set; }

    public BandwidthSelection ExcitationBandwidth { get; set; }

    public BandwidthSelection EmissionBandwidth { get; set; }

    public DynamicRangeType DynamicRange { get; set; }

    public override IList<IProperty> Extract()
    {
        IList<IProperty> properties = base.Extract();
        properties.Add(Property.Create("Reading", Reading));
        properties.Add(Property.Create("ExcitationBandwidth", ExcitationBandwidth));
        properties.Add(Property.Create("EmissionBandwidth", EmissionBandwidth));
        properties.Add(Property.Create("DynamicRange", DynamicRange));
        return properties;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        // Any TRFMeasurementStep passes this check, including an instance of a different subclass.
        // Both subclasses here override Diff with a check for their own type, and that override
        // runs instead of this one.
        if (other != null && !(other is TRFMeasurementStep))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(TRFMeasurementStep).Name} required.",
                "other");
        }

        return EntityDiff(other as TRFMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(TRFMeasurementStep other)
    {
        IList<IDiffProperty> diffList = base.EntityDiff(other);
        // The four settings are compared only when there is another step. With a null other, only
        // the base class's entries come back.
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("Reading", Reading, other.Reading));
            diffList.Add(DiffProperty.Create("ExcitationBandwidth", ExcitationBandwidth, other.ExcitationBandwidth));
            diffList.Add(DiffProperty.Create("EmissionBandwidth", EmissionBandwidth, other.EmissionBandwidth));
            diffList.Add(DiffProperty.Create("DynamicRange", DynamicRange, other.DynamicRange));
        }

        return diffList;
    }
}
