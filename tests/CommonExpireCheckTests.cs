/*
 * Checks CommonExpireCheck.IsExpired against one fixed moment: it is false only while that moment
 * lies between the open and end times, with both ends included.
 */
using System;
using Xunit;

public class CommonExpireCheckTests
{
    static readonly DateTime Now = new DateTime(2026, 6, 15, 12, 0, 0);

    /// <summary>
    /// Open and end equal to the moment still count as open, one second short of it is expired, and
    /// a blank open or end time is expired too.
    /// </summary>
    [Theory]
    [InlineData("2026-06-01 00:00:00", "2026-06-30 00:00:00", false)]
    [InlineData("2026-06-15 12:00:00", "2026-06-15 12:00:00", false)]
    [InlineData("2026-06-16 00:00:00", "2026-06-30 00:00:00", true)]
    [InlineData("2026-06-01 00:00:00", "2026-06-15 11:59:59", true)]
    [InlineData("", "2026-06-30 00:00:00", true)]
    [InlineData("2026-06-01 00:00:00", "", true)]
    public void OpenOnlyBetweenBothDatesInclusive(string open, string end, bool expired)
    {
        Assert.Equal(expired, CommonExpireCheck.IsExpired(Now, open, end));
    }
}
