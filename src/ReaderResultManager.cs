/*
 * Supplies the reader's result manager, which asks the inherited Rules which step types may be
 * added as results.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class ReaderResultManager : ResultManager
    {
        public ReaderResultManager(IDomainStepCreator domainStepCreator) : base(domainStepCreator)
        {
        }
        public override IEnumerable<StepType> GetAllowedResultSteps(Step parent = null)
        {
            List<StepType> resultTypes = new List<StepType>();
            // With a parent, the parent's ancestor step types constrain the choice; without one,
            // an empty list is used.
            if ( parent != null )
            {
                resultTypes.AddRange(Rules.GetAvailableStepTypes(parent.GetParentStepTypes()));
                return resultTypes;
            }

            return Rules.GetAvailableStepTypes(new List<StepType>());
        }
    }
}
