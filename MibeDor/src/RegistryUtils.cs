/*
 * Reads and writes one named value under a subkey of a given registry key. Every failure falls
 * back to a default value or to doing nothing, rather than throwing.
 */
using Microsoft.Win32;
using System;

namespace MibeDor
{
    public class RegistryUtils
    {
        /// <summary>
        /// Returns tDefaultValue for a null parent, a missing subkey, a missing value, or any
        /// exception. For example, reading a string value with T=int throws InvalidCastException,
        /// which is caught, and the default comes back.
        /// </summary>
        public static T GetRegKeyValue<T>(RegistryKey regKeyParent, string strKeyName, string strValueName, T tDefaultValue = default(T))
        {
            T tReturnValue = tDefaultValue;
            if (regKeyParent != null)
            {
                try
                {
                    RegistryKey subKey = regKeyParent.OpenSubKey(strKeyName);
                    if (subKey != null)
                    {
                        // Passing the default to GetValue makes a missing value come back as that
                        // default rather than null.
                        object objValue = subKey.GetValue(strValueName, tDefaultValue);
                        if (objValue != null)
                        {
                            tReturnValue = (T)objValue;
                        }
                        subKey.Close();
                    }
                }
                catch (Exception)
                {

                }
            }
            return tReturnValue;
        }

        /// <summary>
        /// The bool is stored as an int: any non-zero value reads as true, and a missing value
        /// reads as bDefaultValue.
        /// </summary>
        public static bool GetRegKeyValue(RegistryKey regKeyParent, string strKeyName, string strValueName, bool bDefaultValue = false)
        {
            int iDefaultValue = bDefaultValue ? 1 : 0;
            return GetRegKeyValue<int>(regKeyParent, strKeyName, strValueName, iDefaultValue) != 0;
        }

        /// <summary>
        /// Opens the subkey for writing, creating it if it is absent. A null parent and any
        /// exception both leave the registry unchanged, silently. SetValue picks the registry value
        /// kind from tValue's runtime type.
        /// </summary>
        public static void SetRegKeyValue<T>(RegistryKey regKeyParent, string strKeyName, string strValueName, T tValue)
        {
            if (regKeyParent != null)
            {
                try
                {
                    RegistryKey subKey = regKeyParent.OpenSubKey(strKeyName, true);
                    if (subKey == null)
                    {
                        subKey = regKeyParent.CreateSubKey(strKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }
                    if (subKey != null)
                    {
                        subKey.SetValue(strValueName, tValue);
                        subKey.Close();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
