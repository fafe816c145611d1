namespace ZaldeLio
{
    /// <summary>
    /// IKillerNetworkService.ServiceManager; no member of it is called yet.
    /// </summary>
    public interface IServiceManager
    {
    }
}
