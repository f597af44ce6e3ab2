/*
 * Base row type: Table indexes rows by id, and each subclass fills itself from a positional list
 * through initWithList.
 */
using System;
using System.Collections;

namespace App.Entity
{
  [Serializable]
  public abstract class EntityBase
  {
    public int id;

    public abstract void initWithList(IList list);
  }
}
