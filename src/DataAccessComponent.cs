/*
 * Base class for data access components: it holds the connection name, reads a page size from app
 * settings, and reads typed values from a data reader, turning nulls into defaults.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Common.Business.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Configuration;

namespace MIDENO.Business.Data
{
    public abstract class DataAccessComponent
    {
        protected const string CONNECTION_NAME = "mideno";
        protected int PageSize
        {
            // A missing setting gives null, which Convert.ToInt32 turns into 0; non-numeric text
            // throws FormatException.
            get { return Convert.ToInt32(ConfigurationManager.AppSettings["PageSize"]); }
        }

        protected T GetDataValue<T>(IDataReader dr, string columnName)
        {
            int ordinal = dr.GetOrdinal(columnName);
            // DBNull becomes default(T), for example null for string and 0 for Byte.
            return dr.IsDBNull(ordinal) ? default(T) : (T)dr.GetValue(ordinal);
        }
    }
}
