namespace ZaldeLio
{
    /// <summary>
    /// IKillerNetworkService.ScoringManager; no member of it is called yet.
    /// </summary>
    public interface IScoringManager
    {
    }
}
