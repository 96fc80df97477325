/*
 * Stores the settings of a plate-shaking step and reports them for display and comparison. The
 * constructor marks the step as a shake step and gives a default to every nullable setting except
 * Frequency. Extract adds all eight settings after the base step's properties. Diff rejects
 * arguments of any other type and then calls EntityDiff, which adds one entry per setting, in the
 * same order as Extract, after the base class's entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Brimerel.MIP.Platform.Domain;

#nullable disable

namespace Brimerel.MIP.Reader.Domain;

public class ShakeStep : GeneralReaderProtocolStep, IExtendedEntity<ShakeStep>
{
    public ShakeStep()
    {
        Type = StepType.Shake;
        // Each setting is assigned only while it is still null, which keeps any value that is
        // already set. The defaults are continuous shaking that ends On, low speed, low force, and
        // zero-length TimeSpan values for the duration and the on and off times.
        if (!ShakeType.HasValue)
        {
            ShakeType = Domain.ShakeType.Continuous;
        }
        if (!ShakeEnd.HasValue)
        {
                ShakeEnd = Domain.ShakeEndType.On;
        }
        if (!ShakeDuration.HasValue)
        {
            ShakeDuration = new TimeSpan();
        }
        if (!OnTime.HasValue)
        {
            OnTime = new TimeSpan();
        }
        if (!OffTime.HasValue)
        {
            OffTime = new TimeSpan();
        }
        if (!Speed.HasValue)
        {
            Speed = Domain.ShakeSpeed.Low;
        }
        // Frequency gets no default, so a new ShakeStep reports Frequency as null in both Extract
        // and Diff.
        if (!Force.HasValue)
        {
            Force = Domain.ShakingForce.Low;
        }
    }

    public ShakeType? ShakeType { get; set; }

    public ShakeEndType? ShakeEnd { get; set; }

    public TimeSpan? ShakeDuration { get; set; }

    public TimeSpan? OnTime { get; set; }

    public TimeSpan? OffTime { get; set; }

    public ShakeSpeed? Speed { get; set; }

    public ShakingForce? Force { get; set; }

    public int? Frequency { get; set; }

    public override IList<IProperty> Extract()
    {
        IList<IProperty> properties = base.Extract();
        properties.Add(Property.Create("ShakeType", ShakeType));
        properties.Add(Property.Create("ShakeEnd", ShakeEnd));
        properties.Add(Property.Create("ShakeDuration", ShakeDuration));
        properties.Add(Property.Create("OnTime", OnTime));
        properties.Add(Property.Create("OffTime", OffTime));
        properties.Add(Property.Create("Speed", Speed));
        properties.Add(Property.Create("Force", Force));
        properties.Add(Property.Create("Frequency", Frequency));
        return properties;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
        // A null argument is allowed through and reaches EntityDiff as null. A non-ShakeStep
        // throws, with "other" as the parameter name.
        if (other != null && !(other is ShakeStep))
        {
            throw new ArgumentException(
                $"Parameter type {other.GetType().Name} is not supported, {typeof(ShakeStep).Name} required.",
                "other");
        }

        return EntityDiff(other as ShakeStep);
    }

    public IList<IDiffProperty> EntityDiff(ShakeStep other)
    {
        // The base entries are always collected, even when other is null. The shake settings are
        // compared only when both steps are present.
        IList<IDiffProperty> diffList = base.EntityDiff(other);
        if (other != null)
        {
            diffList.Add(DiffProperty.Create("ShakeType", ShakeType, other.ShakeType));
            diffList.Add(DiffProperty.Create("ShakeEnd", ShakeEnd, other.ShakeEnd));
            diffList.Add(DiffProperty.Create("ShakeDuration", ShakeDuration, other.ShakeDuration));
            diffList.Add(DiffProperty.Create("OnTime", OnTime, other.OnTime));
            diffList.Add(DiffProperty.Create("OffTime", OffTime, other.OffTime));
            diffList.Add(DiffProperty.Create("Speed", Speed, other.Speed));
            diffList.Add(DiffProperty.Create("Force", Force, other.Force));
            diffList.Add(DiffProperty.Create("Frequency", Frequency, other.Frequency));
        }

        return diffList;
    }
}
