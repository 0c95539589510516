/*
 * Covers two helpers. One is the typed readers on HttpRequest and the site root, as seen inside a
 * real request. The other is XML serialization of a DataViewRecord, which keeps entity fields
 * under "Entity.Property" keys.
 */
using System;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using Dalravik.DB.Entity;
using Dalravik.Framework;
using Dalravik.Framework.HttpExtensions;
using Dalravik.Framework.Web;
using Dalravik.Tests.Support;
using Xunit;

namespace Dalravik.Tests.Web
{
    public class RequestHelperTests
    {
        /// <summary>A return page: typed query and form values and the site root.</summary>
        public class PayReturn : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                HttpRequest r = context.Request;
                // "none" is absent from the query, so ParamValue<int> is expected to give 0;
                // orderId arrives as "%2042%20", so the expected 42 shows the spaces around it are
                // ignored when parsing.
                context.Response.Write(string.Join("|", r.ParamValue<int>("orderId"), r.ParamValue<int>("none"), r.FormValue<decimal>("amount"), Utility.RelativeWebRoot, Utility.AbsoluteWebRoot));
            }
        }

        [Fact]
        public void PageReadsTypedValuesAndTheWebRoot()
        {
            string body = WebHost.Send<PayReturn>("/NetPay/Return.aspx?orderId=%2042%20", "amount=12.50").Body;

            Assert.Equal("42|0|12.50|/|http://127.0.0.1/", body);
        }

        [Fact]
        public void ViewRecordRoundTripsThroughXml()
        {
            var record = new DataViewRecord();
            // AddEntity stores the Brand's properties under "Brand." keys; the assertions below
            // expect OrderID back as a short and a generated "Brand.Key" of "BrandID:7".
            record.AddEntity(new Brand { BrandID = 7, BrandName = "达尔", OrderID = 3 });
            record.Add("SalePromotion.EndTime", new DateTime(2026, 12, 31, 23, 59, 0));
            var serializer = new XmlSerializer(typeof(DataViewRecord));
            var xml = new StringWriter();
            serializer.Serialize(xml, record);

            var back = (DataViewRecord)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(7, back.GetValue<int>("Brand.BrandID"));
            Assert.Equal((short)3, back.GetValue<short>("Brand.OrderID"));
            Assert.Equal("达尔", back.ToSafeString("Brand.BrandName"));
            Assert.Equal("无", back.ToSafeString("Brand.Letter", "无"));
            Assert.Equal("BrandID:7", back["Brand.Key"]);
            Assert.Equal(new DateTime(2026, 12, 31, 23, 59, 0), back.GetValue<DateTime>("SalePromotion.EndTime"));
        }
    }
}
