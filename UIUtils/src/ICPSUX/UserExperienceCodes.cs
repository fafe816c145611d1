namespace ICPSUX
{
    /// <summary>
    /// Codes the app passes to TrackUserExperienceData by name. Where UserExperienceData already
    /// has the same code, the value is taken from it.
    /// </summary>
    public enum UserAction
    {
        Click = UserExperienceData.Event.Click,
    }

    public enum UserTarget
    {
        RecoConnect = UserExperienceData.EventQualifier.Connect,
        RecoDelete = UserExperienceData.EventQualifier.Delete,
    }

    /// <summary>
    /// Source location of the usage details page, next after UserExperienceData.SourceLocation.
    /// </summary>
    public enum ETW_Notice_Evaluate
    {
        Usage = UserExperienceData.SourceLocation.ICMWindow + 1,
    }

    public enum Product
    {
        ICPS = 1,
    }

    public enum ActiveModules
    {
        Help = UserExperienceData.SourceLocation.HelpPage,
    }

    public enum UIFeature
    {
        Enable_dynamic_bandwidth = UserExperienceData.EventQualifier.AutoBandwidthOn,
        Disable_dynamic_bandwidth = UserExperienceData.EventQualifier.AutoBandwidthOff,
        Close_Help_page = UserExperienceData.EventQualifier.Quit,
    }
}
