/*
 * Formats an int list as a bracketed, comma-separated string, so 4 and 9 give "[4,9]" and an empty
 * list gives "[]".
 */
using System.Collections.Generic;

namespace App.Api {
    public static class IdsExtensions {
        public static string ToIdsString(this List<int> self) {
            string _s = string.Empty;
            foreach (var _id in self) {
                if (_s != string.Empty) _s += ",";
                _s += _id;
            }
            _s = "["+_s+"]";
            return _s;
        }
    }
}
