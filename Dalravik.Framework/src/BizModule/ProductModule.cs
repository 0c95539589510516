/*
 * Builds storefront product views from ProductService calls. It turns entities into DataViewRecord
 * key/value records enriched with price, first picture, promotion or group-buy data, and
 * inventory. GetGroupProducts reuses GetSaleProduct for each member of a product group.
 * GetGiftProduct works out how many gift units a purchase earns and caps them by the rule's pool
 * and by stock. GetProductList filters, sorts and pages a caller-supplied list in memory, while
 * most other methods pass their arguments through to the service. Inventory comes either from a
 * fixed number on the product's ProviderType or from the service's inventory dictionary keyed by
 * product ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;

namespace Dalravik.Framework.BizModule
{
    /// <summary>
    /// 产品业务类
    /// </summary>
    public class ProductModule : BizModule
    {
        /// <summary>
        /// Created once per module instance through ServiceFactory and shared by all instance
        /// methods. The static GetPromotionPageExtendPrice does not use it.
        /// </summary>
        ProductService pService = ServiceFactory.CreateService<ProductService>();

        /// <summary>
        /// 获取指定的产品信息
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public IList<ProductListItem> GetProduct(int[] productID)
        {
            // Results keep the order of the input IDs. A repeated ID is looked up and added again
            // each time it appears.
            System.Collections.ObjectModel.Collection<ProductListItem> productList = new System.Collections.ObjectModel.Collection<ProductListItem>();
            Array.ForEach<int>(productID, id =>
            {
                ProductListItem item = pService.GetProduct(id);
                // An ID with no item, or whose item has ProductID 0 or less, is dropped silently,
                // so the result can be shorter than the input. An empty array gives an empty
                // collection.
                if (item != null && item.ProductID > 0)
                    productList.Add(item);
            });
            return productList;
        }

        /// <summary>
        /// 获取指定的产品信息
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public virtual ProductListItem GetProduct(int productID)
        {
            // This overload calls GetRechargeProduct, while the array overload calls GetProduct
            // for each ID, so the two can return different items for the same ID.
            return pService.GetRechargeProduct(productID);
        }
        /// <summary>
        /// 列出特定的产品组
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public ProductGroup GetProductGroup(int groupID)
        {
            return pService.GetProductGroup(groupID);
        }

        /// <summary>
        /// 列出产品组存在的产品组
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public IList<DataViewRecord> GetGroupProducts(int groupID)
        {
            // A missing group returns null rather than an empty list, so callers must check for
            // null before iterating.
            ProductGroup productGroup = pService.GetProductGroup(groupID);
            if (productGroup == null)
                return null;
            IList<DataViewRecord> products = new System.Collections.ObjectModel.Collection<DataViewRecord>();
            // Each ProductsView entry pairs a product ID (key) with that product's quantity in the
            // group (value).
            foreach (KeyValuePair<int, int> p in productGroup.ProductsView)
            {
                int productID = p.Key;
                int quantity = p.Value;

                // Uses the one-argument GetSaleProduct, so members carry SalePromotion and
                // group-buy data. A member for which it returns null is left out of the result.
                DataViewRecord dvr = GetSaleProduct(productID);
                if (dvr != null)
                {
                    // Tags each record with its group: group 12 holding product 7 twice yields
                    // ProductGroup.GroupID 12 and ProductGroup.ProductQuantity 2.
                    dvr.Add("ProductGroup.GroupID", groupID);
                    dvr.Add("ProductGroup.ProductQuantity", quantity);
                    products.Add(dvr);
                }
            }

            return products;
        }

        /// <summary>
        /// 获取上架产品
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public DataViewRecord GetSaleProduct(int productID)
        {
            // When the service returns null, the method returns null at once, before any picture,
            // price or inventory call.
            Product product = pService.GetSaleProduct(productID);
            if (product == null)
                return null;
            // Both lists are fetched on every call; ptList is used only to choose the inventory
            // source at the end.
            IList<ProductPicture> pictures = pService.GetProductPicture(productID);
            IList<ProviderType> ptList = pService.GetProviderType();

            DataViewRecord p = new DataViewRecord();
            p.AddEntity<Product>(product);
            decimal productPrice = pService.GetProductPrice(productID);
            // Only the first picture is added. Without pictures, the record gets
            // ProductPicture.Size80 set to false instead.
            if (pictures != null && pictures.Count > 0)
                p.AddEntity<ProductPicture>(pictures.FirstOrDefault());
            else
                p.Add("ProductPicture.Size80", false);
            // Price here is always the regular product price; any promotion or group-buy price
            // goes into the SalePromotion keys instead.
            p.Add("Price", productPrice);

            SalePromotion salePromotion = pService.GetSalePromotion(productID);
            // Maps a group-buy price to the quantity allowed at that price.
            Dictionary<decimal, int> groupBuyPriceNum = pService.GetGroupBuyPriceNum(productID);
            if (salePromotion != null)
                p.AddEntity<SalePromotion>(salePromotion);
            // Group-buy applies only with exactly one price tier; an empty dictionary or two or
            // more tiers add no GroupBuyProduct key. With the single entry {9.9: 5}, the record
            // ends with SalePromotion.SalePromotionPrice 9.9 and SalePromotion.AllowQuantity 5.
            if (groupBuyPriceNum.Count == 1)
            {
                p.Add("GroupBuyProduct", true);
                // If the record already holds a promotion price key, the group-buy values
                // overwrite it and the allowed quantity. Otherwise both keys are added, with
                // SalePromotion.BuyNumType set to 0.
                if (p.ContainsKey("SalePromotion.SalePromotionPrice"))
                {
                    p["SalePromotion.SalePromotionPrice"] = groupBuyPriceNum.FirstOrDefault().Key;
                    p["SalePromotion.AllowQuantity"] = groupBuyPriceNum.FirstOrDefault().Value;
                }
                else
                {
                    p.Add("SalePromotion.SalePromotionPrice", groupBuyPriceNum.FirstOrDefault().Key);
                    p.Add("SalePromotion.AllowQuantity", groupBuyPriceNum.FirstOrDefault().Value);
                    p.Add("SalePromotion.BuyNumType", 0);
                }
            }

            // Matches the ProviderType on the product's SaleType. When none matches, or it lacks
            // StableInventory, the live inventory dictionary is used.
            ProviderType pt = ptList.FirstOrDefault(c => c.ProviderTypeID == product.SaleType);
            if (pt != null && pt.StableInventory)
            {
                // A stable-inventory type reports its fixed StableNumber for every product of that
                // type, with no per-product lookup.
                p.Add("Inventory", pt.StableNumber);
            }
            else
            {
                Dictionary<int, int> inventory = pService.GetInventory();
                // A product absent from the inventory dictionary is reported with Inventory 0.
                if (inventory.ContainsKey(productID))
                    p.Add("Inventory", inventory[productID]);
                else
                    p.Add("Inventory", 0);
            }

            return p;
        }

        /// <summary>
        /// 获取上架产品
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="isGroup"></param>
        /// <returns></returns>
        public DataViewRecord GetSaleProduct(int productID, bool isGroup)
        {
            // Builds the same record as the one-argument overload, except that isGroup goes to the
            // service lookup and no SalePromotion or group-buy keys are added.
            Product product = pService.GetSaleProduct(productID, isGroup);
            if (product == null)
                return null;
            IList<ProductPicture> pictures = pService.GetProductPicture(productID);
            IList<ProviderType> ptList = pService.GetProviderType();

            DataViewRecord p = new DataViewRecord();
            p.AddEntity<Product>(product);
            decimal productPrice = pService.GetProductPrice(productID);
            decimal promotionPrice = pService.GetPromotionPrice(productID);
            if (pictures != null && pictures.Count > 0)
                p.AddEntity<ProductPicture>(pictures.FirstOrDefault());
            else
                p.Add("ProductPicture.Size80", false);
            // A promotion price above zero wins: regular 100 with promotion 80 gives Price 80,
            // while promotion 0 falls back to 100.
            if (promotionPrice > 0m)
                p.Add("Price", promotionPrice);
            else
                p.Add("Price", productPrice);

            // Inventory is chosen by the same ProviderType rule as in the other overload.
            ProviderType pt = ptList.FirstOrDefault(c => c.ProviderTypeID == product.SaleType);
            if (pt != null && pt.StableInventory)
            {
                p.Add("Inventory", pt.StableNumber);
            }
            else
            {
                Dictionary<int, int> inventory = pService.GetInventory();
                if (inventory.ContainsKey(productID))
                    p.Add("Inventory", inventory[productID]);
                else
                    p.Add("Inventory", 0);
            }

            return p;
        }
        /// <summary>
        /// 获取促销允许限购购买数量
        /// </summary>
        /// <param name="buyNumType">购买类型</param>
        /// <returns>k:productID,v:quantity</returns>
        public virtual Dictionary<int, int> GetPromotionBuyNum(int buyNumType)
        {
            return pService.GetPromotionBuyNum(buyNumType);
        }

        /// <summary>
        /// 列出产品满赠信息
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="constPrice">产品原价</param>
        /// <param name="quantity">产品购买数量</param>
        /// <returns></returns>
        public IList<DataViewRecord> GetGiftProduct(int productID, decimal constPrice, int quantity)
        {
            IList<ProductGift> productGiftList = pService.GetGiftList();
            IList<DataViewRecord> giftList = new System.Collections.ObjectModel.Collection<DataViewRecord>();
            // A gift rule applies only inside its date window, while its pool is above zero, and
            // when the price reaches BuyPrice and the quantity bought reaches BuyQuantity. DateTime.Now
            // is read separately for each bound.
            IList<ProductGift> filterProductGiftList = productGiftList.Where(pg => pg.ProductID == productID && pg.StartDate <= DateTime.Now && pg.EndDate >= DateTime.Now && pg.TotalQuantity > 0 && constPrice >= pg.BuyPrice && quantity >= pg.BuyQuantity).ToList();
            foreach (ProductGift productGift in filterProductGiftList)
            {
                // A rule whose gift product the service cannot find is skipped.
                Product giftProduct = pService.GetGiftProduct(productGift.GiftProduct);
                if (giftProduct == null)
                    continue;

                // Counts whole multiples of BuyQuantity bought: quantity 7 with BuyQuantity 3
                // gives 2, and the floor drops the remainder.
                int times = (int)Math.Floor((double)quantity / productGift.BuyQuantity);
                // A cumulative gift scales with times: 2 times at GiftQuantity 2 gives 4. Otherwise
                // it gives GiftQuantity once, whatever the count bought.
                int giftQuantity = productGift.IsCumulation == true ? productGift.GiftQuantity * times : productGift.GiftQuantity;
                // Caps the gift at the rule's remaining pool: a cumulative GiftQuantity 2 over 3
                // multiples asks for 6, but TotalQuantity 4 cuts it to 4.
                if (giftQuantity > productGift.TotalQuantity)
                    giftQuantity = productGift.TotalQuantity;

                // Gift products with SaleType 3 skip the stock check and always get Inventory
                // 1000.
                if (giftProduct.SaleType == 3)
                {
                    DataViewRecord giftRecord = new DataViewRecord();
                    giftRecord.AddEntity<Product>(giftProduct);
                    giftRecord.AddEntity<ProductGift>(productGift);
                    giftRecord.Add("Total.GiftQuantity", giftQuantity);//按总数
                    giftRecord.Add("Inventory", 1000);//无限库存
                    giftList.Add(giftRecord);
                }
                else
                {
                    // Fetches the whole inventory dictionary again for each gift rule that reaches
                    // this branch.
                    Dictionary<int, int> productInventory = pService.GetInventory();
                    // A gift product missing from the dictionary produces no record for this rule.
                    if (productInventory.ContainsKey(giftProduct.ProductID))
                    {
                        DataViewRecord giftRecord = new DataViewRecord();
                        giftRecord.AddEntity<Product>(giftProduct);
                        giftRecord.AddEntity<ProductGift>(productGift);
                        giftRecord.Add("Total.GiftQuantity", giftQuantity);//按总数
                        // Enough stock keeps the computed quantity. Stock from 1 up to one below
                        // it shrinks Total.GiftQuantity to the stock, so 4 wanted with 3 in stock
                        // gives 3. Stock of 0 or less drops the gift.
                        if (productInventory[giftProduct.ProductID] >= giftQuantity)
                        {
                            giftRecord.Add("Inventory", productInventory[giftProduct.ProductID]);
                            giftList.Add(giftRecord);
                        }
                        else if (productInventory[giftProduct.ProductID] > 0)
                        {
                            giftRecord.Add("Inventory", productInventory[giftProduct.ProductID]);
                            giftRecord["Total.GiftQuantity"] = productInventory[giftProduct.ProductID];
                            giftList.Add(giftRecord);
                        }
                    }
                }
            }

            // Empty when no rule passes the filter or every gift is skipped; never null.
            return giftList;
        }

        /// <summary>
        /// Builds a record for one promotion action's gift: the action is found by ID in the
        /// OrderService list, its gift product must be on sale, and stock must cover
        /// GiftProductQuantity in full. Any failed step returns null. Unlike GetGiftProduct, there
        /// is no fallback to partial stock.
        /// </summary>
        public DataViewRecord GetPromotionGift(int promotionActionID)
        {
            // Created on each call rather than held in a field like pService.
            OrderService oService = ServiceFactory.CreateService<OrderService>();
            IList<PromotionAction> giftList = oService.GetPromotionAction();
            PromotionAction giftAction = giftList.FirstOrDefault(pa => pa.PromotionActionID == promotionActionID);
            if (giftAction == null)
                return null;
            Product giftProduct = pService.GetSaleProduct(giftAction.GiftProductID);
            if (giftProduct == null)
                return null;
            DataViewRecord giftRecord = new DataViewRecord();
            giftRecord.AddEntity<Product>(giftProduct);
            giftRecord.AddEntity<PromotionAction>(giftAction);
            Dictionary<int, int> productInventory = pService.GetInventory();
            // Stock must be at least GiftProductQuantity: 5 needed with 5 in stock passes, while 4
            // in stock, or no entry at all, returns null.
            if (productInventory.ContainsKey(giftAction.GiftProductID) && productInventory[giftAction.GiftProductID] >= giftAction.GiftProductQuantity)
            {
                giftRecord.Add("Inventory", productInventory[giftAction.GiftProductID]);
                return giftRecord;
            }

            return null;
        }
        /// <summary>
        /// 获取产品详情
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public virtual System.Data.DataSet GetProductDetail(int productID)
        {
            return pService.GetProductDetail(productID);
        }
        /// <summary>
        /// 获取某类型下的产品信息
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="pageID"></param>
        /// <param name="pageSize"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public virtual System.Data.DataTable GetCategoryProductList(int categoryID, int pageID, int pageSize, out int total)
        {
            // total is set by the service call, not counted here.
            return pService.GetCategoryProductList(categoryID, pageID, pageSize, out total);
        }
        /// <summary>
        /// 获取某类型的产品列表
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetCategoryProductList(int categoryID)
        {
            return pService.GetCategoryProductList(categoryID);
        }

        /// <summary>
        /// 获取所有上架商品
        /// </summary>
        /// <returns></returns>
        public virtual System.Data.DataTable GetAllProductList()
        {
            return pService.GetAllProductInfo();
        }

        /// <summary>
        /// 获取充值分类下的产品列表
        /// </summary>
        /// <param name="categoryID">充值分类ID</param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetRechargeProductList(int categoryID)
        {
            return pService.GetRechargeProductList(categoryID);
        }
        /// <summary>
        /// 获取产品列表信息，包含品牌查询
        /// </summary>
        /// <param name="productList"></param>
        /// <param name="pageID"></param>
        /// <param name="pageSize"></param>
        /// <param name="sqlOrderBy"></param>
        /// <param name="total"></param>
        /// <param name="brandID"></param>
        public virtual IList<ProductListItem> GetProductList(IList<ProductListItem> productList, int pageID, int pageSize, out int total, string sqlOrderBy, int brandID)
        {

            // A brandID of 0 or less turns off the brand filter.
            if (brandID > 0)
                productList = productList.Where(p => p.BrandID == brandID).ToList();
            // total counts items after brand filtering but before paging.
            total = productList.Count;
            // Rounds the page count up: 45 items at pageSize 20 give 3 pages. A pageID past the
            // end is clamped to the last page, so pageID 9 becomes 3 and shows items 41 to 45.
            int pages = total  % pageSize == 0 ? total / pageSize : total / pageSize + 1;
            if (pageID > pages)
                pageID = pages;
            // Starts from the filtered list in its incoming order; each matching case replaces it
            // with a sorted list.
            IEnumerable<ProductListItem> orderedplist = productList.Select(p => p);
            // Codes: "10" sorts by ListOrderID ascending, "20" by SalePrice ascending, "30" by
            // SalePrice descending, "40" by CommentTotal descending. Any other string, including
            // null, keeps the incoming order.
            switch (sqlOrderBy)
            {
                case "10":
                    {
                        orderedplist = orderedplist.OrderBy(t => t.ListOrderID).ToList();
                        break;
                    }
                case "20":
                    {
                        orderedplist = orderedplist.OrderBy(t => t.SalePrice).ToList();
                        break;
                    }
                case "30":
                    {
                        orderedplist = orderedplist.OrderByDescending(t => t.SalePrice).ToList();
                        break;
                    }
                case "40":
                    {
                        orderedplist = orderedplist.OrderByDescending(t => t.CommentTotal).ToList();
                        break;
                    }
            }

            // pageID is clamped only from above. With no items, pages and pageID become 0 and Skip
            // gets a negative count, which LINQ treats as skipping nothing, so the page is simply
            // empty. A pageID of 0 or less on a non-empty list likewise returns the first page.
            IEnumerable<ProductListItem> r = orderedplist.Select(p => p).Skip((pageID - 1) * pageSize).Take(pageSize);

            return r.ToList();
        }

        /// <summary>
        /// 获取某栏目首页展示信息
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="showPage"></param>
        /// <param name="number"></param>
        /// <param name="commendType"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetCategoryCommend(int categoryID, int showPage, int number, int commendType)
        {
            // All four arguments go to the service unchanged; the result list is returned as the
            // service builds it.
            return pService.GetCategoryCommend(categoryID, showPage, number, commendType);
        }

        /// <summary>
        /// 获取页面显示分类
        /// </summary>
        /// <param name="pageID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetPageShowCategory(int pageID, int channelID)
        {
            return pService.GetPageShowCategory(pageID, channelID);
        }

        /// <summary>
        /// 获取首页分类一级排行
        /// </summary>
        /// <returns></returns>
        public virtual System.Data.DataTable GetIndexCategoryRank()
        {
            return pService.GetIndexCategoryRank();
        }

        /// <summary>
        /// 获取分类排行
        /// </summary>
        /// <returns></returns>
        public virtual System.Data.DataTable GetCategoryRank(int categoryID, int size)
        {
            return pService.GetCategoryRank(categoryID, size);
        }

        /// <summary>
        /// 获取产品搜索列表
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetSearchProduct(string[] keyWord, int size, int categoryID, int brandID)
        {
            // The keyword array goes to the service as given, with no trimming or splitting here.
            return pService.GetSearchProduct(keyWord, size, categoryID, brandID);
        }
        /// <summary>
        /// 获取左导航的分类信息
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetSearchLeftCategory(string[] keyWord, int size, int categoryID, int brandID)
        {
            return pService.GetSearchLeftCategory(keyWord, size, categoryID, brandID);
        }
        /// <summary>
        /// 获取【最近浏览产品】
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetBrowseProduct(string[] productID)
        {
            // Product IDs arrive as strings and go to the service without conversion.
            return pService.GetBrowseProduct(productID);
        }
        /// <summary>
        /// 获取【同类产品销售排行】
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetSameCategoryProduct(int categoryID, int size, int productID)
        {
            return pService.GetSameCategoryProduct(categoryID, size, productID);
        }

        /// <summary>
        /// 获取首页分类推荐数据
        /// </summary>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetIndexCategoryProduct()
        {
            return pService.GetIndexCategoryProduct();
        }
        /// <summary>
        /// 获取品牌产品
        /// </summary>
        /// <param name="brandID"></param>
        /// <returns></returns>
        public virtual IList<ProductListItem> GetBrandProduct(int brandID)
        {
            return pService.GetBrandProduct(brandID);
        }
        /// <summary>
        /// 验证产品是否有指定地区免运费
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        public virtual Dictionary<int, decimal> CheckFreeShippingProduct(int areaID)
        {
            // Looks up by area ID; the overload below takes an area name instead, and both return
            // the service's dictionary unchanged.
            return pService.CheckFreeShippingProduct(areaID);
        }

        /// <summary>
        /// 验证产品是否有指定地区免运费
        /// </summary>
        /// <param name="areaName"></param>
        /// <returns></returns>
        public virtual Dictionary<int, decimal> CheckFreeShippingProduct(string areaName)
        {
            return pService.CheckFreeShippingProduct(areaName);
        }

        public virtual IList<Areas> GetFreeShippingArea(int productID)
        {
            return pService.GetFreeShippingArea(productID);
        }

        /// <summary>
        /// 获取用户抢购清单
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public virtual Dictionary<int, int> GetUserPanicbuy(int userID)
        {
            return pService.GetUserPanicbuy(userID);
        }
        /// <summary>
        /// 获取活动限购数清单
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<int, int> GetProductAllowNum()
        {
            return pService.GetProductAllowNum();
        }

        /// <summary>
        /// 过滤常州保税产品
        /// </summary>
        /// <param name="productIDs"></param>
        /// <returns></returns>
        public virtual int[] GetProdcutWareHouse(int[] productIDs, int wareHouseID)
        {
            // Returns whatever ID array the service produces for these IDs and warehouse.
            return pService.GetProdcutWareHouse(productIDs, wareHouseID);
        }

        public virtual Dictionary<int, decimal> GetCCBSalePrice()
        {
            return pService.GetCCBSalePrice();
        }
        /// <summary>
        /// 获取促销活动价
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, decimal> GetPromotionPageExtendPrice(int promotionPageId)
        {

            // Static, so it calls the static service method directly and needs neither a module
            // instance nor pService.
            return DB.Service.ProductService.GetPromotionPageExtendPrice(promotionPageId);
        }

        /// <summary>
        /// 获取针对优惠券的商品列表
        /// </summary>
        /// <param name="promotionPageID"></param>
        /// <returns></returns>
        public virtual int[] GetPromotionCodeProduct(int promotionPageID)
        {
            return pService.GetPromotionCodeProduct(promotionPageID);
        }

        #region 订单商品评价相关
        /// <summary>
        /// 根据OrderID获取项目列表
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public System.Data.DataTable GetProductListByOrder(int orderID, int productID)
        {
            return pService.GetProductListByOrder(orderID, productID);
        }

        /// <summary>
        /// 修改产品评价
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public int UpdateProductComment(int orderID, int productID)
        {
            return pService.UpdateProductComment(orderID, productID);
        }
        /// <summary>
        /// 获取订单完成时间
        /// </summary>
        /// <returns></returns>
        public int GetSureComment(int productID, int userID, DateTime endTime)
        {
            return pService.GetSureComment(productID, userID, endTime);
        }
        /// <summary>
        /// 获取评价商品
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<ProductListItem> GetCommentProduct(int orderID, int count)
        {
            return pService.GetCommentProduct(orderID, count);
        }
       
        /// <summary>
        /// 获取促销商品
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<ProductListItem> GetPromotionProduct(int count)
        {
            return pService.GetPromotionProduct(count);
        }
        
        /// <summary>
        /// 获得产品重量评分
        /// </summary>
        /// <param name="productIDs"></param>
        /// <returns></returns>
        public decimal GetScores(string productIDs)
        {
            // The IDs travel as one string, passed through as is.
            return pService.GetScores(productIDs);
        }
        /// <summary>
        /// 获取积分列表商品
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        public System.Data.DataSet GetProductPointList(int pageIndex, int pageSize, out int pageCount)
        {
            // pageCount is set by the service call, not computed here.
            return pService.GetProductPointList(pageIndex, pageSize, out pageCount);
        }
        #endregion
    }
}
