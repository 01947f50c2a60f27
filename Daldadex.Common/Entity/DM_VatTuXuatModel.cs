namespace Daldadex.Common.Entity
{
    /// <summary>
    /// One line of the stock summary: an item code with its quantity and amount.
    /// </summary>
    public class DM_VatTuXuatModel
    {
        public string Ma { get; set; }
        public decimal SoLuong { get; set; }
        public decimal SoTien { get; set; }
    }
}
