using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Helper methods for debugging purpose
    /// </summary>
    public static class DebugHelper
    {
        /// <summary>
        /// Returns string representation of area (layoutData object) or message that conversion is not implemented
        /// for this layout type        
        /// </summary>        
        /// <param name="layoutData">Layout data object</param>
        /// <param name="groupByPlates">Are the wells is grouped by plates</param>
        /// <returns>String representation of the layout or notice that feature is not implemented for the layout type</returns>
        public static string FormatAreaToString(LayoutData layoutData, bool groupByPlates = false)
        {
            // Only plate layouts can be formatted. Every other layout type gets the fixed notice
            // text instead of an exception.
            if (layoutData is PlateLayoutData)
            {
                PlateLayoutData platesData = layoutData as PlateLayoutData;
                // Counts queued plates from 0 in enumeration order, so the printed index is a
                // position in the queue, not an identifier.
                int plateIndex = 0;

                StringBuilder sb = new StringBuilder();
                foreach (Guid plateId in platesData.GetQueuedPlates())
                {
                    PlateDimensions plateDimensions = platesData.GetPlateDimensions(plateId);
                    sb.AppendLine(string.Format("Plate Index:{0} Columns:{1} Rows: {2}", plateIndex++, plateDimensions.Columns, plateDimensions.Rows));                    
                    sb.AppendLine(DebugHelp.FormatAreaToString(platesData.GetSelectedWells(plateId)));
                }

                return sb.ToString();
            }
            return "(Format area to string not implemented for this layout type)";
        }

        /// <summary>
        /// Debug output to be shown in the MIP's debug panel 
        /// </summary>
        public static string VisualizeArea(LayoutData layout)
        {
            if (layout is PlateLayoutData)
            {
                PlateLayoutData platesData = layout as PlateLayoutData;

                // Maps each queued plate id to (columns, rows), which is the shape
                // DebugHelp.VisualizeArea takes alongside the ids.
                var plateSizes = new Dictionary<Guid, Tuple<uint, uint>>();

                // The id sequence is read once from the queue and passed on with the size map, so
                // it decides the plate order of the output.
                var plateIds = layout.GetQueuedPlates();
                foreach (Guid plateId in plateIds)
                {
                    PlateDimensions dimensions = platesData.GetPlateDimensions(plateId);
                    plateSizes[plateId] = new Tuple<uint, uint>(dimensions.Columns, dimensions.Rows);
                }

                return DebugHelp.VisualizeArea(platesData.GetAllSelectedWells(), plateIds, plateSizes);
            }

            return "(VisualizeArea not implemented for this layout type)";
        }

        /// <summary>
        /// Debug output to be shown in the MIP's debug panel 
        /// </summary>
        public static string VisualizeAreaInCurrentPlate(LayoutData layout)
        {
            if (layout is PlateLayoutData)
            {
                PlateLayoutData platesData = layout as PlateLayoutData;

                // Only CurrentArea is drawn, sized to the current plate. Selections on other
                // plates do not appear.
                PlateDimensions plateDimensions = platesData.GetCurrentPlateDimensions();

                return DebugHelp.VisualizeArea(platesData.CurrentArea, plateDimensions.Columns, plateDimensions.Rows);
            }
            return "(VisualizeAreaInCurrentPlate not implemented for this layout type)";
        }

        public static void VisualizePlates(PlateLayout plateLayout)
        {
            int numberOfPlateLayoutPlates = plateLayout.Plates.Count;

            var plateLayoutTemplateType = plateLayout.DefaultPlateTemplate.Type;

            if (numberOfPlateLayoutPlates > 0)
            {
                foreach (Plate plate in plateLayout.Plates)
                {
                    var typeOfPlate = plate.PlateTemplate.Type;

                    // Convert to 2D array of wells:
                    Well[,] wellArray = DebugHelpers.WellsToArray(plate.Wells, plate.PlateTemplate.WellCountX, plate.PlateTemplate.WellCountY);
                }
            }
        }

        public static void VisualizePlates(PlateLayout plateLayout, IEnumerable<uint?[,]> cumulativeVolumes)
        {
            int numberOfPlateLayoutPlates = plateLayout.Plates.Count;

            var plateLayoutTemplateType = plateLayout.DefaultPlateTemplate.Type;
            var cumulList = cumulativeVolumes.ToList();

            if (numberOfPlateLayoutPlates > 0)
            {
                var plateIndex = 0;
                foreach (Plate plate in plateLayout.Plates)
                {
                    var typeOfPlate = plate.PlateTemplate.Type;

                    // Convert to 2D array of wells:
                    Well[,] wellArray = DebugHelpers.WellsToArray(plate.Wells, plate.PlateTemplate.WellCountX, plate.PlateTemplate.WellCountY);
                    plateIndex++;
                }
            }
        }
    }
}
