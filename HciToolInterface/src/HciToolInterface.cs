/*
 * Exposes one interface method that passes a string-argument array straight to Hcitool.cshMain.
 */
using iBtHciTool;

namespace HciToolInterface
{
    public interface IClass
    {
        void cshCppInterface(string[] inputArgs);
    }
    public class HciToolInterface : IClass
    {
        public  void cshCppInterface(string[] inputArgs)
        {
            // The array reference goes through unchanged, with no validation or null check here.
            Hcitool.cshMain(inputArgs);
        }
    }

}
