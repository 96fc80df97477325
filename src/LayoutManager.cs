/*
 * Keeps a reader session's editable plate layout in step with a set of lookup caches, and applies
 * edits to plates, sample groups, samples, specific blanks and replicates. EditLayout validates a
 * PlateLayout, stores it and rebuilds the caches; it is reached directly, through SetSession or
 * through SetState. The caches are a well array per plate indexed [x, y], well-id maps to wells
 * and owning plates, the flat list of samples found in wells, and a lazily filled map from sample
 * id to top-left well. Edits change the layout's own Plate, Well and Sample objects and then patch
 * the caches, while plate deletion rebuilds them completely. Deleting replicates ends with a
 * consistency pass, so a sample whose last replicate is gone, or whose specific blank was removed,
 * is deleted together with its blank.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Layout editor built on LayoutManagerBase; every public override works on _plateLayout and
    /// keeps the caches below in step, and IsExecutedMode, set by EditLayout, gates template and
    /// plate changes.
    /// </summary>
    public class LayoutManager : LayoutManagerBase
    {
        /// <summary>
        /// Format strings for generated plate names. Each is the resource text followed by a {0}
        /// slot that GenerateUniqueName fills with a running number, and GeneratePlateName picks
        /// one by whether the default template is a cuvette type.
        /// </summary>
        private static string cuvetteString = Brimerel.MIP.Reader.Domain.Resources.Reader_Domain.CuvetteText + " {0}";

        private static string plateString = Brimerel.MIP.Reader.Domain.Resources.Reader_Domain.PlateText + " {0}";

        /// <summary>
        /// Flat cache of every sample known to the manager, specific blanks included.
        /// LoadLocalCache fills it from the samples found in wells, one entry per id, and
        /// AddSample, AddSpecificBlank and the delete paths patch it afterwards. Samples returns
        /// this list itself, so callers see later edits.
        /// </summary>
        private readonly List<Sample> _allSamples = new List<Sample>();
        /// <summary>
        /// Maps a well id to the Plate that owns it; AddLocalCache fills it, and GetPlateByWellId
        /// and Convert read it to turn wells back into plate-qualified coordinates.
        /// </summary>
        private readonly Dictionary<Guid, Plate> _wellsInPlates = new Dictionary<Guid, Plate>();
        /// <summary>
        /// Maps a well id to the Well object; GetSampleTopLeft resolves the well ids stored in
        /// _sampleTopLefts through it.
        /// </summary>
        private readonly Dictionary<Guid, Well> _wellsByGuid = new Dictionary<Guid, Well>();
        /// <summary>
        /// Per-plate well grid indexed [x, y], sized from the plate template's WellCountX and
        /// WellCountY. Every scan over all wells walks these arrays rather than the layout's well
        /// lists, so the arrays must be rebuilt whenever plates are added or removed.
        /// </summary>
        private readonly Dictionary<Guid, Well[,]> _plates = new Dictionary<Guid, Well[,]>();
        /// <summary>
        /// Lazily filled map from sample id to the id of that sample's top-left well. Entries are
        /// dropped when a sample is removed through the cache helpers, and the whole map is cleared
        /// on every cache rebuild.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Guid> _sampleTopLefts = new ConcurrentDictionary<Guid, Guid>();
        /// <summary>
        /// Layout being edited. It is null until EditLayout succeeds, and many members throw
        /// LayoutManagerException while it is null.
        /// </summary>
        private PlateLayout _plateLayout;
        /// <summary>
        /// Session whose layout is edited. GetState and SetState need it, and
        /// IsSelectablePlateTemplate reads its instrument.
        /// </summary>
        private Session _session;

        private enum CopyType
        {
            None,
            Replicates,
            Samples
        }

        /// <summary>
        /// Returns a new list holding the layout's group objects. Adding to or removing from the
        /// result leaves the layout's list untouched, while edits to the group objects themselves
        /// are shared.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<SampleGroup> SampleGroups
        {
            get
            {
                if (this._plateLayout == null)
                {
                    throw new LayoutManagerException("PlateLayout is null");
                }

                if (this._plateLayout.SampleGroups == null)
                {
                    throw new LayoutManagerException("Samplegroups is null");
                }

                return new List<SampleGroup>(this._plateLayout.SampleGroups);
            }
        }

        /// <summary>
        /// Ordered by PlateNumber. The query is lazy, so enumerating it later reflects plates added
        /// or removed in the meantime.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Plate> Plates
        {
            get
            {
                if (this._plateLayout == null || this._plateLayout.Plates == null)
                {
                    throw new LayoutManagerException("PlateLayout is null");
                }

                return this._plateLayout.Plates.OrderBy(x => x.PlateNumber);
            }
        }

        /// <summary>
        /// Width of the default template in wells; AddLocalCache sizes the first dimension of each
        /// cached well array from the plate's template in the same way.
        /// </summary>
        public override int WellCountX
        {
            get
            {
                if (this._plateLayout == null)
                {
                    throw new LayoutManagerException("PlateLayout is null");
                }

                if (this._plateLayout.DefaultPlateTemplate == null)
                {
                    throw new LayoutManagerException("Platetemplate is null");
                }

                return this._plateLayout.DefaultPlateTemplate.WellCountX;
            }
        }

        /// <summary>
        /// Height of the default template, matching the second dimension of the cached well arrays.
        /// </summary>
        public override int WellCountY
        {
            get
            {
                if (this._plateLayout == null)
                {
                    throw new LayoutManagerException("PlateLayout is null");
                }

                if (this._plateLayout.DefaultPlateTemplate == null)
                {
                    throw new LayoutManagerException("Platetemplate is null");
                }

                return this._plateLayout.DefaultPlateTemplate.WellCountY;
            }
        }

        /// <summary>
        /// Throws when no layout is loaded; otherwise returns the live cache list. Enumerating it
        /// while samples are added or deleted would therefore raise the usual List modification
        /// exception.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Sample> Samples
        {
            get
            {
                if (this._plateLayout == null)
                {
                    throw new LayoutManagerException("PlateLayout is null");
                }

                return this._allSamples;
            }
        }

        /// <summary>
        /// General assay blanks only. Specific blanks share the AssayBlank type but carry
        /// IsSpecificBlank and belong to one parent sample, so they are filtered out here.
        /// </summary>
        public override IEnumerable<Sample> AssayBlanks => Samples.Where(
            s => s.SampleType == SampleType.AssayBlank && s.IsSpecificBlank == false);

        /// <summary>
        /// Collects the distinct groups referenced by any cached sample, in order of first
        /// appearance. List.Contains uses the groups' equality, so two group objects count once
        /// only if they compare equal. CanRemoveSampleGroup uses this list to refuse removing
        /// groups that are still referenced.
        /// </summary>
        public override IEnumerable<SampleGroup> SampleGroupsInUse
        {
            get
            {
                var usedGroups = new List<SampleGroup>();

                foreach (var sample in this.Samples)
                {
                    foreach (var group in sample.Groups)
                    {
                        if (!usedGroups.Contains(group))
                        {
                            usedGroups.Add(group);
                        }
                    }
                }

                return usedGroups;
            }
        }

        /// <summary>
        /// Names of all cached samples, specific blanks included.
        /// </summary>
        public override IEnumerable<string> SampleNames => this.Samples.Select(p => p.Name);

        /// <summary>
        /// Same template that WellCountX and WellCountY read; CanAddSpecificBlank and
        /// GetSelectableCurrentTemplate compare against it.
        /// </summary>
        public override PlateTemplate CurrentTemplate
        {
            get
            {
                if (this._plateLayout == null)
                {
                    throw new LayoutManagerException("PlateLayout is null");
                }

                if (this._plateLayout.DefaultPlateTemplate == null)
                {
                    throw new LayoutManagerException("Platetemplate is null");
                }

                return this._plateLayout.DefaultPlateTemplate;
            }
        }

        /// <summary>
        /// Snapshot for a later SetState. The session's layout is passed through
        /// SerializationMethods.CloneEntity with the XML serialization type list, then stamped with
        /// the session id and the current UTC time. Throws when no session has been set.
        /// </summary>
        public override LayoutManagerState GetState()
        {
            var session = this.GetSession();
            if (session == null)
            {
                throw new InvalidOperationException("Layout manager is in invalid state.");
            }

            var plateLayout = SerializationMethods.CloneEntity(session.PlateLayout, AssemblyTypes.GetTypeArrayForXMLSerialization());
            return new LayoutManagerState
            {
                SessionId = session.Id,
                PlateLayout = plateLayout,
                Time = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Restores a GetState snapshot. The state must carry a layout, a time not later than now
        /// and the id of the current session, otherwise ArgumentException is raised. The layout
        /// goes through CloneEntity again before it replaces the session's layout.
        /// </summary>
        public override bool SetState(LayoutManagerState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            if (state.PlateLayout == null)
            {
                throw new ArgumentException("PlateLayout is missing.", "state");
            }

            if (state.Time > DateTime.UtcNow)
            {
                throw new ArgumentException("Time of the state is invalid.", "state");
            }

            var session = this.GetSession();
            if (session == null)
            {
                throw new InvalidOperationException("Layout manager is in invalid state.");
            }

            if (state.SessionId != session.Id)
            {
                throw new ArgumentException("Invalid session id.", "state");
            }

            session.PlateLayout = SerializationMethods.CloneEntity(state.PlateLayout, AssemblyTypes.GetTypeArrayForXMLSerialization());

            // SetSession goes through EditLayout, which revalidates the layout and rebuilds every
            // cache from it; without this step the caches would still describe the replaced
            // layout.
            this.SetSession(session);
            return true;
        }

        /// <summary>
        /// Dictionary lookup in the well-to-plate cache; an unknown id gives null rather than
        /// throwing.
        /// </summary>
        public override Plate GetPlateByWellId(Guid wellId)
        {
            Plate plate;
            return _wellsInPlates.TryGetValue(wellId, out plate) ? plate : null;
        }

        /// <summary>
        /// Guid.Empty stands for a well that is not in any cached plate.
        /// </summary>
        public override Guid GetPlateIdByWellId(Guid wellId)
        {
            var plate = this.GetPlateByWellId(wellId);
            return plate != null ? plate.Id : Guid.Empty;
        }

        /// <summary>
        /// Stores the session and loads its layout. The session's IsExecutingOrExecuted flag
        /// becomes the executed mode, which blocks template and plate changes.
        /// </summary>
        public override bool EditLayout(Session session)
        {
            if (session == null)
            {
                throw new LayoutManagerException("Session is null");
            }

            if (session.PlateLayout == null)
            {
                throw new LayoutManagerException("Session's platelayout is null");
            }

            this._session = session;
            return this.EditLayout(session.PlateLayout, session.IsExecutingOrExecuted);
        }

        /// <summary>
        /// A non-null session goes through full validation and a cache rebuild. Null detaches both
        /// the session and the layout, after which the layout-dependent members throw.
        /// </summary>
        public override void SetSession(Session session)
        {
            if (session != null)
            {
                this.EditLayout(session);
            }
            else
            {
                this._session = null;
                this._plateLayout = null;
            }
        }

        public override Session GetSession()
        {
            return this._session;
        }

        /// <summary>
        /// Validates and loads a layout: Plates and SampleGroups must be non-null, and at least one
        /// group must exist. isExecutedMode defaults to true, so a caller that omits it gets a
        /// layout where CanSetTemplate, CanAddPlate and CanDeletePlate answer false.
        /// </summary>
        public override bool EditLayout(PlateLayout plateLayout, bool isExecutedMode = true)
        {
            if (plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            if (plateLayout.Plates == null)
            {
                throw new LayoutManagerException("Platelayout plates is null");
            }

            if (plateLayout.SampleGroups == null)
            {
                throw new LayoutManagerException("Platelayout samplegroups is null");
            }

            if (plateLayout.SampleGroups.Count == 0)
            {
                throw new LayoutManagerException("At least one samplegroup must be defined");
            }

            this._plateLayout = plateLayout;
            // The caches are rebuilt before the mode is set; LoadLocalCache reads only the layout,
            // not the mode.
            this.LoadLocalCache();
            this.IsExecutedMode = isExecutedMode;

            return true;
        }

        /// <summary>
        /// Template changes are allowed only outside executed mode.
        /// </summary>
        public override bool CanSetTemplate()
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return !this.IsExecutedMode;
        }

        /// <summary>
        /// Clearing is needed only when some well holds a replicate and the new template differs in
        /// size from a current plate. An empty layout can change size without losing anything.
        /// </summary>
        public override bool SetTemplateRequiresClearingSamples(PlateTemplate newTemplate)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return !IsEmpty(_plates) && IsDifferentSizeThanExisting(newTemplate);
        }

        /// <summary>
        /// Applies a new template to the layout and to every plate; in executed mode it returns
        /// false without changes. When the size differs from any current plate, all plates are
        /// deleted first without replacements, then the template is assigned and one fresh plate is
        /// added. In that case the layout ends with exactly one plate of the new size.
        /// </summary>
        public override bool SetTemplate(PlateTemplate template)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            if (CanSetTemplate())
            {
                var deleteAllPlates = IsDifferentSizeThanExisting(template);

                var name = string.Empty;
                if (deleteAllPlates)
                {
                    // The ids are copied to a list first, because DeletePlate removes entries from
                    // Plates while this loop runs.
                    foreach (var id in this._plateLayout.Plates.Select(s => s.Id).ToList())
                    {
                        // do not create a new one
                        if (!this.DeletePlate(id, false))
                        {
                            throw new LayoutManagerException("Set template could not delete existing plate");
                        }
                    }
                }

                this._plateLayout.DefaultPlateTemplate = template;
                foreach (var p in this._plateLayout.Plates)
                {
                    p.PlateTemplate = template;
                }

                if (deleteAllPlates)
                {
                    // The name is generated after the template was assigned, so switching to a
                    // cuvette template gives the new plate the cuvette wording.
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        name = this.GeneratePlateName();
                    }

                    // Guid.Empty and -1 make AddPlate create a fresh id and compute the number.
                    // With no plates left, GetNextPlateNumber returns 0.
                    this.AddPlate(name, Guid.Empty, -1);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a group with a new id. Returns Guid.Empty when the group is rejected, for
        /// example because its name is already taken.
        /// </summary>
        public override Guid AddSampleGroup(string name)
        {
            var result = default(Guid);
            var sampleGroup = new SampleGroup() { Id = Guid.NewGuid(), Name = name };
            if (this.AddSampleGroup(sampleGroup))
            {
                result = sampleGroup.Id;
            }

            return result;
        }

        /// <summary>
        /// Rejects null, names longer than 100 characters, and any duplicate id or name; duplicates
        /// are found by exact, case-sensitive string comparison. AddSample and UpdateSamples call
        /// this for every group they receive and ignore the result, so a group that is already
        /// present is left as it is.
        /// </summary>
        public override bool AddSampleGroup(SampleGroup sampleGroup)
        {
            if (sampleGroup == null)
            {
                return false;
            }

            if (sampleGroup.Name.Length > 100)
            {
                return false;
            }

            if (this._plateLayout.SampleGroups.Any(s => s.Id == sampleGroup.Id))
            {
                return false;
            }

            if (this._plateLayout.SampleGroups.Any(s => s.Name == sampleGroup.Name))
            {
                return false;
            }

            this._plateLayout.SampleGroups.Add(sampleGroup);
            return true;
        }

        /// <summary>
        /// Looks up the layout's groups by id, or by name in the overload below; null when nothing
        /// matches.
        /// </summary>
        public override SampleGroup GetSampleGroup(Guid sampleGroupId)
        {
            return this._plateLayout.SampleGroups.FirstOrDefault(s => s.Id == sampleGroupId);
        }

        public override SampleGroup GetSampleGroup(string name)
        {
            return this._plateLayout.SampleGroups.FirstOrDefault(s => s.Name == name);
        }

        public override bool CanRemoveSampleGroup(Guid sampleGroupId)
        {
            var group = this.GetSampleGroup(sampleGroupId);
            return this.CanRemoveSampleGroup(group);
        }

        /// <summary>
        /// A group may be removed only when no cached sample references it, it belongs to this
        /// layout, and it is not the last one, since EditLayout requires at least one group.
        /// Example: with groups A and B and samples only in A, B can be removed, but after that A
        /// cannot.
        /// </summary>
        public override bool CanRemoveSampleGroup(SampleGroup sampleGroup)
        {
            if (sampleGroup == null)
            {
                return false;
            }

            if (this.SampleGroupsInUse.Any(s => s.Id == sampleGroup.Id))
            {
                return false;
            }

            if (!this._plateLayout.SampleGroups.Any(s => s.Id == sampleGroup.Id))
            {
                return false;
            }

            if (this._plateLayout.SampleGroups.Count == 1)
            {
                return false;
            }

            return true;
        }

        public override bool RemoveSampleGroup(Guid sampleGroupId)
        {
            var group = this.GetSampleGroup(sampleGroupId);
            return this.RemoveSampleGroup(group);
        }

        /// <summary>
        /// Remove works on the object passed in, so it must be the layout's own instance; the Guid
        /// overload supplies that instance through GetSampleGroup.
        /// </summary>
        public override bool RemoveSampleGroup(SampleGroup sampleGroup)
        {
            if (this.CanRemoveSampleGroup(sampleGroup))
            {
                this._plateLayout.SampleGroups.Remove(sampleGroup);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// No plate can be added without a default template or in executed mode. A non-empty name,
        /// or a non-default id, that another plate already uses also blocks the add. Null or empty
        /// names and an empty id are filled in by AddPlate before it calls this.
        /// </summary>
        public override bool CanAddPlate(string name = null, Guid plateId = default(Guid), int plateNumber = -1)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            if (this._plateLayout.DefaultPlateTemplate == null)
            {
                return false;
            }

            if (this.IsExecutedMode)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(name) && this._plateLayout.Plates.Any(p => p.Name == name))
            {
                return false;
            }

            if (plateId != default(Guid) && this._plateLayout.Plates.Any(p => p.Id == plateId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills in missing values first: a new id, the number after the current highest, and a
        /// generated unique name. Example: with plates numbered 0, 1 and 2 and no number given, the
        /// new plate gets 3. Throws when CanAddPlate refuses.
        /// </summary>
        public override Guid AddPlate(string name = null, Guid plateId = default(Guid), int plateNumber = -1)
        {
            if (plateId == default(Guid))
            {
                plateId = Guid.NewGuid();
            }

            if (plateNumber == -1)
            {
                plateNumber = GetNextPlateNumber(this._plateLayout);
            }

            if (string.IsNullOrEmpty(name))
            {
                name = this.GeneratePlateName();
            }

            if (this.CanAddPlate(name, plateId, -1))
            {
                var plate = new Plate
                {
                    Id = plateId,
                    PlateNumber = plateNumber,
                    Name = name,
                    PlateTemplate = this._plateLayout.DefaultPlateTemplate
                };

                // Wells are created from the template before the plate is cached, because
                // AddLocalCache places each well into the [x, y] array by its location.
                plate.CreateWells();

                // If this plate is inserted before any other, change the plate numbers of the others
                this.Plates.Where(p => p.PlateNumber >= plateNumber).ToList().ForEach(p => p.PlateNumber++);

                // The new plate is added after the shift, so it keeps the number it was given. For
                // plates 0, 1, 2 and an insert at 1, the old 1 and 2 become 2 and 3 and the new
                // plate takes 1.
                this._plateLayout.Plates.Add(plate);
                // Only the new plate's wells are added to the caches; existing entries stay valid
                // because adding a plate does not move any well.
                AddLocalCache(plate);
                return plate.Id;
            }

            throw new LayoutManagerException("Can not add plate, session is executed, platetemplate is not set, or something");
        }

        /// <summary>
        /// Throws for an unknown plate. The name is refused when any plate already carries it, the
        /// plate itself included, so setting a plate to its current name returns false. Names are
        /// not trimmed or checked for emptiness here.
        /// </summary>
        public override bool CanSetPlateName(Guid plateId, string name)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var plate = this.GetPlate(plateId);
            if (plate == null)
            {
                throw new LayoutManagerException("Plate does not exist.");
            }

            if (this.Plates.Any(p => p.Name == name))
            {
                return false;
            }

            return true;
        }

        public override bool SetPlateName(Guid plateId, string name)
        {
            if (this.CanSetPlateName(plateId, name))
            {
                this.GetPlate(plateId).Name = name;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executed mode forbids deletion and leaves needsUserConfirmation false. Otherwise a plate
        /// missing from the well cache throws, and confirmation is requested when any of its wells
        /// holds a replicate.
        /// </summary>
        public override bool CanDeletePlate(Guid plateId, out bool needsUserConfirmation)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            needsUserConfirmation = false;
            var canRemove = !this.IsExecutedMode;
            if (canRemove)
            {
                var wells = this.GetWells(plateId);
                if (wells == null)
                {
                    throw new LayoutManagerException("Plate does not exist.");
                }

                needsUserConfirmation = !IsEmpty(wells);
            }

            return canRemove;
        }

        public override bool CanDeletePlate(Guid plateId)
        {
            bool needsUserConfirmation;
            return this.CanDeletePlate(plateId, out needsUserConfirmation);
        }

        /// <summary>
        /// Runs the same checks as CanDeletePlate, so it also throws for an unknown plate outside
        /// executed mode.
        /// </summary>
        public override bool DeletePlateNeedsUserConfirmation(Guid plateId)
        {
            bool needsUserConfirmation;
            this.CanDeletePlate(plateId, out needsUserConfirmation);
            return needsUserConfirmation;
        }

        /// <summary>
        /// Both public deletes pass addNewPlate true, so removing the last plate leaves a fresh
        /// empty plate in the layout.
        /// </summary>
        public override bool DeletePlate(Guid id)
        {
            IEnumerable<WellCoordinateEx> dummy;
            return this.DeletePlate(id, out dummy);
        }

        public override bool DeletePlate(Guid id, out IEnumerable<WellCoordinateEx> affectedWells)
        {
            return this.DeletePlate(id, out affectedWells, true);
        }

        /// <summary>
        /// Returns plate ids in plate-number order, copied into a new list.
        /// </summary>
        public override List<Guid> GetPlateIds()
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return this._plateLayout.Plates.OrderBy(x => x.PlateNumber).Select(i => i.Id).ToList();
        }

        /// <summary>
        /// SingleOrDefault throws if two plates share the id and returns null when none matches;
        /// the plate-number overload below behaves the same way.
        /// </summary>
        public override Plate GetPlate(Guid id)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return this._plateLayout.Plates.SingleOrDefault(p => p.Id == id);
        }

        public override Plate GetPlate(int plateNumber)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return this._plateLayout.Plates.SingleOrDefault(p => p.PlateNumber == plateNumber);
        }

        /// <summary>
        /// Requires that the whole start-to-end rectangle lies on the plate and is empty. When a
        /// blank well is given, it must also exist and be empty.
        /// </summary>
        public override bool CanAddSample(
            Guid plateId,
            WellCoordinate startPoint,
            WellCoordinate endPoint,
            WellCoordinate blankPoint = null)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var canAdd = this.IsValidDestinationWells(plateId, startPoint, endPoint);
            if (canAdd && blankPoint != null)
            {
                canAdd = this.IsValidDestinationWell(plateId, blankPoint);
            }

            return canAdd;
        }

        public override bool CanAddSample(Guid plateId, WellCoordinate coordinate)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return this.IsValidDestinationWell(plateId, coordinate);
        }

        /// <summary>
        /// Adds id checks on top of the well checks: the sample id, and the blank id when a blank
        /// well is given, must not belong to any cached sample. Returns false at the first failing
        /// step.
        /// </summary>
        public override bool CanAddSample(
            Guid plateId,
            WellCoordinate startPoint,
            WellCoordinate endPoint,
            Guid sampleId,
            WellCoordinate blankPoint = null,
            Guid blankId = default(Guid))
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var canAdd = this.IsValidDestinationWells(plateId, startPoint, endPoint);
            if (canAdd)
            {
                var allSamples = this.Samples;
                canAdd = !allSamples.Any(s => s.Id == sampleId);

                if (canAdd && blankPoint != null)
                {
                    canAdd = this.IsValidDestinationWell(plateId, blankPoint);

                    if (canAdd)
                    {
                        canAdd = !allSamples.Any(s => s.Id == blankId);
                    }
                }
            }

            return canAdd;
        }

        /// <summary>
        /// Treats a single well as a one-well rectangle without a blank.
        /// </summary>
        public override bool CanAddSample(Guid plateId, WellCoordinate coordinate, Guid sampleId)
        {
            return this.CanAddSample(plateId, coordinate, coordinate, sampleId, null, Guid.Empty);
        }

        /// <summary>
        /// Convenience overload that creates new ids for both the sample and a possible specific
        /// blank.
        /// </summary>
        public override Sample AddSample(
            Guid plateId,
            WellCoordinate startPoint,
            WellCoordinate endPoint,
            List<SampleGroup> sampleGroups,
            SampleType sampleType,
            string sampleName,
            decimal concentration,
            decimal dilution,
            string unit,
            bool useSpecificBlank = false,
            WellCoordinate blankPoint = null)
        {
            return this.AddSample(
                plateId,
                startPoint,
                endPoint,
                sampleGroups,
                sampleType,
                sampleName,
                concentration,
                dilution,
                unit,
                Guid.NewGuid(),
                useSpecificBlank,
                blankPoint,
                Guid.NewGuid());
        }

        /// <summary>
        /// Places one replicate at a plate-qualified coordinate; start and end are the same well.
        /// </summary>
        public override Sample AddSample(
            WellCoordinateEx coordinate,
            List<SampleGroup> sampleGroups,
            SampleType sampleType,
            string sampleName,
            decimal concentration,
            decimal dilution,
            string unit,
            bool useSpecificBlank = false,
            WellCoordinate blankPoint = null)
        {
            var startPoint = new WellCoordinate(coordinate.X, coordinate.Y);
            var endPoint = startPoint;
            return this.AddSample(
                coordinate.PlateId,
                startPoint,
                endPoint,
                sampleGroups,
                sampleType,
                sampleName,
                concentration,
                dilution,
                unit,
                Guid.NewGuid(),
                useSpecificBlank,
                blankPoint,
                Guid.NewGuid());
        }

        /// <summary>
        /// Single well with a caller-chosen sample id and no specific blank; Guid.Empty fills the
        /// unused blank id.
        /// </summary>
        public override Sample AddSample(
            Guid plateId,
            WellCoordinate coordinate,
            List<SampleGroup> sampleGroups,
            SampleType sampleType,
            string sampleName,
            decimal concentration,
            decimal dilution,
            string unit,
            Guid sampleId)
        {
            return this.AddSample(
                plateId,
                coordinate,
                coordinate,
                sampleGroups,
                sampleType,
                sampleName,
                concentration,
                dilution,
                unit,
                sampleId,
                false,
                null,
                Guid.Empty);
        }

        public override Sample AddSample(
            Guid plateId,
            WellCoordinate coordinate,
            List<SampleGroup> sampleGroups,
            SampleType sampleType,
            string sampleName,
            decimal concentration,
            decimal dilution,
            string unit)
        {
            return this.AddSample(
                plateId,
                coordinate,
                coordinate,
                sampleGroups,
                sampleType,
                sampleName,
                concentration,
                dilution,
                unit,
                Guid.NewGuid(),
                false,
                null,
                Guid.Empty);
        }

        /// <summary>
        /// Central add path that the other overloads use. Argument errors throw, while a refused
        /// placement or an invalid or duplicate name returns null. A regular sample gets one new
        /// replicate per well of the rectangle and, if requested, a specific blank placed at
        /// blankPoint. An assay blank reuses an existing general blank that matches the groups and
        /// only adds replicates for it.
        /// </summary>
        public override Sample AddSample(
            Guid plateId,
            WellCoordinate startPoint,
            WellCoordinate endPoint,
            List<SampleGroup> sampleGroups,
            SampleType sampleType,
            string sampleName,
            decimal concentration,
            decimal dilution,
            string unit,
            Guid sampleId,
            bool useSpecificBlank = false,
            WellCoordinate blankPoint = null,
            Guid blankId = default(Guid))
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            if (this._plateLayout.DefaultPlateTemplate == null)
            {
                throw new LayoutManagerException("Platetemplate is null");
            }

            if (startPoint == null || endPoint == null)
            {
                throw new ArgumentOutOfRangeException("Startpoint or endpoint is null");
            }

            if (sampleGroups == null || sampleGroups.Count == 0)
            {
                throw new ArgumentOutOfRangeException("Got to have at least one sample group");
            }

            if (useSpecificBlank && blankPoint == null)
            {
                throw new ArgumentOutOfRangeException("Blankpoint not defined");
            }

            Sample result = null;

            var currentTemplate = this._plateLayout.DefaultPlateTemplate;
            // A blank point alone is enough to reject a cuvette template, even when
            // useSpecificBlank is false.
            if (useSpecificBlank || blankPoint != null)
            {
                if (currentTemplate.Type == PlateTemplateType.Cuvette)
                {
                    throw new ArgumentOutOfRangeException("Specific blanks cannot be used with Cuvettes");
                }
            }

            // CanAddSample also rejects an id that a cached sample already uses, so a
            // caller-supplied id that collides ends here and returns null.
            if (this.CanAddSample(plateId, startPoint, endPoint, sampleId, blankPoint, blankId))
            {
                if (sampleType != SampleType.AssayBlank)
                {
                    if (!this.IsSampleNameValid(sampleName))
                    {
                        return result;
                    }

                    // Add samplegroups to layout
                    sampleGroups.ForEach(s => this.AddSampleGroup(s));

                    // Update pointers to layouts
                    for (var i = 0; i < sampleGroups.Count; i++)
                    {
                        // Each entry is replaced by the layout's group with the same id, so the
                        // new sample shares group objects with the layout; Single requires exactly
                        // one such group. The caller's list is changed in place.
                        sampleGroups[i] = this._plateLayout.SampleGroups.Single(x => x.Id == sampleGroups[i].Id);
                    }

                    var sample = new Sample
                    {
                        Id = sampleId,
                        SampleType = sampleType,
                        Name = sampleName,
                        Concentration = concentration,
                        Dilution = dilution,
                        Unit = unit,
                        Groups = new List<SampleGroup>(sampleGroups)
                    };

                    result = sample;

                    // The sample is cached before its wells are filled; AddReplicatesToWells
                    // creates a separate ReaderReplicate in each well, each holding this sample.
                    this._allSamples.Add(result);

                    this.AddReplicatesToWells(plateId, startPoint, endPoint, result);

                    if (useSpecificBlank)
                    {
                        // The blank takes its parent's groups and a name that GetSpecificBlankName
                        // derives from the parent; IsSpecificBlank keeps it out of AssayBlanks.
                        var specificBlank = new Sample
                        {
                            Id = blankId,
                            SampleType = SampleType.AssayBlank,
                            Name = sample.GetSpecificBlankName(),
                            IsSpecificBlank = true,
                            Groups = new List<SampleGroup>(sampleGroups)
                        };

                        // Add reference from specific blank to sample
                        sample.SpecificBlank = specificBlank;

                        this._allSamples.Add(specificBlank);

                        // Add Replicate to Well
                        this.AddReplicateToWell(plateId, blankPoint, specificBlank);
                    }
                }
                else
                {
                    // Having more then one replicate of assay blank having some sample group will cause a problems.
                    // So actually there can be one assay blank sample with one sample group (at least for now).

                    // Search for assay blank sample group
                    result = this.AssayBlanks.GetFirstSampleBySampleGroups(sampleGroups);

                    // No general blank matched the groups, so a new one is created under the given
                    // name. Concentration, dilution and unit are not set on it.
                    if (result == null)
                    {
                        if (!this.IsSampleNameValid(sampleName))
                        {
                            return result;
                        }

                        // Add samplegroups to layout
                        sampleGroups.ForEach(s => this.AddSampleGroup(s));

                        var sample = new Sample
                        {
                            Id = sampleId,
                            SampleType = sampleType,
                            Name = sampleName,
                            Groups = new List<SampleGroup>(sampleGroups)
                        };

                        result = sample;
                        this._allSamples.Add(result);
                    }

                    // Replicates go to the reused blank or the new one alike, so repeated calls
                    // with the same groups keep adding wells to a single blank sample.
                    this.AddReplicatesToWells(plateId, startPoint, endPoint, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false rather than throwing. Checks, in order: a real sample id, a cached plate,
        /// an empty on-plate blank well, an unused blank id when one is given, an existing sample
        /// that is not itself an assay blank and has no specific blank yet, and a non-cuvette
        /// template.
        /// </summary>
        public override bool CanAddSpecificBlank(Guid sampleId, Guid plateId, WellCoordinate blankPoint, Guid blankId = default(Guid))
        {
            if (sampleId == default(Guid))
            {
                return false;
            }

            if (plateId == default(Guid) || !_plates.ContainsKey(plateId))
            {
                return false;
            }

            if (!this.IsValidDestinationWell(plateId, blankPoint))
            {
                return false;
            }

            if (blankId != default(Guid))
            {
                if (this.Samples.Any(p => p.Id == blankId))
                {
                    return false;
                }
            }

            Sample sample = this.GetSample(sampleId);
            if (sample == null)
            {
                return false;
            }

            if (sample.SampleType == SampleType.AssayBlank)
            {
                return false;
            }

            if (sample.SpecificBlank != null)
            {
                return false;
            }

            if (this.CurrentTemplate.Type == PlateTemplateType.Cuvette)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws only for a missing layout, template or coordinate; any refusal from
        /// CanAddSpecificBlank returns null. A default blank id is replaced with a new one only
        /// after the checks have run.
        /// </summary>
        public override Sample AddSpecificBlank(Guid sampleId, Guid plateId, WellCoordinate blankPoint, Guid blankId = default(Guid))
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            if (this._plateLayout.DefaultPlateTemplate == null)
            {
                throw new LayoutManagerException("Platetemplate is null");
            }

            if (blankPoint == null)
            {
                throw new ArgumentOutOfRangeException("Specific blank coordinate is null");
            }

            Sample result = null;

            if (this.CanAddSpecificBlank(sampleId, plateId, blankPoint, blankId))
            {
                Sample sample = this.GetSample(sampleId);
                if (sample != null)
                {
                    if (blankId == default(Guid))
                    {
                        blankId = Guid.NewGuid();
                    }

                    var specificBlank = new Sample
                    {
                        Id = blankId,
                        SampleType = SampleType.AssayBlank,
                        Name = sample.GetSpecificBlankName(),
                        IsSpecificBlank = true,
                        Groups = new List<SampleGroup>(sample.Groups)
                    };

                    result = specificBlank;

                    // Add reference from specific blank to sample
                    sample.SpecificBlank = specificBlank;

                    this._allSamples.Add(result);

                    // Add Replicate to Well
                    this.AddReplicateToWell(plateId, blankPoint, specificBlank);
                }
            }

            return result;
        }

        public override Sample GetSample(WellCoordinateEx coordinate)
        {
            return this.GetSample(coordinate.PlateId, new WellCoordinate(coordinate.X, coordinate.Y));
        }

        /// <summary>
        /// Throws on a null coordinate. An unknown plate or an off-plate coordinate gives null
        /// through GetWell.
        /// </summary>
        public override Sample GetSample(Guid plateId, WellCoordinate wellCoordinate)
        {
            if (wellCoordinate == null)
            {
                throw new LayoutManagerException("WellCoordinate is null");
            }

            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return GetSample(this.GetWell(plateId, wellCoordinate));
        }

        /// <summary>
        /// Collects the ids in the rectangle, mapping specific blanks to their parents, and returns
        /// the matching cached samples lazily. The result is filtered again each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<Sample> GetSamples(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            var sampleIds = this.GetSampleIds(plateId, startPoint, endPoint);
            return this.GetSamplesFromCache(sampleIds);
        }

        /// <summary>
        /// Single-match lookups: SingleOrDefault throws when two cached samples share the id, or
        /// both point to the same blank.
        /// </summary>
        public override Sample GetSample(Guid sampleId)
        {
            return this.Samples.SingleOrDefault(s => s.Id == sampleId);
        }

        public override Sample GetSampleBySpecificBlankId(Guid blankId)
        {
            return this.Samples.SingleOrDefault(p => p.SpecificBlank != null && p.SpecificBlank.Id == blankId);
        }

        /// <summary>
        /// Guid.Empty means the id belongs to no sample's specific blank.
        /// </summary>
        public override Guid GetSampleIdBySpecificBlankId(Guid blankId)
        {
            var result = default(Guid);
            var sample = this.GetSampleBySpecificBlankId(blankId);
            if (sample != null)
            {
                result = sample.Id;
            }

            return result;
        }

        /// <summary>
        /// The shared ReaderCommonHelpers rule is applied first. The name must then be unique among
        /// all cached names, specific blanks included, by exact case-sensitive comparison.
        /// </summary>
        public override bool IsSampleNameValid(string name)
        {
            if (!ReaderCommonHelpers.IsSampleNameValid(name))
            {
                return false;
            }

            return !this.Samples.Any(s => s.Name == name);
        }

        /// <summary>
        /// Applies edited copies to the cached samples, matched by id. Entries flagged as specific
        /// blanks are skipped, since their data follows the parent, and Single throws when a
        /// changed id is not cached. Each change is dispatched by type: to a non-blank type through
        /// UpdateSample, from a regular sample to a blank through ReplaceWithAssayBlanks, and from
        /// blank to blank through UpdateAssayBlank.
        /// </summary>
        public override void UpdateSamples(IEnumerable<Sample> changedSamples, bool removeSpecificBlanksWhenReplacingWithBlanks = false)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            foreach (var changed in changedSamples)
            {
                // Only top level samples not the specific blanks
                if (changed.IsSpecificBlank == false)
                {
                    var current = this.Samples.Single(x => x.Id == changed.Id);

                    // Check name change
                    if (current.Name != changed.Name)
                    {
                        // Don't allow change to empty {white spaces} or same
                        if (string.IsNullOrWhiteSpace(changed.Name) || this.Samples.Any(p => p.Name == changed.Name))
                        {
                            throw new LayoutManagerException("New sample name is already in use or whitespace");
                        }
                    }

                    // Add samplegroups to layout
                    changed.Groups.ForEach(s => this.AddSampleGroup(s));

                    // A change to a non-blank type keeps the sample object and its wells. A change
                    // to an assay blank moves the sample's wells over to a shared general blank.
                    if (changed.SampleType != SampleType.AssayBlank)
                    {
                        UpdateSample(current, changed);
                    }
                    else if (current.SampleType != SampleType.AssayBlank)
                    {
                        this.ReplaceWithAssayBlanks(current, changed.Name, changed.Groups, removeSpecificBlanksWhenReplacingWithBlanks);
                    }
                    else if (current.SampleType == SampleType.AssayBlank)
                    {
                        this.UpdateAssayBlank(current, changed);
                    }
                    else
                    {
                        throw new LayoutManagerException($"Don't know how to change from {current.SampleType} to {changed.SampleType}");
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the cached top-left well of a sample that is already in the map by recomputing
        /// it from the layout. Samples not in the map are left for GetSampleTopLeft to compute
        /// lazily.
        /// </summary>
        public override void UpdateCacheAfterPaste(Sample sample, Guid targetWellId)
        {
            if (_sampleTopLefts.ContainsKey(sample.Id))
            {
                var topLeftWell = sample.GetTopLeftWell(_plateLayout, out var topLeftPlate);
                // TryUpdate with the value just read as comparand replaces the entry only if no
                // other thread changed it in between.
                _sampleTopLefts.TryUpdate(sample.Id, topLeftWell.Id, _sampleTopLefts[sample.Id]);
            }
        }

        /// <summary>
        /// Clears the sample cache and every well on every plate in one pass, skipping the
        /// per-sample consistency work. Returns the coordinates of the wells that held a replicate.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteAllSamples()
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            this._allSamples.Clear();
            this._sampleTopLefts.Clear();

            var affectedWells = new List<Well>();

            foreach (var plateKvp in this._plates)
            {
                var wells = plateKvp.Value;
                var xMax = wells.GetLength(0);
                var yMax = wells.GetLength(1);

                for (var x = 0; x < xMax; x++)
                {
                    for (var y = 0; y < yMax; y++)
                    {
                        var well = wells[x, y];
                        if (HasContent(well))
                        {
                            well.Replicate = null;
                            affectedWells.Add(well);
                        }
                    }
                }
            }

            return Convert(affectedWells);
        }

        /// <summary>
        /// Finds every sample with a replicate on the plate, mapping specific blanks there to their
        /// parents. Those samples are then deleted with all their replicates on every plate, not
        /// only this one.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteSamples(Guid plateId)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var sampleIds = this.GetSampleIds(plateId);
            var affectedWells = this.DeleteSamplesFromWells(sampleIds);
            return Convert(affectedWells);
        }

        /// <summary>
        /// Deletes all replicates of the given samples and of their specific blanks on all plates;
        /// null entries are skipped.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteSamples(IEnumerable<Sample> samples)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var affectedWells = this.DeleteSamplesFromWells(samples);
            return Convert(affectedWells);
        }

        /// <summary>
        /// An unknown id resolves to null, which returns an empty list.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteSample(Guid sampleId)
        {
            var sample = this._allSamples.SingleOrDefault(p => p.Id == sampleId);
            return this.DeleteSample(sample);
        }

        public override IEnumerable<WellCoordinateEx> DeleteSample(Sample sample)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            if (sample == null)
            {
                return new List<WellCoordinateEx>();
            }

            var affectedWells = this.DeleteSampleFromWells(sample);
            return Convert(affectedWells);
        }

        /// <summary>
        /// Served from _sampleTopLefts when an entry exists; otherwise computed through
        /// GetTopLeftWell on the layout and cached. TryAdd keeps any entry already stored under the
        /// id, and the freshly computed well is returned either way.
        /// </summary>
        public override Well GetSampleTopLeft(Sample sample)
        {
            if (_sampleTopLefts.ContainsKey(sample.Id))
            {
                // The stored well id resolves through _wellsByGuid; both maps are cleared together
                // on every cache rebuild.
                return _wellsByGuid[_sampleTopLefts[sample.Id]];
            }
            else
            {
                var topLeftWell = sample.GetTopLeftWell(_plateLayout, out var topLeftPlate);
#pragma warning disable CA1806 // Do not ignore method results
                _sampleTopLefts.TryAdd(sample.Id, topLeftWell.Id);
#pragma warning restore CA1806 // Do not ignore method results

                return topLeftWell;
            }
        }

        public override bool CanAddReplicates(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return this.IsValidDestinationWells(plateId, startPoint, endPoint);
        }

        /// <summary>
        /// Moves the replicate object itself, so its id stays the same. The source must hold
        /// content, and the destination must exist and be empty. Well positions do not change, so
        /// the caches need no update.
        /// </summary>
        public override bool MoveReplicate(
            Guid sourcePlateId,
            WellCoordinate sourceWellCoordinate,
            Guid destinationPlateId,
            WellCoordinate destinationWellCoordinate)
        {
            var sourceWell = this.GetWell(sourcePlateId, sourceWellCoordinate);
            var destinationWell = this.GetWell(destinationPlateId, destinationWellCoordinate);

            if (HasContent(sourceWell) && IsValidDestinationWell(destinationWell))
            {
                destinationWell.Replicate = sourceWell.Replicate;
                sourceWell.Replicate = null;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Throws for an unknown sample or a specific blank; returns false when the well is missing
        /// or occupied.
        /// </summary>
        public override bool AddReplicate(Guid sampleId, Guid plateId, WellCoordinate wellCoordinate)
        {
            var newSample = this.Samples.SingleOrDefault(s => s.Id == sampleId);
            if (newSample == null)
            {
                throw new LayoutManagerException("Sample does not exist");
            }

            if (newSample.IsSpecificBlank)
            {
                throw new LayoutManagerException("Sample is specific blank");
            }

            return this.IsValidDestinationWell(plateId, wellCoordinate) && this.AddReplicateToWell(plateId, wellCoordinate, newSample);
        }

        /// <summary>
        /// An unknown id gives null, which the Sample overload turns into an exception.
        /// </summary>
        public override bool AddReplicates(Guid sampleId, Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            var newSample = this.Samples.SingleOrDefault(s => s.Id == sampleId);
            return this.AddReplicates(newSample, plateId, startPoint, endPoint);
        }

        /// <summary>
        /// All wells of the rectangle are checked before any is written, so either every well gets
        /// a replicate or none does.
        /// </summary>
        public override bool AddReplicates(Sample sample, Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            if (sample == null)
            {
                throw new LayoutManagerException("Sample does not exist");
            }

            if (sample.IsSpecificBlank)
            {
                throw new LayoutManagerException("Sample is specific blank");
            }

            return this.IsValidDestinationWells(plateId, startPoint, endPoint) && this.AddReplicatesToWells(plateId, startPoint, endPoint, sample);
        }

        /// <summary>
        /// Deletes a one-well rectangle on the given plate.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteReplicate(WellCoordinateEx coordinate)
        {
            return this.DeleteReplicates(coordinate.PlateId, new WellCoordinate(coordinate.X, coordinate.Y), new WellCoordinate(coordinate.X, coordinate.Y));
        }

        /// <summary>
        /// Clears the rectangle and then runs the consistency pass. The returned coordinates can
        /// therefore include wells elsewhere that lost a dependent sample or blank.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteReplicates(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var affectedWells = this.DeleteReplicatesFromWells(plateId, startPoint, endPoint);
            return Convert(affectedWells);
        }

        public override IEnumerable<WellCoordinateEx> DeleteReplicates(Guid plateId, IEnumerable<WellCoordinate> wellCoordinates)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var affectedWells = this.DeleteReplicatesFromWells(plateId, wellCoordinates);
            return Convert(affectedWells);
        }

        public override IEnumerable<WellCoordinateEx> DeleteReplicates(IEnumerable<WellCoordinateEx> wellCoordinates)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var affectedWells = this.DeleteReplicatesFromWells(wellCoordinates);
            return Convert(affectedWells);
        }

        /// <summary>
        /// Covers the whole plate with the rectangle from (0, 0) to (width - 1, height - 1); an
        /// unknown plate returns an empty list.
        /// </summary>
        public override IEnumerable<WellCoordinateEx> DeleteReplicates(Guid plateId)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            var deletedWellCoordinates = new List<WellCoordinateEx>();

            var wells = this.GetWells(plateId);
            if (wells != null)
            {
                var startPoint = new WellCoordinate(0, 0);
                var endPoint = new WellCoordinate(wells.GetLength(0) - 1, wells.GetLength(1) - 1);

                var affectedWells = this.DeleteReplicatesFromWells(plateId, startPoint, endPoint);
                deletedWellCoordinates.AddRange(Convert(affectedWells));
            }

            return deletedWellCoordinates;
        }

        /// <summary>
        /// A null coordinate, an unknown plate or an off-plate position all give null.
        /// </summary>
        public override Well GetWell(Guid plateId, WellCoordinate coordinate)
        {
            return coordinate != null ? GetWell(this.GetWells(plateId), coordinate.X, coordinate.Y) : null;
        }

        public override Guid GetWellId(Guid plateId, WellCoordinate coordinate)
        {
            var well = this.GetWell(plateId, coordinate);
            return well != null ? well.Id : Guid.Empty;
        }

        public override Well GetWellByWellId(Guid wellId)
        {
            return _wellsByGuid.TryGetValue(wellId, out var well) ? well : null;
        }

        /// <summary>
        /// Returns the cached array itself, so writes to it change the cache; null for an unknown
        /// plate.
        /// </summary>
        public override Well[,] GetWells(Guid plateId)
        {
            if (this._plateLayout == null)
            {
                throw new LayoutManagerException("Platelayout is null");
            }

            return _plates.ContainsKey(plateId) ? _plates[plateId] : null;
        }

        /// <summary>
        /// Requires a session because the filter reads its instrument; the result is materialized
        /// with ToList.
        /// </summary>
        public override IEnumerable<PlateTemplate> GetSelectablePlateTemplates(IEnumerable<PlateTemplate> plateTemplates)
        {
            if (plateTemplates == null)
            {
                throw new ArgumentNullException("plateTemplates");
            }

            if (this._session == null)
            {
                throw new LayoutManagerException("Session is missing.");
            }

            return plateTemplates.Where(this.IsSelectablePlateTemplate).ToList();
        }

        /// <summary>
        /// Keeps the current template when the instrument supports it and Contains finds it in the
        /// offered list; otherwise falls back to defaultTemplate.
        /// </summary>
        public override PlateTemplate GetSelectableCurrentTemplate(PlateTemplate defaultTemplate, IEnumerable<PlateTemplate> selectablePlateTemplates)
        {
            if (defaultTemplate == null)
            {
                throw new ArgumentNullException("defaultTemplate");
            }

            if (selectablePlateTemplates == null)
            {
                throw new ArgumentNullException("selectablePlateTemplates");
            }

            if (IsSelectablePlateTemplate(this.CurrentTemplate) && selectablePlateTemplates.Contains(this.CurrentTemplate))
            {
                return this.CurrentTemplate;
            }

            return defaultTemplate;
        }

        /// <summary>
        /// True when no cached plate holds a replicate; an empty dictionary counts as empty.
        /// </summary>
        private static bool IsEmpty(Dictionary<Guid, Well[,]> plates)
        {
            foreach (var kvp in plates)
            {
                if (!IsEmpty(kvp.Value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Scans the array until the first well with a replicate; null wells count as empty.
        /// </summary>
        private static bool IsEmpty(Well[,] plate)
        {
            var xMax = plate.GetLength(0);
            var yMax = plate.GetLength(1);
            for (var x = 0; x < xMax; x++)
            {
                for (var y = 0; y < yMax; y++)
                {
                    if (HasContent(plate[x, y]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A well has content when it exists and carries a replicate of any kind, even one whose
        /// contents list is empty.
        /// </summary>
        private static bool HasContent(Well well)
        {
            if (well != null && well.Replicate != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A destination must be an existing well with no replicate.
        /// </summary>
        private static bool IsValidDestinationWell(Well well)
        {
            if (well == null || HasContent(well))
            {
                return false;
            }

            return true;
        }

        private static void SetSample(IEnumerable<Well> wells, Sample sample)
        {
            foreach (var well in wells)
            {
                SetSample(well, sample);
            }
        }

        private static bool SetSample(Well[,] plate, int x, int y, Sample sample)
        {
            return SetSample(GetWell(plate, x, y), sample);
        }

        /// <summary>
        /// A non-null sample replaces whatever the well held with a new ReaderReplicate whose only
        /// content is that sample; a null sample clears the well. Returns false only for a missing
        /// well.
        /// </summary>
        private static bool SetSample(Well well, Sample sample)
        {
            if (well != null)
            {
                if (sample != null)
                {
                    var replicate = new ReaderReplicate
                    {
                        Id = Guid.NewGuid()
                    };

                    replicate.Contents.Add(sample);

                    well.Replicate = replicate;
                }
                else
                {
                    DeleteReplicateFromWell(well);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears one well and optionally records it. The well goes into affectedWells, and its
        /// sample id goes into deletedSpecificBlanks for a specific blank or into affectedSamples
        /// otherwise. When deletedSpecificBlanks is null, a blank's id lands in affectedSamples.
        /// Empty wells are neither changed nor recorded.
        /// </summary>
        private static void DeleteReplicateFromWell(
            Well w,
            List<Well> affectedWells = null,
            List<Guid> affectedSamples = null,
            List<Guid> deletedSpecificBlanks = null)
        {
            if (HasContent(w))
            {
                if (affectedWells != null)
                {
                    affectedWells.Add(w);
                }

                if (affectedSamples != null || deletedSpecificBlanks != null)
                {
                    var sample = GetSample(w);
                    if (sample != null)
                    {
                        if (sample.IsSpecificBlank && deletedSpecificBlanks != null)
                        {
                            deletedSpecificBlanks.Add(sample.Id);
                        }
                        else if (affectedSamples != null)
                        {
                            affectedSamples.Add(sample.Id);
                        }
                    }
                }

                w.Replicate = null;
            }
        }

        /// <summary>
        /// Bounds-checked access: GetLength(0) is the x extent and GetLength(1) the y extent,
        /// matching how AddLocalCache fills the array.
        /// </summary>
        private static Well GetWell(Well[,] plate, int x, int y)
        {
            return plate != null && !Helpers.IsOutside(x, y, plate.GetLength(0), plate.GetLength(1)) ? plate[x, y] : null;
        }

        private static Sample GetSample(Well[,] plate, int x, int y)
        {
            return GetSample(GetWell(plate, x, y));
        }

        private static Sample GetSample(Well well)
        {
            return well != null ? GetSample(well.Replicate) : null;
        }

        /// <summary>
        /// Only a ReaderReplicate is read, and its first content is taken as the sample; anything
        /// else gives null.
        /// </summary>
        private static Sample GetSample(Replicate replicate)
        {
            var readerReplicate = replicate as ReaderReplicate;
            if (readerReplicate != null && readerReplicate.Contents != null && readerReplicate.Contents.Count > 0)
            {
                return readerReplicate.Contents[0] as Sample;
            }

            return null;
        }

        /// <summary>
        /// Copies type, name, concentration, dilution, unit and groups from changed onto current. A
        /// type change that IsSimpleChange rejects stops the update before any field is copied. The
        /// return value reports field changes only. Throws when changed carries a specific blank
        /// that current lacks.
        /// </summary>
        private static bool UpdateSample(Sample current, Sample changed)
        {
            if (current.SpecificBlank == null && changed.SpecificBlank != null)
            {
                throw new LayoutManagerException("Can not add specific blank with this method.");
            }

            var hasChanged = false;

            if (current.SampleType != changed.SampleType)
            {
                if (current.SampleType.IsSimpleChange(changed.SampleType))
                {
                    current.SetSampleType(changed.SampleType);
                    hasChanged = true;
                }
                else
                {
                    return hasChanged;
                }
            }

            if (current.Name != changed.Name)
            {
                current.SetName(changed.Name);
                hasChanged = true;
            }

            if (current.Concentration != changed.Concentration)
            {
                current.Concentration = changed.Concentration;
                hasChanged = true;
            }

            if (current.Dilution != changed.Dilution)
            {
                current.Dilution = changed.Dilution;
                hasChanged = true;
            }

            if (current.Unit != changed.Unit)
            {
                current.Unit = changed.Unit;
                hasChanged = true;
            }

            // Groups are replaced wholesale rather than merged, on the sample and on its specific
            // blank alike, so both keep the same set.
            current.Groups.Clear();

            // Change blank groups
            if (current.SpecificBlank != null)
            {
                current.SpecificBlank.Groups.Clear();
            }

            foreach (var group in changed.Groups)
            {
                current.AddSampleGroup(group);

                // Common sample groups for  specific blank
                if (current.SpecificBlank != null)
                {
                    current.SpecificBlank.AddSampleGroup(group);
                }
            }

            return hasChanged;
        }

        private static bool WellContains(Well well, HashSet<Guid> sampleIds)
        {
            if (well != null && well.Replicate != null)
            {
                var sample = GetSample(well.Replicate);
                if (sample != null && sampleIds.Contains(sample.Id))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool WellContains(Well well, Guid sampleId)
        {
            if (well != null && well.Replicate != null)
            {
                var sample = GetSample(well.Replicate);
                if (sample != null && (sample.Id == sampleId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Highest plate number plus one, or 0 for an empty layout. Gaps are not reused: numbers 0
        /// and 5 give 6.
        /// </summary>
        private static int GetNextPlateNumber(PlateLayout layout)
        {
            return layout.Plates.Count > 0 ? layout.Plates.OrderBy(x => x.PlateNumber).Reverse().First().PlateNumber + 1 : 0;
        }

        /// <summary>
        /// Renumbers plates from 0 upward in their current order, closing gaps after a deletion: 0,
        /// 2, 3 become 0, 1, 2. The ordered list is materialized before any number changes.
        /// </summary>
        private static void RecalcPlateNumbers(PlateLayout layout)
        {
            var i = 0;
            foreach (var plate in layout.Plates.OrderBy(x => x.PlateNumber).ToList())
            {
                plate.PlateNumber = i;
                i++;
            }
        }

        /// <summary>
        /// Formats formatString with seedNumber, then seedNumber + 1, and so on, until a result is
        /// not among existingNames. Example: with seed 1 and the names for 1 and 2 already taken,
        /// the third attempt, using 3, is returned.
        /// </summary>
        private static string GenerateUniqueName(string formatString, int seedNumber, IEnumerable<string> existingNames)
        {
            string newName = null;

            // Checking for a null name makes the first pass run before any name exists.
            while (string.IsNullOrEmpty(newName) || existingNames.Any(
                g => string.Equals(g, newName)))
            {
                newName = string.Format(formatString, seedNumber);
                seedNumber++;
            }

            return newName;
        }

        /// <summary>
        /// Passes the source wells' positions and the paste point to Helpers.Move, then checks the
        /// resulting coordinates on the paste plate.
        /// </summary>
        private bool IsValidDestinationWells(WellCoordinateEx pastePoint, IEnumerable<Well> sourceWells)
        {
            var wellCoords = Helpers.Move(
                sourceWells.Select(
                    s => new WellCoordinate
                    {
                        X = s.WellLocationX,
                        Y = s.WellLocationY
                    }),
                new WellCoordinate(pastePoint.X, pastePoint.Y));

            return this.IsValidDestinationWells(pastePoint.PlateId, wellCoords);
        }

        /// <summary>
        /// Every coordinate must lie on the plate and point at an empty well. An unknown plate
        /// fails, while an empty coordinate list passes.
        /// </summary>
        private bool IsValidDestinationWells(Guid plateId, IEnumerable<WellCoordinate> destinationCoordinates)
        {
            var wells = this.GetWells(plateId);
            if (wells != null)
            {
                foreach (var coord in destinationCoordinates)
                {
                    if (Helpers.IsOutside(coord, wells.GetLength(0), wells.GetLength(1)))
                    {
                        return false;
                    }

                    if (!IsValidDestinationWell(wells[coord.X, coord.Y]))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fails when the plate is unknown or Helpers.IsOutside rejects the rectangle. Otherwise
        /// every well from top-left to bottom-right is checked, inclusive, so a rectangle from (1,
        /// 1) to (2, 3) checks six wells.
        /// </summary>
        private bool IsValidDestinationWells(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            var wells = this.GetWells(plateId);
            if (wells != null && !Helpers.IsOutside(startPoint, endPoint, wells.GetLength(0), wells.GetLength(1)))
            {
                Helpers.GetTopLeftBottomRight(startPoint, endPoint, out var topLeft, out var bottomRight);

                for (var x = topLeft.X; x <= bottomRight.X; x++)
                {
                    for (var y = topLeft.Y; y <= bottomRight.Y; y++)
                    {
                        if (!IsValidDestinationWell(wells[x, y]))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        private bool IsValidDestinationWell(Guid plateId, WellCoordinate coordinate)
        {
            return IsValidDestinationWell(this.GetWell(plateId, coordinate));
        }

        /// <summary>
        /// A template qualifies only when it lists the session instrument's product id. Two further
        /// rules apply: for one product id, a 384-well template needs an installed incubator.
        /// Cuvette templates are offered only for three listed product ids, and only when the
        /// cuvette is installed.
        /// </summary>
        private bool IsSelectablePlateTemplate(PlateTemplate template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            var productId = this._session.Instrument.InstrumentType.ProductId;
            if (template.InstrumentTypes.Any(e => e.ProductId == productId))
            {
                var isCuvetteInstalled = this._session.Instrument.IsCuvetteInstalled();
                var isIncubatorInstalled = this._session.Instrument.IsIncubatorInstalled();

                if (productId == 357 && template.WellCount == 384 && !isIncubatorInstalled)
                {
                    return false;
                }

                if (template.Type == PlateTemplateType.Cuvette)
                {
                    switch (productId)
                    {
                        case 1510:
                        case 1530:
                        case 1540:
                            if (!isCuvetteInstalled)
                            {
                                return false; // This template set is allowed only with cuvette slots.
                            }

                            break;
                        default:
                            return false; // Not supported product.
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns wells into plate-qualified coordinates through the well-to-plate cache; a well
        /// missing from that cache gets Guid.Empty as its plate id.
        /// </summary>
        private IEnumerable<WellCoordinateEx> Convert(IEnumerable<Well> wells)
        {
            var results = new List<WellCoordinateEx>();
            foreach (var well in wells)
            {
                results.Add(
                    new WellCoordinateEx
                    {
                        PlateId = this.GetPlateIdByWellId(well.Id),
                        X = well.WellLocationX,
                        Y = well.WellLocationY
                    });
            }

            return results;
        }

        /// <summary>
        /// Picks the cuvette or plate wording from the default template, then numbers from 1
        /// upward, skipping names that plates already use.
        /// </summary>
        private string GeneratePlateName()
        {
            var plateOrCuvette = this._plateLayout.DefaultPlateTemplate.Type == PlateTemplateType.Cuvette ? cuvetteString : plateString;
            var existingPlateNames = from p in this._plateLayout.Plates select p.Name;
            return GenerateUniqueName(plateOrCuvette, 1, existingPlateNames);
        }

        /// <summary>
        /// Private overload that lets SetTemplate delete plates without creating a replacement.
        /// </summary>
        private bool DeletePlate(Guid id, bool addNewPlate)
        {
            IEnumerable<WellCoordinateEx> dummy;
            return this.DeletePlate(id, out dummy, addNewPlate);
        }

        /// <summary>
        /// Clears the plate's replicates, with the usual consistency pass, before the plate is
        /// removed; it then renumbers plates and rebuilds all caches from the layout. Returns true
        /// whenever CanDeletePlate allowed the delete.
        /// </summary>
        private bool DeletePlate(Guid id, out IEnumerable<WellCoordinateEx> affectedWells, bool addNewPlate)
        {
            var deletedWellCoordinates = new List<WellCoordinateEx>();
            var result = false;

            if (this.CanDeletePlate(id))
            {
                var plateRemoved = this.GetPlate(id);
                if (plateRemoved != null)
                {
                    if (!plateRemoved.IsEmpty())
                    {
                        // Remove samples from wells
                        var removedWells = this.DeleteReplicates(id);
                        deletedWellCoordinates.AddRange(removedWells.Where(s => s.PlateId != id));
                    }

                    this._plateLayout.Plates.Remove(plateRemoved);
                    RecalcPlateNumbers(this._plateLayout);

                    // A full rebuild is needed because the removed plate's wells are still in the
                    // well maps and the array cache. It also drops from the sample list any sample
                    // left without a replicate.
                    this.LoadLocalCache();

                    // Keeps at least one plate in the layout on the public delete paths.
                    if (addNewPlate && this._plateLayout.Plates.Count == 0)
                    {
                        this.AddPlate();
                    }
                }

                result = true;
            }

            affectedWells = deletedWellCoordinates;
            return result;
        }

        /// <summary>
        /// False when there are no plates.
        /// </summary>
        private bool IsDifferentSizeThanExisting(PlateTemplate template)
        {
            return this._plateLayout.Plates.Any(x => x.PlateTemplate.IsDifferentSize(template));
        }

        private IEnumerable<Well> GetWells(Sample sample, bool includeSpecificBlanks = true)
        {
            return this.GetWells(new List<Sample> { sample }, includeSpecificBlanks);
        }

        /// <summary>
        /// Each sample's specific blank id is added right after the sample unless excluded, so a
        /// sample's wells and its blank's well are found together.
        /// </summary>
        private IEnumerable<Well> GetWells(IEnumerable<Sample> samples, bool includeSpecificBlanks = true)
        {
            var sampleIds = new List<Guid>();
            foreach (var sample in samples)
            {
                sampleIds.Add(sample.Id);
                if (includeSpecificBlanks && sample.SpecificBlank != null)
                {
                    sampleIds.Add(sample.SpecificBlank.Id);
                }
            }

            return this.GetWells(sampleIds);
        }

        /// <summary>
        /// Scans every cached plate and returns each well whose sample id is in the set.
        /// </summary>
        private IEnumerable<Well> GetWells(IEnumerable<Guid> sampleIds)
        {
            var wells = new List<Well>();
            var guids = new HashSet<Guid>(sampleIds);
            foreach (var plateKvp in this._plates)
            {
                var plate = plateKvp.Value;
                var xMax = plate.GetLength(0);
                var yMax = plate.GetLength(1);

                for (var x = 0; x < xMax; x++)
                {
                    for (var y = 0; y < yMax; y++)
                    {
                        var well = plate[x, y];
                        if (WellContains(well, guids))
                        {
                            wells.Add(well);
                        }
                    }
                }
            }

            return wells;
        }

        /// <summary>
        /// Turns a regular sample into an assay blank. It finds or creates a general blank with the
        /// given groups, removes the sample and its specific blank from the cache, and points their
        /// wells at that blank. deleteSpecificBlanks decides whether the specific blank's wells are
        /// cleared or also switched to the general blank.
        /// </summary>
        private void ReplaceWithAssayBlanks(
            Sample current,
            string assayBlankName,
            IEnumerable<SampleGroup> assayBlanksSampleGroups,
            bool deleteSpecificBlanks = false)
        {
            if (current == null)
            {
                throw new ArgumentNullException("Original sample is null.");
            }

            // An existing general blank with matching groups is reused, so later replacements with
            // the same groups share one blank sample.
            var target = this.AssayBlanks.GetFirstSampleBySampleGroups(assayBlanksSampleGroups);
            if (target == null)
            {
                target = new Sample
                {
                    Id = Guid.NewGuid(),
                    SampleType = SampleType.AssayBlank,
                    Name = assayBlankName,
                    Groups = assayBlanksSampleGroups.ToList()
                };

                this._allSamples.Add(target);
            }

            this._allSamples.Remove(current);
            // List.Remove returns false for a null reference, so a sample without a specific blank
            // passes through this step unchanged.
            this._allSamples.Remove(current.SpecificBlank);
            if (_sampleTopLefts.ContainsKey(current.Id))
            {
#pragma warning disable CA1806 // Do not ignore method results
                _sampleTopLefts.TryRemove(current.Id, out var dummyGuid);
#pragma warning restore CA1806 // Do not ignore method results
            }

            ReplaceReplicates(current, target, deleteSpecificBlanks);
        }

        /// <summary>
        /// Writes the sample into every well of the rectangle without checking occupancy; callers
        /// check with IsValidDestinationWells first. Returns false only for an unknown plate or a
        /// rectangle outside it.
        /// </summary>
        private bool AddReplicatesToWells(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint, Sample sample)
        {
            var wells = this.GetWells(plateId);
            if (wells != null && !Helpers.IsOutside(startPoint, endPoint, wells.GetLength(0), wells.GetLength(1)))
            {
                Helpers.GetTopLeftBottomRight(startPoint, endPoint, out var topLeft, out var bottomRight);

                for (var x = topLeft.X; x <= bottomRight.X; x++)
                {
                    for (var y = topLeft.Y; y <= bottomRight.Y; y++)
                    {
                        SetSample(wells, x, y, sample);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the plate or coordinate does not resolve to a well.
        /// </summary>
        private bool AddReplicateToWell(Guid plateId, WellCoordinate coordinate, Sample sample)
        {
            return SetSample(this.GetWell(plateId, coordinate), sample);
        }

        private IEnumerable<Well> DeleteSampleFromWells(Sample sample)
        {
            return this.DeleteSamplesFromWells(new List<Guid> { sample.Id });
        }

        private IEnumerable<Well> DeleteSamplesFromWells(IEnumerable<Sample> samples)
        {
            var sampleIds = new List<Guid>();
            foreach (var sample in samples)
            {
                if (sample != null)
                {
                    sampleIds.Add(sample.Id);
                }
            }

            return this.DeleteSamplesFromWells(sampleIds);
        }

        /// <summary>
        /// Expands the ids with the specific blanks of the listed parents, clears every well on
        /// every plate that holds any of them, and removes them all from the sample cache. Null or
        /// empty input does nothing and returns an empty list.
        /// </summary>
        private IEnumerable<Well> DeleteSamplesFromWells(IEnumerable<Guid> sampleIds)
        {
            var affectedWells = new List<Well>();

            if (sampleIds != null && sampleIds.Any())
            {
                var guids = new HashSet<Guid>(sampleIds);

                // Always delete specific blank too
                var specificBlanks = this.GetSpecificBlankIdsFromCache(guids);

                guids.UnionWith(specificBlanks);

                foreach (var plateKvp in this._plates)
                {
                    var plate = plateKvp.Value;
                    var xMax = plate.GetLength(0);
                    var yMax = plate.GetLength(1);

                    for (var x = 0; x < xMax; x++)
                    {
                        for (var y = 0; y < yMax; y++)
                        {
                            var well = plate[x, y];
                            if (WellContains(well, guids))
                            {
                                DeleteReplicateFromWell(well, affectedWells);
                            }
                        }
                    }
                }

                this.DeleteSamplesFromCache(guids);
            }

            return affectedWells;
        }

        /// <summary>
        /// Clears the rectangle while recording the affected wells and the ids found there. The
        /// consistency pass then removes whatever those deletions leave incomplete. An unknown
        /// plate or an out-of-range rectangle returns an empty list.
        /// </summary>
        private IEnumerable<Well> DeleteReplicatesFromWells(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            var affectedWells = new List<Well>();

            var deletedSpecificBlanks = new List<Guid>();
            var affectedSamples = new List<Guid>();
            var wells = this.GetWells(plateId);
            if (wells != null && !Helpers.IsOutside(startPoint, endPoint, wells.GetLength(0), wells.GetLength(1)))
            {
                Helpers.GetTopLeftBottomRight(startPoint, endPoint, out var topLeft, out var bottomRight);

                for (var x = topLeft.X; x <= bottomRight.X; x++)
                {
                    for (var y = topLeft.Y; y <= bottomRight.Y; y++)
                    {
                        DeleteReplicateFromWell(wells[x, y], affectedWells, affectedSamples, deletedSpecificBlanks);
                    }
                }

                var otherAffectedWells = EnsureConsistencyAfterDeleteReplicates(deletedSpecificBlanks, affectedSamples);
                affectedWells.AddRange(otherAffectedWells);
            }

            return affectedWells;
        }

        /// <summary>
        /// Groups coordinates by plate so each plate's array is looked up once. Unknown plates and
        /// off-plate positions are skipped, and one consistency pass covers all plates.
        /// </summary>
        private IEnumerable<Well> DeleteReplicatesFromWells(IEnumerable<WellCoordinateEx> coordinates)
        {
            var affectedWells = new List<Well>();
            var affectedSamples = new List<Guid>();
            var deletedSpecificBlanks = new List<Guid>();
            foreach (var group in coordinates.GroupBy(c => c.PlateId))
            {
                var plateId = group.Key;
                var wells = this.GetWells(plateId);
                if (wells != null)
                {
                    foreach (var c in group)
                    {
                        if (!Helpers.IsOutside(c.X, c.Y, wells.GetLength(0), wells.GetLength(1)))
                        {
                            DeleteReplicateFromWell(wells[c.X, c.Y], affectedWells, affectedSamples, deletedSpecificBlanks);
                        }
                    }
                }
            }

            var otherAffectedWells = EnsureConsistencyAfterDeleteReplicates(deletedSpecificBlanks, affectedSamples);
            affectedWells.AddRange(otherAffectedWells);

            return affectedWells;
        }

        /// <summary>
        /// Off-plate coordinates are skipped one by one instead of failing the whole call.
        /// </summary>
        private IEnumerable<Well> DeleteReplicatesFromWells(Guid plateId, IEnumerable<WellCoordinate> coordinates)
        {
            var affectedWells = new List<Well>();

            var deletedSpecificBlanks = new List<Guid>();
            var affectedSamples = new List<Guid>();
            var wells = this.GetWells(plateId);
            if (wells != null)
            {
                foreach (var coord in coordinates)
                {
                    if (!Helpers.IsOutside(coord, wells.GetLength(0), wells.GetLength(1)))
                    {
                        DeleteReplicateFromWell(wells[coord.X, coord.Y], affectedWells, affectedSamples, deletedSpecificBlanks);
                    }
                }

                var otherAffectedWells = EnsureConsistencyAfterDeleteReplicates(deletedSpecificBlanks, affectedSamples);
                affectedWells.AddRange(otherAffectedWells);
            }

            return affectedWells;
        }

        /// <summary>
        /// Starts from all candidate ids and removes each one as soon as a well holding it is
        /// found; the ids left over have no replicate anywhere. Returns early once every candidate
        /// has been found. Example: candidates A and B, with A still in one well, yield {B}.
        /// </summary>
        private HashSet<Guid> FilterSamplesWithNoReplicates(IEnumerable<Guid> samplesToCheck)
        {
            var affectedSamples = new HashSet<Guid>(samplesToCheck);

            foreach (var plateKvp in this._plates)
            {
                var plate = plateKvp.Value;
                var xMax = plate.GetLength(0);
                var yMax = plate.GetLength(1);

                for (var x = 0; x < xMax; x++)
                {
                    for (var y = 0; y < yMax; y++)
                    {
                        var sample = GetSample(plate, x, y);
                        if (sample != null && affectedSamples.Contains(sample.Id))
                        {
                            affectedSamples.Remove(sample.Id);
                            if (affectedSamples.Count == 0)
                            {
                                return affectedSamples;
                            }
                        }
                    }
                }
            }

            return affectedSamples;
        }

        /// <summary>
        /// Restores the pairing between samples and their specific blanks after single wells were
        /// cleared. A deleted specific blank takes its parent sample with it, and a sample that
        /// lost its last replicate takes its specific blank with it; both are cleared from all
        /// wells. Example: clearing only a blank's well removes the parent's replicates on every
        /// plate.
        /// </summary>
        private IEnumerable<Well> EnsureConsistencyAfterDeleteReplicates(IEnumerable<Guid> deletedSpecificBlanks, IEnumerable<Guid> affectedSamples)
        {
            var deletedWells = new List<Well>();
            var sampleIdsToRemove = new HashSet<Guid>();

            var specificBlankIds = new HashSet<Guid>(deletedSpecificBlanks);

            // Find parent samples for deleted specific blanks
            if (specificBlankIds.Count > 0)
            {
                var parents = this.GetSpecificBlankParentIdsFromCache(specificBlankIds);
                sampleIdsToRemove.UnionWith(parents);
            }

            if (affectedSamples.Any())
            {
                // Find sample without replicates
                var deletedSamples = this.FilterSamplesWithNoReplicates(affectedSamples);

                if (deletedSamples.Count > 0)
                {
                    sampleIdsToRemove.UnionWith(deletedSamples);
                    var specificBlanks = this.GetSpecificBlankIdsFromCache(deletedSamples);
                    if (specificBlanks.Any())
                    {
                        sampleIdsToRemove.UnionWith(specificBlanks);
                    }
                }
            }

            if (sampleIdsToRemove.Count > 0)
            {
                var affectedWells = this.DeleteSamplesFromWells(sampleIdsToRemove);
                deletedWells.AddRange(affectedWells);
            }

            // Also covers deleted blanks whose parent is not in the cache. Their wells are already
            // empty, and the call above would not remove them from the sample list.
            if (sampleIdsToRemove.Count > 0 || specificBlankIds.Count > 0)
            {
                if (specificBlankIds.Count > 0)
                {
                    sampleIdsToRemove.UnionWith(specificBlankIds);
                }

                this.DeleteSamplesFromCache(sampleIdsToRemove);
            }

            return deletedWells;
        }

        /// <summary>
        /// Rewrites each well holding the original sample so that it holds newSample. Each well
        /// holding the specific blank is either cleared or switched to newSample. Every rewrite
        /// goes through SetSample, so it gets a new ReaderReplicate.
        /// </summary>
        private IEnumerable<Well> ReplaceReplicates(Sample originalSample, Sample newSample, bool deleteSpecificBlank = true)
        {
            var modifiedWells = new List<Well>();
            foreach (var plateKvp in this._plates)
            {
                var plate = plateKvp.Value;
                var xMax = plate.GetLength(0);
                var yMax = plate.GetLength(1);

                for (var x = 0; x < xMax; x++)
                {
                    for (var y = 0; y < yMax; y++)
                    {
                        var w = plate[x, y];
                        var sample = GetSample(w);
                        if (sample != null)
                        {
                            if (sample.Id == originalSample.Id)
                            {
                                SetSample(w, newSample);
                            }
                            else if (originalSample.SpecificBlank != null && sample.Id == originalSample.SpecificBlank.Id)
                            {
                                if (deleteSpecificBlank)
                                {
                                    SetSample(w, null);
                                }
                                else
                                {
                                    SetSample(w, newSample);
                                }
                            }

                            modifiedWells.Add(w);
                        }
                    }
                }
            }

            return modifiedWells;
        }

        /// <summary>
        /// Updates a general assay blank; the ids must match, and both sides must be non-specific
        /// assay blanks. When the groups are unchanged, or no other general blank has the new
        /// groups, the blank is edited in place. Otherwise it is merged into the existing blank
        /// with those groups: it leaves the cache, and its wells point at that blank.
        /// </summary>
        private void UpdateAssayBlank(Sample current, Sample changed)
        {
            if (current == null || changed == null)
            {
                throw new ArgumentNullException("Original or changed sample is null.");
            }

            if (current.Id != changed.Id)
            {
                throw new Exception("Original and changed sample are not same sample.");
            }

            if (current.SampleType != SampleType.AssayBlank || current.IsSpecificBlank)
            {
                throw new Exception("Original sample is not assay blank.");
            }

            if (changed.SampleType != SampleType.AssayBlank || changed.IsSpecificBlank)
            {
                throw new Exception("Changed sample is not assay blank.");
            }

            if (current.Groups.AreSampleGroupsEqual(changed.Groups))
            {
                UpdateSample(current, changed);
            }
            else
            {
                var target = this.AssayBlanks.GetFirstSampleBySampleGroups(changed.Groups);
                if (target == null)
                {
                    UpdateSample(current, changed);
                }
                else
                {
                    // Remove sample
                    this._allSamples.Remove(current);
                    if (_sampleTopLefts.ContainsKey(current.Id))
                    {
#pragma warning disable CA1806 // Do not ignore method results
                        _sampleTopLefts.TryRemove(current.Id, out var dummyGuid);
#pragma warning restore CA1806 // Do not ignore method results
                    }

                    // Use existing sample
                    ReplaceReplicates(current, target);
                }
            }
        }

        /// <summary>
        /// Whole-plate form; an unknown plate yields an empty set.
        /// </summary>
        private HashSet<Guid> GetSampleIds(Guid plateId)
        {
            var wells = this.GetWells(plateId);
            if (wells != null)
            {
                return this.GetSampleIds(plateId, new WellCoordinate(0, 0), new WellCoordinate(wells.GetLength(0) - 1, wells.GetLength(1) - 1));
            }

            return new HashSet<Guid>();
        }

        /// <summary>
        /// Collects the sample ids in the rectangle, replacing each specific blank by its parent's
        /// id, so deleting the result also removes the blank through its parent. A rectangle
        /// holding only a blank's well yields just the parent's id.
        /// </summary>
        private HashSet<Guid> GetSampleIds(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint)
        {
            var sampleIds = new HashSet<Guid>();
            var specificBlankIds = new HashSet<Guid>();

            var wells = this.GetWells(plateId);
            if (wells != null && !Helpers.IsOutside(startPoint, endPoint, wells.GetLength(0), wells.GetLength(1)))
            {
                Helpers.GetTopLeftBottomRight(startPoint, endPoint, out var topLeft, out var bottomRight);

                for (var x = topLeft.X; x <= bottomRight.X; x++)
                {
                    for (var y = topLeft.Y; y <= bottomRight.Y; y++)
                    {
                        var sample = GetSample(wells, x, y);
                        if (sample != null)
                        {
                            if (sample.SampleType == SampleType.AssayBlank && sample.IsSpecificBlank)
                            {
                                specificBlankIds.Add(sample.Id);
                            }
                            else
                            {
                                sampleIds.Add(sample.Id);
                            }
                        }
                    }
                }
            }

            var parents = this.GetSpecificBlankParentIdsFromCache(specificBlankIds);
            sampleIds.UnionWith(parents);

            return sampleIds;
        }

        /// <summary>
        /// Replaces the sample list with what the layout's GetAllSamples(true) returns and clears
        /// the top-left map; the well caches are left as they are.
        /// </summary>
        private void UpdateSampleList()
        {
            this._allSamples.Clear();
            this._sampleTopLefts.Clear();
            this._allSamples.AddRange(this._plateLayout.GetAllSamples(true));
        }

        /// <summary>
        /// Rebuilds every cache from the layout. Samples are gathered from the wells, so a sample
        /// with several replicates is listed once, keeping its first occurrence, and a sample with
        /// no replicate in any well is not listed.
        /// </summary>
        private void LoadLocalCache()
        {
            this.ClearLocalCache();
            var samples = new List<Sample>();
            foreach (var p in this._plateLayout.Plates)
            {
                this.AddLocalCache(p, samples);
            }

            this._allSamples.AddRange(samples.GroupBy(x => x.Id).Select(x => x.First()));
        }

        /// <summary>
        /// Empties all five caches, including the lazily built top-left map.
        /// </summary>
        private void ClearLocalCache()
        {
            this._wellsInPlates.Clear();
            this._wellsByGuid.Clear();
            this._plates.Clear();
            this._allSamples.Clear();
            this._sampleTopLefts.Clear();
        }

        /// <summary>
        /// Builds the plate's [x, y] array from its template size and records each well in both id
        /// maps and the array. Each well's location must lie inside the template size, or indexing
        /// throws. When samples is given, the sample in each occupied well is appended, duplicates
        /// included.
        /// </summary>
        private void AddLocalCache(Plate plate, List<Sample> samples = null)
        {
            var xMax = plate.PlateTemplate.WellCountX;
            var yMax = plate.PlateTemplate.WellCountY;
            var wells = new Well[xMax, yMax];
            foreach (var well in plate.Wells)
            {
                this._wellsInPlates[well.Id] = plate;
                this._wellsByGuid[well.Id] = well;
                wells[well.WellLocationX, well.WellLocationY] = well;
                if (samples != null)
                {
                    var sample = GetSample(well);
                    if (sample != null)
                    {
                        samples.Add(sample);
                    }
                }
            }

            this._plates[plate.Id] = wells;
        }

        /// <summary>
        /// Removes the samples from the list and their top-left entries. Wells are not touched, so
        /// callers clear them separately.
        /// </summary>
        private void DeleteSamplesFromCache(HashSet<Guid> sampleIds)
        {
            this._allSamples.RemoveAll(s => sampleIds.Contains(s.Id));

            sampleIds.ToList().ForEach(i =>
            {
                if (_sampleTopLefts.ContainsKey(i))
                {
#pragma warning disable CA1806 // Do not ignore method results
                    _sampleTopLefts.TryRemove(i, out var dummy);
#pragma warning restore CA1806 // Do not ignore method results
                }
            });
        }

        /// <summary>
        /// Returns a lazy filter over the live list.
        /// </summary>
        private IEnumerable<Sample> GetSamplesFromCache(HashSet<Guid> sampleIds)
        {
            return this._allSamples.Where(s => sampleIds.Contains(s.Id));
        }

        /// <summary>
        /// Maps specific blank ids to their parents' ids by scanning the cached samples, and stops
        /// once one parent per blank has been found. A blank without a cached parent is simply
        /// missing from the result.
        /// </summary>
        private HashSet<Guid> GetSpecificBlankParentIdsFromCache(HashSet<Guid> specificBlankIds)
        {
            var result = new HashSet<Guid>();
            foreach (var sample in this._allSamples)
            {
                if (sample.SpecificBlank != null && specificBlankIds.Contains(sample.SpecificBlank.Id))
                {
                    result.Add(sample.Id);
                    if (result.Count == specificBlankIds.Count)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of the parent lookup: returns the specific blank ids of the listed parents.
        /// Parents without a blank contribute nothing, and the scan stops once every parent has
        /// yielded one.
        /// </summary>
        private HashSet<Guid> GetSpecificBlankIdsFromCache(HashSet<Guid> parents)
        {
            var result = new HashSet<Guid>();
            foreach (var sample in this._allSamples)
            {
                if (sample.SpecificBlank != null && parents.Contains(sample.Id))
                {
                    result.Add(sample.SpecificBlank.Id);
                    if (result.Count == parents.Count)
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }
}
