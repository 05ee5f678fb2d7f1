/*
 * Formats the span as zero-padded whole total minutes and seconds joined by " : "; for example, 65
 * seconds gives "01 : 05".
 */
using System;

public static class TimeSpanExtension
{
    public static string ToTimeString(this TimeSpan self)
    {
        return string.Format("{2}{0} : {3}{1}", (int)self.TotalMinutes, self.Seconds,
            (int)self.TotalMinutes < 10 ? "0" : string.Empty,
            self.Seconds < 10 ? "0" : string.Empty);
    }
}
