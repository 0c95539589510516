/*
 * Carries the signed-in user's ID, name and e-mail and serializes them to XML with a member-ticket
 * root and id, name and email elements. That XML goes into a forms authentication ticket as its
 * user data. DeserializeToHttpContext turns such XML back into a ticket and stores it in the
 * request's Items. Current reads it from there and falls back to AnonymousUser, so it sees the
 * real user only after DeserializeToHttpContext has run in the same request.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Web.Security;
using System.Web;

namespace Dalravik.Framework.Member
{
    /// <summary>
    /// 用户身份票据
    /// </summary>
    [Serializable]
    [XmlRoot("member-ticket")]
    public class MemberTicket
    {
        /// <summary>
        /// Key of the ticket in HttpContext.Items; both the store and the lookup use it, and Items
        /// lives only for one request.
        /// </summary>
        protected const string MEMBER_TICKET = "Dalravik.MemberTicket";

        /// <summary>
        /// 构造 MemberTicket 的新实例
        /// </summary>
        public MemberTicket()
        {
        }

        /// <summary>
        /// 构造 MemberTicket 的新实例
        /// </summary>
        /// <param name="userID">User ID</param>
        /// <param name="name">User name</param>
        /// <param name="email">User e-mail</param>
        public MemberTicket(int userID, string name, string email)
        {
            this.UserID = userID;
            this.UserName = name;
            this.Email = email;
        }

        /// <summary>
        /// 获取匿名用户身份票据
        /// </summary>
        public readonly static MemberTicket AnonymousUser = new MemberTicket(10000, "匿名用户", "any@shop.example");

        /// <summary>
        /// 获取或设置用户ID
        /// </summary>
        [XmlElement("id")]
        public int UserID { get; set; }

        /// <summary>
        /// 获取或设置用户名
        /// </summary>
        [XmlElement("name")]
        public string UserName { get; set; }

        /// <summary>
        /// 获取或设置用户 E-mail
        /// </summary>
        [XmlElement("email")]
        public string Email { get; set; }

        /// <summary>
        /// 创建 FormsAuthenticationTicket
        /// </summary>
        /// <param name="isPersistent">是否持久化</param>
        /// <returns>一个 FormsAuthenticationTicket 对象实例</returns>
        public virtual FormsAuthenticationTicket CreateFormsAuthenticationTicket(bool isPersistent)
        {
            // The ticket is version 3, starts now and expires 480 minutes (eight hours) later. Its
            // userData holds this object's XML, so DeserializeFromXml can rebuild the same fields
            // from it.
            string userData = SerializeToXml(this);
            return new FormsAuthenticationTicket(
            3, this.UserName, DateTime.Now, DateTime.Now.AddMinutes(480), isPersistent, userData, FormsAuthentication.FormsCookiePath);
        }

        /// <summary>
        /// 序列化为 Xml 字符串
        /// </summary>
        /// <param name="ticket">用户身份票据</param>
        /// <returns>一个Xml字符串</returns>
        public static string SerializeToXml(MemberTicket ticket)
        {
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(MemberTicket));
            StringBuilder builder = new StringBuilder();
            System.IO.StringWriter writer = new System.IO.StringWriter(builder);
            serializer.Serialize(writer, ticket);
            writer.Close();
            return builder.ToString();
        }

        /// <summary>
        /// 从 Xml 字符串反序列化
        /// </summary>
        /// <param name="xml">要反序列化的 Xml 字符串</param>
        /// <returns>一个反序列化的用户信息票据对象实例</returns>
        public static MemberTicket DeserializeFromXml(string xml)
        {
            // A null string, or XML that does not fit the member-ticket layout, makes the reader
            // or the serializer throw.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MemberTicket));
            System.IO.StringReader reader = new System.IO.StringReader(xml);
            return (MemberTicket)serializer.Deserialize(reader);
        }

        /// <summary>
        /// 反序列化并将用户身份票据对象实例加入到 System.Web.HttpContext.Current.Items 属性集合中
        /// </summary>
        /// <param name="xml">一个Xml字符串</param>
        public static void DeserializeToHttpContext(string xml)
        {
            // Outside a request there is nowhere to store the ticket, so the XML is not even
            // parsed.
            if (HttpContext.Current == null)
            {
                return;
            }
            MemberTicket ticket = DeserializeFromXml(xml);
            // Items.Add throws on an existing key, so an existing ticket is overwritten through
            // the indexer instead.
            if (HttpContext.Current.Items[MEMBER_TICKET] == null)
            {
                HttpContext.Current.Items.Add(MEMBER_TICKET, ticket);
            }
            else
            {
                HttpContext.Current.Items[MEMBER_TICKET] = ticket;
            }
        }

        /// <summary>
        /// 获取当前请求会话过程中与当前请求关联的 member-ticket 对象实例
        /// </summary>
        public static MemberTicket Current
        {
            get
            {
                // Both no request and no stored ticket give AnonymousUser (ID 10000), which
                // InsertCPSOrders tests for.
                if (HttpContext.Current == null)
                {
                    return AnonymousUser;
                }
                if (HttpContext.Current.Items[MemberTicket.MEMBER_TICKET] == null)
                {
                    return AnonymousUser;
                }
                else
                {
                    return HttpContext.Current.Items[MemberTicket.MEMBER_TICKET] as MemberTicket;
                }
            }
        }
    }
}
