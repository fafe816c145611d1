/*
 * Editable category settings: name, visibility, pinning and an integer priority.
 */
namespace ZaldeLio
{
    public interface ICategoryInfo
    {
        string Name { get; set; }
        bool Hidden { get; set; }
        bool Pinned { get; set; }
        int Priority { get; set; }
    }
}
