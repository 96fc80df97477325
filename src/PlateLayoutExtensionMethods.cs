/*
 * Builds a one-plate layout from a template and lists the replicates of all wells in a layout.
 * CreatePlateLayoutForTemplate overwrites the layout's default template, sample groups and plates,
 * so any earlier contents are dropped.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain.Resources;
using Brimerel.MIP.Platform.Common;
using System.Linq;

namespace Brimerel.MIP.Reader.Domain
{
    public static class PlateLayoutExtensionMethods
    {
        public static void CreatePlateLayoutForTemplate(this PlateLayout layout, PlateTemplate template)
        {
            layout.DefaultPlateTemplate = template;
            layout.SampleGroups = new List<SampleGroup> {  new SampleGroup() { Id = Guid.NewGuid(), Name = Reader_Domain.DefaultSampleGroupName } };
            var plate = new Plate()
            {
                Id = Guid.NewGuid(),
                Name = Reader_Domain.DefaultPlateName,
                PlateNumber = 0,
                PlateTemplate = template,
            };
            layout.Plates = new List<Plate> { plate };
            
            // The plate is already in the list, so renaming it here changes the stored plate.
            if (template.Type == PlateTemplateType.Cuvette)
            {
                plate.Name = Reader_Domain.DefaultCuvetteName;
            }

            // Outer loop over X, inner over Y, so wells are added column by column; a 12 by 8
            // template yields 96 wells, each with a new Id and no sample data set.
            for (int i = 0; i < template.WellCountX; i++)
            {
                for (int j = 0; j < template.WellCountY; j++)
                {
                    var well = new Well()
                    {
                        Id = Guid.NewGuid(),                        
                        WellLocationX = i,
                        WellLocationY = j,
                    };
                    plate.Wells.Add(well);
                }
            }
        }

        public static List<Replicate> GetReplicates(this PlateLayout layout)
        {
            // One entry per well in plate then well order, with duplicates kept.
            return layout.Plates.SelectMany(e => e.Wells)
                .Select(e => e.Replicate).ToList();
        }
    }
}
