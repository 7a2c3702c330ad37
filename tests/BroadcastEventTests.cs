/*
 * Checks that SelectBroadcastFile picks the event whose file is still pending. Storing that
 * event's file status and total marks it handled, after which the next selection returns an event
 * with a null filename.
 */
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class BroadcastEventTests
    {
        [Fact]
        public void PicksUpAPendingFileAndStoresItsStatus()
        {
            // Only 57.zip has fileStatus 0. 56.zip is seeded as already handled, so the selection
            // must skip it.
            Db.Run("DELETE FROM MIDENO_BroadcastEvent; INSERT INTO MIDENO_BroadcastEvent(filename, broadcastType, paramCount, eventStatus, fileStatus) VALUES ('56.zip', 2, 1, 0, 1), ('57.zip', 2, 3, 0, 0)");
            BroadcastEventDAC dac = new BroadcastEventDAC();

            BroadcastEvent detail = dac.SelectBroadcastFile();
            Assert.Equal("57.zip", detail.filename);
            Assert.Equal(BroadCastType.File, detail.broadcastType);
            Assert.Equal(3, detail.paramCount);

            detail.fileStatus = 1;
            detail.totalNum = 250;
            dac.UpdateFileStatusByFileName(detail);
            Assert.Equal("1 250", Db.Query("SELECT CONCAT(fileStatus, ' ', totalNum) FROM MIDENO_BroadcastEvent WHERE filename = '57.zip'").Rows[0][0]);
            Assert.Null(dac.SelectBroadcastFile().filename);
        }
    }
}
