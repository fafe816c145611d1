/*
 * Holds a games display setting: 0 off, 1 on, or -1 Does_Not_Exist.
 */
namespace UIUtils
{
    public enum DisplayGamesSetting
    {
        Off = 0,
        On = 1,
        Does_Not_Exist = -1
    }
}
