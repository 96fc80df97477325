namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  public interface IProperty
  {
    string Name { get; }

    object Value { get; }

    /// <summary>
    /// The properties of the owned child entities (empty for a plain value or a referenced entity).
    /// </summary>
    IList<IProperty> Properties { get; }
  }

  public interface IDiffProperty
  {
    string Name { get; }

    object Value { get; }

    object OtherValue { get; }

    /// <summary>
    /// The differences inside the owned child entities (empty for a plain value or a referenced entity).
    /// </summary>
    IList<IDiffProperty> Properties { get; }
  }

  /// <summary>
  /// One property of an entity for the audit trail.
  /// </summary>
  public class Property : IProperty
  {
    public string Name { get; private set; }

    public object Value { get; private set; }

    public IList<IProperty> Properties { get; private set; }

    /// <summary>
    /// Creates a property; with <paramref name="changeToEntityReference"/> the value is an owned entity
    /// (or a collection of them) whose own properties are extracted as children.
    /// </summary>
    public static IProperty Create<T>(string name, T value, bool changeToEntityReference = false)
    {
      return Build(name, value, changeToEntityReference);
    }

    public static IProperty Create<T>(string name, IEnumerable<T> values, bool changeToEntityReference = false)
    {
      return Build(name, values, changeToEntityReference);
    }

    private static IProperty Build(string name, object value, bool owned)
    {
      var property = new Property { Name = name, Value = value, Properties = new List<IProperty>() };
      if (owned)
      {
        foreach (var child in Items(value).OfType<IExtendedEntity>())
        {
          property.Properties.Add(new Property { Name = child.GetType().Name, Value = child, Properties = child.Extract() });
        }
      }

      return property;
    }

    internal static IList<object> Items(object value)
    {
      if (value == null)
      {
        return new List<object>();
      }

      return value is IEnumerable items && !(value is string) ? items.Cast<object>().ToList() : new List<object> { value };
    }
  }

  /// <summary>
  /// One difference between two entities for the audit trail; Create returns null where the values are equal.
  /// </summary>
  public class DiffProperty : IDiffProperty
  {
    public string Name { get; private set; }

    public object Value { get; private set; }

    public object OtherValue { get; private set; }

    public IList<IDiffProperty> Properties { get; private set; }

    /// <summary>
    /// Compares two values; with <paramref name="changeToEntityReference"/> they are owned entities (or collections of them)
    /// compared property by property, else entities are compared by identity and other values by equality.
    /// </summary>
    public static IDiffProperty Create<T>(string name, T value, T other, bool changeToEntityReference = false)
    {
      return Build(name, value, other, changeToEntityReference);
    }

    public static IDiffProperty Create<T>(string name, T? value, T? other, bool changeToEntityReference = false) where T : struct
    {
      return Build(name, value, other, changeToEntityReference);
    }

    public static IDiffProperty Create<T>(string name, IEnumerable<T> values, IEnumerable<T> others, bool changeToEntityReference = false)
    {
      return Build(name, values, others, changeToEntityReference);
    }

    private static IDiffProperty Build(string name, object value, object other, bool owned)
    {
      if (!owned)
      {
        var same = Property.Items(value).Select(Identity).SequenceEqual(Property.Items(other).Select(Identity));
        return same ? null : New(name, value, other, null);
      }

      var children = new RejectNullList();
      var items = Property.Items(value);
      var others = Property.Items(other);
      for (var i = 0; i < Math.Max(items.Count, others.Count); i++)
      {
        var item = i < items.Count ? items[i] as IExtendedEntity : null;
        var otherItem = i < others.Count ? others[i] as IExtendedEntity : null;
        var childName = (item ?? otherItem).GetType().Name;
        if (item == null || otherItem == null)
        {
          children.Add(New(childName, item, otherItem, null));
        }
        else
        {
          var diffs = item.Diff(otherItem);
          children.Add(diffs.Count == 0 ? null : New(childName, item, otherItem, diffs));
        }
      }

      return children.Count == 0 ? null : New(name, value, other, children);
    }

    private static object Identity(object value)
    {
      return value is Entity entity ? entity.Id : value;
    }

    private static DiffProperty New(string name, object value, object other, IList<IDiffProperty> children)
    {
      return new DiffProperty { Name = name, Value = value, OtherValue = other, Properties = children ?? new List<IDiffProperty>() };
    }
  }

  /// <summary>
  /// A list of differences that drops the null entries (equal values).
  /// </summary>
  public class RejectNullList : Collection<IDiffProperty>
  {
    protected override void InsertItem(int index, IDiffProperty item)
    {
      if (item != null)
      {
        base.InsertItem(index, item);
      }
    }
  }
}
