using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A filter used in luminometric measurements.
    /// </summary>
    public class LuminometricFilter  : Entity, IExtendedEntity<LuminometricFilter>
    {
        /// <summary>
        /// Gets or sets the LuminometricFilter FilterPosition.
        /// </summary>
        /// <value>
        /// The FilterPosition.
        /// </value>
        public int FilterPosition { get; set; }

        /// <summary>
        /// Gets or sets the LuminometricFilter Wavelength.
        /// </summary>
        /// <value>
        /// The Wavelength.
        /// </value>
        public int Wavelength { get; set; }

        /// <summary>
        /// Gets or sets the LuminometricFilter Bandwidth.
        /// </summary>
        /// <value>
        /// The Bandwidth.
        /// </value>
        public int Bandwidth { get; set; }

        /// <summary>
        /// Gets or sets the LuminometricFilter Name.
        /// </summary>
        /// <value>
        /// The Name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public IList<IProperty> Extract()
        {
            // Id is not extracted here, although EntityDiff compares it, so the two methods cover
            // different property sets.
            return new List<IProperty> {
                Property.Create<int>("FilterPosition", FilterPosition),
                Property.Create<int>("Wavelength", Wavelength),
                Property.Create<int>("Bandwidth", Bandwidth),
                Property.Create<string>("Name", Name)
            };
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
            // A null argument passes this check and yields an empty list from EntityDiff; only a
            // non-null object of another type throws.
            if ((other != null) && !(other is LuminometricFilter))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(LuminometricFilter).Name), "other");
            }

            // After the check, the cast is null only when other itself was null.
            return EntityDiff(other as LuminometricFilter);
        }


        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(LuminometricFilter other)
        {
            // When other is null nothing is added, so the returned list is empty.
            RejectNullList properties = new RejectNullList();
            if (other != null)
            {
                // Id and Name come first here, while Extract puts Name last; consumers should not
                // rely on the two orders matching.
                properties.Add(DiffProperty.Create<Guid>("Id", Id, other.Id));
                properties.Add(DiffProperty.Create<string>("Name", Name, other.Name));

                properties.Add(DiffProperty.Create<int>("FilterPosition", FilterPosition, other.FilterPosition));
                properties.Add(DiffProperty.Create<int>("Wavelength", Wavelength, other.Wavelength));
                properties.Add(DiffProperty.Create<int>("Bandwidth", Bandwidth, other.Bandwidth));
            }

            return properties;
        }
    }
}
