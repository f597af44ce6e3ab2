/*
 * Adds an entry only when its key is absent and leaves any existing value untouched; the factory
 * and new() forms build a value only in that case, so nothing is constructed for an existing key.
 */
using System.Collections.Generic;
using System;
public static class DictionaryExtensions {
    public static void AddIfNotContainsKey<T,T2>(this Dictionary<T, T2> self, T key, T2 value) {
        if (!self.ContainsKey(key)) {
            self.Add(key, value);
        }
    }

    public static void AddByFuncIfNotContainsKey<T,T2>(this Dictionary<T, T2> self, T key, Func<T2> addFunc) {
        if (!self.ContainsKey(key)) {
            self.Add(key, addFunc());
        }
    }

    public static void AddByNewIfNotContainsKey<T,T2>(this Dictionary<T, T2> self, T key) where T2 : new() {
        if (!self.ContainsKey(key)) {
            self.Add(key, new T2());
        }
    }
}
