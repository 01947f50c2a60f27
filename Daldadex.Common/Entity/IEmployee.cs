using Daldadex.Common.Utils;

namespace Daldadex.Common.Entity
{
    /// <summary>
    /// An employee as EmployeeManager saves it: the EMPLOYEE table's columns.
    /// </summary>
    public interface IEmployee
    {
        int EmployeeID { get; set; }
        string Name { get; set; }
        EnumEmployeeType EmployeeType { get; set; }
        double Salary { get; set; }
    }
}
