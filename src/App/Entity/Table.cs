/*
 * Holds master rows of one EntityBase type in a list plus a dictionary from id to row. Rows arrive
 * either through JsonUtility, which fills only the serialized list so UpdateIdIndex must run
 * afterwards, or from MiniJSON arrays of positional rows, which build both structures directly.
 * Add and the Remove methods keep the list and index in step; lookups by id go through the
 * dictionary, by position through the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// テーブルクラス
  /// </summary>
  [Serializable]
  public class Table<T> : IEnumerable<T> where T : EntityBase, new()
  {
    /// <summary>
    /// Only this list is serialized by JsonUtility; idIndex is rebuilt after deserialization.
    /// </summary>
    [SerializeField]
    private List<T> data = new List<T>();

    /// <summary>
    /// ID検索。配列のインデックスではないので注意
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public T this[int id]
    {
      get
      {
        // A missing id is logged, and the dictionary indexer on the next line then throws
        // KeyNotFoundException.
        if (!idIndex.ContainsKey(id))
        {
          Debug.LogError(GetType().FullName + " : " + id + " Key not found");
        }
        return idIndex[id];
      }
    }

    private Dictionary<int, T> idIndex = new Dictionary<int, T>();

    /// <summary>
    /// 指定のIDが存在するかを返す
    /// </summary>
    public bool Exists(int id)
    {
      return this.idIndex.ContainsKey(id);
    }

    /// <summary>
    /// 指定のインデックスの要素を返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public T GetByIndex(int index)
    {
      // Position in load order, unrelated to id; an out-of-range index throws
      // ArgumentOutOfRangeException.
      return data[index];
    }

    /// <summary>
    /// データ量を返す
    /// </summary>
    public int Count
    {
      get
      {
        return this.data.Count;
      }
    }

    /// <summary>
    /// IDのインデックスを作る
    /// </summary>
    public void UpdateIdIndex()
    {
      idIndex = new Dictionary<int, T>();
      foreach (var one in this.data)
      {
        // Dictionary.Add throws ArgumentException if two rows share an id.
        idIndex.Add(one.id, one);
      }
    }

    public static Table<C> InitWithJsonObject<C>(string jsonObject) where C : EntityBase, new()
    {
      if (string.IsNullOrEmpty(jsonObject))
      {
        return null;
      }

      // JsonUtility expects an object whose "data" array matches the private field name.
      var table = JsonUtility.FromJson<Table<C>>(jsonObject);
      table.UpdateIdIndex();
      return table;
    }

    public static Table<C> InitWithJsonList<C>(TextAsset jsonData) where C : EntityBase, new()
    {
      return Table<T>.InitWithJsonText<C>(jsonData.text);
    }

    public static Table<C> InitWithJsonText<C>(string jsonText) where C : EntityBase, new()
    {
      var newTable = new Table<C>();

      // The text must be a JSON array of arrays; each inner array is one row with its id in column
      // 0.
      var data = MiniJSON.Json.Deserialize(jsonText) as IList;
      foreach (IList list in data)
      {
        var row = new C();
        row.initWithList(list);
        newTable.data.Add(row);
        // The key is parsed again from column 0, so it equals row.id for every entity that reads
        // its id from list[0]; a duplicate id throws.
        newTable.idIndex.Add(int.Parse(list[0].ToString()), row);
      }

      return newTable;
    }

    /// <summary>
    /// 新規データを追加する
    /// </summary>
    public void Add(string jsonText)
    {
      var data = MiniJSON.Json.Deserialize(jsonText) as IList;
      foreach (IList list in data)
      {
        var row = new T();
        row.initWithList(list);
        this.data.Add(row);
        this.idIndex.Add(int.Parse(list[0].ToString()), row);
      }
    }

    public void Remove(int id)
    {
      var foundIndex = -1;
      for (var i = 0; i < this.data.Count; i++)
      {
        if (this.data[i] == this.idIndex[id])
        {
          foundIndex = i;
          break;
        }
      }
      if (foundIndex != -1)
      {
        Remove(id, foundIndex);
      }
    }

    public void RemoveByIndex(int index)
    {
      var foundId = -1;
      foreach (var id in this.idIndex.Keys)
      {
        if (this.idIndex[id] == this.data[index])
        {
          foundId = id;
          break;
        }
      }
      if (foundId != -1)
      {
        Remove(foundId, index);
      }
    }

    void Remove(int id, int index)
    {
      this.data.RemoveAt(index);
      this.idIndex.Remove(id);
    }

    public IEnumerator<T> GetEnumerator()
    {
      foreach (var one in this.data)
      {
        yield return one;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
