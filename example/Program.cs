/*
 * Issues 12 units of the worked case's material first-in first-out and prints the cost, prints the
 * period stock summary, then saves one employee and prints its tax rate and salary ranges.
 * WorkedCase's constructor sets DaldadexStatic's settings for the whole run.
 */
using System;
using Daldadex.BLL;
using Daldadex.Common.Entity;
using Daldadex.Common.Utils;
using Daldadex.Example;

using (var books = new WorkedCase())
{
    // StockTests expects 260 here: 10 units at 20 and 2 at 30.
    var fifo = new CostFiFo(books.Session, null).FiFoVoucher(books.Kho.ID, books.VatTu.ID, 12);
    Console.WriteLine($"FiFoVoucher of 12 units: {fifo}");
    var bll = new TypeCostInventoryBLL(books.Session, null);
    foreach (var line in bll.SumVatTu(WorkedCase.From, WorkedCase.To, books.TaiKhoan.Ma, books.Nhom.ID, books.Kho))
    {
        Console.WriteLine($"SumVatTu: {line.Ma} {line.SoLuong} {line.SoTien}");
    }
}

var employee = new Employee { EmployeeID = 1, Name = "Nguyen Van An", EmployeeType = EnumEmployeeType.FullTime, Salary = 9000 };
new EmployeeManager().Save(employee);
Console.WriteLine($"Employee {employee.Name}: tax rate {EmployeeManager.GetTax(employee.Salary)}");
Console.WriteLine($"Salary ranges of {employee.EmployeeType}: {string.Join(", ", EmployeeManager.GetSalaryRange(employee.EmployeeType))}");
