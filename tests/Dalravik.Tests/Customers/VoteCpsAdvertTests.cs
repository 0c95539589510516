/*
 * Checks beauty-contest voting, CPS partner tracking and orders, advert visits, the mail queue,
 * the error log and config settings. Voting and CPS run through small IHttpHandler pages sent by
 * WebHost, so query strings, cookies, headers and redirects behave as in real requests. The
 * constructor seeds three contestants, a batch of old votes and two partners, and skips this when
 * contestant 7001 already exists. The last test calls the advert, mail, error and config services
 * directly and reads the rows back with SQL.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Dalravik.Framework.Web;
using Dalravik.Tests.Support;
using Xunit;
using static Dalravik.Tests.Customers.CustomerData;

namespace Dalravik.Tests.Customers
{
    /// <summary>Jobs 21–23: beauty-contest voting, CPS partner tracking and orders, advert visits, mail, errors, settings.</summary>
    [Collection("Database")]
    public class VoteCpsAdvertTests
    {
        /// <summary>
        /// Casts a vote from the b (contestant), u (member) and ip query values. When InsertVote
        /// refuses with a BeanException, its message becomes the body, which is what the refusal
        /// tests compare against.
        /// </summary>
        public class VotePage : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext c)
            {
                try
                {
                    BizModule.CreateModule<GirlModule>().InsertVote(int.Parse(c.Request["b"]), int.Parse(c.Request["u"]), c.Request["ip"]);
                    c.Response.Write("ok");
                }
                catch (BeanException e)
                {
                    // Refusals still answer with a normal response carrying the message text.
                    c.Response.Write(e.Message);
                }
            }
        }

        /// <summary>A partner's link lands here: write the CPS cookie, then go on to ?url.</summary>
        public class CpsLandingPage : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext c)
            {
                var cps = BizModule.CreateModule<CPSPartnerModule>();
                // Writes the CPSinfo cookie from partner p, source user s and type t; the theory
                // below shows that the partner and type decide whether it is written and how long
                // it lasts.
                cps.WriteCPSCookie(c.Request["p"], c.Request["s"], int.Parse(c.Request["t"]));
                // The redirect goes to the url value; an absolute link to a foreign host does not
                // end up in Location.
                cps.CPSRedirect(c.Request["url"]);
            }
        }

        public class CpsOrderPage : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext c)
            {
                // Records the order against the partner taken from the request's CPSinfo cookie,
                // using the signed-in member's cookie, and stores src as the order source.
                BizModule.CreateModule<CPSPartnerModule>().InsertCPSOrders(int.Parse(c.Request["o"]), c.Request["src"]);
            }
        }

        /// <summary>
        /// The 5 old votes are dated two days back, so a three-day week window counts them and a
        /// one-day window does not; 7003 has isShow false.
        /// </summary>
        public VoteCpsAdvertTests()
        {
            // Contestants 7001 (5 old votes), 7002, hidden 7003; partners 7001 (5%, 30 days) and disabled 7002.
            if (Db.Scalar<int>("select count(*) from BeautyContestUser where BeautyID=@p0", 7001) > 0)
                return;
            const string girl = "insert into BeautyContestUser(BeautyID,UserName,OrderID,isShow) values(@p0,@p1,@p2,@p3)";
            Db.Exec(girl, 7001, "C7 Ann", 2, true);
            Db.Exec(girl, 7002, "C7 Bea", 1, true);
            Db.Exec(girl, 7003, "C7 Cid", 3, false);
            Db.Exec("insert into BeautyContestVote(BeautyID,UserID,VoteIP,VoteCount,votetime) values(@p0,@p1,@p2,@p3,dateadd(day,@p4,getdate()))", 7001, 0, "10.7.9.9", 5, -2);
            const string partner = "insert into CPSPartner(PartnerID,PartnerName,IsEnabled,SaveCookieDate,ComRate) values(@p0,@p1,@p2,@p3,@p4)";
            Db.Exec(partner, 7001, "C7 partner", true, 30, 0.05m);
            Db.Exec(partner, 7002, "C7 closed", false, 30, 0.05m);
        }

        /// <summary>
        /// Voting refuses members who are not activated, so this helper registers a member and sets
        /// IsActivation.
        /// </summary>
        private static int ActiveUser()
        {
            string name;
            int id = NewUser(out name);
            Db.Exec("update UserInfor set IsActivation=@p1 where UserID=@p0", id, true);
            return id;
        }

        /// <summary>
        /// The optional cookies string lets a test arrive with an existing GirlVote cookie.
        /// </summary>
        private static string Vote(int beautyID, int userID, string ip, string cookies = null)
        {
            return WebHost.Send<VotePage>("/vote.aspx?b=" + beautyID + "&u=" + userID + "&ip=" + ip, null, cookies).Body;
        }

        /// <summary>
        /// Keeps only the ids 7001 to 7099 so other contestants in the database do not disturb the
        /// order checks; the list order is kept.
        /// </summary>
        private static int[] Mine(System.Collections.Generic.IEnumerable<DB.Entity.Girl> girls)
        {
            return girls.Select(g => g.BeautyID).Where(id => id > 7000 && id < 7100).ToArray();
        }

        [Fact]
        public void ContestantListsAndAVote()
        {
            var girls = BizModule.CreateModule<GirlModule>();
            Assert.Equal(5, girls.GetGirl(7001).VoteNum);
            Assert.Null(girls.GetGirl(7003));
            // Both the date list and the OrderID list put 7002 (OrderID 1) before 7001 (OrderID
            // 2).
            Assert.Equal(new[] { 7002, 7001 }, Mine(girls.GetGirlListDate(0)));
            Assert.Equal(new[] { 7002, 7001 }, Mine(girls.GetGirlListOrderID(0)));
            Assert.Equal(new[] { 7001, 7002 }, Mine(girls.GetGirlListVoteNum()));
            // The first page of one plus the rest after skipping one rebuilds the full vote
            // ranking, so take and skip split at the same point.
            Assert.Equal(Mine(girls.GetGirlListVoteNum()), Mine(girls.GetGirlListVoteNum(1).Concat(girls.GetGirlListVoteNumSkip(1))));
            Assert.Equal(5, girls.GetWeekList(DateTime.Now.AddDays(-3), DateTime.Now).Single(g => g.BeautyID == 7001).VoteNum);
            Assert.Equal(0, girls.GetWeekList(DateTime.Now.AddDays(-1), DateTime.Now).Single(g => g.BeautyID == 7001).VoteNum);

            int user = ActiveUser();
            int before = girls.GetGirl(7002).VoteNum;
            // A successful vote answers "ok", sets the GirlVote cookie to member=contestant and
            // adds one to the contestant's count.
            var r = WebHost.Send<VotePage>("/vote.aspx?b=7002&u=" + user + "&ip=10.7.0.1");
            Assert.Equal("ok", r.Body);
            Assert.Equal(user + "=7002", r.Cookie("GirlVote"));
            Assert.Equal(before + 1, girls.GetGirl(7002).VoteNum);
        }

        [Fact]
        public void VotesNeedALoginAnActivatedMemberAndStayWithinTheDailyLimits()
        {
            // This is the message returned when no valid member or contestant is given.
            const string login = "登录优选网上超市后才可以对您支持的选手投票!";
            int user = ActiveUser();
            // Member 10000 is not a registered member here, and contestant 0 does not exist; both
            // get the login message.
            Assert.Equal(login, Vote(7002, 10000, "10.7.0.2"));
            Assert.Equal(login, Vote(0, user, "10.7.0.2"));
            // A GirlVote cookie that already holds three member=contestant pairs is refused with
            // the message that today's votes are used up.
            Assert.Equal("您今天的票数已经投完!", Vote(7002, user, "10.7.0.2", "GirlVote=1=1&2=2&3=3"));

            string name;
            // A freshly registered member has not been activated, and gets the activation message.
            Assert.Equal("您的用户还没有激活,激活后才能对您支持的美女投票!", Vote(7002, NewUser(out name), "10.7.0.2"));

            // Three votes a day per member go through, and the fourth is refused with the
            // three-vote message.
            for (int i = 0; i < 3; i++)
                Assert.Equal("ok", Vote(7002, user, "10.7.0.2"));
            Assert.Equal("您今天的已经投了3票!请您明天继续关注和支持本活动!", Vote(7002, user, "10.7.0.2"));

            // Thirty votes from one IP today hit the per-IP limit, so a new activated member
            // voting from that IP is refused. The votes go to hidden contestant 7003 with member 0
            // so they leave the visible counts alone.
            for (int i = 0; i < 30; i++)
                Db.Exec("insert into BeautyContestVote(BeautyID,UserID,VoteIP) values(@p0,@p1,@p2)", 7003, 0, "10.7.0.30");
            Assert.Equal("您所在的IP地址今天已经超过30票!请您明天继续关注和支持本活动!", Vote(7002, ActiveUser(), "10.7.0.30"));
        }

        [Fact]
        public void PartnerVisitIsRecordedOnTheOrder()
        {
            // The Referer header is sent as a partner link would send it; the redirect keeps the
            // local /cart.aspx target.
            var landing = WebHost.Send<CpsLandingPage>("/cps.aspx?p=7001&s=u9&t=0&url=/cart.aspx", null, null, "Referer: http://partner.example/x");
            Assert.EndsWith("/cart.aspx", landing.Header("Location"));
            Assert.DoesNotContain("evil", WebHost.Send<CpsLandingPage>("/cps.aspx?p=7001&s=u9&t=0&url=http://evil.example/").Header("Location"));

            int user = ActiveUser();
            // The order is inserted directly, and scope_identity returns its new id.
            int order = Db.Scalar<int>("insert into Orders(OrderUser,PaymentType,UserAddress,DeliverID) values(@p0,@p1,@p2,@p3) select cast(scope_identity() as int)", user, 1, 0, 1);
            // One line worth 100 makes the commission 100 × 5% = 5 for partner 7001.
            Db.Exec("insert into OrderDetail(OrderID,ProductID,UnitPrice,Quantity,Amount) values(@p0,@p1,@p2,@p3,@p4)", order, 7001, 50m, 2, 100m);
            // Logging in through the login handler yields the .DALRAVIK member cookie that the
            // order page needs.
            string member = WebHost.Send<Web.MemberTicketTests.Login>("/login.aspx", "id=" + user + "&name=m").Cookie(".DALRAVIK");
            // The request carries the landing page's CPSinfo cookie and the member cookie
            // together.
            WebHost.Send<CpsOrderPage>("/done.aspx?o=" + order + "&src=partner7001", null, "CPSinfo=" + landing.Cookie("CPSinfo") + "; .DALRAVIK=" + member);

            Assert.Equal("u9", Db.Scalar<string>("select SourceUserID from CPSOrders where OrderID=@p0 and PartnerID=7001", order));
            Assert.Equal(5m, Db.Scalar<decimal>("select ComAmount from CPSOrders where OrderID=@p0", order));
            Assert.Equal("partner7001", Db.Scalar<string>("select OrderSource from Orders where OrderID=@p0", order));

            // A cookie whose partner is not a number records no CPS order and does not stop the page.
            int other = Db.Order(user, 1, 0, 7001, 1);
            // The page still answers 200, and no CPSOrders row is written for that order.
            Assert.Equal(200, WebHost.Send<CpsOrderPage>("/done.aspx?o=" + other + "&src=x", null, "CPSinfo=PartnerID=p7&SourceUserID=u9; .DALRAVIK=" + member).Status);
            Assert.Equal(0, Db.Scalar<int>("select count(*) from CPSOrders where OrderID=@p0", other));
        }

        [Theory]
        [InlineData("7001", 0, 30)]
        [InlineData("7002", 0, 0)]
        [InlineData("7099", 0, 0)] // no such partner
        [InlineData("7002", 1, 1)]
        public void TheCpsCookieLastsThePartnersDaysAndIsNotWrittenForADisabledOrUnknownPartner(string partner, int type, int days)
        {
            // Rows: partner 7001 with type 0 gets a cookie for its 30 days; disabled 7002 and
            // unknown 7099 with type 0 get none; type 1 writes a one-day cookie even for disabled
            // 7002.
            var r = WebHost.Send<CpsLandingPage>("/cps.aspx?p=" + partner + "&s=u&t=" + type + "&url=/");
            string header = r.Headers.FirstOrDefault(h => h.StartsWith("Set-Cookie: CPSinfo="));
            if (days == 0)
            {
                Assert.Null(header);
                return;
            }
            // Reads the cookie's expires attribute and converts it to UTC before comparing it with
            // now.
            DateTime expires = DateTime.Parse(Regex.Match(header, "expires=([^;]+)", RegexOptions.IgnoreCase).Groups[1].Value).ToUniversalTime();
            // The 0.1-day tolerance is about 2.4 hours either side of the expected lifetime.
            Assert.InRange((expires - DateTime.UtcNow).TotalDays, days - 0.1, days + 0.1);
        }

        [Fact]
        public void AdvertVisitMailErrorAndSetting()
        {
            string label = Unique("ad");
            AdvertService.RecordAdvert(label, "http://ref.example/", "10.7.0.9");
            Assert.Equal("10.7.0.9", Db.Scalar<string>("select ClientIP from AdvertRecord where AdvertLabel=@p0", label));

            string to = Unique("m") + "@t.example";
            MailService.AddMailToSend("1000", to, "cc@t.example", "user=1", DateTime.Now);
            // The MailFomart and RelativePara columns are joined with '|' so one scalar read
            // checks both.
            Assert.Equal("1000|user=1", Db.Scalar<string>("select MailFomart + '|' + RelativePara from MailToSend where MailTo=@p0", to));

            new ErrorService().AddError("/missing/" + label);
            Assert.Equal(1, Db.Scalar<int>("select count(*) from error where ErrorPage=@p0", "/missing/" + label));

            Db.Exec("insert into SystemConfig(ConfigClass,ConfigName,ConfigValue) values(@p0,@p1,@p2)", label, "RechargeStatus", "1");
            // ConfigStatus is read through static properties, so both must be set before GetValue
            // looks up the row.
            ConfigStatus.ConfigClass = label;
            ConfigStatus.ConfigName = "RechargeStatus";
            Assert.Equal("1", ConfigStatus.GetValue());
        }
    }
}
