using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A pair of excitation and emission wavelengths used in fluorescence measurements.
    /// </summary>
    public class FluorometricWavelengthPair : Entity, IExtendedEntity<FluorometricWavelengthPair>
    {
        /// <summary>
        /// The name of the entity type.
        /// </summary>
        public string Name { get { return "FluorometricWavelengthPair"; } }

        /// <summary>
        /// Gets or sets the excitation wavelength.
        /// </summary>
        /// <value>
        /// The excitation wavelength.
        /// </value>
        public int ExcitationWavelength { get; set; }

        /// <summary>
        /// Gets or sets the emission wavelength.
        /// </summary>
        /// <value>
        /// The emission wavelength.
        /// </value>
        public int EmissionWavelength { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public IList<IProperty> Extract()
        {
            // The list is built fresh rather than from a base Extract, and it holds only the two
            // wavelengths. Id and Name are not extracted, though EntityDiff compares them.
            List<IProperty> properties = new List<IProperty>();

            properties.Add(Property.Create<int>("ExcitationWavelength", ExcitationWavelength));
            properties.Add(Property.Create<int>("EmissionWavelength", EmissionWavelength));

            return properties;
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        /// <exception cref="ArgumentException">A parameter can not be null.</exception>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null is let through to EntityDiff. Any other type that is not a
            // FluorometricWavelengthPair throws.
            if ((other != null) && !(other is FluorometricWavelengthPair))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(FluorometricWavelengthPair).Name), "other");
            }

            return EntityDiff(other as FluorometricWavelengthPair);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(FluorometricWavelengthPair other)
        {
            // No base diff is used. With a null other nothing is added and the returned list is
            // empty.
            RejectNullList properties = new RejectNullList();
            if (other != null)
            {
                properties.Add(DiffProperty.Create("Id", Id, other.Id));
                // Name is a fixed, non-virtual string, so both sides always carry the same value
                // here.
                properties.Add(DiffProperty.Create("Name", Name, other.Name));

                properties.Add(DiffProperty.Create("ExcitationWavelength", ExcitationWavelength, other.ExcitationWavelength));
                properties.Add(DiffProperty.Create("EmissionWavelength", EmissionWavelength, other.EmissionWavelength));
            }

            return properties;
        }
    }
}
