/*
 * Holds one cutoff entry: an order number, a color, a category name and a formula. Extract returns
 * a fresh list of those four stored values. Diff checks the argument's type and forwards to
 * EntityDiff, which pairs each field with the other instance's value, adding Id and the constant
 * Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class CutoffLimit : Entity, IExtendedEntity<CutoffLimit>
    {
        /// <summary>
        /// Name is a constant. Its attributes make entity mapping and both the XML and the
        /// data-contract serializers skip it, and it takes part in EntityDiff but not in Extract.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [IgnoreDataMember]
        public string Name
        {
            get
            {
                return "CuttoffLimit";
            }
        }
        public int OrderNum { get; set; }
        public int Color { get; set; }
        public string CategoryName { get; set; }
        public string Formula { get; set; }

        public CutoffLimit()
            : base()
        {
        }

        #region IExtendedEntityCollector Aggregator
        public virtual IList<IProperty> Extract()
        {
            // Each call builds a new list, so an overriding subclass can append to the result
            // without touching anything shared.
            return new List<IProperty>()
            {
                Property.Create<int>("OrderNum",OrderNum),
                Property.Create<int>("Color",Color),
                Property.Create<string>("CategoryName",CategoryName),
                Property.Create<string>("Formula",Formula)
            };
        }

        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                // Only null or a CutoffLimit, including a subclass, gets through. Passing an
                // EDValue, for example, throws an ArgumentException naming the parameter "other".
                if ((other is CutoffLimit) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(CutoffLimit).Name),
                        "other");
                }
            }

            return this.EntityDiff(other as CutoffLimit);
        }

        public virtual IList<IDiffProperty> EntityDiff(CutoffLimit other)
        {
            // With a null other the list stays empty, so comparing against nothing gives no
            // entries from this class.
            RejectNullList Props = new RejectNullList();
            if (other != null)
            {
                Props.Add(DiffProperty.Create<Guid>("Id", Id, other.Id));
                Props.Add(DiffProperty.Create<string>("Name", Name, other.Name));
                Props.Add(DiffProperty.Create<int>("OrderNum", OrderNum, other.OrderNum));
                Props.Add(DiffProperty.Create<int>("Color", Color, other.Color));
                Props.Add(DiffProperty.Create<string>("CategoryName", CategoryName, other.CategoryName));
                Props.Add(DiffProperty.Create<string>("Formula", Formula, other.Formula));
            }

            return Props;
        }
        #endregion IExtendedEntityCollector Aggregator

    }
}
