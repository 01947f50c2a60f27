using System;

namespace Daldadex.Common.Entity
{
    /// <summary>
    /// An account (DM_TAIKHOAN) and its code.
    /// </summary>
    public class DM_TaiKhoan
    {
        public Guid IDTaiKhoan { get; set; }
        public string Ma { get; set; }
    }
}
