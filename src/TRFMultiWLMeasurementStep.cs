/*
 * Configures a time-resolved fluorescence step that reads at a list of wavelength pairs. It adds
 * the Wavelengths list on top of the settings inherited from TRFMeasurementStep. Diff requires a
 * TRFMultiWLMeasurementStep, or null, and then calls EntityDiff. EntityDiff runs the whole base
 * chain first and then compares the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

public class TRFMultiWLMeasurementStep : TRFMeasurementStep, IExtendedEntity<TRFMultiWLMeasurementStep>
{
    /// <summary>
    /// The constructor sets the step type and starts Wavelengths as an empty list, so Extract and
    /// Diff never see a null list unless a caller assigns one.
    /// </summary>
    public TRFMultiWLMeasurementStep()
    {
        Type = StepType.TimeResolvedFluorescenceMultiwavelength;
        TechnologyType = FilterTechnologyTypes.TimeResolvedFluorometry;
        Wavelengths = new List<TRFWavelengthPair>();
    }

    public virtual List<TRFWavelengthPair> Wavelengths { get; set; }

    public override IList<IProperty> Extract()
    {
        IList<IProperty> properties = base.Extract();
        properties.Add(Property.Create("Wavelengths", Wavelengths, changeToEntityReference: true));
        return properties;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        if (other != null && !(other is TRFMultiWLMeasurementStep))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(TRFMultiWLMeasurementStep).Name} required.",
                "other");
        }

        return EntityDiff(other as TRFMultiWLMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(TRFMultiWLMeasurementStep other)
    {
        IList<IDiffProperty> diffList = base.EntityDiff(other);
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("Wavelengths", Wavelengths, other.Wavelengths, true));
        }
        else
        {
            diffList.Add(DiffProperty.Create("Wavelengths", Wavelengths, null as List<TRFWavelengthPair>, true));
        }

        return diffList;
    }
}
