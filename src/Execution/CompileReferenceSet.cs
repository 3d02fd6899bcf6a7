/*
 * Thread-safe set of compile references. Its Add keeps at most one library assembly reference per
 * library name, and its Signature folds the members' signatures into one.
 */
using System;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution ;

public class CompileReferenceSet<TReference> : ConcurrentHashSet<TReference>
  where TReference : CompileReference
{
  public virtual bool Add(TReference item)
  {
    var changed = false;

    m_lock.EnterWriteLock();
    try
    {
      // Before a library reference is added, any existing library reference with the same library
      // name is removed under the same write lock, so the new one replaces the old.
      if (item is LibraryAssemblyReference reference)
      {
        var existingLibs = 
          m_items.OfType<LibraryAssemblyReference>().ToArray();
        foreach (var libAssemblyRef in existingLibs)
          if (libAssemblyRef.Library.Name.Equals(reference.Library.Name))
            m_items.Remove((libAssemblyRef as TReference)!);
      }

      changed = m_items.Add(item);
    }
    finally
    {
      if (m_lock.IsWriteLockHeld)
        m_lock.ExitWriteLock();
    }

    // The change notification fires only after the lock is released, and only when the set
    // actually changed.
    if (changed) OnHashSetChanged();

    return changed;
  }

  public virtual bool Remove(TReference item)
  {
    return LockAndRemove(item);
  }

  public virtual string Signature
  {
    get
    {
      var builder = new StringBuilder();
      // Member signatures are concatenated in enumeration order, and that combined string is
      // hashed again.
      foreach (var item in this)
        builder.Append(item.Signature);
      return builder.ToString().ComputeSignature();
    }
  }
}
