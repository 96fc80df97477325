using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// It defines the setting options for curve fit graph.
    /// </summary>
    public class CurveFitGraphSetting : Entity, IExtendedEntity<CurveFitGraphSetting>
    {
        /// <summary>
        /// Intializes a new instance of the <see cref="CurveFitGraphSetting"/> class.
        /// </summary>
        public CurveFitGraphSetting()
        {
            // Defaults are linear axes, replicates shown, unknowns hidden and a non-null Title.
            this.XScale = ScaleType.Linear;
            this.YScale = ScaleType.Linear;
            this.ShowUnknowns = false;
            this.ShowReplicates = true;
            this.Title = string.Empty;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [NotMapped]
        [XmlIgnore]
        [IgnoreDataMember]
        public string Name
        {
            // This is a fixed name with no setter, so it is excluded from mapping and
            // serialization.
            get { return "CurveFitGraphSetting"; }
        }

        /// <summary>
        /// Gets or sets the sample group.
        /// </summary>
        /// <value>
        /// The sample group.
        /// </value>
        public virtual SampleGroup SampleGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether log transformation of X axis.
        /// </summary>
        /// <value>
        /// <c>true</c> if log transform the X axis; otherwise, <c>false</c>.
        /// </value>
        public ScaleType XScale { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether log transformation of Y axis.
        /// </summary>
        /// <value>
        /// <c>true</c> if  log transform the Y axis; otherwise, <c>false</c>.
        /// </value>
        public ScaleType YScale { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether show unknowns.
        /// </summary>
        /// <value>
        ///   <c>true</c> if show unknowns; otherwise, <c>false</c>.
        /// </value>
        public bool ShowUnknowns { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the graph shows replicates.
        /// </summary>
        /// <value>
        /// <c>true</c> if show replicates; otherwise, <c>false</c>.
        /// </value>
        public bool ShowReplicates { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Extract the property set of the entity into a list of IProperty
        /// </summary>
        /// <returns>List of properties.</returns>
        public IList<IProperty> Extract()
        {
            var result = new List<IProperty>();
            // Property names here must match those in EntityDiff so that extracted and diffed
            // entries correspond. SampleGroup takes an extra false argument in both places; keep
            // the two lists in step when adding a property.
            result.Add(Property.Create("XScale", this.XScale));
            result.Add(Property.Create("YScale", this.YScale));
            result.Add(Property.Create("ShowUnknowns", this.ShowUnknowns));
            result.Add(Property.Create("ShowReplicates", this.ShowReplicates));
            result.Add(Property.Create("Title", this.Title));
            result.Add(Property.Create("SampleGroup", this.SampleGroup, false));
            return result;
        }

        /// <summary>
        /// Given another IExtendedEntity, return the list IDiffProperty between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null is allowed and gives an empty diff. Anything that is not a CurveFitGraphSetting
            // throws ArgumentException naming both types.
            if ((other != null) && !(other is CurveFitGraphSetting))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(CurveFitGraphSetting).Name), "other");
            return this.EntityDiff(other as CurveFitGraphSetting);
        }

        /// <summary>
        /// give another entity, return the list of diff properties between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public IList<IDiffProperty> EntityDiff(CurveFitGraphSetting other)
        {
            var result = new RejectNullList();
            // A null other yields an empty list rather than an error.
            if (other != null)
            {
                result.Add(DiffProperty.Create("XScale", this.XScale, other.XScale));
                result.Add(DiffProperty.Create("YScale", this.YScale, other.YScale));
                result.Add(DiffProperty.Create("ShowUnknowns", this.ShowUnknowns, other.ShowUnknowns));
                result.Add(DiffProperty.Create("ShowReplicates", this.ShowReplicates, other.ShowReplicates));
                result.Add(DiffProperty.Create("Title", this.Title, other.Title));
                result.Add(DiffProperty.Create("SampleGroup", this.SampleGroup, other.SampleGroup, false));
            }
            return result;
        }
    }
}
