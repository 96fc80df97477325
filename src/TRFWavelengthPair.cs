using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines a wavelength pair.
    /// </summary>
    public class TRFWavelengthPair : Entity, IExtendedEntity<TRFWavelengthPair>
    {
        /// <summary>
        /// Get the Name of the extended entity.
        /// </summary>
        public string Name { get { return "TRFWavelengthPair"; } }

        /// <summary>
        /// Extract the property set of the entity into a list of IProperty
        /// </summary>
        /// <returns>List of properties.</returns>
        public IList<IProperty> Extract()
        {
            // Only the four measurement values are extracted; Id and Name are not in this list,
            // although EntityDiff compares them.
            return new List<IProperty>()
            {
                Property.Create("ExcitationWavelength", ExcitationWavelength),
                Property.Create("EmissionWavelength", EmissionWavelength),
                Property.Create("Delay", Delay),
                Property.Create("Integration", Integration)
            };
        }

        /// <summary>
        /// Given another IExtendedEntity, return the list IDiffProperty between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null argument is allowed and gives an empty list; any type other than
            // TRFWavelengthPair throws ArgumentException.
            if ((other != null) && !(other is TRFWavelengthPair))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(TRFWavelengthPair).Name), "other");
            return this.EntityDiff(other as TRFWavelengthPair);
        }

        /// <summary>
        /// give another entity, return the list of diff properties between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public IList<IDiffProperty> EntityDiff(TRFWavelengthPair other)
        {
            // This type has no base diff to extend, so the result starts as a new list.
            var result = new RejectNullList();
            // When other is null, no entries are added and an empty list is returned.
            if (other != null)
            {
                result.Add(DiffProperty.Create("Id", this.Id, other.Id));
                // Name is a fixed string, so two pairs always have the same Name.
                result.Add(DiffProperty.Create("Name", this.Name, other.Name));
                result.Add(DiffProperty.Create("ExcitationWavelength", this.ExcitationWavelength, other.ExcitationWavelength));
                result.Add(DiffProperty.Create("EmissionWavelength", this.EmissionWavelength, other.EmissionWavelength));
                // Delay and Integration are in tenths of a millisecond, so 25 means 2.5 ms; being
                // int, they default to 0 rather than null.
                result.Add(DiffProperty.Create("Delay", this.Delay, other.Delay));
                result.Add(DiffProperty.Create("Integration", this.Integration, other.Integration));
            }
            return result;
        }

        /// <summary>
        /// Excitation wavelength in 0.1nm.
        /// </summary>
        public int ExcitationWavelength { get; set; }

        /// <summary>
        /// Emission wavelength in 0.1nm.
        /// </summary>
        public int EmissionWavelength { get; set; }

        /// <summary>
        /// Delay time in 0.1ms.
        /// </summary>
        public int Delay { get; set; }

        /// <summary>
        /// Integration time in 0.1ms.
        /// </summary>
        public int Integration { get; set; }
    }
}
