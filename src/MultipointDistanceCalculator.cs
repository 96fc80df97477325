/*
 * Turns plate geometry into the spacing between measurement points inside a well, in instrument
 * units, and maps between point grid positions and offsets. The container-based GetPointDistance
 * checks that the step is a bottom-reading measurement, then passes the container's dimensions,
 * plate adapter height and bottom distance limits down a chain: the distance from the well bottom
 * to the bottom optics, a distance-dependent safety zone taken off both sides of the bottom
 * diameter, and the remaining diameter divided among the gaps between points. A beam-type variant
 * follows the same chain with fixed per-beam coefficients and no adapter height or distance
 * limits.
 */
using System;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public static class MultipointDistanceCalculator
    {
        /// <summary>
        /// Gets the distance between two points on a circle (in hundreds of a millimeter for instrument)
        /// </summary>
        /// <param name="parms">Measurement parameters</param>
        /// <returns>Distance between points in instrument units</returns>
        public static uint GetPointDistance(MeasurementParameterContainer parms)
        {
            // The container must supply both geometry and a step, because the step type decides
            // whether the calculation is allowed at all.
            if (parms == null || parms.Dimensions == null || parms.DomainStep == null)
            {
                throw new ArgumentNullException("Measurement parms is null or some necessary property is null");
            }

            // The as-cast gives null for any other step type, which the next check turns into an
            // ArgumentException.
            MeasurementStep measure = parms.DomainStep as MeasurementStep;

            if (measure == null)
            {
                throw new ArgumentException("Domain step is not measurement step");
            }

            if (!measure.IsBottomReading())
            {
                throw new ArgumentException("Multipoint measurement: only bottom readings allowed.");
            }

            // PlateAdapterHeight is passed as the tray Z height, so an adapter raises the plate
            // and adds to the distance to the bottom optics.
            return GetPointDistance(parms.Dimensions.WellDiameterPointCount, parms.PlateAdapterHeight, parms.Dimensions.PlateHeight, parms.Dimensions.WellDepth, parms.Dimensions.WellBottomDiameter, parms.BottomMinDistance,
                parms.BottomMaxDistance);
        }

        /// <summary>
        /// Gets the distance between two points on a circle (in hundreds of a millimeter for instrument)
        /// only For plate.
        /// </summary>
        public static uint GetPointDistance(uint wellDiameterPointCount, uint trayZHeight, uint plateHeight, uint wellDepth, uint wellBottomDiameter, uint bottomMinDistance = 0, uint bottomMaxDistance = 0)
        {
            const uint bottomReadingPointDistance = 1;

            // A single point per diameter needs no spacing, so the min/max distance checks further
            // down are applied only when there are two or more points.
            if (wellDiameterPointCount > 1)
            {
                return GetBottomMeasurementPointDistance(wellDiameterPointCount, trayZHeight, plateHeight, wellDepth,
                                                         wellBottomDiameter, bottomMinDistance, bottomMaxDistance);
            }
        
            // One instrument unit is returned in that case, matching the 0.01 mm floor used by
            // CalculatePointDistanceMm.
            return bottomReadingPointDistance;
        }

        /// <summary>
        /// Beam variant: it has no adapter height and no bottom distance limits, so it never throws
        /// for distance.
        /// </summary>
        public static uint GetPointDistance(BeamType beamType, uint wellDiameterPointCount, uint plateHeight, uint wellDepth, uint wellBottomDiameter)
        {
            const uint bottomReadingPointDistance = 1;

            if (wellDiameterPointCount > 1)
            {
                return GetBeamMeasurementPointDistance(beamType, wellDiameterPointCount, plateHeight, wellDepth,
                                                       wellBottomDiameter);
            }

            return bottomReadingPointDistance;
            
        }

        public static uint GetBottomMeasurementPointDistance(uint wellDiameterPointCount, uint trayZHeight, uint plateHeight, uint wellDepth, uint wellBottomDiameter, uint bottomMinDistance, uint bottomMaxDistance)
        {
            decimal effectiveDiameter = CalculateBottomEffectiveDiameterMm(trayZHeight, plateHeight, wellDepth,
                                                                           wellBottomDiameter, bottomMinDistance, bottomMaxDistance);
            return CalculatePointDistance(effectiveDiameter, wellDiameterPointCount);
        }

        
        public static uint GetBeamMeasurementPointDistance(BeamType beamType, uint wellDiameterPointCount, uint plateHeight, uint wellDepth, uint wellBottomDiameter)  
        {
            decimal effectiveDiameter = GetBeamEffectiveDiameterMm(beamType, plateHeight, wellDepth,
                                                                   wellBottomDiameter);
            return CalculatePointDistance(effectiveDiameter, wellDiameterPointCount);
        }

        public static decimal GetBeamEffectiveDiameterMm(BeamType beamType, uint plateHeight, uint wellDepth, uint wellBottomDiameter)
        {
            // Zero is passed as the tray height, so the distance is plate height minus well depth
            // only.
            decimal distanceToBottomOpticsMm = CalculateDistanceToBottomOpticsMm(0, plateHeight, wellDepth);
            decimal wellBottomDiameterMm = wellBottomDiameter.ConvertInstrumentUnitsToMm();
            return CalculateBeamEffectiveDiameterMm(beamType, distanceToBottomOpticsMm, wellBottomDiameterMm);
        }

        /// <summary>
        /// This method calculates the Point Distance for Wellmeasurements using fluorospot extended meas mode algorithm 
        /// </summary>
        public static uint CalculatePointDistanceFluorospotEquivalentMeasurement(uint wellDiameter, uint diameterPointCount)
        {
            // This is the distance between two measurement when there are only one measurement point
            uint pointDistance = 1;
            // Integer arithmetic throughout; for example a well diameter of 660 with 4 points
            // gives (660 - 60) / 3 = 200, and any remainder is dropped.
            if (diameterPointCount > 1 && wellDiameter > 2)
            {
                uint effectiveDiameter = wellDiameter - 60; // Safety margin. Subtract 0.6 mm
                uint pointDiameterCount = diameterPointCount - 1;
                pointDistance = effectiveDiameter / pointDiameterCount;
            }

            return pointDistance;
        }

        public static uint CalculatePointDistance(decimal effectiveDiameter, uint diameterPointCount)
        {
            // Truncates rather than rounds: 2.756 mm becomes 275.6 and then 275 units.
            return (uint)Math.Truncate(CalculatePointDistanceMm(effectiveDiameter, diameterPointCount) * 100);
        }


        public static decimal CalculatePointDistanceMm(decimal effectiveDiameter, uint diameterPointCount)
        {
            var minPointDistance = new decimal(0.01);

            // This is the distance between two measurement when there are only one measurement point
            decimal pointDistance = minPointDistance;
            // With n points across the diameter there are n - 1 gaps; for example 5.5 mm and 3
            // points give 5.5 / 2 = 2.75 mm.
            if (diameterPointCount > 1)
            {
                uint pointDiameterCount = diameterPointCount - 1;
                
                // Calculated as the effective diameter (total diameter - safety zone) divided by the number of points in the diameter    
                decimal calculatedPointDistance = effectiveDiameter / pointDiameterCount;

                // A zero or negative effective diameter (safety zone wider than the well) falls
                // back to the 0.01 mm minimum instead of a non-positive spacing.
                if (calculatedPointDistance > minPointDistance)
                {
                    pointDistance = calculatedPointDistance;
                }
            }

            return pointDistance;
        }

        public static decimal CalculateBottomEffectiveDiameterMm(uint trayZHeight, uint plateHeight, uint wellDepth, uint wellBottomDiameter, uint bottomMinDistance, uint bottomMaxDistance)
        {
            decimal distanceToBottomOpticsMm = CalculateDistanceToBottomOpticsMm(trayZHeight, plateHeight, wellDepth);
            decimal wellBottomDiameterMm = wellBottomDiameter.ConvertInstrumentUnitsToMm();
            decimal bottomMinDistanceMm = bottomMinDistance.ConvertInstrumentUnitsToMm();
            decimal bottomMaxDistanceMm = bottomMaxDistance.ConvertInstrumentUnitsToMm();

            // Both limits are inclusive, so a distance exactly at the minimum or maximum passes; a
            // maximum of 0 rejects any positive distance.
            if (distanceToBottomOpticsMm < bottomMinDistanceMm)
            {
                throw new ArgumentException("Distance to bottom optics too small");
            }
            
            if (distanceToBottomOpticsMm > bottomMaxDistanceMm)
            {
                throw new ArgumentException("Too far from bottom optics");
            }

            return CalculateBottomEffectiveDiameterMm(distanceToBottomOpticsMm, wellBottomDiameterMm);
        }

        /// <summary>
        /// Calculates the distance to the bottom optics
        /// </summary>
        /// <param name="trayZHeight">the z position of the tray plate adapter (0 if no adapter)</param>
        /// <param name="plateHeight">in instrument units</param>
        /// <param name="wellDepth">in instrument units</param>
        /// <returns>Distance in millimeters</returns>
        public static decimal CalculateDistanceToBottomOpticsMm(uint trayZHeight, uint plateHeight, uint wellDepth)
        {
            // All three values are summed in instrument units before conversion; for example 0 +
            // 1440 - 1090 gives 350 units.
            return (trayZHeight + plateHeight - wellDepth).ConvertInstrumentUnitsToMm();
        }

        /// <summary>
        /// Calculates the effective diameter on the bottom of the well
        /// </summary>
        /// <param name="distanceToBottomOpticsMm">Distance to bottom optics in mm</param>
        /// <param name="wellBottomDiameterMm">Bottom well diameter in mm</param>
        /// <returns>Effective diameter in mm</returns>
        public static decimal CalculateBottomEffectiveDiameterMm(decimal distanceToBottomOpticsMm, decimal wellBottomDiameterMm)
        {
            // The zone is computed for one side and doubled because it is removed from both edges;
            // for example a 6.4 mm bottom with a 1.8 mm zone leaves 2.8 mm.
            decimal safetyZoneMm = CalculateBottomSafetyZoneMm(distanceToBottomOpticsMm) * 2;

            return wellBottomDiameterMm - safetyZoneMm;
        }

        public static decimal CalculateBeamEffectiveDiameterMm(BeamType beamType, decimal distanceToBottomOpticsMm, decimal wellBottomDiameterMm)
        {
            decimal safetyZoneMm = CalculateBeamSafetyZoneMm(beamType, distanceToBottomOpticsMm) * 2;

            return wellBottomDiameterMm - safetyZoneMm;
        }

        public static decimal CalculateBottomSafetyZoneMm(decimal d)
        {
            // A fourth-degree polynomial in the distance d, written in nested form, halved, plus a
            // fixed 0.3 mm.
            return ((((-0.001088325m * d + 0.093635558m) * d - 2.904633814m) * d + 38.38437012m) * d - 178.9897232m) / 2 +
                   0.3m;
        }

        /// <summary>
        /// Calculates the safety zone for the beam
        /// </summary>
        /// <param name="beamType">Type of beam</param>
        /// <param name="d">Distance to bottom optics</param>
        /// <returns>Calculated safety zone in mm</returns>
        public static decimal CalculateBeamSafetyZoneMm(BeamType beamType, decimal d)
        {
            decimal Q = 0;
            decimal R = 0;
            decimal S = 0;
            // Any beam type other than Round or Bar leaves all coefficients at zero, so the zone
            // is just the 0.3 mm constant.
            if (beamType == BeamType.Round)
            {
                Q = 0.02436m;
                R = 0.50744m;
                S = 5.64237m;
            }
            else if (beamType == BeamType.Bar)
            {
                Q = 0.03267m;
                R = 0.56511m;
                S = 4.14401m;
            }

            // Example for Round at d = 10: 2.436 - 5.0744 + 5.64237 = 3.00397, halved is 1.501985,
            // plus 0.3 gives about 1.80 mm.
            return (Q * d * d - R * d + S) / 2 + 0.3m;
        }

        public static bool CalculateWellPointCoordinates(MeasurementParameterContainer parms, uint column, uint row, out int x, out int y)
        {
            x = 0;
            y = 0;

            if (parms == null || parms.Dimensions == null)
            {
                throw new ArgumentNullException("Measurement parms is null");
            }

            // One point per diameter means the only point is the well centre, so (0, 0) is
            // returned without calling TransformCoordinates or the bottom-reading checks.
            if (parms.Dimensions.WellDiameterPointCount == 1)
            {
                return true;
            }

            double matrixX, matrixY;
            if (CommonHelpers.TransformCoordinates(parms.Dimensions.WellDiameterPointCount, column, row, out matrixX, out matrixY) == false)
            {
                return false;
            }

            // This overload recomputes the spacing on each call and inherits its exceptions for
            // non-bottom steps or out-of-range distances.
            uint pointDistance = GetPointDistance(parms);
            // Grid coordinates from CommonHelpers are scaled by the spacing and cast to int,
            // dropping any fraction; a matrix X of -1 with spacing 275 gives -275.
            x = (int)(pointDistance * matrixX);
            y = (int)(pointDistance * matrixY);

            return true;
        }

        /// <summary>
        /// Same mapping with a precomputed spacing, so it skips the single-point shortcut and all
        /// step validation.
        /// </summary>
        public static bool CalculateWellPointCoordinates(uint pointDistance, uint wellDiameterPointCount, uint column, uint row, out int x, out int y)
        {
            x = 0;
            y = 0;

            double matrixX, matrixY;
            if (CommonHelpers.TransformCoordinates(wellDiameterPointCount, column, row, out matrixX, out matrixY) == false)
            {
                return false;
            }

            x = (int)(pointDistance * matrixX);
            y = (int)(pointDistance * matrixY);

            return true;
        }

        public static bool TransformCoordinates(uint wellDiameterPointCount, uint pointDistance, int x, int y, out uint wpX, out uint wpY, bool origoBottomLeft = false)
        {
            // The int and uint operands are widened to long, so negative offsets such as -550 with
            // spacing 275 pass the check; a spacing of 0 throws DivideByZeroException here.
            if ((x % pointDistance) != 0)
            {
                throw new ArgumentException("Value wasn't devideable with point distance.", "x");
            }

            if ((y % pointDistance) != 0)
            {
                throw new ArgumentException("Value wasn't devideable with point distance.", "y");
            }

            // Reverses the scaling in CalculateWellPointCoordinates: -550 / 275 gives column -2.
            int col = (int)(x / pointDistance);
            int row = (int)(y / pointDistance);

            return CommonHelpers.TransformCoordinates(wellDiameterPointCount, col, row, out wpX, out wpY, origoBottomLeft);
        }
    }
}
