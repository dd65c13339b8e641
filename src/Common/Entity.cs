/*
 * Tracks an entity's edit cycle: BeginEdit turns a clean entity dirty and sets IsEditing, EndEdit
 * turns dirty back to clean, and CancelEdit only clears IsEditing without touching State.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WordExpander.Common
{
  /// <summary>
  /// Represent a business entity with bindable properties, editing context and change state
  /// </summary>
  [DataContract]
  public abstract class Entity : BindableObject, IEditableObject
  {
    public Entity()
    {
      // New entities start clean, so the first BeginEdit is what marks them dirty.
      State = EntityState.Clean;
    }

    public EntityState State { get; set; }

    public bool IsEditing
    {
      get
      {
        return Get(() => IsEditing);
      }
      private set
      {
        Set(() => IsEditing, value);
      }
    }

    public void BeginEdit()
    {
      if (State == EntityState.Clean)
        State = EntityState.Dirty;

      IsEditing = true;
    }

    public void CancelEdit()
    {
      IsEditing = false;
    }

    public virtual void EndEdit()
    {
      if (State == EntityState.Dirty)
        State = EntityState.Clean;

      IsEditing = false;
    }
  }
}
