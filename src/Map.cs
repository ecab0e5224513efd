/*
 * An ordered map kept as two parallel lists, where keys[i] pairs with values[i]; every lookup is a
 * linear IndexOf. Add replaces an existing key's value, so keys stay unique.
 */
using System;
using System.Collections.Generic;

public class Map<TKey, TValue>{
  public List<TKey> keys = new List<TKey>();
  public List<TValue> values = new List<TValue>();

  public Map(){
  }

  public void Add(TKey key, TValue value){
    int index = keys.IndexOf(key);
    if(index < 0){
      keys.Add(key);
      values.Add(value);
    }else{
      // An existing key is overwritten in place and keeps its position.
      this[key] = value;
    }
  }

  public void Remove(TKey key){
    int index = keys.IndexOf(key);
    if(index < 0){
      return;
    }else{
      // Both lists drop the same index so the pairs stay aligned.
      keys.RemoveAt(index);
      values.RemoveAt(index);
    }
  }

  public TValue this [TKey key]
  {
    get
    {
      int index = keys.IndexOf(key);
      if(index < 0){
        // A missing key returns default, such as null or 0, instead of throwing.
        return default(TValue);
      }else{
        return values[index];
      }
    }
    set
    {
      int index = keys.IndexOf(key);
      if(index < 0){
        Add(key, value);
      }else{
        values[index] = value;
      }
    }
  }

  public void Clear(){
    keys.Clear();
    values.Clear();
  }
}
