/*
 * User-facing log text; the {0} placeholder takes the recurrence date text that could not be
 * parsed.
 */
namespace AweSyncLib
{
    public static class Lang
    {
        public const string Log_GoogleDocRerurrCantParseDt = "Can't parse the recurrence date: {0}";
    }
}
