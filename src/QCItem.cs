using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A QC Item entity
    /// </summary>
    public class QCItem : Entity, IExtendedEntity<QCItem>
    {
        /// <summary>
        /// Orders
        /// </summary>
        public virtual List<QCOrderItem> OrderItems { get; set; }

        /// <summary>
        /// QC Item, All-item or Sample-source
        /// </summary>
        public QCSubject QCSubject { get; set; }

        /// <summary>
        /// Comparison Method
        /// </summary>
        public QCComparison Comparison { get; set; }

        /// <summary>
        /// XFactor
        /// </summary>
        public string XFactor { get; set; }

        /// <summary>
        /// YFactor
        /// </summary>
        public string YFactor { get; set; }

        /// <summary>
        /// Lower limit
        /// </summary>
        public string LowerLimit { get; set; }

        /// <summary>
        /// Upper limit
        /// </summary>
        public string UpperLimit { get; set; }

        /// <summary>
        /// Center point limit
        /// </summary>
        public string CenterPoint { get; set; }

        /// <summary>
        /// Maximum deviation
        /// </summary>
        public string MaxDeviation { get; set; }

        /// <summary>
        /// R2 limit
        /// </summary>
        public string R2Limit { get; set; }

        /// <summary>
        /// Color to display in Pass condition
        /// </summary>
        public int ColorPassed { get; set; }

        /// <summary>
        /// Color to display in Fail condition
        /// </summary>
        public int ColorFailed { get; set; }

        /// <summary>
        /// Text to display in the Pass condition
        /// </summary>
        public string TextPassed { get; set; }

        /// <summary>
        /// Text to display in the Fail condition
        /// </summary>
        public string TextFailed { get; set; }

        /// <summary>
        /// Returns the entity name
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [IgnoreDataMember]
        public string Name { get { return "QCItem"; } }

        /// <summary>
        ///  Constructor
        /// </summary>
        public QCItem()
        {
            // OrderItems starts as an empty list so that IsRuleComplete can call Any() on it for
            // an Order rule. If it is later set to null, that call throws, while GetQCOrderItems
            // returns an empty list instead.
            OrderItems = new List<QCOrderItem>();

            // Every formula, limit and text starts as an empty string rather than null. A new item
            // therefore fails the IsNullOrEmpty checks in IsRuleComplete for every subject except
            // those reaching its default branch.
            XFactor = string.Empty;
            YFactor = string.Empty;
            LowerLimit = string.Empty;
            UpperLimit = string.Empty;
            CenterPoint = string.Empty;
            MaxDeviation = string.Empty;
            R2Limit = string.Empty;
            TextFailed = string.Empty;
            TextPassed = string.Empty;
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>A list of properties</returns>
        public virtual IList<IProperty> Extract()
        {
            // Id and Name are not listed here, although EntityDiff compares them. OrderItems is
            // the only entry given the extra true argument, as in EntityDiff.
            return new List<IProperty>
                       {
                           Property.Create("QCSubject", QCSubject),
                           Property.Create("Comparison", Comparison),
                           Property.Create("XFactor", XFactor),
                           Property.Create("YFactor", YFactor),
                           Property.Create("LowerLimit", LowerLimit),
                           Property.Create("UpperLimit", UpperLimit),
                           Property.Create("CenterPoint", CenterPoint),
                           Property.Create("MaxDeviation", MaxDeviation),
                           Property.Create("R2Limit", R2Limit),
                           Property.Create("ColorPassed", ColorPassed),
                           Property.Create("ColorFailed", ColorFailed),
                           Property.Create("TextPassed", TextPassed),
                           Property.Create("TextFailed", TextFailed),
                           Property.Create("OrderItems", OrderItems, true)
                       };
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null other is let through to EntityDiff. Only a non-null object of another type is
            // rejected.
            if (other != null && !(other is QCItem))
            {
                throw new ArgumentException(
                    string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(QCItem).Name),
                    "other");
            }

            // The as-cast can only yield null here when other itself was null, because any other
            // type has already thrown.
            return EntityDiff(other as QCItem);
        }

        /// <summary>
        /// Default Diff algorithm for Entity Pattern classes. These classes have no Name property.
        /// </summary>
        /// <param name="other">Object to compare to</param>
        /// <returns>A diff list of properties</returns>
        public virtual IList<IDiffProperty> EntityDiff(QCItem other)
        {
            RejectNullList diffProp = new RejectNullList();

            if (other != null)
            {
                // Name is a constant, so between two QCItems this entry never shows a change. Id
                // and the QC fields carry the real differences.
                diffProp.Add(DiffProperty.Create("Id", Id, other.Id));
                diffProp.Add(DiffProperty.Create("Name", Name, other.Name));

                diffProp.Add(DiffProperty.Create("QCSubject", QCSubject, other.QCSubject));
                diffProp.Add(DiffProperty.Create("Comparison", Comparison, other.Comparison));
                diffProp.Add(DiffProperty.Create("XFactor", XFactor, other.XFactor));
                diffProp.Add(DiffProperty.Create("YFactor", YFactor, other.YFactor));
                diffProp.Add(DiffProperty.Create("LowerLimit", LowerLimit, other.LowerLimit));
                diffProp.Add(DiffProperty.Create("UpperLimit", UpperLimit, other.UpperLimit));
                diffProp.Add(DiffProperty.Create("CenterPoint", CenterPoint, other.CenterPoint));
                diffProp.Add(DiffProperty.Create("MaxDeviation", MaxDeviation, other.MaxDeviation));
                diffProp.Add(DiffProperty.Create("R2Limit", R2Limit, other.R2Limit));
                diffProp.Add(DiffProperty.Create("ColorPassed", ColorPassed, other.ColorPassed));
                diffProp.Add(DiffProperty.Create("ColorFailed", ColorFailed, other.ColorFailed));
                diffProp.Add(DiffProperty.Create("TextPassed", TextPassed, other.TextPassed));
                diffProp.Add(DiffProperty.Create("TextFailed", TextFailed, other.TextFailed));
                // The child collection is compared with the same true flag that Extract uses for
                // it.
                diffProp.Add(DiffProperty.Create("OrderItems", OrderItems, other.OrderItems, true));
            }
            else
            {
                // With nothing to compare against, only the order items are reported, paired with
                // null. The scalar fields are left out of the result.
                diffProp.Add(DiffProperty.Create("OrderItems", OrderItems, null, true));
            }

            return diffProp;
        }
    }
}
