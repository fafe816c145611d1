/*
 * Holds the numeric codes that describe a user action: Event says what happened, EventQualifier
 * what it applied to, EventSpecific an extra detail, and SourceLocation where in the UI it
 * happened. The file contains only enum declarations with explicit values. A code keeps its
 * meaning only while its number stays the same, so renumbering a member changes what any stored or
 * logged number means.
 */
using System.Diagnostics.Tracing;
using System.Windows;
using MibeDor;

namespace ICPSUX
{
    public class UserExperienceData
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no member.
        /// </summary>
        public enum Event
        {
            Start = 1,
            Exit = 2,
            Click = 3,
            Execute = 4,
            Select = 5,
            DeSelect = 6,
            Toggle = 7,
            Modified = 8,
            DialogClosed = 9,
        };

        public enum EventQualifier
        {
            Productivity = 1,
            Streaming = 2,
            Gaming = 3,
            Video = 4,
            NetHealth = 5,
            Prioritization = 6,
            ACM = 7,
            OnlyAuthorizedNetworksOff = 8,
            OnlyAuthorizedNetworksOn = 9,
            NextRecommendation = 10,
            PrevRecommendation = 11,
            NextNotification = 12,
            PrevNotification = 13,
            DayUsage = 14,
            WeekUsage = 15,
            PriorityOn = 16,
            PriorityOff = 17,
            UsageOn = 18,
            UsageOff = 19,
            ButtonSettings = 20,
            ShowMore = 21,
            ManualMode = 22,
            DoubleConnectOn = 23,
            DoubleConnectOff = 24,
            AutoModeToggle = 25,
            MaxModeToggle = 26,
            ManualModeToogle = 27,
            HelpButton = 28,
            ModeGaming = 29,
            ModeVoice = 30,
            ModeProd = 31,
            ModeDL = 32,
            AutoBandwidthOn = 33,
            AutoBandwidthOff = 34,
            Apply = 35,
            EnableApSelectionOn = 36,
            EnableApSelectionOff = 37,
            ResetAll = 38,
            ResetPreferences = 39,
            SettingPopupsOn = 40,
            SettingPopupsOff = 41,
            SettingAutoconnectOn = 42,
            SettingAutoconnectOff = 43,
            SettingsIgnoreVpnOn = 44,
            SettingsIgnoreVpnOff = 45,
            Connect = 46,
            Delete = 47,
            Band = 48,
            Score = 49,
            HighPhy = 50,
            /// <summary>
            /// Quit sits at 97, out of sequence. The other members run from 1 to 54, so the next
            /// free code is 55, and 97 must not be reused.
            /// </summary>
            Quit = 97,
            ShowWindow = 51,
            HideWindow = 52,
            LowPowerConsumptionToggle = 53,
            AI = 54,
        };

        public enum EventSpecific
        {
            DownloadSpeed = 1,
            UploadSpeed = 2,
            Website = 3,
            Category = 4,
        };

        public enum SourceLocation
        {
            /// <summary>
            /// None is -1 and marks the absence of a location; real locations start at 0.
            /// </summary>
            None = -1,
            NetHealth = 0,
            Prioritization = 1,
            ACM = 2,
            ManualModeMenu = 3,
            HelpPage = 4,
            Settings = 5,
            MainWindow = 6,
            ICMWindow = 7,
        };
    }
}
