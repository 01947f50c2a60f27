using System;

namespace Daldadex.Common.Entity
{
    /// <summary>
    /// An object of the books (DM_CHITIET): a material or a warehouse.
    /// </summary>
    public class DM_ChiTiet
    {
        public Guid ID { get; set; }
    }
}
