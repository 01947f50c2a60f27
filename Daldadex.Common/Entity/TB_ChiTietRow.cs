using System;

namespace Daldadex.Common.Entity
{
    /// <summary>
    /// One row of a journal entry (TB_CHITIETROW): quantity, issued quantity, unit price and amounts.
    /// </summary>
    public class TB_ChiTietRow
    {
        public virtual Guid IDChiTietRow { get; set; }
        public virtual decimal SoLuong { get; set; }
        public virtual decimal SoLuongXuat { get; set; }
        public virtual decimal DonGia { get; set; }
        public virtual decimal SoTien { get; set; }
        public virtual decimal SoTienNT { get; set; }
    }
}
