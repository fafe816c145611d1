/*
 * Exposes a single read-write RivetOnly flag.
 */
namespace ZaldeLio
{
    public interface IGlobalManager
    {
        bool RivetOnly { get; set; }
    }
}
