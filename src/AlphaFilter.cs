/*
 * Describes one filter of an alpha measurement by position, wavelength, bandwidth and name, and
 * turns it into property lists for comparison. Extract yields a flat list of property entries.
 * Diff checks the runtime type of its argument and hands the typed comparison to EntityDiff, which
 * pairs each field of this filter with the matching field of the other.
 */
namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;

    using Platform.Domain;

    public class AlphaFilter : Entity, IExtendedEntity<AlphaFilter>
    {
        #region Public Properties

        public int FilterPosition { get; set; }

        public int Wavelength { get; set; }

        public int Bandwidth { get; set; }

        public string Name { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Yields exactly three entries, FilterPosition, Wavelength and Bandwidth, in that order;
        /// Name and Id are not in this list.
        /// </summary>
        public IList<IProperty> Extract()
        {
            return new List<IProperty>
                       {
                                 Platform.Domain.Property.Create("FilterPosition", this.FilterPosition),
                                 Platform.Domain.Property.Create("Wavelength", this.Wavelength),
                                 Platform.Domain.Property.Create("Bandwidth", this.Bandwidth)
                       };
        }

        /// <summary>
        /// A non-null argument of another class throws ArgumentException, while a null argument is
        /// passed on as null, so EntityDiff returns an empty list.
        /// </summary>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            var otherFilter = other as AlphaFilter;

            if (other != null && otherFilter == null)
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(AlphaFilter).Name), "other");
            }

            return this.EntityDiff(otherFilter);
        }

        public IList<IDiffProperty> EntityDiff(AlphaFilter other)
        {
            var diffProperties = new RejectNullList();

            // With no counterpart nothing is compared, and the newly created list is returned
            // empty.
            if (other != null)
            {
                diffProperties.Add(DiffProperty.Create("Id", this.Id, other.Id));
                diffProperties.Add(DiffProperty.Create("Name", this.Name, other.Name));
                diffProperties.Add(DiffProperty.Create("FilterPosition", this.FilterPosition, other.FilterPosition));
                diffProperties.Add(DiffProperty.Create("Wavelength", this.Wavelength, other.Wavelength));
                diffProperties.Add(DiffProperty.Create("Bandwidth", this.Bandwidth, other.Bandwidth));
            }

            return diffProperties;
        }
        #endregion
    }
}
