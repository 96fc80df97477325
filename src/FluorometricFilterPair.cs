/*
 * Holds one excitation/emission filter pairing: wavelengths, positions, two scaling factors and an
 * installation date, stored as a platform Entity. Extract gives the pair's values as named
 * properties. Diff checks that the argument is a FluorometricFilterPair, or null, and then calls
 * EntityDiff for a field-by-field comparison. The step classes call the same comparison through
 * their "FilterPairs" list entries. The two methods do not cover the same fields: Extract leaves
 * out Id, while EntityDiff compares Id first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

[Serializable]
public class FluorometricFilterPair : Entity, IExtendedEntity<FluorometricFilterPair>
{
    public virtual string Name { get; set; }

    public virtual int ExcitationWavelength { get; set; }

    public virtual int ExcitationPosition { get; set; }

    public virtual int EmissionWavelength { get; set; }

    public virtual int EmissionPosition { get; set; }

    /// <summary>
    /// The scaling factors are decimal, so values set here keep their exact decimal digits through
    /// Extract and Diff rather than passing through binary floating point.
    /// </summary>
    public virtual decimal ScalingFactorNormal { get; set; }

    public virtual decimal ScalingFactorSmall { get; set; }

    /// <summary>
    /// An unset installation date holds DateTime's default, the minimum date, and it is extracted
    /// and compared as that value.
    /// </summary>
    public virtual DateTime InstallationDate { get; set; }

    public IList<IProperty> Extract()
    {
        // A new list is built on every call, so the caller may add to it or change it without
        // affecting later calls. It always holds the same eight entries in this order.
        return new List<IProperty>
        {
            Property.Create("Name", Name),
            Property.Create("ExcitationWavelength", ExcitationWavelength),
            Property.Create("ExcitationPosition", ExcitationPosition),
            Property.Create("EmissionWavelength", EmissionWavelength),
            Property.Create("EmissionPosition", EmissionPosition),
            Property.Create("ScalingFactorNormal", ScalingFactorNormal),
            Property.Create("ScalingFactorSmall", ScalingFactorSmall),
            Property.Create("InstallationDate", InstallationDate),
        };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        if (other != null && !(other is FluorometricFilterPair))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(FluorometricFilterPair).Name} required.",
                "other");
        }

        return EntityDiff(other as FluorometricFilterPair);
    }

    public IList<IDiffProperty> EntityDiff(FluorometricFilterPair other)
    {
        // The list starts empty. When other is null no entries are added, so comparing a pair with
        // nothing returns an empty list.
        IList<IDiffProperty> diffList = new RejectNullList();
        if (other != null)
        {
            // Id is compared here even though Extract does not report it, so two pairs with the
            // same values but different Ids still produce an Id entry.
            diffList.Add(DiffProperty.Create("Id", Id, other.Id));
            diffList.Add(DiffProperty.Create("Name", Name, other.Name));
            diffList.Add(DiffProperty.Create("ExcitationWavelength", ExcitationWavelength, other.ExcitationWavelength));
            diffList.Add(DiffProperty.Create("ExcitationPosition", ExcitationPosition, other.ExcitationPosition));
            diffList.Add(DiffProperty.Create("EmissionWavelength", EmissionWavelength, other.EmissionWavelength));
            diffList.Add(DiffProperty.Create("EmissionPosition", EmissionPosition, other.EmissionPosition));
            diffList.Add(DiffProperty.Create("ScalingFactorNormal", ScalingFactorNormal, other.ScalingFactorNormal));
            diffList.Add(DiffProperty.Create("ScalingFactorSmall", ScalingFactorSmall, other.ScalingFactorSmall));
            diffList.Add(DiffProperty.Create("InstallationDate", InstallationDate, other.InstallationDate));
        }

        return diffList;
    }
}
