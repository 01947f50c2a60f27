using System.Collections.Generic;
using Daldadex.DAL;
using Daldadex.Common.Utils;
using Daldadex.Common.Entity;

namespace Daldadex.BLL
{
    /// <summary>
    /// Summary description for EmployeeManager.
    /// </summary>
    public class EmployeeManager
    {
        #region Methods
        /// <summary>
        /// Insert or update employee
        /// </summary>
        /// <param name="entity">Employee object</param>
        /// <returns>
        /// <see langword="true"/>. If insertion successfully.
        /// </returns>
        /// <remarks>
        /// If insertion falls, the framework will be rollback all changes on database.
        /// </remarks>
        public bool Save(IEmployee entity)
        {
            EmployeeDAL dal = new EmployeeDAL();

            try
            {
                dal.BeginTransaction();
                if (dal.IsExists(entity.EmployeeID))
                {
                    dal.Update(entity);
                }
                else
                {
                    dal.Insert(entity);
                }
                dal.CommitTransaction();
            }
            catch
            {
                dal.RollbackTransaction();
                throw;
            }

            return true;
        }

        /// <summary>
        /// Delete employee
        /// </summary>
        /// <param name="id">ID of employee</param>
        public void Delete(int id)
        {
            EmployeeDAL dal = new EmployeeDAL();
            dal.Delete(id);
        }

        //using static method for forcing this object can be used without instance.
        public static IList<string> GetSalaryRange(EnumEmployeeType employeeType)
        {
            EmployeeDAL dal = new EmployeeDAL();
            return dal.SelectSalaryRange(employeeType);
        }

        //using static method for forcing this object can be used without instance.
        public static IList<string> GetEmployeeTypes()
        {
            EmployeeDAL dal = new EmployeeDAL();
            return dal.SelectEmployeeTypes();
        }

        /// <summary>
        /// Bands are 0–4000 at 10%, 4000–8000 at 15%, 8000–12000 at 20%, and 12000–16000 at 25%.
        /// Zero, negative values and 16000 or more fall back to 10%.
        /// </summary>
        public static float GetTax(double salary)
        {
            if (salary > 0 && salary < 4000)
                return 0.1f;
            if (salary >= 4000 && salary < 8000)
                return 0.15f;
            if (salary >= 8000 && salary < 12000)
                return 0.2f;
            if (salary >= 12000 && salary < 16000)
                return 0.25f;
            return 0.1f;
        }
        #endregion
    }
}
