/*
 * Contract for a light effect that is set up with a ServiceHelper and a UI_BOOT_STATE and shut
 * down through Close.
 */
namespace UIUtils
{
    public interface IAlririoLightEffect
    {
        void Initialize(ServiceHelper SH, UI_BOOT_STATE UIBootState);
        void Close();
    }
}
