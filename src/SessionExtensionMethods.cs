/*
 * Loads, saves, clones and repairs Session objects, and turns their results and execution logs
 * into text lines and back through FromCsv and ToCsv. A saved session is a zip holding
 * Session.xml, optional AuditTrail.xml and Signatures.xml, Measurements.data, Disableds.data,
 * Execution.log and a Header.xml SessionContainer. That container keeps SHA-256 hashes of those
 * entries plus tables that turn plate and step ids into the indexes used in the lines. Saving
 * writes the header last because it carries the hashes the other writes produce, and loading reads
 * it first. FixReferences runs before any serialization, and Results and ExecutionLogs are
 * detached while Session.xml is written or cloned.
 */
namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;
    using System.IO;
    using C1.C1Zip;
    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.Platform.Domain.FileSerialization;
    using Brimerel.MIP.Platform.Instrument;
    using System.Text;
    using System.Security.Cryptography;
    using System.Globalization;
    using Brimerel.MIP.Platform.Common;

    /// <summary>
    /// Every member is static. Several methods replace a session's Results or ExecutionLogs list
    /// with a new one rather than editing it, so code that keeps a reference to the old list does
    /// not see later changes.
    /// </summary>
    public static class SessionExtensionMethods
    {
        /// <summary>
        /// The get well diameter point count.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="stepId">
        /// The step id.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public static int GetWellDiameterPointCount(this Session session, Guid stepId)
        {
            // For a step that is not itself a measurement type, the count comes from the ancestor
            // returned by GetMeasurementStepTypeAncestor, not from the step.
            var foundStep = session.Protocol.GetStep(stepId);
            if (!foundStep.Type.IsMeasurementStepType())
            {
                foundStep = foundStep.GetMeasurementStepTypeAncestor();
            }

            // The as cast gives null when the resolved step is not a MeasurementStep, and the
            // overload below answers 1 for null.
            return session.GetWellDiameterPointCount(foundStep as MeasurementStep);
        }

        /// <summary>
        /// The get well diameter point count.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="measurementStep">
        /// The measurement step.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        /// <exception cref="Exception">
        /// <exception cref="Exception"/>
        /// </exception>
        public static int GetWellDiameterPointCount(this Session session, MeasurementStep measurementStep)
        {
            // Answers the number of measuring points per well for the step. It takes the smallest
            // count among the session's plates, so one value fits every plate. A null step, and
            // any combination not handled below, falls through to the default of 1.
            if (measurementStep != null)
            {
                // Multipoint steps use the plate templates' ordinary point counts, and the first
                // parent step type decides which count applies. Min over the plates throws
                // InvalidOperationException when the layout has no plates. Example: templates with
                // counts 5 and 3 give 3.
                if (measurementStep.IsMultipoint)
                {
                    if (measurementStep.GetParentStepTypes().First() == StepType.Absorbance)
                    {
                        // get the MIN value in all plates, the first one will be picked
                        return session.PlateLayout.Plates.Min(s => s.PlateTemplate.WellDiameterPointCount);
                    }
                    else if (measurementStep.GetParentStepTypes().First() == StepType.Fluorescence)
                    {
                        // Only a FluorometricFilterMeasurementStep carries a beam type. Any other
                        // fluorescence step type, or a beam other than Normal or Small, leaves
                        // this branch and returns 1.
                        var fluorometricFilterMeasurementStep = measurementStep as FluorometricFilterMeasurementStep;
                        if (fluorometricFilterMeasurementStep != null)
                        {
                            if (fluorometricFilterMeasurementStep.Beam == BeamType.Normal)
                            {
                                // get the MIN value in all plates, the first one will be picked
                                return session.PlateLayout.Plates.Min(s => s.PlateTemplate.WellDiameterNormalBeamPointCount);
                            }
                            else if (fluorometricFilterMeasurementStep.Beam == BeamType.Small)
                            {
                                // get the MIN value in all plates, the first one will be picked
                                return session.PlateLayout.Plates.Min(s => s.PlateTemplate.WellDiameterSmallBeamPointCount);
                            }
                        }
                    }
                }
                else
                {
                    // This is a nullable comparison, so a null IsFluoroSpotEquivalentMeasurement
                    // counts as false and the step gets the default of 1.
                    if (measurementStep.IsFluoroSpotEquivalentMeasurement == true)
                    {
                        if (measurementStep.GetParentStepTypes().First() == StepType.Absorbance)
                        {
                            // The absorbance-parented step is read as a
                            // FluorometricMeasurementStep. Only above-plate reading uses the
                            // FluoroSpot counts; other readings and other runtime types fall
                            // through to 1.
                            var absorbanceMeasurementStep = measurementStep as FluorometricMeasurementStep;
                            if (absorbanceMeasurementStep != null && absorbanceMeasurementStep.Reading == ReadingType.AbovePlate)
                            {
                                if (absorbanceMeasurementStep.IsFluoroSpotEquivalentMeasurement.HasValue && absorbanceMeasurementStep.IsFluoroSpotEquivalentMeasurement.Value)
                                {
                                    // Every plate must have the FluoroSpot-equivalent setting
                                    // switched on. If even one plate lacks it, this branch throws
                                    // instead of returning a count.
                                    if (session.PlateLayout.Plates.All(p => p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.HasValue && p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.Value))
                                    {
                                        // Narrow excitation bandwidth selects the Lux5nm counts
                                        // and Normal selects the Lux12nm counts. Plates with a
                                        // null count are filtered out first; if every plate's
                                        // count is null, Min over the empty sequence throws
                                        // InvalidOperationException.
                                        if (absorbanceMeasurementStep.ExcitationBandwidth == BandwidthSelection.Narrow)
                                        {
                                            // get the MIN value in all plates for which multipoint setting is enabled, the first one will be picked
                                            return session.PlateLayout.Plates.Where(p => p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled != null && p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.Value && p.PlateTemplate.WellDiameterFluoroSpotLux5nmPointCount != null).Min(s => s.PlateTemplate.WellDiameterFluoroSpotLux5nmPointCount.Value);
                                        }
                                        else if (absorbanceMeasurementStep.ExcitationBandwidth == BandwidthSelection.Normal)
                                        {
                                            return session.PlateLayout.Plates.Where(p => p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled != null && p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.Value && p.PlateTemplate.WellDiameterFluoroSpotLux12nmPointCount != null).Min(s => s.PlateTemplate.WellDiameterFluoroSpotLux12nmPointCount.Value);
                                        }
                                        else
                                        {
                                            throw new Exception("Unknown bandwidth selection");
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("Multipoint top reading implemented only for fluorospot equivalent measurement.");
                                    }
                                }
                            }
                        }
                        else if (measurementStep.GetParentStepTypes().First() == StepType.Fluorescence)
                        {
                            // Beam Normal and Small pick the FluoroskanNormalBeam and
                            // FluoroskanSmallBeam counts. As above, the result is the minimum over
                            // plates whose value is not null.
                            var fluorometricFilterMeasurementStep = measurementStep as FluorometricFilterMeasurementStep;
                            if (fluorometricFilterMeasurementStep != null)
                            {
                                // Unlike the absorbance branch, a plate without the
                                // FluoroSpot-equivalent setting does not throw here; the method
                                // falls through and returns 1.
                                if (session.PlateLayout.Plates.All(p => p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.HasValue && p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.Value))
                                {
                                    if (fluorometricFilterMeasurementStep.Beam == BeamType.Normal)
                                    {
                                        return session.PlateLayout.Plates.Where(p => p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled != null && p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.Value && p.PlateTemplate.WellDiameterFluoroSpotFluoroskanNormalBeamPointCount != null).Min(s => s.PlateTemplate.WellDiameterFluoroSpotFluoroskanNormalBeamPointCount.Value);
                                    }
                                    else if (fluorometricFilterMeasurementStep.Beam == BeamType.Small)
                                    {
                                        return session.PlateLayout.Plates.Where(p => p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled != null && p.PlateTemplate.IsFluoroSpotEquivalentMeasurementEnabled.Value && p.PlateTemplate.WellDiameterFluoroSpotFluoroskanSmallBeamPointCount != null).Min(s => s.PlateTemplate.WellDiameterFluoroSpotFluoroskanSmallBeamPointCount.Value);
                                    }
                                    else
                                    {
                                        throw new Exception("Unknown beam type");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This default covers single-point steps, null steps and every case the branches above
            // do not return from.
            return 1;
        }

        /// <summary>
        /// The clone with results.
        /// </summary>
        /// <param name="oldSession">
        /// The source session.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        /// <exception cref="Exception">
        /// <exception cref="Exception"/>
        /// </exception>
        public static Session CloneWithResults(this Session oldSession)
        {
            // Produces a deep copy of the session that also carries copies of its results,
            // execution logs, audit trail and signature container. CopyResults below finds wells
            // and steps by id, so the clone must keep the source's ids.
            if (oldSession == null)
            {
                throw new Exception("Session to be cloned can't be null");
            }

            // Does not return results and execution logs so that deep cloning doesn't require more memory
            // Deep cloning is expensive so we do it only once and have to remove results and logs.
            List<Result> resultList = oldSession.Results;
            // Results and logs are taken off the source before the serializer-based clone, so the
            // clone does not copy them. The same lists are put back onto the source right after
            // the clone call.
            List<ExecutionLog> logList = oldSession.ExecutionLogs;
            oldSession.Results = null;
            oldSession.ExecutionLogs = null;
            /* Fix entities of wells on step and not equal to plate layout */
            oldSession.FixReferences();
            // The same type array is passed to the entity clone and to both container clones
            // below.
            Type[] typeArrayXML = AssemblyTypes.GetTypeArrayForXMLSerialization();
            var newSession = SerializationMethods.CloneEntity<Session>(oldSession, typeArrayXML);
            oldSession.Results = resultList;
            oldSession.ExecutionLogs = logList;
            // A null clone is reported as OutOfMemoryException. By this point the source already
            // has its results and logs back.
            if (newSession == null)
            {
                throw new OutOfMemoryException("Cloning failed. Cloned Session is null.");
            }

            // CopyResults and CopyExecutionLog build new Result and ExecutionLog objects. These
            // are bound to the clone's own wells, steps and session rather than sharing the
            // source's objects.
            newSession.CopyResults(oldSession);
            newSession.CopyExecutionLog(oldSession);

            // Audit trail
            var oldContainer = oldSession.GetAuditTrail();
            var newAuditTrailContainer = SerializationMethods.CloneNonEntity(oldContainer, typeArrayXML);
            newSession.SetAuditTrail(newAuditTrailContainer);

            // Signature needs to be set "manually"
            // SignatureToken
            var oldSignatureContainer = oldSession.GetSignatureContainer();
            var newSignatureTokenContainer = SerializationMethods.CloneNonEntity(oldSignatureContainer, typeArrayXML);
            newSession.SetSignatureContainer(newSignatureTokenContainer);

            return newSession;
        }

        /// <summary>
        /// The clone with new guids.
        /// </summary>
        /// <param name="oldSession">
        /// The old session.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        /// <exception cref="Exception">
        /// <exception cref="Exception"/>
        /// </exception>
        public static Session CloneWithNewGuids(this Session oldSession)
        {
            // Clones the session without its results or logs. CreateNewGuids then gives the clone
            // fresh ids and links it back to the objects it shares with the source.
            if (oldSession == null)
            {
                throw new Exception("Session to be cloned can't be null");
            }

            var newSession = oldSession.CloneSession();
            if (newSession == null)
            {
                throw new OutOfMemoryException("Cloning failed. Cloned Session is null.");
            }

            // CreateNewGuids needs the source session as well. It pairs the source's steps and
            // sample groups with the clone's by position to rebuild the settings in the XML data
            // that are keyed by id.
            return newSession.CreateNewGuids(oldSession);
        }

        /// <summary>
        /// The clone session.
        /// </summary>
        /// <param name="oldSession">
        /// The old session.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        /// <exception cref="Exception">
        /// <exception cref="Exception"/>
        /// </exception>
        public static Session CloneSession(this Session oldSession)
        {
            // Produces a deep clone whose Results and ExecutionLogs are not copied. Those lists
            // are detached from the source during cloning and restored afterwards, so the only
            // lasting change to the source is FixReferences rebinding its references.
            if (oldSession == null)
            {
                throw new Exception("Session to be cloned can't be null");
            }

            List<Result> resultList = oldSession.Results;
            List<ExecutionLog> logList = oldSession.ExecutionLogs;
            oldSession.Results = null;
            oldSession.ExecutionLogs = null;
            /* Fix entities of wells on step and not equal to plate layout */
            oldSession.FixReferences();
            var typeArrayXML = AssemblyTypes.GetTypeArrayForXMLSerialization();
            var newSession = SerializationMethods.CloneEntity<Session>(oldSession, typeArrayXML);
            oldSession.Results = resultList;
            oldSession.ExecutionLogs = logList;
            if (newSession == null)
            {
                throw new OutOfMemoryException("Cloning failed. Cloned Session is null.");
            }

            return newSession;
        }

        /// <summary>
        /// The create new guids.
        /// </summary>
        /// <param name="newSession">
        /// The cloned session.
        /// </param>
        /// <param name="session">
        /// The source session.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        /// <exception cref="Exception">
        /// <exception cref="Exception"/>
        /// </exception>
        public static Session CreateNewGuids(this Session newSession, Session session)
        {
            // Helpers.ReplaceGuids assigns new ids throughout the clone. Everything below pairs
            // source and clone items by index, so it relies on the clone's steps, plates and
            // sample groups being in the same order as the source's.
            Helpers.ReplaceGuids(newSession);

            // re-connect the entities after deep cloning (session.plateLayout.plates and step.Wells wells)
            if (newSession.PlateLayout == null)
            {
                throw new Exception("Plate layout can't be null");
            }

            if (newSession.PlateLayout.Plates == null)
            {
                throw new Exception("Plates can't be null");
            }

            // connect default plate template
            newSession.PlateLayout.DefaultPlateTemplate = session.PlateLayout.DefaultPlateTemplate;

            // connect plate templates of plates
            for (var i = 0; i < newSession.PlateLayout.Plates.Count; i++)
            {
                // The loop counts the clone's plates and indexes the source's plates with the same
                // i, so both layouts must have the same plates in the same order. Plate templates,
                // instrument and user are assigned from the source, so both sessions share these
                // objects.
                newSession.PlateLayout.Plates[i].PlateTemplate =
                    session.PlateLayout.Plates[i].PlateTemplate;
            }

            // connect instrument
            newSession.Instrument = session.Instrument;

            // connect user
            newSession.User = session.User;

            // Setup some mappings of ids -> clone ids for Results and Saved curves
            int stepCount;
            // stepGuidMap pairs each source step id with the clone's id at the same position,
            // across both protocol steps and result steps. sgGuidMap does the same for the sample
            // groups of curve-fit and dose-response steps. Add throws ArgumentException if the
            // same source step id appears twice.
            Dictionary<Guid, Guid> stepGuidMap = new Dictionary<Guid, Guid>();
            Dictionary<Guid, Guid> sgGuidMap = new Dictionary<Guid, Guid>();
            
            // Still map the CurveFit step saved curve to the actual curve of normalization
            List<StandardCurveStep> standardCurveSteps;

            // Setup mapping of original step guid to cloned step guid for use with XMLData
            if (session.Protocol.ProtocolSteps != null)
            {
                // Example: source protocol steps A and B with clone steps A' and B' give the
                // entries A→A' and B→B'.
                stepCount = session.Protocol.ProtocolSteps.Count();
                for (int i = 0; i < stepCount; ++i)
                {
                    stepGuidMap.Add(
                        session.Protocol.ProtocolSteps[i].Id,
                        newSession.Protocol.ProtocolSteps[i].Id);
                }
            }

            // Get sample group guids
            if (session.Protocol.ResultSteps != null)
            {
                // Setup mapping of saved curves to actual curves
                standardCurveSteps = newSession.Protocol.ResultSteps.Where(r => r.Type == StepType.CurveFit)
                                        .Cast<StandardCurveStep>().ToList();

                // The loop counts the source's result steps and indexes the clone's with the same
                // i, so both lists must match in length and order. The CurveFit steps read from
                // the clone above are cast to StandardCurveStep, which throws InvalidCastException
                // for any other runtime type.
                stepCount = session.Protocol.ResultSteps.Count;
                for (int i = 0; i < stepCount; ++i)
                {
                    stepGuidMap.Add(
                        session.Protocol.ResultSteps[i].Id,
                        newSession.Protocol.ResultSteps[i].Id);

                    // Store new sample groups in order to update the XmlData displayed in the info panel
                    // of extended results step and fitting curve step
                    if (session.Protocol.ResultSteps[i].Type == StepType.CurveFit
                         || session.Protocol.ResultSteps[i].Type == StepType.DoseResponseCurveFit)
                    {
                        // A CurveFit step is expected to be a StandardCurveStep and a
                        // DoseResponseCurveFit step a DoseResponseStep. The as casts leave null
                        // for any other runtime type, and that pair is skipped.
                        StandardCurveStep standardCurveStep = session.Protocol.ResultSteps[i] as StandardCurveStep;
                        DoseResponseStep doseResponseStep = session.Protocol.ResultSteps[i] as DoseResponseStep;

                        StandardCurveStep clonedStandardCurveStep = newSession.Protocol.ResultSteps[i] as StandardCurveStep;
                        DoseResponseStep clonedDoseResponseStep = newSession.Protocol.ResultSteps[i] as DoseResponseStep;

                        if (standardCurveStep != null && clonedStandardCurveStep != null)
                        {
                            // j holds the group count and k walks it. ContainsKey keeps the first
                            // mapping when several steps share a sample group, because Add would
                            // throw on the repeated id.
                            for (int j = standardCurveStep.SampleGroups.Count, k = 0; k < j; ++k)
                            {
                                if (!sgGuidMap.ContainsKey(standardCurveStep.SampleGroups[k].Id))
                                {
                                    sgGuidMap.Add(standardCurveStep.SampleGroups[k].Id, clonedStandardCurveStep.SampleGroups[k].Id);
                                }
                            }
                        }

                        if (doseResponseStep != null && clonedDoseResponseStep != null)
                        {
                            for (int j = doseResponseStep.SampleGroups.Count, k = 0; k < j; ++k)
                            {
                                if (!sgGuidMap.ContainsKey(doseResponseStep.SampleGroups[k].Id))
                                {
                                    sgGuidMap.Add(doseResponseStep.SampleGroups[k].Id, clonedDoseResponseStep.SampleGroups[k].Id);
                                }
                            }
                        }
                    }
                }

                // Collects the source's saved curves so that each saved curve in the clone can be
                // swapped for the source's own Curve object.
                List<Curve> originalCurves = session.Protocol.ResultSteps.Where(r => r.Type == StepType.CurveFit)
                                           .Cast<StandardCurveStep>().Where(s => s.SavedCurve != null).Select(s => s.SavedCurve).ToList();

                standardCurveSteps.ForEach(s =>
                {
                    if (s.SavedCurve != null)
                    {
                        // Curves are matched by name, description, creation date, curve type and
                        // point count. Single throws InvalidOperationException when no source
                        // curve matches or more than one does, so two saved curves alike in all
                        // five fields stop the clone.
                        s.SavedCurve = originalCurves.Single(c => c.Name == s.SavedCurve.Name
                            && c.Description == s.SavedCurve.Description
                            && c.CreationDate == s.SavedCurve.CreationDate
                            && c.CurveType == s.SavedCurve.CurveType
                            && c.CurvePoints.Count() == s.SavedCurve.CurvePoints.Count());
                    }
                });
            }
            
            // The XML data is stored as a serialized string, so re-keying works on deserialized
            // copies and is written back once with SetXmlData. The clone's existing keyed entries
            // are cleared first, then rebuilt from the source's entries under the mapped ids.
            if (stepGuidMap.Any())
            {
                var originalXmlData = session.GetXmlData();
                var xmlData = newSession.GetXmlData();

                // Copy the XML options that are keyed off of IDs that are now different
                xmlData.StepGridSettings.Clear();
                xmlData.StepInitialGridSettings.Clear();
                xmlData.SummaryLayout.ColumnFieldSortOrder.Clear();
                foreach (var stepSettings in originalXmlData.StepGridSettings)
                {          
                    // FirstOrDefault over the map yields Guid.Empty for a step id that is not
                    // mapped. The first such entry is stored under the empty key, and later
                    // unmapped ones are skipped by the ContainsKey test.
                    var newStepId = stepGuidMap.FirstOrDefault(g => g.Key.Equals(stepSettings.Key)).Value;
                    if (!xmlData.StepGridSettings.ContainsKey(newStepId))
                    {
                        // GetUpdatedIds also re-keys the inner dictionary, whose keys may be step
                        // ids or sample group ids.
                        xmlData.StepGridSettings.Add(newStepId, GetUpdatedIds(stepSettings, stepGuidMap, sgGuidMap));
                    }
                }

                foreach (var stepSettings in originalXmlData.StepInitialGridSettings)
                {
                    var newStepId = stepGuidMap.FirstOrDefault(g => g.Key.Equals(stepSettings.Key)).Value;
                    if (!xmlData.StepInitialGridSettings.ContainsKey(newStepId))
                    {
                        xmlData.StepInitialGridSettings.Add(newStepId, GetUpdatedIds(stepSettings, stepGuidMap, sgGuidMap));
                    }
                }

                foreach (var pair in originalXmlData.SummaryLayout.ColumnFieldSortOrder)
                {
                    // Each summary column key is tried against the step map first, then the sample
                    // group map. An id found in neither is left out of the clone's sort order.
                    Guid newId = stepGuidMap.FirstOrDefault(g => g.Key.Equals(pair.Key.RelatedId)).Value;
                    if (newId == Guid.Empty)
                    {
                        newId = sgGuidMap.FirstOrDefault(g => g.Key.Equals(pair.Key.RelatedId)).Value;
                    }

                    if (newId != Guid.Empty)
                    {
                        //// We can shift the id out of the entry because with a dictionary only the first matching key is ever used
                        var summaryItemHandle = originalXmlData.SummaryLayout.ColumnFieldSortOrder.FirstOrDefault(r => r.Key.RelatedId == pair.Key.RelatedId).Key;
                        if (summaryItemHandle != null)
                        {
                            // The key object comes from originalXmlData, a copy freshly
                            // deserialized from the source's string. Changing its RelatedId
                            // therefore does not alter the XML stored on the source session.
                            summaryItemHandle.RelatedId = newId;
                            xmlData.SummaryLayout.ColumnFieldSortOrder.Add(summaryItemHandle, pair.Value);
                        }
                    }
                }

                // Serializes the rebuilt data back into the clone's XmlData string. Without this
                // step the re-keyed settings would be lost, because xmlData is only a working
                // copy.
                newSession.SetXmlData(xmlData);
            }

            return newSession;
        }

        /// <summary>
        /// Calls the fix area references, fix sample and group references, fix replicate references and fix well references methods
        /// </summary>
        /// <param name="session">Current session</param>
        public static void FixReferences(this Session session)
        {
            // Runs the rebinding in this order: plates in area definitions, then sample groups and
            // samples, then replicates, then graph wells. Each step looks objects up by id in the
            // plate layout and stores the layout's instance. Afterwards, steps and layout point at
            // the same objects.
            FixAreaReferences(session);
            FixSampleAndGroupReferences(session);
            FixReplicateReferences(session);
            FixWellReferences(session);
        }                

        /// <summary>
        /// The recover session.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="isDde">
        /// The is dde.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        public static Session RecoverSession(string path, bool isDde = false)
        {
            // Rebuilds a session from a working folder named by its session GUID, not from a zip.
            // Returns null when the folder name is not a GUID or Session.xml is absent.
            Session foundSession = null;
            var foundGuidName = Path.GetFileName(path);
            Guid sessionGuid;
            if (!string.IsNullOrWhiteSpace(foundGuidName) && Guid.TryParse(foundGuidName, out sessionGuid))
            {
                var foundSessionHeaderPath = Path.Combine(path, "Session.xml");

                if (File.Exists(foundSessionHeaderPath))
                {
                    var typeArray = AssemblyTypes.GetTypeArrayForXMLSerialization();
                    try
                    {
                        // Session.xml is read first. Any exception here or in a later read is
                        // swallowed by the catch below, and whatever has been built so far is
                        // returned, which may be null.
                        foundSession = SerializationMethods.DcDeSerializeFromFileAndCheckHash<Session>(foundSessionHeaderPath, typeArray, false, null);
                        SessionContainer sc;
                        // The DDE flag decides whether the audit trail and signature files are
                        // read. Signatures.xml is read only when it exists.
                        if (isDde)
                        {
                            var foundContainerHeaderPath = Path.Combine(path, "AuditTrail.xml");
                            var auditTrailContainer = SerializationMethods.DcDeSerializeFromFileAndCheckHash<PersistenceContainer<AuditTrailSession>>(foundContainerHeaderPath, typeArray, false, null);
                            if (auditTrailContainer != null)
                            {
                                foundSession.SetAuditTrail(auditTrailContainer);
                            }

                            var foundSignaturePath = Path.Combine(path, "Signatures.xml");
                            if (File.Exists(foundSignaturePath))
                            {
                                var sigContainer = SerializationMethods.DcDeSerializeFromFileAndCheckHash<PersistenceContainer<SessionSignature>>(foundSignaturePath, typeArray, false, null);
                                if (sigContainer != null)
                                {
                                    foundSession.SetSignatureContainer(sigContainer);
                                }
                            }
                        }

                        // Header.xml supplies the index tables that turn the plate and step
                        // indexes in the lines back into ids. When the header does not
                        // deserialize, neither measurements nor logs are loaded.
                        sc = SerializationMethods.XmlDeSerializeFromFileAndCheckHash<SessionContainer>(Path.Combine(path, "Header.xml"), new[] { typeof(SessionContainer.IntGuidPair) }, false);
                        if (sc != null)
                        {
                            // A loaded path already present on the deserialized session is kept.
                            // The header's OriginalLoadPath fills it only when it is empty.
                            if (string.IsNullOrWhiteSpace(foundSession.GetLoadedPath()))
                            {
                                foundSession.SetLoadedPath(sc.OriginalLoadPath);
                            }

                            // InitDictionaries prepares the container for index lookups, as it
                            // does after every header read in this class, before AddResults and
                            // AddExecutionLogEntries use it.
                            sc.InitDictionaries();

                            var foundMeasurementsPath = Path.Combine(path, "Measurements.data");
                            if (File.Exists(foundMeasurementsPath))
                            {
                                // Unlike loading from a zip, these plain files are read straight
                                // into the session with no hash check and no disabled list. As a
                                // result, every recovered result starts enabled.
                                using (var fileStream = new FileStream(foundMeasurementsPath, FileMode.Open, FileAccess.Read))
                                {
                                    using (var sr = new StreamReader(fileStream, Encoding.UTF8, true))
                                    {
                                        foundSession.AddResults(sr, sc);
                                    }
                                }
                            }

                            var foundLogPath = Path.Combine(path, "Execution.log");
                            if (File.Exists(foundLogPath))
                            {
                                using (var fileStream = new FileStream(foundLogPath, FileMode.Open, FileAccess.Read))
                                {
                                    using (var sr = new StreamReader(fileStream, Encoding.UTF8, true))
                                    {
                                        // Logs are added after the results and are sorted by entry
                                        // time inside AddExecutionLogEntries.
                                        foundSession.AddExecutionLogEntries(sr, sc);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // still return partial session since we believe its recoverable
                    }
                }
            }

            // Null when nothing could be read; otherwise the session as far as recovery got.
            return foundSession;
        }

        /// <summary>
        /// The get session.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="getResults">
        /// The get results.
        /// </param>
        /// <param name="getLogs">
        /// The get logs.
        /// </param>
        /// <param name="getAuditTrails">
        /// The get audit trails.
        /// </param>
        /// <param name="getSignatures">
        /// The get signatures.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        /// <exception cref="Exception">
        /// <exception cref="Exception"/>
        /// </exception>
        public static Session GetSession(string path, bool getResults = true, bool getLogs = true, bool getAuditTrails = true, bool getSignatures = true)
        {
            // Loads a session zip in this order: header, then Session.xml with the optional audit
            // trail and signatures, then results and logs for executed sessions only. Returns null
            // for a missing file, a missing header or a null session, and throws when a result or
            // log hash does not match.
            if (!File.Exists(path))
            {
                return null;
            }

            var readOnly = false;
            try
            {
                var fInfo = new FileInfo(path);
                // The file's read-only attribute is carried into the session through
                // SetReadOnlyFlag. The catch covers the file disappearing after the Exists check.
                if (fInfo.IsReadOnly)
                {
                    readOnly = true;
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }

            var typeArray = AssemblyTypes.GetTypeArrayForXMLSerialization();

            // This one archive instance serves the header read, the entity reads, the result and
            // log reads and the CRC below.
            var fileZip = new C1ZipFile();
            fileZip.Open(path);

            var sc = DeserializeSessionContainer(fileZip);
            if (sc == null)
            {
                return null;
            }

            var session = GetSession(typeArray, fileZip, sc, getAuditTrails, getSignatures);

            if (session == null)
            {
                return null;
            }

            session.SetReadOnlyFlag(readOnly);
            // Each load gets a new session id, so loading the same file twice yields two sessions
            // with different ids. The path is recorded both on the session and in the container.
            session.Id = Guid.NewGuid();
            session.SetLoadedPath(path);
            sc.OriginalLoadPath = path;

            // The CRC computed over the archive is stored on the session, and CheckCrc later
            // compares a fresh value against it.
            SetCrc(session, fileZip);

            // Results are read only when requested and when the session is executed. A false
            // return, meaning no Measurements.data entry, is accepted and leaves an empty result
            // list. An entry that is present but whose hash differs throws.
            if (getResults && session.IsExecuted)
            {
                bool resultHashOk;
                if (session.DeserializeResultsFromFile(fileZip, sc, out resultHashOk))
                {
                    if (!resultHashOk)
                    {
                        throw new Exception("Session results hash not Ok.");
                    }
                }
            }

            // Execution.log follows the same pattern: a missing entry leaves an empty log list,
            // and a hash mismatch throws.
            if (getLogs && session.IsExecuted)
            {
                bool hashOk;
                if (session.DeserializeLogsFromFile(fileZip, sc, out hashOk))
                {
                    if (!hashOk)
                    {
                        throw new Exception("Session logs hash not Ok.");
                    }
                }
            }

            return session;
        }

        /// <summary>
        /// The add results.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="streamReader">
        /// The stream reader.
        /// </param>
        /// <param name="sc">
        /// The sc.
        /// </param>
        /// <param name="disabledHashSet">
        /// The disabled hash set.
        /// </param>
        public static void AddResults(this Session session, StreamReader streamReader, SessionContainer sc, HashSet<ulong> disabledHashSet = null)
        {
            // Parses one result per line. resultCounter advances only for lines that FromCsv
            // accepts, so ResultIndex is the position among valid lines, which is the index the
            // writer put in Disableds.data. Example: three accepted lines with disabled set {1}
            // mark only the second result disabled.
            ulong resultCounter = 0;
            string line;
            while ((line = streamReader.ReadLine()) != null)
            {
                var md = new MeasurementData();
                if (md.FromCsv(line.TrimEnd(' ', '\r', '\n')))
                {
                    // Each line stores small plate and step indexes. The container maps them back
                    // to the ids that Convert2Result needs to find the well and the protocol step.
                    md.PlateId = sc.GetPlateId(md.PlateIndex);
                    md.StepID = sc.GetStepId(md.StepIndex);
                    md.ResultIndex = resultCounter;
                    session.AddResult(md, disabledHashSet);
                    resultCounter++;
                }
            }
        }

        /// <summary>
        /// The add result.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="mData">
        /// The m data.
        /// </param>
        /// <param name="disabledHashSet">
        /// The disabled hash set.
        /// </param>
        public static void AddResult(this Session session, IMeasurementData mData, HashSet<ulong> disabledHashSet = null)
        {
            // The list is created on demand, so a session deserialized without results can still
            // take new ones.
            if (session.Results == null)
            {
                session.Results = new List<Result>();
            }

            session.Results.Add(session.Convert2Result(mData, disabledHashSet));
        }

        /// <summary>
        /// The convert 2 result.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="mData">
        /// The m data.
        /// </param>
        /// <param name="disabledHashSet">
        /// The disabled hash set.
        /// </param>
        /// <returns>
        /// The <see cref="Result"/>.
        /// </returns>
        public static Result Convert2Result(this Session session, IMeasurementData mData, HashSet<ulong> disabledHashSet = null)
        {
            // The well is found by plate id and X/Y location, and the step by id among protocol
            // steps only, not result steps. First throws InvalidOperationException when no plate,
            // well or step matches, which aborts the whole AddResults loop.
            var well = session.PlateLayout.Plates.First(p => p.Id == mData.PlateId).Wells.First(
                            w => w.WellLocationX == mData.WellX && w.WellLocationY == mData.WellY);
            var protocolStep = session.Protocol.ProtocolSteps.First(ps => ps.Id == mData.StepID);
            var disabled = false;
            // A result is disabled only when its ResultIndex is in the set; with no set given,
            // every result is enabled.
            if (disabledHashSet != null && disabledHashSet.Contains(mData.ResultIndex))
            {
                disabled = true;
            }

            // Id and ResultIndex are taken from the measurement data. For results loaded from
            // text, the index is the counter set in AddResults.
            return new Result
            {
                Id = mData.ResultId,
                ResultIndex = mData.ResultIndex,
                Well = well,
                ProtocolStep = protocolStep,
                EmissionWavelength = mData.EmissionWavelength,
                ExcitationWavelength = mData.ExcitationWavelength,
                MeasurementValue = mData.MeasurementValue,
                WellPointX = mData.WellPointX,
                WellPointY = mData.WellPointY,
                RelativeMeasurementTime = mData.RelativeMeasurementTime,
                Iteration = mData.Iteration,
                Saturation = mData.Saturation,
                NoFilterUsed = mData.NoFilterUsed,
                Disabled = disabled,
                DecayTime = mData.DecayTime,
                Polarisation = mData.Polarisation,
                GFactor = mData.GFactor
            };
        }

        /// <summary>
        /// The copy results.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="sourceSession">
        /// The source session.
        /// </param>
        public static void CopyResults(this Session session, Session sourceSession)
        {
            // Replaces the target's results with new Result objects bound to the target's own
            // wells and protocol steps, found by id. The target's previous list is discarded even
            // when the source has no results.
            session.Results = new List<Result>();

            if (sourceSession.Results != null)
            {
                // ToDictionary throws on duplicate step or well ids. The indexers below throw
                // KeyNotFoundException for a result whose well or step id is not in the target, so
                // the target must share ids with the source.
                var protocolStepsById = session.Protocol.ProtocolSteps.ToDictionary(k => k.Id);
                var wellsById = session.PlateLayout.GetAllWells().ToDictionary(k => k.Id);

                foreach (var sourceResult in sourceSession.Results)
                {
                    var newResult = new Result
                    {
                        Id = sourceResult.Id,
                        ResultIndex = sourceResult.ResultIndex,
                        Well = wellsById[sourceResult.Well.Id],
                        ProtocolStep = protocolStepsById[sourceResult.ProtocolStep.Id],
                        EmissionWavelength = sourceResult.EmissionWavelength,
                        ExcitationWavelength = sourceResult.ExcitationWavelength,
                        MeasurementValue = sourceResult.MeasurementValue,
                        WellPointX = sourceResult.WellPointX,
                        WellPointY = sourceResult.WellPointY,
                        RelativeMeasurementTime = sourceResult.RelativeMeasurementTime,
                        Iteration = sourceResult.Iteration,
                        Saturation = sourceResult.Saturation,
                        NoFilterUsed = sourceResult.NoFilterUsed,
                        Disabled = sourceResult.Disabled,
                        DecayTime = sourceResult.DecayTime,
                        Polarisation = sourceResult.Polarisation,
                        GFactor = sourceResult.GFactor
                    };

                    session.Results.Add(newResult);
                }
            }
        }

        /// <summary>
        /// The deserialize results.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="zip">
        /// The zip.
        /// </param>
        /// <param name="sc">
        /// The sc.
        /// </param>
        /// <param name="resultHashOk">
        /// The result hash ok.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool DeserializeResultsFromFile(this Session session, C1ZipFile zip, SessionContainer sc, out bool resultHashOk)
        {
            // Resets Results, then reads the optional Disableds.data and then Measurements.data
            // through SHA-256 CryptoStreams, so each hash covers exactly the bytes read. Returns
            // false only when Measurements.data is absent; the hash outcome is reported separately
            // through resultHashOk.
            resultHashOk = false;
            session.Results = new List<Result>();
            const string ResultFileName = "Measurements.data";
            // Entry names are matched case-insensitively here.
            var measurementsEntry = zip.Entries.Find(e => e.FileName.Equals(ResultFileName, StringComparison.InvariantCultureIgnoreCase));
            if (measurementsEntry == null)
            {
                return false;
            }

            const string DisabledsFileName = "Disableds.data";
            var disabledsEntry = zip.Entries.Find(e => e.FileName.Equals(DisabledsFileName, StringComparison.InvariantCultureIgnoreCase));
            var disableds = new List<ulong>();
            var disabledsHashOk = true;
            // With no Disableds.data entry, the disabled set is empty and its hash counts as
            // matching.
            if (disabledsEntry != null)
            {
                using (Stream disabledsStream = disabledsEntry.OpenReader())
                {
                    HashAlgorithm disabledsSha256 = SHA256.Create();
                    using (var cStream = new CryptoStream(disabledsStream, disabledsSha256, CryptoStreamMode.Read))
                    {
                        using (var sr = new StreamReader(cStream, Encoding.UTF8, true))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                ulong resultIndex;
                                // Lines that are not unsigned integers are skipped, but their
                                // bytes still enter the hash.
                                if (ulong.TryParse(line.TrimEnd(' ', '\r', '\n'), out resultIndex))
                                {
                                    disableds.Add(resultIndex);
                                }
                            }
                        }

                        // The hash is read after the reader has consumed the entry to its end.
                        // That is when the CryptoStream completes the transform and makes Hash
                        // available.
                        disabledsHashOk = CompareHash(disabledsSha256.Hash, sc.DisabledHash);
                    }
                }
            }

            // The HashSet gives Convert2Result a constant-time lookup for each loaded result.
            var disabledsHashSet = new HashSet<ulong>(disableds);
            using (Stream measurementsStream = measurementsEntry.OpenReader())
            {
                HashAlgorithm sha256ForEntity = SHA256.Create();
                using (var cStream = new CryptoStream(measurementsStream, sha256ForEntity, CryptoStreamMode.Read))
                {
                    using (var sr = new StreamReader(cStream, Encoding.UTF8, true))
                    {
                        session.AddResults(sr, sc, disabledsHashSet);
                    }

                    // resultHashOk is true only when both the disabled list and the measurements
                    // match the container's stored hashes.
                    resultHashOk = disabledsHashOk && CompareHash(sha256ForEntity.Hash, sc.MeasurementHash);
                }
            }

            return true;
        }

        /// <summary>
        /// The deserialize logs.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="zip">
        /// The zip.
        /// </param>
        /// <param name="sc">
        /// The sc.
        /// </param>
        /// <param name="hashOk">
        /// The hash ok.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool DeserializeLogsFromFile(this Session session, C1ZipFile zip, SessionContainer sc, out bool hashOk)
        {
            // Mirrors DeserializeResultsFromFile for Execution.log. It resets ExecutionLogs,
            // returns false when the entry is absent, and reports the hash outcome through hashOk.
            hashOk = false;
            session.ExecutionLogs = new List<ExecutionLog>();
            const string LogFileName = "Execution.log";
            var logEntry = zip.Entries.Find(entry => entry.FileName.Equals(LogFileName, StringComparison.InvariantCultureIgnoreCase));
            if (logEntry == null)
            {
                return false;
            }

            using (Stream stream = logEntry.OpenReader())
            {
                HashAlgorithm sha256ForEntity = SHA256.Create();
                using (var cStream = new CryptoStream(stream, sha256ForEntity, CryptoStreamMode.Read))
                {
                    using (var sr = new StreamReader(cStream, Encoding.UTF8, true))
                    {
                        session.AddExecutionLogEntries(sr, sc);
                    }

                    var computedHash = sha256ForEntity.Hash;
                    // Compares byte by byte with the stored LogHash, the same test CompareHash
                    // performs. Arrays of different lengths leave hashOk false.
                    if (computedHash.Length == sc.LogHash.Length)
                    {
                        hashOk = true;
                        for (var i = 0; i < computedHash.Length; i++)
                        {
                            if (computedHash[i] != sc.LogHash[i])
                            {
                                hashOk = false;
                                break;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The add execution log entries.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="streamReader">
        /// The stream reader.
        /// </param>
        /// <param name="sc">
        /// The sc.
        /// </param>
        public static void AddExecutionLogEntries(this Session session, StreamReader streamReader, SessionContainer sc)
        {
            string line;

            // Each accepted line becomes one ExecutionLog. A step index above zero is resolved
            // through the container; zero or below means the entry has no step and gets
            // Guid.Empty.
            while ((line = streamReader.ReadLine()) != null)
            {
                var log = new RunLogData();
                if (log.FromCsv(line.TrimEnd(' ', '\r', '\n')))
                {
                    if (log.StepIndex > 0)
                    {
                        log.StepId = sc.GetStepId(log.StepIndex);
                    }
                    else
                    {
                        log.StepId = Guid.Empty;
                    }

                    session.AddExecutionLogEntry(log);
                }
            }
            
            // Sorting after every line is added orders the whole list by entry time, including
            // entries that were already present. List.Sort is not stable, so entries with equal
            // times may change their relative order.
            if (session.ExecutionLogs != null && session.ExecutionLogs.Any())
            {
                session.ExecutionLogs.Sort((a, b) => a.EntryTime.CompareTo(b.EntryTime));
            }
        }

        /// <summary>
        /// The add execution log entry.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="runLogData">
        /// The run log data.
        /// </param>
        public static void AddExecutionLogEntry(this Session session, IRunLogData runLogData)
        {
            if (session.ExecutionLogs == null)
            {
                session.ExecutionLogs = new List<ExecutionLog>();
            }

            session.ExecutionLogs.Add(session.Convert2ExecutionLog(runLogData));
        }

        /// <summary>
        /// The convert 2 execution log.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="runLogData">
        /// The run log data.
        /// </param>
        /// <returns>
        /// The <see cref="ExecutionLog"/>.
        /// </returns>
        public static ExecutionLog Convert2ExecutionLog(this Session session, IRunLogData runLogData)
        {
            // Each converted entry gets a new random id, so reloading the same log yields
            // different ids. Session and user come from the session, not from the log line.
            var el = new ExecutionLog { Id = Guid.NewGuid() };
            el.Session = session;
            el.User = session.ExecutedBy;
            el.EntryTime = runLogData.Time;
            el.Severity = (int)runLogData.Severity;
            el.MessageType = (int)runLogData.Type;
            el.IsControlStep = runLogData.IsControlStep;

            // for these message types set null (not found)
            if (runLogData.StepId != default(Guid) && runLogData.Type != MessageType.RunStepTotalTime)
            {
                // StepId stays unset for an empty step id, and also for RunStepTotalTime entries
                // even when they carry a step id.
                el.StepId = runLogData.StepId;
            }

            el.Message = runLogData.Message;

            return el;
        }

        /// <summary>
        /// The copy execution log.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="sourceSession">
        /// The source session.
        /// </param>
        public static void CopyExecutionLog(this Session session, Session sourceSession)
        {
            // Each copy keeps the source entry's id, time, severity, type, step and message.
            // Session and User are set from the target session.
            session.ExecutionLogs = new List<ExecutionLog>();

            if (sourceSession.ExecutionLogs != null)
            {
                foreach (var el in sourceSession.ExecutionLogs)
                {
                    var newExLog = new ExecutionLog
                    {
                        Id = el.Id,
                        Session = session,
                        User = session.ExecutedBy,
                        EntryTime = el.EntryTime,
                        Severity = el.Severity,
                        MessageType = el.MessageType,
                        IsControlStep = el.IsControlStep,
                        StepId = el.StepId,
                        Message = el.Message
                    };

                    session.ExecutionLogs.Add(newExLog);
                }
            }
        }

        /// <summary>
        /// The set result disable.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="resultIds">
        /// The result ids.
        /// </param>
        /// <param name="isDisabled">
        /// The is disabled.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool SetResultDisable(this Session session, IEnumerable<Guid> resultIds, bool isDisabled)
        {
            // Refuses changes and returns false while the session is read-only or executing. In
            // every other case it returns true, even when no id matched or either list is empty.
            if (session.State.HasFlag(SessionState.ReadOnly) || session.State.HasFlag(SessionState.Executing))
            {
                return false;
            }

            if (resultIds != null && resultIds.Any() && session.Results != null && session.Results.Any())
            {
                // Lets try to use minimal memory
                // build a quick lookup hash for searching
                // and keep a second hash to remove items as we find them
                var removeHash = new HashSet<Guid>(resultIds);
                // Found ids are removed from the set, so the scan stops as soon as every requested
                // id has been seen. Duplicate ids in resultIds collapse into one entry, and when
                // two results share an id only the first one in the list is changed.
                if (removeHash.Count > 0)
                {
                    foreach (var r in session.Results)
                    {
                        if (removeHash.Contains(r.Id))
                        {
                            r.Disabled = isDisabled;
                            removeHash.Remove(r.Id);
                            if (removeHash.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The save session.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="isDDE">
        /// The is dde.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <exception cref="ArgumentNullException"/>
        /// </exception>
        public static void SaveSession(this Session session, bool isDDE, string path = null)
        {
            // Falls back to the path the session was loaded from or last saved to. When neither
            // exists, it throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(path))
            {
                path = session.GetLoadedPath();
                if (string.IsNullOrWhiteSpace(path))
                {
                    throw new ArgumentNullException("path");
                }
            }

            var typeArray = AssemblyTypes.GetTypeArrayForXMLSerialization();
            /* Fix entities of wells on step and not equal to plate layout */
            session.FixReferences();
            // Existence is checked before the archive is opened because the two branches differ.
            // An existing file keeps its Measurements.data and Execution.log entries and rewrites
            // only the rest; a new file gets everything written.
            var fileExists = File.Exists(path);
            SessionContainer sc;

            // C1ZipFile is given the target path directly. For an existing file, the header is
            // read back from this instance below.
            var zFile = new C1ZipFile(path);
            List<Result> resultList;
            List<ExecutionLog> logList;
            if (fileExists)
            {
                // The existing header supplies the hashes and index tables for the entries left in
                // place. The entries rewritten below store new hashes in the same container.
                sc = DeserializeSessionContainer(zFile);
                sc.OriginalLoadPath = path;

                // Measurements.data and Execution.log are not in this list, so the results and
                // logs already in the file stay as they were. Changes to an existing file's
                // results other than their disabled flags are therefore not saved.
                var entityNames = new[] { "Header.xml", "Session.xml", "Disableds.data", "AuditTrail.xml", "Signatures.xml" };
                zFile.Entries.Remove(entityNames);

                if (session.Results != null && session.Results.Any())
                {
                    var disabledsList = new List<ulong>();
                    ulong resultCounter = 0;
                    foreach (var r in session.Results)
                    {
                        if (r != null)
                        {
                            // The disabled list uses each result's stored ResultIndex, the index
                            // it was loaded or first saved with, so it lines up with the
                            // Measurements.data left in the file.
                            if (r.Disabled)
                            {
                                disabledsList.Add(r.ResultIndex);
                            }

                            resultCounter++;
                        }
                    }

                    if (disabledsList.Any())
                    {
                        // Uses the same format as AddResultsAndLogs2SessionZip: one index per line
                        // ending in CRLF, encoded as UTF-8. Example: disabled indexes 3 and 7 give
                        // the text 3\r\n7\r\n, whose SHA-256 becomes DisabledHash.
                        var disabledsText = Encoding.UTF8.GetBytes(string.Concat(disabledsList.Select(d => string.Format(CultureInfo.InvariantCulture, "{0}\r\n", d))));
                        zFile.Entries.Add(new MemoryStream(disabledsText), "Disableds.data");
                        sc.DisabledHash = SHA256.HashData(disabledsText);
                    }
                }
            }
            else
            {
                // A new file starts a fresh container, with TempFolder and OriginalLoadPath both
                // set to the target path. The Loaded flag is set before results and logs are
                // written.
                sc = new SessionContainer { TempFolder = path, OriginalLoadPath = path };
                session.State |= SessionState.Loaded;
                if (session.ExecutionStart.HasValue)
                {
                    // Results and logs are written only for a session whose execution start is
                    // later than DateTime.MinValue.
                    if (session.ExecutionStart.Value > DateTime.MinValue)
                    {
                        session.AddResultsAndLogs2SessionZip(zFile, sc);
                    }
                }
            }

            if (isDDE)
            {
                // Audit trail and signatures are saved only on DDE saves, and only when present.
                // The hashes returned by the saves go into the header.
                if (session.HasAuditTrails())
                {
                    sc.AuditTrailHash = session.GetAuditTrail().DcSaveToZipFile(zFile, "AuditTrail.xml", typeArray);
                }

                if (session.HasSignatures())
                {
                    sc.SignatureHash = session.GetSignatureContainer().DcSaveToZipFile(zFile, "Signatures.xml", typeArray);
                }
            }

            //// Save the session header
            resultList = session.Results;
            // Results and logs are kept out of Session.xml because they live in the separate text
            // entries. They are restored right after the session is written.
            logList = session.ExecutionLogs;
            session.Results = null;
            session.ExecutionLogs = null;
            // SessionHash records the hash that GetSession passes along when it reads Session.xml
            // back.
            sc.SessionHash = session.DcSaveToZipFile(zFile, "Session.xml", typeArray);
            session.Results = resultList;
            session.ExecutionLogs = logList;
            // The header is written last because it stores the hashes produced by every save
            // above. DictionariesToList prepares the container's tables for XML, and
            // InitDictionaries is called on every read of the header.
            sc.DictionariesToList();
            sc.XmlSaveToZipFile(zFile, "Header.xml", new[] { typeof(SessionContainer.IntGuidPair) });

            // After saving, the session points at the new path, is no longer dirty, and carries
            // the CRC of the archive as written.
            session.SetLoadedPath(path);
            session.IsDirty = false;
            SetCrc(session, zFile);
        }

        /// <summary>
        /// The check crc.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="zFile">
        /// The z file.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool CheckCrc(this Session session, C1ZipFile zFile)
        {
            // True only when a CRC can be computed for the archive and it equals the value stored
            // on the session, which SetCrc records after loading or saving.
            uint calcCrc;
            if (SerializationMethods.CalculateCrc(zFile, out calcCrc))
            {
                if (session.GetCrc32() == calcCrc)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The set crc.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="zFile">
        /// The z file.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool SetCrc(this Session session, C1ZipFile zFile)
        {
            // Stores the archive's CRC on the session. When CalculateCrc fails, it returns false
            // and leaves the stored value unchanged.
            uint calcCrc;
            if (SerializationMethods.CalculateCrc(zFile, out calcCrc))
            {
                session.SetCrc32(calcCrc);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The add results and logs 2 session zip.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="zFile">
        /// The z file.
        /// </param>
        /// <param name="sessionContainer">
        /// The session container.
        /// </param>
        public static void AddResultsAndLogs2SessionZip(this Session session, C1ZipFile zFile, SessionContainer sessionContainer)
        {
            /* Add Measurement/Results & logs to zip */
            var hasResults = session.Results != null && session.Results.Any();
            // Writes Measurements.data, Disableds.data and Execution.log into a unique temporary
            // folder, adds each file to the zip, and then deletes the folder. Nothing is written
            // when the session has neither results nor logs.
            var hasLogs = session.ExecutionLogs != null && session.ExecutionLogs.Any();
            if (hasResults | hasLogs)
            {
                var tempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(tempFolderPath);

                if (hasResults)
                {
                    var disabledsList = new List<ulong>();
                    using (var fileW = new FileStream(Path.Combine(tempFolderPath, "Measurements.data"), FileMode.Create, FileAccess.Write))
                    {
                        HashAlgorithm sha256 = SHA256.Create();
                        using (var cryptoStream = new CryptoStream(fileW, sha256, CryptoStreamMode.Write))
                        {
                            // Maps each well id to its plate id so that every result can record
                            // its plate. ConvertToMeasurementData throws KeyNotFoundException for
                            // a well outside the layout.
                            var plateIdsByWellIdDictionary = session.PlateLayout.GetPlatesByWellId();
                            // Null results are skipped without using up an index, so indexes stay
                            // contiguous and match the counter AddResults uses when reading.
                            // Example: results r0, null and a disabled r2 are written with indexes
                            // 0 and 1, and Disableds.data holds 1.
                            ulong resultCounter = 0;
                            foreach (var result in session.Results)
                            {
                                if (result != null)
                                {
                                    var md = ConvertToMeasurementData(result, plateIdsByWellIdDictionary);
                                    md.ResultIndex = resultCounter;
                                    if (result.Disabled)
                                    {
                                        disabledsList.Add(resultCounter);
                                    }
                                    
                                    // Plate and step ids are replaced by the container's indexes,
                                    // so this same container has to be saved as Header.xml in this
                                    // archive.
                                    md.PlateIndex = sessionContainer.GetPlateIndex(md.PlateId);
                                    md.StepIndex = sessionContainer.GetStepIndex(md.StepID);
                                    var line = md.ToCsv() + "\r\n";
                                    // The line is encoded with the system default code page and
                                    // then converted to UTF-8. The written bytes and their hash
                                    // are therefore UTF-8, which is what the readers expect.
                                    var lineArray = Encoding.Default.GetBytes(line);
                                    var convertedLineArray = Encoding.Convert(Encoding.Default, Encoding.UTF8, lineArray);

                                    cryptoStream.Write(convertedLineArray, 0, convertedLineArray.Length);
                                    resultCounter++;
                                }
                            }

                            // FlushFinalBlock completes the hash, and sha256.Hash is read only
                            // after it.
                            cryptoStream.FlushFinalBlock();
                            sessionContainer.MeasurementHash = sha256.Hash;
                        }
                    }

                    if (disabledsList.Any())
                    {
                        using (var fileW = new FileStream(Path.Combine(tempFolderPath, "Disableds.data"), FileMode.Create, FileAccess.Write))
                        {
                            HashAlgorithm sha256 = SHA256.Create();
                            using (var cryptoStream = new CryptoStream(fileW, sha256, CryptoStreamMode.Write))
                            {
                                foreach (var resultIndex in disabledsList)
                                {
                                    // Indexes are formatted with the invariant culture, so
                                    // ulong.TryParse reads them back the same way under any
                                    // locale.
                                    var line = string.Format(CultureInfo.InvariantCulture, "{0}\r\n", resultIndex);
                                    var lineArray = Encoding.Default.GetBytes(line);
                                    var convertedLineArray = Encoding.Convert(Encoding.Default, Encoding.UTF8, lineArray);

                                    {
                                        cryptoStream.Write(convertedLineArray, 0, convertedLineArray.Length);
                                    }
                                }

                                cryptoStream.FlushFinalBlock();
                                sessionContainer.DisabledHash = sha256.Hash;
                            }
                        }
                    }
                }

                if (hasLogs)
                {
                    using (var fileW = new FileStream(Path.Combine(tempFolderPath, "Execution.log"), FileMode.Create, FileAccess.Write))
                    {
                        HashAlgorithm sha256 = SHA256.Create();
                        using (var cryptoStream = new CryptoStream(fileW, sha256, CryptoStreamMode.Write))
                        {
                            // Logs are written in time order. OrderBy is a stable sort, so entries
                            // with equal times keep their list order.
                            foreach (var log in session.ExecutionLogs.OrderBy(o => o.EntryTime))
                            {
                                if (log != null)
                                {
                                    var runLogData = ConvertToRunLogData(log);
                                    // Log steps are stored as container indexes, as for results,
                                    // and AddExecutionLogEntries maps an index above zero back to
                                    // a step id.
                                    runLogData.StepIndex = sessionContainer.GetStepIndex(runLogData.StepId);
                                    var line = runLogData.ToCsv() + "\r\n";
                                    var lineArray = Encoding.Default.GetBytes(line);
                                    var convertedLineArray = Encoding.Convert(Encoding.Default, Encoding.UTF8, lineArray);

                                    cryptoStream.Write(convertedLineArray, 0, convertedLineArray.Length);
                                }
                            }

                            cryptoStream.FlushFinalBlock();
                            sessionContainer.LogHash = sha256.Hash;
                        }
                    }
                }

                foreach (var filePath in Directory.GetFiles(tempFolderPath))
                {
                    zFile.Entries.Add(filePath);
                }

                new DirectoryInfo(tempFolderPath).Delete(true);
            }
        }

        /// <summary>
        /// The deserialize session container.
        /// </summary>
        /// <param name="zip">
        /// The zip.
        /// </param>
        /// <returns>
        /// The <see cref="SessionContainer"/>.
        /// </returns>
        public static SessionContainer DeserializeSessionContainer(C1ZipFile zip)
        {
            SessionContainer sessionContainer = null;
            // Looks for Header.xml with an exact, case-sensitive name and returns null when it is
            // missing. InitDictionaries runs straight after deserializing, so callers get a
            // container ready for index lookups.
            var headerEntry = zip.Entries.Find(e => e.FileName.Equals("Header.xml"));
            if (headerEntry != null)
            {
                using (Stream stream = headerEntry.OpenReader())
                {
                    using (var sr = new StreamReader(stream, Encoding.UTF8, true))
                    {
                        var serializer = new XmlSerializer(typeof(SessionContainer), new[] { typeof(SessionContainer.IntGuidPair) });

                        sessionContainer = (SessionContainer)serializer.Deserialize(sr);
                        sessionContainer.InitDictionaries();
                    }
                }
            }

            return sessionContainer;
        }

        /// <summary>
        /// The get xml data.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <returns>
        /// The <see cref="SessionXmlData"/>.
        /// </returns>
        public static SessionXmlData GetXmlData(this Session session)
        {
            // An empty XmlData string gives a new empty SessionXmlData. Otherwise each call
            // deserializes a new object, so edits take effect only once they are written back with
            // SetXmlData.
            if (string.IsNullOrEmpty(session.XmlData))
            {
                return new SessionXmlData();
            }
            else
            {
                return SerializationMethods.DataContractDeSerializeFromString<SessionXmlData>(session.XmlData);
            }
        }

        /// <summary>
        /// The set xml data.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        public static void SetXmlData(this Session session, SessionXmlData data)
        {
            // Replaces the whole stored string with the serialized data.
            session.XmlData = SerializationMethods.DataContractSerializeToString(data);
        }

        /// <summary>
        /// The get of type.
        /// </summary>
        /// <param name="target">
        /// The target.
        /// </param>
        /// <param name="retVals">
        /// The ret vals.
        /// </param>
        /// <param name="visited">
        /// The visited.
        /// </param>
        /// <typeparam name="T">
        /// The generic object
        /// </typeparam>
        public static void GetOfType<T>(object target, List<T> retVals, List<object> visited) where T : Platform.Domain.Entity
        {
            // Walks the object graph by reflection and collects every reachable entity of type T.
            // The visited list stops cycles; because it uses Contains, objects that compare equal
            // count as visited. The root object itself is never added to retVals.
            if (visited.Contains(target))
            {
                return;
            }

            visited.Add(target);
            // The first pass follows properties whose declared type is an Entity. Each non-null
            // value that is a T is added before the walk descends into it, so a T reached through
            // two different properties is added once for each.
            foreach (var prop in target.GetType().GetProperties().Where(p =>
                                                 typeof(Platform.Domain.Entity).IsAssignableFrom(p.PropertyType)).ToList())
            {
                var val = prop.GetValue(target);
                if (val != null)
                {
                    if (val is T)
                    {
                        retVals.Add((T)val);
                    }

                    GetOfType(val, retVals, visited);
                }
            }

            // The second pass follows properties whose declared type can be assigned to
            // IEnumerable of Entity, such as entity lists. It applies the same add-then-descend
            // step to each non-null element.
            foreach (
                var prop in
                    target.GetType()
                        .GetProperties()
                        .Where(p => typeof(IEnumerable<Platform.Domain.Entity>).IsAssignableFrom(p.PropertyType))
                        .ToList())
            {
                var entities = prop.GetValue(target) as IEnumerable<Platform.Domain.Entity>;
                if (entities != null)
                {
                    foreach (var val in entities)
                    {
                        if (val != null)
                        {
                            if (val is T)
                            {
                                retVals.Add((T)val);
                            }

                            GetOfType(val, retVals, visited);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a dictionary where the key is a clone of the id of the current key in the dictionary passed in
        /// and the values are the cloned versions of the values that contain the key
        /// </summary>
        /// <param name="stepSettings">Dictionary to clone</param>
        /// <param name="stepGuidMap">Map from original to new guids</param>
        /// <param name="sgGuidMap">Map from sample group original to new guids</param>
        /// <returns>Cloned dictionary</returns>
        private static Dictionary<Guid, SessionXmlModel> GetUpdatedIds(KeyValuePair<Guid, Dictionary<Guid, SessionXmlModel>> stepSettings, Dictionary<Guid, Guid> stepGuidMap, Dictionary<Guid, Guid> sgGuidMap)
        {
            // Each inner key is looked up first in the step map and then in the sample group map,
            // so a key present in both takes the sample group mapping. Keys found in neither map
            // are dropped. The model values are carried over as the same objects.
            var updatedModels = new Dictionary<Guid, SessionXmlModel>();
            foreach (var child in stepSettings.Value)
            {
                var newGuid = Guid.Empty;
                if (stepGuidMap.Keys.Any(g => g.Equals(child.Key)))
                {
                    newGuid = stepGuidMap.FirstOrDefault(g => g.Key.Equals(child.Key)).Value;
                }

                if (sgGuidMap.Keys.Any(g => g.Equals(child.Key)))
                {
                    newGuid = sgGuidMap.FirstOrDefault(g => g.Key.Equals(child.Key)).Value;
                }

                if (newGuid != Guid.Empty)
                {
                    updatedModels.Add(newGuid, child.Value);
                }
            }

            return updatedModels;
        }

        /// <summary>
        /// Clones the Area Definition steps Well locations for plates
        /// </summary>
        /// <param name="session">Session to fix</param>
        private static void FixAreaReferences(Session session)
        {
            // Every plate referenced by an area definition's well locations is replaced with the
            // layout's plate of the same id. Single throws when the layout has no plate with that
            // id, or more than one.
            var locations = session.Protocol.ProtocolSteps
                .Where(e => e.Type == StepType.AreaDefinition)
                .Cast<AreaDefinitionStep>()
                .SelectMany(a => a.WellLocations)
                .ToList();
            locations.ForEach(w =>
            {
                // find plate in the layout with the same id as the plate in the step
                var plate = session.PlateLayout.Plates.Single(p => p.Id == w.Plate.Id);

                w.Plate = plate;
            });
        }

        /// <summary>
        /// Clone the Sample and Sample Group steps' sample group and samples
        /// </summary>
        /// <param name="session">Session to fix</param>
        private static void FixSampleAndGroupReferences(Session session)
        {
            // Make a dictionary of the sample groups to make cloning easier
            var originalSampleGroups = session.PlateLayout.SampleGroups.ToDictionary(d => d.Id);

            // Make a dictionary of the samples to make cloning easier
            var samplesDict = (from p in session.PlateLayout.Plates
                               from w in p.Wells
                               where w.Replicate != null && w.Replicate.Sample != null
                               select w.Replicate.Sample).Distinct().ToDictionary(d => d.Id);

            // Need to link cloned sample groups inside samples
            foreach (var sample in samplesDict.Values)
            {
                // Samples are gathered from the replicates of all wells, deduplicated and keyed by
                // id, so two distinct sample objects sharing an id make ToDictionary throw. Each
                // sample's group entries are then swapped for the layout's group with the same id;
                // a group missing from the layout throws KeyNotFoundException.
                for (var i = 0; i < sample.Groups.Count(); ++i)
                {
                    sample.Groups[i] = originalSampleGroups[sample.Groups[i].Id];
                }
            }

            var resultSteps = session.Protocol.ResultSteps.ToList();

            // Hook up sample group steps
            resultSteps.ForEach(step =>
            {
                // Every result step's sample group list is rebuilt from the layout's groups in the
                // same order. A group id missing from the layout throws KeyNotFoundException.
                List<Guid> groupIds = step.SampleGroups.Select(s => s.Id).ToList();
                var groupsToSet = new List<SampleGroup>();
                foreach (var groupId in groupIds)
                {
                    groupsToSet.Add(originalSampleGroups[groupId]);
                }

                step.SampleGroups = groupsToSet;
            });

            // Hook up fitting steps
            session.Protocol.ResultSteps.Where(e => e.Type == StepType.DoseResponseCurveFit || e.Type == StepType.CurveFit).Cast<CurveFitStep>().ToList().ForEach(step =>
            {
                // Curve-fit and dose-response steps are cast to CurveFitStep. Any graph setting
                // with a sample group is pointed at the layout's group with the same id.
                foreach (var graphSetting in step.GraphSettings.ToList())
                {
                    if (graphSetting.SampleGroup != null)
                    {
                        graphSetting.SampleGroup = originalSampleGroups[graphSetting.SampleGroup.Id];
                    }
                }
            });

            // Hook up formula steps
            session.Protocol.ResultSteps.Where(e => e.Type == StepType.Formula).Cast<FormulaStep>().ToList().ForEach(step =>
            {
                // Formula variables with a sample take the instance found in the wells. The
                // dictionary indexer throws KeyNotFoundException when no well holds that sample.
                for (var i = 0; i < step.Variables.Count(); ++i)
                {
                    if (step.Variables[i].Sample != null)
                    {
                        Sample foundSample = samplesDict[step.Variables[i].Sample.Id];
                        if (foundSample != null)
                        {
                            step.Variables[i].Sample = foundSample;
                        }
                    }
                }
            });
        }

        private static void FixReplicateReferences(Session session)
        {
            // Replicates come from the layout with nulls removed. Unlike the other rebinding
            // methods, an unmatched id here leaves the step's replicate unchanged instead of
            // throwing.
            var replicates =
                session.PlateLayout.GetReplicates()
                    .Where(r => r != null)
                    .ToList();

            // ReSharper disable once AssignNullToNotNullAttribute
            session.Protocol.ResultSteps.Where(e => e.Type == StepType.Normalization).Cast<NormalizationStep>().ToList().ForEach(step =>
            {
                // The B0 replicate of each normalization step is replaced by the layout's
                // replicate with the same id.
                if (step.B0 != null)
                {
                    Replicate matchingReplicate = replicates.FirstOrDefault(e => e.Id == step.B0.Id);
                    if (matchingReplicate != null)
                    {
                        step.B0 = matchingReplicate;
                    }
                }
            });

            // ReSharper disable once AssignNullToNotNullAttribute
            session.Protocol.ResultSteps.Where(e => e.Type == StepType.Formula).Cast<FormulaStep>().ToList().ForEach(step =>
            {
                // Formula variables that reference a replicate are rebound to the layout's
                // replicate in the same way.
                for (int i = 0; i < step.Variables.Count(); ++i)
                {
                    if (step.Variables[i].Replicate != null)
                    {
                        Replicate matchingReplicate = replicates.FirstOrDefault(e => e.Id == step.Variables[i].Replicate.Id);
                        if (matchingReplicate != null)
                        {
                            step.Variables[i].Replicate = matchingReplicate;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Clones Graph Step's wells
        /// </summary>
        /// <param name="session">Current session</param>
        private static void FixWellReferences(Session session)
        {
            // The wells of each graph step are replaced by the layout's wells with the same id.
            // wells is a deferred query, so each Single call enumerates all plates again. Single
            // throws when no well, or more than one, has that id.
            var steps = session.Protocol.ResultSteps.Where(e => e.Type == StepType.Graph)
                        .Cast<GraphStep>().ToList();
            var wells = session.PlateLayout.Plates.SelectMany(p => p.Wells);
            steps.ForEach(step =>
            {
                for (var i = 0; i < step.Wells.Count(); ++i)
                {
                    // Guids should be unique, so exactly one well matches.
                    step.Wells[i] = wells.Single(e => e.Id == step.Wells[i].Id);
                }
            });
        }

        /// <summary>
        /// The convert to run log data.
        /// </summary>
        /// <param name="executionLog">
        /// The execution log.
        /// </param>
        /// <returns>
        /// The <see cref="IRunLogData"/>.
        /// </returns>
        private static IRunLogData ConvertToRunLogData(ExecutionLog executionLog)
        {
            // Reverses Convert2ExecutionLog for writing. Severity and message type are cast back
            // from their stored ints, an empty step id leaves StepId at RunLogData's default, and
            // a null or whitespace message is written as an empty string.
            var runLogData = new RunLogData();

            runLogData.Time = executionLog.EntryTime;
            runLogData.Severity = (Severity)executionLog.Severity;
            runLogData.Type = (MessageType)executionLog.MessageType;

            if (executionLog.StepId != Guid.Empty)
            {
                runLogData.StepId = executionLog.StepId;
            }

            runLogData.Message = string.IsNullOrWhiteSpace(executionLog.Message) ? string.Empty : executionLog.Message;

            return runLogData;
        }

        /// <summary>
        /// The convert to measurement data.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="plateIdsByWellId">
        /// The plate ids by well id.
        /// </param>
        /// <returns>
        /// The <see cref="IMeasurementData"/>.
        /// </returns>
        private static IMeasurementData ConvertToMeasurementData(Result result, Dictionary<Guid, Guid> plateIdsByWellId)
        {
            // ResultIndex, PlateIndex and StepIndex are not set here; the writer fills them in.
            // The plate id comes from the well-to-plate dictionary, which throws
            // KeyNotFoundException for an unknown well.
            return new MeasurementData
            {
                PlateId = plateIdsByWellId[result.Well.Id],
                WellX = result.Well.WellLocationX,
                WellY = result.Well.WellLocationY,
                WellPointX = result.WellPointX,
                WellPointY = result.WellPointY,
                StepID = result.ProtocolStep.Id,
                Iteration = result.Iteration,
                Saturation = result.Saturation,
                MeasurementValue = result.MeasurementValue,
                RelativeMeasurementTime = result.RelativeMeasurementTime,
                ExcitationWavelength = result.ExcitationWavelength,
                EmissionWavelength = result.EmissionWavelength,
                NoFilterUsed = result.NoFilterUsed,
                DecayTime = result.DecayTime,
                Polarisation = result.Polarisation,
                GFactor = result.GFactor
            };
        }

        /// <summary>
        /// The get session.
        /// </summary>
        /// <param name="typeList">
        /// The type list.
        /// </param>
        /// <param name="zip">
        /// The zip.
        /// </param>
        /// <param name="sc">
        /// The sc.
        /// </param>
        /// <param name="getAuditTrails">
        /// The get audit trails.
        /// </param>
        /// <param name="getSignatures">
        /// The get signatures.
        /// </param>
        /// <returns>
        /// The <see cref="Session"/>.
        /// </returns>
        private static Session GetSession(Type[] typeList, C1ZipFile zip, SessionContainer sc, bool getAuditTrails = true, bool getSignatures = true)
        {
            // Reads Session.xml, then optionally the audit trail and signature containers, each
            // with its matching hash from the header. A container that comes back null is not
            // attached.
            var session = SerializationMethods.DcGetFromZipFile<Session>(zip, "Session.xml", typeList, sc.SessionHash);
            if (getAuditTrails)
            {
                // ////////// Add Audit trail to the session
                var auditTrailContainer = SerializationMethods.DcGetFromZipFile<PersistenceContainer<AuditTrailSession>>(zip, "AuditTrail.xml", typeList, sc.AuditTrailHash);
                if (auditTrailContainer != null)
                {
                    session.SetAuditTrail(auditTrailContainer);
                }
            }

            if (getSignatures)
            {
                // ////////// Add Signatures to the session
                var sigContainer = SerializationMethods.DcGetFromZipFile<PersistenceContainer<SessionSignature>>(zip, "Signatures.xml", typeList, sc.SignatureHash);
                if (sigContainer != null)
                {
                    session.SetSignatureContainer(sigContainer);
                }
            }

            return session;
        }

        /// <summary>
        /// The compare hash.
        /// </summary>
        /// <param name="firstHash">
        /// The first hash.
        /// </param>
        /// <param name="secondHash">
        /// The second hash.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool CompareHash(byte[] firstHash, byte[] secondHash)
        {
            // Returns true only when both arrays have the same length and the same bytes, stopping
            // at the first difference.
            var equal = false;
            if (firstHash.Length == secondHash.Length)
            {
                equal = true;
                for (var i = 0; i < firstHash.Length; i++)
                {
                    if (firstHash[i] != secondHash[i])
                    {
                        equal = false;
                        break;
                    }
                }
            }

            return equal;
        }
    }
}
