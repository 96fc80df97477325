/*
 * Describes a single optical filter by its position, wavelength, bandwidth and name, and lets it
 * be extracted and compared like the other entities in this set. TRFFilterPair holds two of these,
 * and its diff passes each filter on for comparison. Diff checks the argument's type and then
 * calls EntityDiff. EntityDiff compares Id and the four values, and returns an empty list when
 * there is nothing to compare against.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

[Serializable]
public class TRFFilter : Entity, IExtendedEntity<TRFFilter>
{
    public int FilterPosition { get; set; }

    public int Wavelength { get; set; }

    public int Bandwidth { get; set; }

    public string Name { get; set; }

    public IList<IProperty> Extract()
    {
        // Id is left out here but compared in EntityDiff. Each call builds a fresh list of four
        // entries.
        return new List<IProperty>
        {
            Property.Create("FilterPosition", FilterPosition),
            Property.Create("Wavelength", Wavelength),
            Property.Create("Bandwidth", Bandwidth),
            Property.Create("Name", Name),
        };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        if (other != null && !(other is TRFFilter))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(TRFFilter).Name} required.",
                "other");
        }

        return EntityDiff(other as TRFFilter);
    }

    public IList<IDiffProperty> EntityDiff(TRFFilter other)
    {
        // Entries are added only when other is present, so a null other gives an empty list. The
        // order is Id, Name, FilterPosition, Wavelength, Bandwidth.
        IList<IDiffProperty> diffList = new RejectNullList();
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("Id", Id, other.Id));
            diffList.Add(DiffProperty.Create("Name", Name, other.Name));
            diffList.Add(DiffProperty.Create("FilterPosition", FilterPosition, other.FilterPosition));
            diffList.Add(DiffProperty.Create("Wavelength", Wavelength, other.Wavelength));
            diffList.Add(DiffProperty.Create("Bandwidth", Bandwidth, other.Bandwidth));
        }

        return diffList;
    }
}
