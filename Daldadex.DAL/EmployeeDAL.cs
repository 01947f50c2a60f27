/*
 * Reads and writes employees through FirebirdClient on connections opened from
 * DaldadexStatic.ConnectionString. IsExists, Insert and Update use the connection and transaction
 * kept in fields, so BeginTransaction must come first and CommitTransaction or RollbackTransaction
 * ends them. Delete and the two lookups open and dispose a connection of their own and run with no
 * transaction. Command builds every statement and binds values by position as @p0, @p1 and so on.
 */
using System.Collections.Generic;
using Daldadex.Common.Entity;
using Daldadex.Common.Utils;
using FirebirdSql.Data.FirebirdClient;

namespace Daldadex.DAL
{
    /// <summary>
    /// Employees on DaldadexStatic.ConnectionString. IsExists, Insert and Update run on the one
    /// connection and transaction that BeginTransaction opens, until it is committed or rolled back.
    /// </summary>
    public class EmployeeDAL
    {
        /// <summary>
        /// Shared by BeginTransaction and the transactional calls; Command compares a connection
        /// with this field to decide whether to attach the transaction.
        /// </summary>
        private FbConnection connection;
        private FbTransaction transaction;

        public void BeginTransaction()
        {
            connection = Open();
            transaction = connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction.Commit();
            connection.Dispose();
        }

        public void RollbackTransaction()
        {
            // The null checks let this run when BeginTransaction never assigned the fields, as on
            // a fresh instance.
            transaction?.Rollback();
            connection?.Dispose();
        }

        public bool IsExists(int id)
        {
            // ExecuteScalar gives null when no row matches, so any matching row makes this true.
            return Command(connection, "select 1 from EMPLOYEE where EMPLOYEEID=@p0", id).ExecuteScalar() != null;
        }

        public void Insert(IEmployee entity)
        {
            // Write binds EmployeeID as @p0, Name as @p1, the type's number as @p2 (PartTime is 1)
            // and Salary as @p3.
            Write("insert into EMPLOYEE (EMPLOYEEID, NAME, EMPLOYEETYPE, SALARY) values (@p0, @p1, @p2, @p3)", entity);
        }

        public void Update(IEmployee entity)
        {
            // Same binding as Insert, so @p0 here is the employee id in the where clause.
            Write("update EMPLOYEE set NAME=@p1, EMPLOYEETYPE=@p2, SALARY=@p3 where EMPLOYEEID=@p0", entity);
        }

        public void Delete(int id)
        {
            using (var own = Open())
            {
                Command(own, "delete from EMPLOYEE where EMPLOYEEID=@p0", id).ExecuteNonQuery();
            }
        }

        public IList<string> SelectSalaryRange(EnumEmployeeType employeeType)
        {
            // Each range comes back as one string, for example 0-4000, ordered by its lower bound.
            return Select("select FROMSALARY || '-' || TOSALARY from SALARYRANGE where EMPLOYEETYPEID=@p0 order by FROMSALARY", (int)employeeType);
        }

        public IList<string> SelectEmployeeTypes()
        {
            return Select("select NAME from EMPLOYEETYPE order by EMPLOYEETYPEID");
        }

        private void Write(string sql, IEmployee entity)
        {
            Command(connection, sql, entity.EmployeeID, entity.Name, (int)entity.EmployeeType, entity.Salary).ExecuteNonQuery();
        }

        private IList<string> Select(string sql, params object[] values)
        {
            var list = new List<string>();
            using (var own = Open())
            using (var reader = Command(own, sql, values).ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(reader.GetString(0));
                }
            }
            return list;
        }

        private FbCommand Command(FbConnection on, string sql, params object[] values)
        {
            // Only the shared connection gets the transaction; a connection opened by Delete or
            // Select runs with none.
            var command = new FbCommand(sql, on, on == connection ? transaction : null);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }

        private static FbConnection Open()
        {
            var open = new FbConnection(DaldadexStatic.ConnectionString);
            open.Open();
            return open;
        }
    }
}
