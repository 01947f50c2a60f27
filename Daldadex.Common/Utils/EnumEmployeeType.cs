namespace Daldadex.Common.Utils
{
    /// <summary>
    /// Employee types; each value is an EMPLOYEETYPEID of the EMPLOYEETYPE table.
    /// </summary>
    public enum EnumEmployeeType
    {
        FullTime = 0,
        PartTime = 1
    }
}
