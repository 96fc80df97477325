/*
 * Represents one integer value with an enabled switch, held in a dose-response step's EDValues
 * list. Extract lists Value and Enabled, and Diff rejects any other entity type before EntityDiff
 * compares field by field. Name is a constant that is hidden from mapping and serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class EDValue : Entity, IExtendedEntity<EDValue>
    {
        [NotMapped]
        [XmlIgnore]
        [IgnoreDataMember]
        public string Name
        {
            get
            {
                return "EDValue";
            }
        }

        public int Value { get; set; }
        public bool Enabled { get; set; }

        public EDValue()
            : base()
        {
        }

        #region IExtendedEntityCollector Aggregator

        public virtual IList<IProperty> Extract()
        {
            return new List<IProperty>()
            {
                Property.Create<int>("Value", Value),
                Property.Create<bool>("Enabled", Enabled)
            };
        }

        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                if ((other is EDValue) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(EDValue).Name),
                        "other");
                }
            }

            return EntityDiff(other as EDValue);
        }

        public virtual IList<IDiffProperty> EntityDiff(EDValue other)
        {
            // A null other yields an empty list. Otherwise Id, Name, Value and Enabled are paired
            // in that order; for example, entries with Value 50 and 90 give a Value comparison
            // built from 50 and 90.
            RejectNullList Props = new RejectNullList();
            if (other != null)
            {
                Props.Add(DiffProperty.Create<Guid>("Id", Id, other.Id));
                Props.Add(DiffProperty.Create<string>("Name", Name, other.Name));
                Props.Add(DiffProperty.Create<int>("Value", Value, other.Value));
                Props.Add(DiffProperty.Create<bool>("Enabled", Enabled, other.Enabled));
            }

            return Props;
        }
        #endregion
    }
}
