/*
 * Distinguishes group boost actions keyed by category from those keyed by priority.
 */
namespace ZaldeLio
{
    public enum GroupBoostActionInfoType
    {
        eCategory,
        ePriority,
    }
}
