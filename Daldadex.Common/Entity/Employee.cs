/*
 * Holds one employee's four values, which EmployeeDAL writes to the EMPLOYEE table's columns.
 */
using Daldadex.Common.Utils;

namespace Daldadex.Common.Entity
{
    public class Employee : IEmployee
    {
        public int EmployeeID { get; set; }
        public string Name { get; set; }
        public EnumEmployeeType EmployeeType { get; set; }
        public double Salary { get; set; }
    }
}
