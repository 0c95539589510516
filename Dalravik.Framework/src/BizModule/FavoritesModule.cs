/*
 * Exposes a user's favourite products, feedback and comments by forwarding to a service created
 * once per module instance. The paged and top-N listings fetch the user's whole favourites list
 * and cut it in memory, so each call reads the full list.
 */
using System.Collections.Generic;
using System.Linq;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using Dalravik.DB.Entity;
using System.Data;
namespace Dalravik.Framework.BizModule
{
    public class FavoritesModule : BizModule
    {
        FavoritesService fService = ServiceFactory.CreateService<FavoritesService>();

        public virtual int AddFavorites(int userID, int productID)
        {
            return fService.AddFavorites(userID, productID);
        }

        public virtual int DelFavorites(int userID, int productID)
        {
            return fService.DelFavorites(userID, productID);
        }

        public virtual IList<ProductListItem> GetUserFavoritesList(int userID,int pageID,int pageSize,out int total)
        {
            IList<ProductListItem> pList= fService.GetUserFavoritesList(userID);
            total=pList.Count;
            int totalPage=0;
            // Paging example: 23 items with pageSize 10 give totalPage 3, so pageID 2 skips 10,
            // while pageID 5 is clamped to page 3, skips 20 and returns the last 3 items. A
            // pageSize of 0 throws DivideByZeroException.
            totalPage=total%pageSize==0?total/pageSize:(total/pageSize)+1;
            return pList.Skip<ProductListItem>((pageID>totalPage?totalPage-1:pageID-1)*pageSize).Take<ProductListItem>(pageSize).ToList();
        }

        public virtual IList<ProductListItem> GetUserFavoritesList(int userID, int topSize)
        {
            IList<ProductListItem> pList = fService.GetUserFavoritesList(userID);
            return pList.Take<ProductListItem>(topSize).ToList();
        }

        public virtual DataTable GetFeedBackList(int userID)
        {
            return fService.GetFeedBackList(userID);
        }

        public virtual DataTable GetCommentList(int userID)
        {
            return fService.GetCommentList(userID);
        }
    }
}
