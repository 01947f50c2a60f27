/*
 * Checks EmployeeManager against the EMPLOYEE, EMPLOYEETYPE and SALARYRANGE rows of the database
 * named by WorkedCase.ConnectionString. xUnit makes a new instance for each test, so each test
 * gets an employee with a random id, and the constructor reruns Settings to point DaldadexStatic
 * at that database. Stored reads a row back on its own connection, apart from the manager.
 */
using System;
using System.Linq;
using Daldadex.BLL;
using Daldadex.Common.Entity;
using Daldadex.Common.Utils;
using Daldadex.Example;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Daldadex.Tests
{
    public class EmployeeTests
    {
        private readonly EmployeeManager manager = new EmployeeManager();
        /// <summary>
        /// Random.Shared.Next gives a non-negative int, so tests seldom share an employee row.
        /// </summary>
        private readonly Employee employee = new Employee { EmployeeID = Random.Shared.Next(), Name = "Tran Thi Binh", EmployeeType = EnumEmployeeType.PartTime, Salary = 3000 };

        public EmployeeTests()
        {
            WorkedCase.Settings();
        }

        private static object[] Stored(int id)
        {
            using (var connection = new FbConnection(WorkedCase.ConnectionString))
            {
                connection.Open();
                var command = new FbCommand("select NAME, EMPLOYEETYPE, SALARY from EMPLOYEE where EMPLOYEEID=@id", connection);
                command.Parameters.Add("@id", id);
                using (var reader = command.ExecuteReader())
                {
                    var row = new object[3];
                    // GetValues returns the number of columns copied, so a found row gives all
                    // three values and a missing row gives null.
                    return reader.Read() && reader.GetValues(row) == 3 ? row : null;
                }
            }
        }

        [Fact]
        public void SaveInsertsThenUpdatesAndDeleteRemoves()
        {
            Assert.True(manager.Save(employee));
            // PartTime is stored as its number 1, and SALARY reads back as a double.
            Assert.Equal(new object[] { "Tran Thi Binh", 1, 3000d }, Stored(employee.EmployeeID));

            employee.EmployeeType = EnumEmployeeType.FullTime;
            employee.Salary = 9000;
            manager.Save(employee);
            Assert.Equal(new object[] { "Tran Thi Binh", 0, 9000d }, Stored(employee.EmployeeID));

            manager.Delete(employee.EmployeeID);
            Assert.Null(Stored(employee.EmployeeID));
        }

        [Fact]
        public void RefusedSaveThrowsAndLeavesNoRow()
        {
            // The database refuses a 51-character name, so Save must let the FbException through
            // and leave no row behind.
            employee.Name = new string('x', 51);
            Assert.ThrowsAny<FbException>(() => manager.Save(employee));
            Assert.Null(Stored(employee.EmployeeID));
        }

        [Fact]
        public void LookupsReadSchemaRows()
        {
            Assert.Equal(new[] { "FullTime", "PartTime" }, EmployeeManager.GetEmployeeTypes());
            Assert.Equal(new[] { "0-4000", "4000-8000" }, EmployeeManager.GetSalaryRange(EnumEmployeeType.PartTime));
        }

        [Fact]
        public void GetTaxFollowsBands()
        {
            // Expected bands: below 4000 is 0.1, from 4000 below 8000 is 0.15, from 8000 below
            // 12000 is 0.2, from 12000 below 16000 is 0.25, and 16000 falls back to 0.1.
            var salaries = new[] { -1, 0, 3999.99, 4000, 7999.99, 8000, 11999.99, 12000, 15999.99, 16000 };
            var rates = new[] { 0.1f, 0.1f, 0.1f, 0.15f, 0.15f, 0.2f, 0.2f, 0.25f, 0.25f, 0.1f };
            Assert.Equal(rates, salaries.Select(EmployeeManager.GetTax));
        }
    }
}
