/*
 * Parses a string into a DateTime using the current culture; invalid text throws a
 * FormatException.
 */
using System;

public static class StringExtensions {
    public static DateTime ToDateTime(this string self) {
        return DateTime.Parse(self);
    }
}
