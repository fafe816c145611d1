/*
 * Reads or selects the current profile by name, and starts data file downloads.
 */
namespace ZaldeLio
{
    public interface IConfigurationFileManager
    {
        bool GetCurrentProfile(out string strProfile);
        bool SetCurrentProfile(string strProfile);

        bool DownloadDataFiles();
    }
}
