/*
 * Sets a state with a qualifier, two integer information fields and two string information fields,
 * and returns success.
 */
namespace ZaldeLio
{
    public interface IExternalStateManager
    {
        bool SetState(int iState, int iQualifier, int iInformation1, int iInformatinon2, string strInformation1, string strInformation2);
    }
}
