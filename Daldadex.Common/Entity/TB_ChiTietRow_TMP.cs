namespace Daldadex.Common.Entity
{
    /// <summary>
    /// A receipt row that an issue took from (TB_CHITIETROW_TMP), with the user who issued it.
    /// </summary>
    public class TB_ChiTietRow_TMP : TB_ChiTietRow
    {
        public virtual string UserName { get; set; }
    }
}
