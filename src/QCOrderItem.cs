using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A QC Order Item entity
    /// </summary>
    public class QCOrderItem : Entity, IExtendedEntity<QCOrderItem>
    {
        /// <summary>
        /// Order number
        /// </summary>
        public int OrderNumber { get; set; }

        /// <summary>
        /// QC Order Item, integer, All-item or Sample-source
        /// </summary>
        public string Item { get; set; }

        /// <summary>
        /// Returns the entity name
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [IgnoreDataMember]
        public string Name { get { return "QCOrderItem"; } }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>A list of properties</returns>
        public virtual IList<IProperty> Extract()
        {
            // Item has no constructor default, so it is null until set. Id and Name appear only in
            // EntityDiff, not here.
            return new List<IProperty>
                       {
                           Property.Create("Item", Item),
                           Property.Create("OrderNumber", OrderNumber)
                       };
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null other is let through to EntityDiff. Only a non-null object of another type
            // throws.
            if (other != null && !(other is QCOrderItem))
            {
                throw new ArgumentException(
                    string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof (QCOrderItem).Name),
                    "other");
            }

            return EntityDiff(other as QCOrderItem);
        }

        /// <summary>
        /// Default Diff algorithm for Entity Pattern classes. These classes have no Name property.
        /// </summary>
        /// <param name="other">Object to compare to</param>
        /// <returns>A diff list of properties</returns>
        public virtual IList<IDiffProperty> EntityDiff(QCOrderItem other)
        {
            RejectNullList diffProp = new RejectNullList();

            // Unlike QCItem.EntityDiff, a null other yields an empty list here, because this
            // entity has no child collection to report.
            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("Id", Id, other.Id));
                // Name is a constant, so this entry never differs between two QCOrderItems.
                diffProp.Add(DiffProperty.Create("Name", Name, other.Name));
                diffProp.Add(DiffProperty.Create("Item", Item, other.Item));
                diffProp.Add(DiffProperty.Create("OrderNumber", OrderNumber, other.OrderNumber));
            }

            return diffProp;
        }
    }
}
