/*
 * Pairs an excitation TRFFilter with an emission TRFFilter and adds delay and integration values.
 * Extract reports the two filters and the two numbers. Diff checks the argument's type and then
 * calls EntityDiff, which compares the scalar fields and passes both filter references on with the
 * extra true argument. TRFFilterMeasurementStep reaches this comparison through its "Filters"
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain;

[Serializable]
public class TRFFilterPair : Entity, IExtendedEntity<TRFFilterPair>
{
    /// <summary>
    /// Name is read-only and always returns the same text, so the Name entry in EntityDiff always
    /// compares two equal strings.
    /// </summary>
    public string Name
    {
        get
        {
            return "TRFFilterPair";
        }
    }

    public virtual TRFFilter ExcitationFilter { get; set; }

    public virtual TRFFilter EmissionFilter { get; set; }

    public int Delay { get; set; }

    public int Integration { get; set; }

    public IList<IProperty> Extract()
    {
        // Name and Id are not included here, although EntityDiff compares both.
        return new List<IProperty>
        {
            Property.Create("ExcitationFilter", ExcitationFilter),
            Property.Create("EmissionFilter", EmissionFilter),
            Property.Create("Delay", Delay),
            Property.Create("Integration", Integration),
        };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        if (other != null && !(other is TRFFilterPair))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(TRFFilterPair).Name} required.",
                "other");
        }

        return EntityDiff(other as TRFFilterPair);
    }

    public IList<IDiffProperty> EntityDiff(TRFFilterPair other)
    {
        // Comparing with nothing still produces entries: the two filter references are compared
        // against null in the else branch, while the scalar fields are skipped.
        IList<IDiffProperty> diffList = new RejectNullList();
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("Id", Id, other.Id));
            diffList.Add(DiffProperty.Create("Name", Name, other.Name));
            diffList.Add(DiffProperty.Create("Delay", Delay, other.Delay));
            diffList.Add(DiffProperty.Create("Integration", Integration, other.Integration));
            diffList.Add(DiffProperty.Create("ExcitationFilter", ExcitationFilter, other.ExcitationFilter, true));
            diffList.Add(DiffProperty.Create("EmissionFilter", EmissionFilter, other.EmissionFilter, true));
        }
        else
        {
            diffList.Add(DiffProperty.Create("ExcitationFilter", ExcitationFilter, null as TRFFilter, true));
            diffList.Add(DiffProperty.Create("EmissionFilter", EmissionFilter, null as TRFFilter, true));
        }

        return diffList;
    }
}
