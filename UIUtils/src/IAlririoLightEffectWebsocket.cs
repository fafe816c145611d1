/*
 * Contract with two commands that send a light on or off.
 */
namespace UIUtils
{
    public interface IAlririoLightEffectWebsocket
    {
        void SendLightON();
        void SendLightOFF();

    }
}
