using System.Text;

/// <summary>
/// Writes a count of seconds as a clock: total minutes and seconds ("mm:ss"), or hours, minutes
/// and seconds ("hh:mm:ss", the tape counter).
/// </summary>
public static class Timer
{
    public static void AppendFormattedTimeToStringBuilderMinutes(int seconds, StringBuilder sb)
    {
        sb.Append((seconds / 60).ToString("00")).Append(':').Append((seconds % 60).ToString("00"));
    }

    public static void AppendFormattedTimeToStringBuilder(int seconds, StringBuilder sb)
    {
        sb.Append((seconds / 3600).ToString("00")).Append(':');
        AppendFormattedTimeToStringBuilderMinutes(seconds % 3600, sb);
    }
}
