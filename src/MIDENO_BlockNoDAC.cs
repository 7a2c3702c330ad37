/*
 * Maintains the block list in dbo.MIDENO_BlockNoList, where phone numbers are stored with
 * EncryptByKey and compared after DecryptByKey. Each statement is prefixed with the SQLKEY setting
 * so that it runs in the same batch, and runs through a shared DACManager on "mideno". Errors are
 * logged to BlockList.txt and rethrown.
 */
using System;
using System.Configuration;
using System.Linq;
using Business.Entities;
using Common.Business.Data;
using System.Data;
using Common.Business.Components;


namespace MIDENO.Business.Data
{
    public class MIDENO_BlockNoDAC
    {
        DACManager DACmgt = new DACManager();
        private static string SQLKey = ConfigurationManager.AppSettings.Get("SQLKEY");

        public int blockNo_Insert(MIDENO_BlockNo phoneDetail)
        {
            try
            {
                string sqlCmd;
                // The IF NOT EXISTS guard skips a number that is already listed, comparing
                // decrypted text rather than the stored bytes.
                sqlCmd = SQLKey + "if not exists (SELECT convert(varchar,DecryptByKey(phoneNumber)) as phoneNumber from dbo.MIDENO_BlockNoList where convert(varchar,DecryptByKey(phoneNumber))= '" + SqlLiteral.Escape(phoneDetail.PhoneNo) + "' )INSERT INTO dbo.MIDENO_BlockNoList(phoneNumber,Remark,userID)VALUES (EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + SqlLiteral.Escape(phoneDetail.PhoneNo) + "'),'" + SqlLiteral.Escape(phoneDetail.Remark) + "','" + SqlLiteral.Escape(phoneDetail.UserID) + "')";
                int identity = DACmgt.ExecuteNonQueryWithReturnID(sqlCmd, "mideno");
                return identity;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("BlockList.txt", ex);
                throw ex;
            }
        }

        public bool blockNo_Delete(string phoneNo)
        {
            try
            {
                // Removes every row whose decrypted number equals phoneNo, and returns true
                // whether or not any row matched.
                string sqlCmd = SQLKey + "delete from dbo.MIDENO_BlockNoList where convert(varchar,DecryptByKey(phoneNumber)) = '" + SqlLiteral.Escape(phoneNo) + "'";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
                return true;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("BlockList.txt", ex);
                throw ex;
            }
        }
        public DataSet blockNo_Select(MIDENO_BlockNo phoneDetail)
        {
            try
            {
                string sqlCmd = "";
                // A null PhoneNo is changed to "" on the caller's object itself, so the caller
                // sees the change.
                if (phoneDetail.PhoneNo == null) { phoneDetail.PhoneNo = ""; }
                if (phoneDetail.PhoneNo != "")
                {
                    // The inner join to MIDENO_User swaps the userID for a userName and leaves out
                    // block rows with no matching user; this branch lists phoneNumber before id,
                    // while the other lists id first.
                    sqlCmd = SQLKey + "select convert(varchar,DecryptByKey(L.phoneNumber)) as phoneNumber, L.id,L.Remark,L.Date, U.userName as userID from dbo.MIDENO_BlockNoList as L, dbo.MIDENO_User as U Where L.userID = U.uID AND convert(varchar,DecryptByKey(L.phoneNumber))= '" + SqlLiteral.Escape(phoneDetail.PhoneNo) + "' order by L.Date desc";
                }
                else
                {
                    sqlCmd = SQLKey + "select L.id,convert(varchar,DecryptByKey(L.phoneNumber)) as phoneNumber,L.Remark,L.Date, U.userName as userID from dbo.MIDENO_BlockNoList as L, dbo.MIDENO_User as U Where L.userID = U.uID order by L.Date desc";
                }
                DataSet search = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                return search;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("BlockList.txt", ex);
                throw ex;
            }
        }
    }
}
