/*
 * Tests UserInforModule account flows. Each test works on fresh users from the CustomerData
 * helpers Unique and NewUser, so the tests share no rows. They cover registration, profile
 * completion, one-time activation and login checks, time-limited single-use password retrieval,
 * score and balance records with paging, and joint-login and CPS user records.
 */
using System;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Customers.CustomerData;

using Dalravik.Tests.Support;

namespace Dalravik.Tests.Customers
{
    /// <summary>Jobs 12–14: accounts, balance and score records, joint-login and CPS users.</summary>
    [Collection("Database")]
    public class AccountTests
    {
        private readonly UserInforModule users = BizModule.CreateModule<UserInforModule>();

        [Fact]
        public void RegisterCompleteProfileReadActivateAndCheckLogin()
        {
            string name = Unique("c7");
            // Registration is expected to report 1; the second call registers a separate user with
            // the extra "qq" argument.
            Assert.Equal(1, users.AddUserInfo(name, name + "@t.example", 1));
            Assert.Equal(1, users.AddUserInfo(name + "s", name + "s@t.example", 1, "qq"));
            // With an ID of 0 the user is looked up by name.
            int id = (int)users.GetUserInfo(0, name)["UserID"];

            users.PerfectUserInfo(name, 1, new DateTime(1990, 5, 6), null, 1, "Real Name", 7001, "1 Harbour Road", "010-1", "139", "100000", true);

            DataRow row = users.GetUserInfo(id, null);
            // The row read by ID also carries the default address saved by PerfectUserInfo.
            Assert.Equal("1 Harbour Road|Real Name|True", row["Address"] + "|" + row["RealName"] + "|" + row["IsDefault"]);
            UserInfor user = users.GetUserInfo(id);
            Assert.Equal(new DateTime(1990, 5, 6), user.Birthday);
            Assert.True(user.Sex);
            Assert.False(user.IsActivation);
            Assert.Equal(name, users.GetUserName(id));

            Assert.True(users.ActivationUser(id, name + "@t.example"));
            // Activation succeeds only once for the same user and email.
            Assert.False(users.ActivationUser(id, name + "@t.example"));
            Assert.True(users.GetUserInfo(id).IsActivation);

            Assert.True(users.CheckLogin(name));
            Db.Exec("update UserInfor set UserLabel=@p1 where UserID=@p0", id, "b");
            // Changing UserLabel directly is expected to make CheckLogin refuse the same user.
            Assert.False(users.CheckLogin(name));
        }

        [Fact]
        public void PasswordRetrievalLinkHoldsForTheGivenDaysAndOnlyOnce()
        {
            string name;
            int id = NewUser(out name);
            string guid = Guid.NewGuid().ToString();

            users.RetrievePassword(name + "@t.example", guid);
            Assert.Equal(name, users.RetrievePassword(guid, 3).Rows[0]["UserName"]);

            Db.Exec("update RetrievePassword set ApplicationDate=dateadd(day,@p1,getdate()) where GUID=@p0", guid, -3);
            // Moved 3 days back, the request falls outside a 3-day window but stays inside a 4-day
            // one.
            Assert.Equal(0, users.RetrievePassword(guid, 3).Rows.Count);
            Assert.Equal(1, users.RetrievePassword(guid, 4).Rows.Count);

            Assert.True(users.UpdateRetrievePassword(guid, id));
            // A retrieval link can be used once; after that it can neither be used nor found.
            Assert.False(users.UpdateRetrievePassword(guid, id));
            Assert.Equal(0, users.RetrievePassword(guid, 4).Rows.Count);
        }

        [Fact]
        public void ScoreAndBalanceRecordsPagedNewestFirst()
        {
            string name;
            int id = NewUser(out name);
            string card = Unique("C7");
            Db.Insert("CashCard(CashCardID,CardAmount)", new object[] { card, 50m });
            // Each score type is inserted only if missing, so reruns against the same database do
            // not duplicate it.
            const string scoreType = "if not exists(select * from UserScoreType where TypeID=@p0) insert into UserScoreType(TypeID,TypeName) values(@p0,@p1)";
            Db.Exec(scoreType, 1, "order");
            Db.Exec(scoreType, 2, "exchange");

            users.AddUserScoreRecord(id, 300, 1);
            users.AddUserScoreRecord(id, 50, 1, "N");
            // Only the 300-point record is listed; the one added with "N" is not.
            Assert.Equal(new[] { 300m }, users.GetScoreRecord(id).Select(r => r.Score));
            Assert.Equal(1m, users.InsertBalanceRecord(name, "100", 0).Single().AfterAmount);
            // Current score is expected at 200, which matches 300 less the "100" passed to the
            // type-0 balance record, with the "N" points left out.
            Assert.Equal(200m, users.GetScoreNow(id));
            // The card of 50 raises the balance from 1 to 51.
            Assert.Equal(51m, users.InsertBalanceRecord(name, card, 1).Single().AfterAmount);

            int total;
            // Records are paged newest first, so page 1 of size 1 holds the 51 record. Page 9 is
            // past the end and is expected to give the last page, which holds the first record of
            // 1.
            Assert.Equal(51m, users.GetBalanceRecord(name, 1, 1, out total).Single().AfterAmount);
            Assert.Equal(2, total);
            Assert.Equal(1m, users.GetBalanceRecord(name, 9, 1, out total).Single().AfterAmount);
        }

        [Fact]
        public void JointLoginAndCpsUsers()
        {
            string name;
            int id = NewUser(out name);
            string joint = Unique("qq");

            Assert.False(users.ExistsJointUser("QQ", joint));
            users.InsertJointUser("QQ", joint, name + "@t.example", "Real", "m", "010", "139");
            Assert.True(users.ExistsJointUser("QQ", joint));
            // The joint user is expected to be tied to the account registered with the same email,
            // and only under provider "QQ".
            Assert.True(users.CheckJointUser("QQ", id));
            Assert.False(users.CheckJointUser("Sina", id));

            Assert.Equal(1, users.InsertCPSUser(new CPSUserInfo
            {
                IntroducerID = 7001, UserID = id, SourceUserID = "u1", SourceURL = "http://partner.example/", SourceIP = "10.7.0.1", Type = 2, VisitDate = DateTime.Now
            }));
            // The CPS row is read back by user and introducer to confirm that SourceUserID was
            // stored.
            Assert.Equal("u1", Db.Scalar<string>("select SourceUserID from CPSUserInfo where UserID=@p0 and IntroducerID=7001", id));
        }
    }
}
