/*
 * Checks against a live database how the ClsOracleDataBase helpers run routines through the Oracle
 * client types. The behaviours covered are positional parameter binding, one DataTable per ref
 * cursor, scalar outputs read back, array-bound inserts that follow the caller's transaction, and
 * OracleException for unknown routines. xUnit builds StandInFixture once for the class before the
 * tests run. Its PostgreSQL statements (plpgsql functions, refcursor parameters, truncate) create
 * the table and the two functions that the tests call by name.
 */
using System;
using System.Data;
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>Creates the functions and table that the stand-in's rules are tried on.</summary>
    public class StandInFixture
    {
        public StandInFixture()
        {
            Exec("create table if not exists lms_test_bulk (fileid text, name text, amount text, status int, inserteddate timestamp)");
            // Empties the bulk table so that the rollback test's final count of all rows can be
            // zero; rows committed by an earlier run would otherwise remain.
            Exec("truncate lms_test_bulk");
            // The first cursor yields one row and the second yields two rows, 'b' then 'c'. The
            // two result sets therefore differ in both row count and values.
            Exec("create or replace function lms_test_two_cursors(v_first inout refcursor, v_second inout refcursor) language plpgsql as $$ " +
                 "begin open v_first for select 1 as \"One\"; open v_second for select 'b' as \"Two\" union all select 'c'; end $$");
            // v_sum is v_a times ten, and v_text is v_b with '!' appended, so inputs 4 and "x"
            // give 40 and "x!". A null v_a makes v_sum null.
            Exec("create or replace function lms_test_outputs(v_a int, v_b text, v_sum out int, v_text out text) language plpgsql as $$ " +
                 "begin v_sum = v_a * 10; v_text = v_b || '!'; end $$");
        }

        public static void Exec(string sql)
        {
            using (var con = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                con.Open();
                new OracleCommand(sql, con).ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit build one StandInFixture before the first test of this class. Its
    /// constructor's statements are what the tests depend on.
    /// </summary>
    public class OracleStandInTests : IClassFixture<StandInFixture>
    {
        [Fact]
        public void ParametersBindByPositionNotByName()
        {
            var cmd = new OracleCommand();
            // The name any_name matches no parameter of the procedure, yet the call is expected to
            // succeed, because values go in the order they were added.
            cmd.Parameters.Add("any_name", OracleDbType.Int32).Value = 1;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // The fixture does not create this procedure, so the test relies on the database
            // already holding it and three states for country 1.
            DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetStateByCountryId", cmd, "");
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal("Gujarat", dt.Rows[0]["statename"]);
        }

        [Fact]
        public void EveryCursorFillsItsOwnTableInOrder()
        {
            var cmd = new OracleCommand();
            cmd.Parameters.Add("v_first", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("v_second", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataSet ds = ClsOracleDataBase.GetDataSet("lms_test_two_cursors", cmd);
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal(1, ds.Tables[0].Rows.Count);
            Assert.Equal(new object[] { "b", "c" }, new[] { ds.Tables[1].Rows[0]["Two"], ds.Tables[1].Rows[1]["Two"] });
        }

        [Fact]
        public void ScalarOutputsAreReadBackAndEmptyTextIsNull()
        {
            var cmd = new OracleCommand();
            cmd.Parameters.Add("v_a", OracleDbType.Int32).Value = 4;
            cmd.Parameters.Add("v_b", OracleDbType.Varchar2).Value = "x";
            cmd.Parameters.Add("v_sum", OracleDbType.Int32).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("v_text", OracleDbType.Varchar2, 100).Direction = ParameterDirection.Output;
            ClsOracleDataBase.ExecuteNonQuery("lms_test_outputs", cmd);
            Assert.Equal("40", cmd.Parameters["v_sum"].Value.ToString());
            Assert.Equal("x!", cmd.Parameters["v_text"].Value.ToString());

            var empty = new OracleCommand();
            // Empty strings for both inputs are expected to reach the function as null. v_sum is
            // then null * 10, which comes back as DBNull.Value rather than 0.
            empty.Parameters.Add("v_a", OracleDbType.Int32).Value = "";
            empty.Parameters.Add("v_b", OracleDbType.Varchar2).Value = "";
            empty.Parameters.Add("v_sum", OracleDbType.Int32).Direction = ParameterDirection.Output;
            empty.Parameters.Add("v_text", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
            ClsOracleDataBase.ExecuteNonQuery("lms_test_outputs", empty);
            Assert.Equal(DBNull.Value, empty.Parameters["v_sum"].Value);
        }

        [Fact]
        public void ArrayBindingInsertsEveryRowAndRollbackUndoesIt()
        {
            var input = new DataTable();
            input.Columns.Add("Name");
            input.Columns.Add("NetAmount");
            input.Rows.Add("first", "10");
            input.Rows.Add("second", "20");
            using (var con = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                con.Open();
                OracleTransaction trans = con.BeginTransaction();
                dynamic result = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(input, "lms_test_bulk", "7", con, trans, 1);
                Assert.Equal(0, (int)result.isError);
                // The :0 and :1 placeholders are filled by position, so the names fileid and
                // amount play no part. Because the command runs on the same connection, it sees
                // the uncommitted rows.
                var count = new OracleCommand("select count(*) from lms_test_bulk where fileid = :0 and amount = :1", con);
                count.Parameters.Add(new OracleParameter("fileid", OracleDbType.Varchar2)).Value = "7";
                count.Parameters.Add(new OracleParameter("amount", OracleDbType.Varchar2)).Value = "20";
                Assert.Equal(1L, count.ExecuteScalar());
                trans.Rollback();
                // No rows remain after the rollback, which shows that the insert ran inside trans.
                Assert.Equal(0L, new OracleCommand("select count(*) from lms_test_bulk", con).ExecuteScalar());
            }
        }

        [Fact]
        public void UnknownProcedureRaisesOracleException()
        {
            var cmd = new OracleCommand();
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            Assert.Throws<OracleException>(() => ClsOracleDataBase.GetDataTable("no_such_procedure", cmd, ""));
        }
    }
}
