namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Base of every persisted domain object: identified by its Id. Serializable, since some entities are.
  /// </summary>
  [Serializable]
  public abstract class Entity
  {
    private Guid id;

    public Guid Id
    {
      get { return id; }
      set { id = value; }
    }
  }

  /// <summary>
  /// An entity that takes part in the audit trail: it lists its properties and its differences to another one.
  /// </summary>
  public interface IExtendedEntity
  {
    IList<IProperty> Extract();

    IList<IDiffProperty> Diff(IExtendedEntity other);
  }

  public interface IExtendedEntity<T> : IExtendedEntity
  {
  }
}
