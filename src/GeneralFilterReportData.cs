using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// General data shown in filter reports.
    /// </summary>
    public class GeneralFilterReportData : Entity, IExtendedEntity<GeneralFilterReportData>
    {
        /// <summary>
        /// Gets the name of the entity type.
        /// </summary>
        /// <value>
        /// Name of the entity type.
        /// </value>
        [NotMapped]
        [XmlIgnore]
        [IgnoreDataMember]
        public string Name { get { return "GeneralFilterReportData"; } }

        /// <summary>
        /// Gets or sets the voltage (found in Filter Performance Test report).
        /// </summary>
        /// <value>
        /// The voltage.
        /// </value>
        public float Voltage { get; set; }
        
        /// <summary>
        /// Gets or sets the installation date.
        /// </summary>
        /// <value>
        /// The installation date.
        /// </value>
        public DateTime InstallationDate { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public virtual IList<IProperty> Extract()
        {
            // Only Voltage and InstallationDate are extracted. Id and Name are left out here but
            // compared in EntityDiff.
            return new List<IProperty>()
            {
                Property.Create<float>("Voltage", Voltage),
                Property.Create<DateTime>("InstallationDate", InstallationDate)
            };
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        /// <exception cref="System.ArgumentException">A parameter can not be null.</exception>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null is let through to EntityDiff. Any other type that is not a
            // GeneralFilterReportData throws.
            if ((other != null) && !(other is GeneralFilterReportData))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(GeneralFilterReportData).Name), "other");
            }

            return EntityDiff(other as GeneralFilterReportData);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public virtual IList<IDiffProperty> EntityDiff(GeneralFilterReportData other)
        {
            // No base diff is called. With a null other the returned list stays empty.
            RejectNullList properties = new RejectNullList();

            if (other != null)
            {
                properties.Add(DiffProperty.Create("Id", Id, other.Id));
                // Name is a fixed string that is neither mapped nor serialized, so this entry
                // always compares equal values.
                properties.Add(DiffProperty.Create("Name", Name, other.Name));

                // Voltage is passed as a raw float, with no rounding applied before the diff.
                properties.Add(DiffProperty.Create("Voltage", Voltage, other.Voltage));
                properties.Add(DiffProperty.Create("InstallationDate", InstallationDate, other.InstallationDate));
            }

            return properties;
        }
    }
}
