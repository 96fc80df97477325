/*
 * Holds, per plate of a layout, the plate geometry converted to instrument units and the list of
 * wells to measure, and exposes those of whichever plate the base class marks as current.
 * InitializeLayoutData fills both dictionaries and hands the plate ids to the base class; when the
 * current plate changes, UpdateAfterPlateChange replaces CurrentArea with a copy of that plate's
 * well list. Geometry for the current plate falls back to the default template's dimensions when
 * the id has no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class PlateLayoutData : LayoutData
    {
        /// <summary>
        /// Keyed by plate id; each list holds the well positions to measure on that plate.
        /// </summary>
        private readonly Dictionary<Guid, List<Point2D>> _area = new Dictionary<Guid, List<Point2D>>();
        private readonly Dictionary<Guid, PlateDimensions> _plateDimensions = new Dictionary<Guid, PlateDimensions>();
        /// <summary>
        /// Used only by GetCurrentPlateDimensions when the current plate id has no entry.
        /// </summary>
        private PlateDimensions _defaultPlateDimensions;

        public PlateLayoutData()
        {
            CurrentArea = new List<Point2D>();
        }

        public override List<Point2D> CurrentArea { get; set; }

        /// <summary>
        /// Initializes the layout data.
        /// </summary>
        /// <param name="plateLayout">Plate layout.</param>
        /// <returns>True whether the initialization was successful false otherwise.</returns>
        public override bool InitializeLayoutData(PlateLayout plateLayout)
        {
            bool result = false;

            _defaultPlateDimensions = CalculatePlateDimensions(plateLayout.DefaultPlateTemplate);
            var plateIds = new List<Guid>();
            // Ordering by PlateNumber fixes the order of the ids passed to InitializePlateIds,
            // whatever order the layout stores its plates in.
            foreach (var plate in plateLayout.Plates.OrderBy(x => x.PlateNumber))
            {
                plateIds.Add(plate.Id);
                _plateDimensions[plate.Id] = CalculatePlateDimensions(plate.PlateTemplate);
                
                // A plate with no filled wells gets all its positions, so an empty plate is
                // measured in full rather than skipped.
                if (plate.IsEmpty())
                {
                    _area[plate.Id] = plate.GetAllWellPositions().ToList();
                }
                else
                {
                    _area[plate.Id] = plate.GetNonEmptyWellPositions().ToList();
                }
            }

            // A layout with no plates returns false and never calls InitializePlateIds.
            if (plateIds.Count > 0)
            {
                InitializePlateIds(plateIds);

                result = true;
            }

            return result;
        }

        public PlateDimensions GetCurrentPlateDimensions()
        {
            PlateDimensions result;
            // TryGetValue avoids a KeyNotFoundException for an unknown current id;
            // GetPlateDimensions below has no such fallback.
            return (_plateDimensions.TryGetValue(CurrentPlateId, out result)) ? (result) : (_defaultPlateDimensions);
        }

        public IEnumerable<PointGuid> GetAllSelectedWells()
        {
            var result = new List<PointGuid>();
            foreach (var p in _area)
            {
                // Each position is tagged with its plate id so wells from different plates stay
                // distinct in the flattened list.
                result.AddRange(p.Value.Select((s) => new PointGuid(p.Key, s.X, s.Y)));
            }
 
            return result;
        }

        public IEnumerable<Point2D> GetSelectedWells(Guid plateId)
        {
            // Returns a copy, so callers can change the list without altering the stored area; an
            // unknown id throws KeyNotFoundException.
            return new List<Point2D>(_area[plateId]);
        }

        public PlateDimensions GetPlateDimensions(Guid plateId)
        {
            return _plateDimensions[plateId];
        }

        protected override void UpdateAfterPlateChange()
        {
            // Copies the stored list so edits to CurrentArea don't change the per-plate area.
            CurrentArea = new List<Point2D>(_area[CurrentPlateId]);
        }

        private PlateDimensions CalculatePlateDimensions(PlateTemplate template)
        {
            // Rows come from the Y well count and columns from the X well count.
            uint row = (uint)(template.WellCountY);
            uint col = (uint)(template.WellCountX);

            //Position of well A1 (in 1/100 mm) 
            uint a1X = CommonHelpers.ConvertMmToInstrumentUnits(template.WellA1PositionX);
            uint a1Y = CommonHelpers.ConvertMmToInstrumentUnits(template.WellA1PositionY);

            //Well to well size calculations.
            //Positions of the last column and of the last row (in 1/100 millimeters)
            uint lastWellX = a1X + CommonHelpers.ConvertMmToInstrumentUnits(template.WellSpacing * (col - 1));
            // Last position is the first position plus spacing times (count - 1); with 12 columns
            // and a spacing of 9 mm that is A1 plus 99 mm.
            uint firstWellLastRowY = a1Y + CommonHelpers.ConvertMmToInstrumentUnits(template.WellSpacing * (row - 1));

            uint wellBottomDiameter = CommonHelpers.ConvertMmToInstrumentUnits(template.WellBottomDiameter);
            uint plateHeight = CommonHelpers.ConvertMmToInstrumentUnits(template.PhysicalSizeZ);
            uint wellDepth = CommonHelpers.ConvertMmToInstrumentUnits(template.WellDepth);
            var settleDelay = template.GetSettleDelay();

            // Both FluoroSpot point counts default to 1 when the template leaves them unset.
            uint fluoroSpotPointDiameter = (uint)(template.WellDiameterFluoroSpotLux5nmPointCount ?? 1);
            uint fluoroSpotPointDiameterLux12 = (uint)(template.WellDiameterFluoroSpotLux12nmPointCount ?? 1);
            return new PlateDimensions(template.Type, col, row, a1X, a1Y, lastWellX, firstWellLastRowY, fluoroSpotPointDiameter, fluoroSpotPointDiameterLux12, (uint) template.WellDiameterPointCount, wellBottomDiameter, plateHeight, wellDepth, settleDelay);
        }
    }
}
