/*
 * Lists categories, updates one category at a time, or clears all of them; each call returns
 * success.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
    public interface ICategoriesManager
    {
        bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo);
        bool UpdateCategory(ICategoryInfo categoryInfo);

        bool ClearCategories();
    }
}
