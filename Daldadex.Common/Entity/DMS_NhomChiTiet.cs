using System;

namespace Daldadex.Common.Entity
{
    /// <summary>
    /// An item group (DMS_NHOMCHITIET).
    /// </summary>
    public class DMS_NhomChiTiet
    {
        public Guid ID { get; set; }
    }
}
