/*
 * Settings lookup by key: raw text, or typed with a default.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_ISettingsRetriever
    {
        string GetAbsoluteSetting(string key);
        T GetAbsoluteSetting<T>(string key, T defaultValue);
    }
}
