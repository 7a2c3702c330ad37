/*
 * Covers the broadcast lifecycle in MIDENO_BroadcastDAC: inserting an event, attaching phone
 * numbers or a file, editing, reading details and time status, listing with filters, and deleting.
 * The constructor empties the event and phone tables so that each test starts with no events.
 * Insert fills every field except method, time and file. Select passes today as both start and end
 * date, with -1 meaning no filter on department or status.
 */
using System;
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class BroadcastTests
    {
        private readonly MIDENO_BroadcastDAC dac = new MIDENO_BroadcastDAC();

        public BroadcastTests()
        {
            Db.Run("DELETE FROM MIDENO_BroadcastEvent; DELETE FROM MIDENO_BroadcastPhone");
        }

        private MIDENO_Broadcast Insert(string method, string time, string file)
        {
            // The apostrophe in the message content checks that quoting survives the insert. The
            // returned entity carries the new EventID and NewFileName.
            return dac.broadcast_Insert(new MIDENO_Broadcast { BroadcastTime = time, DepartmentCode = "HR", CampaginCode = "C1", MessageContent = "Hello's", OrgFileName = file, BroadcastMethod = method, MessageLanguage = "1", MessageOption = "0", UserID = "5", ParamCount = 0, Group = "g1" });
        }

        private DataTable Select(string dept, string status, string method, string phone, string file)
        {
            return dac.broadcastEvent_Select(new MIDENO_Broadcast { StartDate = DateTime.Today, EndDate = DateTime.Today, DepartmentCode = dept, BroadcastStatus = status, BroadcastMethod = method, PhoneNoList = phone, NewFileName = file });
        }

        [Fact]
        public void CreatesEditsAndListsBroadcasts()
        {
            MIDENO_Broadcast phone = Insert("phone", DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss"), "");
            // The stored file name is the new event id plus .zip, whatever OrgFileName was.
            Assert.Equal(phone.EventID + ".zip", phone.NewFileName);
            dac.broadcastNo_Insert(phone.EventID, "60123456789");
            dac.broadcastNo_Insert(phone.EventID, "60111111111");
            Assert.Equal("60123456789,60111111111", dac.broadcastPhone_Select(phone.EventID));
            // boolTime_Select is false for an event two hours ahead and true for one five minutes
            // past, so it reports whether the broadcast time has been reached.
            Assert.False(dac.boolTime_Select(phone.EventID));

            MIDENO_Broadcast file = Insert("file", DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm:ss"), "list.zip");
            dac.broadcastFile_Update(file.EventID, file.NewFileName);
            Assert.True(dac.boolTime_Select(file.EventID));
            file.CampaginCode = "C2";
            file.MessageLanguage = "2";
            file.ParamCount = 2;
            dac.broadcast_Update(file);
            DataTable detail = dac.broadcastDetail_Select(file.EventID);
            Assert.Equal("C2 2 " + file.EventID + ".zip Hello's", detail.Rows[0]["campaigncode"] + " " + detail.Rows[0]["languagetype"] + " " + detail.Rows[0]["filename"] + " " + detail.Rows[0]["broadcastmsg"]);
            Assert.Equal(file.BroadcastTime, detail.Rows[0]["eventDate"]);

            // The method filter web returns phone broadcasts. The phone filter matches a number
            // attached to the event, and status 0 is shown as Pending.
            DataTable web = Select("HR", "0", "web", "60111111111", "");
            Assert.Equal(phone.EventID, web.Rows[0]["eventid"].ToString());
            Assert.Equal("Pending", web.Rows[0]["broadcastStatus"]);
            Assert.Single(web.Rows);
            // The file listing matches on the original name list.zip, not on the stored id-based
            // name.
            Assert.Equal("Pending", Select("-1", "-1", "file", "", "list.zip").Rows[0]["fileStatus"]);

            dac.broadcastPhone_Delete(phone.EventID);
            Assert.Equal("", dac.broadcastPhone_Select(phone.EventID));
        }

        [Fact]
        public void FiltersTheBroadcastList()
        {
            MIDENO_Broadcast phone = Insert("phone", "2026-12-31 10:00:00", "");
            dac.broadcastNo_Insert(phone.EventID, "60123456789");
            Insert("phone", "2026-12-31 11:00:00", "");
            Insert("file", "2026-12-31 12:00:00", "a.zip");
            // Moving the other two events to IT with status 1 makes the department filter and the
            // status filter each match exactly one web row.
            Db.Run("UPDATE MIDENO_BroadcastEvent SET deptCode = 'IT', eventStatus = 1 WHERE eventid <> " + phone.EventID);

            Assert.Equal(2, Select("-1", "-1", "web", "", "").Rows.Count);
            Assert.Single(Select("-1", "-1", "web", "60123456789", "").Rows);
            Assert.Empty(Select("-1", "-1", "web", "60199999999", "").Rows);
            Assert.Single(Select("HR", "-1", "web", "", "").Rows);
            Assert.Single(Select("-1", "1", "web", "", "").Rows);
            Assert.Single(Select("-1", "-1", "file", "", "").Rows);
            Assert.Empty(Select("-1", "-1", "file", "", "b.zip").Rows);

            // Deleting keeps the row but sets eventStatus to 2, and events with that status drop
            // out of the listing.
            dac.broadcastEvent_Delete(phone.EventID);
            Assert.Single(Select("-1", "-1", "web", "", "").Rows);
            Assert.Equal("2", Db.Value("SELECT eventStatus FROM MIDENO_BroadcastEvent WHERE eventid = " + phone.EventID).ToString());
        }
    }
}
