/*
 * Returns the current UTC time as whole milliseconds since the Unix epoch.
 */
using System;

/**
获取当前时间戳
*/
public class Timestamp
{
    public static long getTimestamp()
    {
        long ret = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        return ret;
    }
}
