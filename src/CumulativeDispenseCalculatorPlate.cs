using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Represents a calculator of dispensed volume for a plate
    /// </summary>
    public class CumulativeDispenseCalculatorPlate
    {
        /// <summary>
        /// Null marks a well that SetPlate did not select and that no single-well Dispense has
        /// touched. GetDispensedVolume passes that null through, while the dispense and free-volume
        /// code read it as 0.
        /// </summary>
        private uint? [,] _wells;
        /// <summary>
        /// Null and false both mean unselected. Only wells set to true receive the plate-wide
        /// Dispense.
        /// </summary>
        private bool? [,] _selection;        
        private Guid _plateId;
        /// <summary>
        /// This default applies when SetPlate is never called, but the parameterless constructor
        /// still leaves MaximumDispensableVolume at 0.
        /// </summary>
        private uint _maxFillPercent = 80;        

        /// <summary>
        /// Creates new object and set all properties to default values
        /// </summary>
        public CumulativeDispenseCalculatorPlate()
        {
            // Without SetPlate both counts stay 0, so the arrays stay null but are never indexed.
            // Every loop and bounds check stops first, and the array properties return null.
            MaximumDispensedVolume = 0;
            IsOverflow = false;
            WellCountX = 0;
            WellCountY = 0;
            WellVolume = 0;
        }

        /// <summary>
        /// Creates new object and sets properties to specified values
        /// </summary>
        /// <param name="plate">Plate information</param>
        /// <param name="maxFillPercent">>Maximum allowed percentage of the maximum volume in the well of the plate</param>
        public CumulativeDispenseCalculatorPlate(Plate plate, uint maxFillPercent = 80)
        {
            SetPlate(plate, maxFillPercent);
        }

        /// <summary>
        /// Gets or sets maximum allowed percentage of the maximum volume in the well of the plate
        /// </summary>
        public uint MaxFillPercent
        {
            get
            {
                return _maxFillPercent;
            }

            set
            {
                _maxFillPercent = value;
                // Integer division truncates: a WellVolume of 999 at 80 percent gives 79920 / 100
                // = 799.
                MaximumDispensableVolume = WellVolume * _maxFillPercent / 100;
            }            
        }

        /// <summary>
        /// Cumulative volume in nanoliters to dispense to wells
        /// </summary>
        public uint? [,] CumulativeVolumes
        {
            get
            {
                // Returns null until a plate with nonzero dimensions is set. Otherwise the result
                // is a fresh copy, so callers cannot alter the tracked volumes through it.
                if (WellCountX == 0 || WellCountY == 0)
                    return null;

                uint?[,] wells = new uint?[WellCountX, WellCountY];
                for (int i = 0; i < WellCountX; ++i)
                {
                    for (int j = 0; j < WellCountY; ++j)
                    {
                        wells[i,j] = _wells[i,j];
                    }
                }
                return wells;
            }            
        }

        /// <summary>
        /// True if the well has content
        /// </summary>
        public bool?[,] SelectedWells
        {
            get
            {
                // Follows the same null rule and copying as CumulativeVolumes.
                if (WellCountX == 0 || WellCountY == 0)
                    return null;

                bool?[,] selection = new bool?[WellCountX, WellCountY];
                for (int i = 0; i < WellCountX; ++i)
                {
                    for (int j = 0; j < WellCountY; ++j)
                    {
                        selection[i, j] = _selection[i, j];
                    }
                }
                return selection;
            }
        }

        /// <summary>
        /// Number of wells across the X axis of the plate
        /// </summary>
        public int WellCountX { get; private set; }

        /// <summary>
        /// Number of wells across the Y axis of the plate
        /// </summary>
        public int WellCountY { get; private set; }

        /// <summary>
        /// Maximum volume in nanoliters in the well of the plate
        /// </summary>
        public uint WellVolume { get; private set; }

        /// <summary>
        /// Maximum volume in nanoliters which can be dispensed to the wells of the plate (calculated from the MaxFillPercent and WellVolume)
        /// </summary>
        public uint MaximumDispensableVolume { get; private set; }

        /// <summary>
        /// Maximum volume in nanoliters that has been dispensed to one well so far
        /// </summary>
        public uint MaximumDispensedVolume { get; private set; }

        /// <summary>
        /// Flag indicating if there has been a unsuccessful dispense, 
        /// because to much volume would have been dispensed in the well
        /// </summary>
        public bool IsOverflow { get; private set; }

        /// <summary>
        /// Prepares calculator for usage
        /// </summary>
        /// <param name="plate">Plate information</param>
        /// <param name="maxFillPercent">>Maximum allowed percentage of the maximum volume in the well of the plate</param>
        public void SetPlate(Plate plate, uint maxFillPercent = 80)
        {
            // Resets per-plate state so one calculator can be reused for another plate. The plate
            // and its PlateTemplate must not be null.
            MaximumDispensedVolume = 0;
            IsOverflow = false;

            _plateId = plate.Id;
            _maxFillPercent = maxFillPercent;

            PlateTemplate template = plate.PlateTemplate;            
            // WellVolume must be assigned before MaxFillPercent below, because that setter derives
            // MaximumDispensableVolume from it. Swapping the two would keep the limit of the
            // previous plate.
            WellVolume = (uint)template.WellVolume;
            MaxFillPercent = maxFillPercent;
            WellCountX = template.WellCountX;
            WellCountY = template.WellCountY;
            _wells = new uint?[WellCountX, WellCountY];            
            _selection = new bool?[WellCountX, WellCountY];
                        
            bool isEmpty = true;

            // Only wells with content are selected and start at 0. Well locations must lie within
            // the template counts or indexing throws. Wells absent from plate.Wells stay
            // unselected.
            foreach (var well in plate.Wells)
            {
                if (!well.IsEmpty())
                {
                    isEmpty = false;
                    _wells[well.WellLocationX, well.WellLocationY] = 0;
                    _selection[well.WellLocationX, well.WellLocationY] = true;
                }
            }
            // If no well has content, every listed well is selected, so a blank plate is treated
            // as fully available.
            if (isEmpty)
            {
                foreach (var well in plate.Wells)
                {
                    _wells[well.WellLocationX, well.WellLocationY] = 0;
                    _selection[well.WellLocationX, well.WellLocationY] = true;
                }
            }
        }

        /// <summary>
        /// Calculates volume to be dispensed to the wells
        /// </summary>
        /// <param name="volume">Dispensed volume in nL</param>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <returns>Status (OK = true or Overflow = false)</returns>            
        public bool Dispense(uint volume, bool returnImmediatedly = true)
        {
            // Adds the volume to every selected well, walking X then Y. With returnImmediatedly,
            // the first overflow stops the walk and later wells keep their old volume, leaving the
            // plate partially dispensed.
            for (int i = 0; i < WellCountX; ++i)
            {
                for (int j = 0; j < WellCountY; ++j)
                {
                    if (_selection[i, j] != null && (bool)_selection[i, j])
                    {
                        uint currVolume;
                        currVolume = _wells[i, j] ?? 0;
                        currVolume += volume;
                        _wells[i, j] = currVolume;

                        // The high-water mark is updated before the limit check, so it includes an
                        // overflowing amount: with a limit of 160, a well at 150 plus 20 records
                        // 170.
                        if (currVolume > MaximumDispensedVolume)
                        {
                            MaximumDispensedVolume = currVolume;
                        }
                        if (currVolume > MaximumDispensableVolume)
                        {
                            IsOverflow = true;
                            if (returnImmediatedly)
                                return false;
                        }
                    }
                }                
            }            
            // IsOverflow stays set until SetPlate, so every later call returns false even when
            // that call fitted.
            return !IsOverflow;
        }        

        /// <summary>
        /// Calculates volume to be dispensed to the well
        /// </summary>
        /// <param name="coordinate">Coordinate of the well to dispense</param>
        /// <param name="volume">Volume to be dispensed in nanoliter</param>
        /// <returns>Status (OK = true or Overflow = false)</returns>
        public bool Dispense(WellCoordinate coordinate, uint volume)
        {
            // Works on any in-range well, selected or not, and makes an untracked well tracked.
            // Out-of-range coordinates change nothing and only report the current overflow state.
            if (coordinate.X >= 0 && coordinate.X < WellCountX && coordinate.Y >= 0 && coordinate.Y < WellCountY)
            {
                uint currVolume;
                currVolume = _wells[coordinate.X, coordinate.Y] ?? 0;
                currVolume += volume;
                _wells[coordinate.X, coordinate.Y] = currVolume;

                if (currVolume > MaximumDispensedVolume)
                {
                    MaximumDispensedVolume = currVolume;
                }

                if (currVolume > MaximumDispensableVolume)
                {
                    IsOverflow = true;
                }                
            }
            return !IsOverflow;
        }

        /// <summary>
        /// Gets dispensed volume (in nano liters) for the selected well
        /// </summary>
        /// <param name="x">Column index of the well</param>
        /// <param name="y">Row index of the well</param>
        /// <returns>Total dispensed volume so far in nano liters</returns>
        public uint? GetDispensedVolume(int x, int y)
        {
            if (x >= 0 && x < WellCountX && y >= 0 && y < WellCountY)
            {
                // Returns null for a well that was never selected nor dispensed to, which
                // distinguishes it from a tracked well at 0.
                return _wells[x, y];
            }
            return null;
        }

        /// <summary>
        /// Gets volume which can still be dispensed to the wells
        /// </summary>
        /// <param name="area">WellLocation collection of the selected area</param>
        /// <returns>Free volume in nL, or null if no well of the area belongs to this plate</returns>
        public uint? GetFreeVolume(IEnumerable<WellLocation> area = null)
        {
            uint? minFreeVolume = null;
            // After any overflow the answer is 0 for every area, even one with no well on this
            // plate.
            if (IsOverflow)
            {
                minFreeVolume = 0;
            }
            else
            {
                if (area == null)
                {
                    // Without an area the fullest well bounds the headroom: a limit of 160000 with
                    // the fullest well at 120000 gives 40000.
                    minFreeVolume = MaximumDispensableVolume - MaximumDispensedVolume;
                }
                else
                {
                    foreach (WellLocation wellLocation in area)
                    {
                        // Entries for another plate, matched by Id, or without a coordinate are
                        // skipped. If none remain, the result stays null.
                        if (wellLocation.Plate != null && wellLocation.Plate.Id == _plateId && wellLocation.Coordinate != null)
                        {
                            if (wellLocation.Coordinate.X >= 0 && wellLocation.Coordinate.X < WellCountX && wellLocation.Coordinate.Y >= 0 && wellLocation.Coordinate.Y < WellCountY)
                            {
                                // Untracked wells count as empty, so their headroom is the full
                                // limit.
                                uint curVolume = _wells[wellLocation.Coordinate.X, wellLocation.Coordinate.Y] ?? 0;
                                uint freeVolume = MaximumDispensableVolume - curVolume;
                                // The smallest headroom in the area is what can still go to every
                                // one of its wells.
                                if (minFreeVolume == null || minFreeVolume.Value > freeVolume)
                                {
                                    minFreeVolume = freeVolume;
                                }
                            }
                        }
                    }
                }
            }
            return minFreeVolume;
        }
    }
}
