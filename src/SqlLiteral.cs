/*
 * Doubles single quotes in a value's text so it can sit inside a quoted SQL literal; null stays
 * null.
 */
using System;

namespace MIDENO.Business.Data
{
    internal static class SqlLiteral
    {
        internal static string Escape(object value)
        {
            // For example, the text it's becomes it''s.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
