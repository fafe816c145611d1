/*
 * Declares one call that drops cached settings. The implementation shown does nothing.
 */
namespace ZaldeLio
{
    public interface ISettingsManager
    {
        void ClearCachedSettings();
    }
}
