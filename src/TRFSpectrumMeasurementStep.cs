/*
 * Configures a time-resolved fluorescence spectrum step. It stores a fixed wavelength and its
 * type, a start and end wavelength with a step size, and delay and integration values. All of
 * these are nullable and get no default in the constructor, so a new step reports every one of
 * them as null. Extract adds the seven values after the inherited TRF settings. Diff requires this
 * type, or null, and then calls EntityDiff. EntityDiff adds one entry per value, in the same
 * order, after the base entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

public class TRFSpectrumMeasurementStep : TRFMeasurementStep, IExtendedEntity<TRFSpectrumMeasurementStep>
{
    /// <summary>
    /// Only the step and technology types are set here. Every spectrum setting stays null until a
    /// caller assigns it.
    /// </summary>
    public TRFSpectrumMeasurementStep()
    {
        Type = StepType.TimeResolvedFluorescenceSpectrum;
        TechnologyType = FilterTechnologyTypes.TimeResolvedFluorometry;
    }

    public WavelengthType? FixedWavelengthType { get; set; }

    public int? FixedWavelength { get; set; }

    public int? StartWavelength { get; set; }

    public int? EndWavelength { get; set; }

    public int? StepSize { get; set; }

    /// <summary>
    /// Delay and Integration are nullable here, unlike the int fields of the same names on
    /// TRFFilterPair, so an unset value appears as null rather than zero.
    /// </summary>
    public int? Delay { get; set; }

    public int? Integration { get; set; }

    public override IList<IProperty> Extract()
    {
        IList<IProperty> properties = base.Extract();
        properties.Add(Property.Create("FixedWavelengthType", FixedWavelengthType));
        properties.Add(Property.Create("FixedWavelength", FixedWavelength));
        properties.Add(Property.Create("StartWavelength", StartWavelength));
        properties.Add(Property.Create("EndWavelength", EndWavelength));
        properties.Add(Property.Create("StepSize", StepSize));
        properties.Add(Property.Create("Delay", Delay));
        properties.Add(Property.Create("Integration", Integration));
        return properties;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        if (other != null && !(other is TRFSpectrumMeasurementStep))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(TRFSpectrumMeasurementStep).Name} required.",
                "other");
        }

        return EntityDiff(other as TRFSpectrumMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(TRFSpectrumMeasurementStep other)
    {
            // Base entries come first, and they include Reading, the two bandwidths and
            // DynamicRange from TRFMeasurementStep.
            IList<IDiffProperty> diffList = base.EntityDiff(other);
            // The spectrum fields are compared only against another step, so a null other gives
            // just the base entries and no spectrum entries.
            if (other != null)
            {
                diffList.Add(DiffProperty.Create("FixedWavelengthType", FixedWavelengthType, other.FixedWavelengthType));
                diffList.Add(DiffProperty.Create("FixedWavelength", FixedWavelength, other.FixedWavelength));
                diffList.Add(DiffProperty.Create("StartWavelength", StartWavelength, other.StartWavelength));
                diffList.Add(DiffProperty.Create("EndWavelength", EndWavelength, other.EndWavelength));
                diffList.Add(DiffProperty.Create("StepSize", StepSize, other.StepSize));
                diffList.Add(DiffProperty.Create("Delay", Delay, other.Delay));
                diffList.Add(DiffProperty.Create("Integration", Integration, other.Integration));
            }

            return diffList;
    }
}
