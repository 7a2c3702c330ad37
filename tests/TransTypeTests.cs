/*
 * Covers transaction types and their department links through one DAC. It seeds departments 3 and
 * 4, inserts an OTP type and an Alert type, and links the OTP type to both departments. It then
 * checks the lookups and filtered lists, updates one type, and deletes the links and the other
 * type. The ids returned by Insert drive every later call.
 */
using System.Collections.Generic;
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class TransTypeTests
    {
        [Fact]
        public void KeepsTransactionTypesAndTheirDepartments()
        {
            Db.Run("DELETE FROM TransactionTypes; DELETE FROM DepartsTrans; DELETE FROM MIDENO_Department; INSERT INTO MIDENO_Department(deptID, deptCode) VALUES (3, 'IT'), (4, 'HR')");
            MIDENO_TransTypeDAC dac = new MIDENO_TransTypeDAC();
            // Insert returns the new row's id, which is used for the department links below.
            int otp = dac.Insert(new TransType { TransCode = "LOGIN", Name = "Login code", ApiType = ApiTypes.OTP });
            int alert = dac.Insert(new TransType { TransCode = "PAY", Name = "Payment", ApiType = ApiTypes.Alert });
            dac.InsertInvolvedDepartment(otp, 3);
            dac.InsertInvolvedDepartment(otp, 4);

            TransType found = dac.SelectByID(otp);
            Assert.Equal("LOGIN Login code OTP", found.TransCode + " " + found.Name + " " + found.ApiType);
            // A lookup by code and API type returns null when the type differs.
            Assert.Equal(alert, dac.Select("PAY", ApiTypes.Alert).ID);
            Assert.Null(dac.Select("PAY", ApiTypes.OTP));
            List<MIDENO_Department> departments = dac.SelectInvolvedDepartments(otp);
            Assert.Equal("IT", departments.Find(d => d.DeptID == 3).DepartCode);
            Assert.Equal(2, departments.Count);

            // A null argument means that filter is off: the first filters on the name, the second
            // on the API type and the third on a linked department id.
            DataTable all = dac.Select(null, null, null);
            Assert.Equal(2, all.Rows.Count);
            // The API column shows the type's name, such as Alert.
            Assert.Equal("Alert", dac.Select("Payment", null, null).Rows[0]["API"]);
            Assert.Single(dac.Select(null, ApiTypes.OTP, "4").Rows);
            Assert.Empty(dac.Select(null, ApiTypes.Alert, "4").Rows);
            Assert.Equal("LOGIN", dac.SelectTransType("3", "3", ApiTypes.OTP).Rows[0]["tranType"]);
            Assert.Empty(dac.SelectTransType("3", "3", ApiTypes.Alert).Rows);
            Assert.Single(dac.SelectTransType("1", "0", ApiTypes.Alert).Rows);

            found.Name = "Sign-in code";
            found.ApiType = ApiTypes.Alert;
            // Update writes the changed API type back.
            dac.Update(found);
            Assert.Equal(ApiTypes.Alert, dac.SelectByID(otp).ApiType);
            // Removes every department link of this type.
            dac.DeleteInvolvedDepartment(otp);
            Assert.Empty(dac.SelectInvolvedDepartments(otp));
            dac.Delete(alert);
            Assert.Null(dac.Select("PAY", ApiTypes.Alert));
            Assert.Single(dac.Select(null, null, null).Rows);
        }
    }
}
