/*
 * Recomputes inventory costing with native SQL on an NHibernate session. SumVatTu totals quantity
 * and value per item code for a group. The price updaters turn an amount and a quantity into a
 * rounded unit price and write it onto issue rows (HeSo=-1), either everywhere or for one
 * warehouse. The entry updaters re-sum each entry's SOTIEN from its rows, so they see new prices
 * only when run after a price update. UpdateTaiKhoanDU and UpdateChiTietRow carry amounts between
 * issue entries, counter-entries and rows, and Guids and dates enter the SQL as text from the
 * Extensions methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldadex.Common.Entity;
using Daldadex.DAL;
using NHibernate;
using Daldadex.Common.Utils;
using NHibernate.Transform;

namespace Daldadex.BLL
{
    public class TypeCostInventoryBLL
    {
        /// <summary>
        /// Every query below runs on this session.
        /// </summary>
        private ISession normalSession;
        private IStatelessSession statelessSession;

        public TypeCostInventoryBLL(ISession session, IStatelessSession _statelessSession)
        {
            normalSession = session;
            statelessSession = _statelessSession;
        }

        /// <summary>
        /// Returns, per item code of group IDNhom in warehouse IDKho, the opening balance before
        /// fromdate plus the period's receipts. The first branch takes posted HeSo=1 rows from the
        /// start of fromdate to the end of todate. The second takes every posted row before
        /// fromdate, multiplied by HeSo so that issues subtract. Example: 10 received and 4 issued
        /// earlier, plus 5 received in the period, gives SoLuong 11.
        /// </summary>
        public IList<DM_VatTuXuatModel> SumVatTu(DateTime fromdate, DateTime todate, string ma, Guid IDNhom, DM_ChiTiet IDKho)
        {
            var sql1 = "select z.Ma, sum(z.SoLuong) as SoLuong, sum(z.SoTien) as SoTien from (";
            sql1 += "select dmct.Ma, r.SoLuong, r.SoTien";
            sql1 += " from   TB_ChungTu c,  TB_DinhKhoan dk,  TB_ChiTietRow r,  TB_ChiTiet ct,  ";
            sql1 += " DM_TaiKhoan dtk,   DM_ChiTiet dmct  ";
            sql1 += " where  dk.IDChungTu = c.IDCHUNGTU  and r.IDDinhKhoan = DK.IDDinhKhoan ";
            sql1 += "  and ct.IDChiTietRow = r.IDChiTietRow and dtk.IDTaiKhoan = dk.IDTaiKhoan ";
            sql1 += " and dmct.ID = ct.ID  and (c.NgayGhiSo between '" + fromdate.ToDateFireBird() + " 00:00:00' and '" + todate.ToDateFireBird() + " 23:59:59')";
            sql1 += " and dtk.Ma = :ma  and c.IsHachToan = 1  and dk.HeSo = 1 ";
            sql1 += "  and dmct.IDNhom = CHAR_TO_UUID('" + IDNhom.ToFireBird() + "') ";
            sql1 += "  and r.IdChiTietRow IN (select r.IdChiTietRow from TB_ChiTietRow r";
            sql1 += " inner join TB_ChiTiet ct on ct.IDCHITIETROW=r.IDCHITIETROW where ct.ID=CHAR_TO_UUID('" + IDKho.ID.ToFireBird() + "')) union all";
            sql1 += " select dmct.Ma as Ma, r.SoLuong*dk.Heso as SoLuong , r.SoTien*dk.Heso as SoTien";
            sql1 += " from   TB_ChungTu c,  TB_DinhKhoan dk,  TB_ChiTietRow r,  TB_ChiTiet ct,  ";
            sql1 += " DM_TaiKhoan dtk,   DM_ChiTiet dmct  ";
            sql1 += " where  dk.IDChungTu = c.IDCHUNGTU  and r.IDDinhKhoan = DK.IDDinhKhoan ";
            sql1 += "  and ct.IDChiTietRow = r.IDChiTietRow and dtk.IDTaiKhoan = dk.IDTaiKhoan ";
            sql1 += " and dmct.ID = ct.ID  and c.NgayGhiSo<'" + fromdate.ToDateFireBird() + " 00:00:00'";
            sql1 += " and dtk.Ma = :ma  and c.IsHachToan = 1  ";
            sql1 += "  and dmct.IDNhom = CHAR_TO_UUID('" + IDNhom.ToFireBird() + "') ";
            sql1 += "  and r.IdChiTietRow IN (select r.IdChiTietRow from TB_ChiTietRow r";
            sql1 += " inner join TB_ChiTiet ct on ct.IDCHITIETROW=r.IDCHITIETROW  ";
            sql1 += " where ct.ID=CHAR_TO_UUID('" + IDKho.ID.ToFireBird() + "'))) as z group by Ma";

            // AliasToBean fills DM_VatTuXuatModel by matching the column aliases Ma, SoLuong and
            // SoTien to its property names.
            IList<DM_VatTuXuatModel> dm_vattuxuat = normalSession.CreateSQLQuery(sql1).SetString("ma", ma).SetResultTransformer(Transformers.AliasToBean(typeof(DM_VatTuXuatModel))).List<DM_VatTuXuatModel>();

            return dm_vattuxuat;
        }

        /// <summary>
        /// Sets the unit price and amount of the issue rows (HeSo=-1) of item ct on account tk.
        /// Only rows in vouchers posted between fromdate and todate and linked to warehouse IDKho
        /// are changed.
        /// </summary>
        public void UpdateGiaTheoKho(DM_TaiKhoan tk, DM_ChiTiet ct, decimal Soluong, decimal SoTien,DateTime fromdate, DateTime todate, DM_ChiTiet IDKho)
        {
            string sql;
            // The price is SoTien/Soluong rounded to the configured unit-price decimals, and a
            // Soluong of zero makes the decimal division throw. Example: 1000 over 3 with two
            // decimals gives 333.33, so a row of 2 units gets SOTIEN 666.66.
            decimal priceU = Math.Round(SoTien / Soluong, DaldadexStatic.PublicOption.RoundDonGia);
            // The decimal is written in the current culture, so a comma separator is swapped for
            // the dot the SQL literal needs.
            string priceText = priceU.ToString().Replace(",", ".");

            sql = " update TB_CHITIETROW set DONGIA='" + priceText + "',SOTIEN=" + priceText + " * SoLuong";
            sql += " where IDCHITIETROW in (";
            sql += " select r.IDCHITIETROW from TB_CHITIETROW r";
            sql += " inner join TB_DINHKHOAN d on d.IDDINHKHOAN=r.IDDINHKHOAN";
            sql += " inner join TB_CHITIET c on r.IDCHITIETROW=c.IDCHITIETROW";
            sql += " inner join TB_Chungtu a on a.IDCHUNGTU=d.IDCHUNGTU";
            sql += " where r.IdChiTietRow IN (select v.IdChiTietRow from TB_ChiTietRow v";
            sql += " inner join TB_ChiTiet ct on ct.IDCHITIETROW=v.IDCHITIETROW  ";
            sql += " where ct.ID=CHAR_TO_UUID('" + IDKho.ID.ToFireBird() + "')) ";
            sql +=  " and  (a.NgayGhiSo  between :fromdate and :todate) ";
            sql += " and c.ID=CHAR_TO_UUID('" + ct.ID.ToFireBird() + "') and d.IDTAIKHOAN= CHAR_TO_UUID('" + tk.IDTaiKhoan.ToFireBird() + "') and d.HeSo = -1)  ";

            // The date bounds are bound as parameters, so any time part of fromdate and todate
            // counts.
            normalSession.CreateSQLQuery(sql).SetDateTime("fromdate", fromdate).SetDateTime("todate", todate).ExecuteUpdate();
        }

        /// <summary>
        /// Same price rewrite as UpdateGiaTheoKho, over all warehouses.
        /// </summary>
        public void UpdateGia(DM_TaiKhoan tk, DM_ChiTiet ct, decimal Soluong, decimal SoTien, DateTime fromdate, DateTime todate)
        {
            string sql;
            decimal priceU = Math.Round(SoTien / Soluong, DaldadexStatic.PublicOption.RoundDonGia);
            string priceText = priceU.ToString().Replace(",", ".");


            sql = " update TB_CHITIETROW set DONGIA='" + priceText + "',SOTIEN=" + priceText + " * SoLuong";
            sql += " where IDCHITIETROW in (";
            sql += " select r.IDCHITIETROW from TB_CHITIETROW r";
            sql += " inner join TB_DINHKHOAN d on d.IDDINHKHOAN=r.IDDINHKHOAN";
            sql += " inner join TB_CHITIET c on r.IDCHITIETROW=c.IDCHITIETROW";
            sql += " inner join TB_Chungtu a on a.IDCHUNGTU=d.IDCHUNGTU";
            // Here the bounds are embedded as year/month/day numbers, without zero padding and
            // without a time part.
            sql += "   where (a.NgayGhiSo  between '" + fromdate.Year + "/" + fromdate.Month + "/" + fromdate.Day + "' and '" + todate.Year + "/" + todate.Month + "/" + todate.Day + "') ";
            sql += " and c.ID=CHAR_TO_UUID('" + ct.ID.ToFireBird() + "') and d.IDTAIKHOAN= CHAR_TO_UUID('" + tk.IDTaiKhoan.ToFireBird() + "') and d.HeSo = -1)  ";

            normalSession.CreateSQLQuery(sql).ExecuteUpdate();
        }

        /// <summary>
        /// For each entry of account tk in the date range that has a row linked to warehouse IDKho,
        /// replaces SOTIEN with the sum of that entry's warehouse-linked rows, whatever its HeSo.
        /// </summary>
        public void UpDateDinhKhoanTheoKho(DM_TaiKhoan tk, DateTime fromdate, DateTime todate,DM_ChiTiet IDKho)
        {
            string sql;
            sql = "update TB_DINHKHOAN va ";
            // The group by sits inside a subquery already narrowed to one IDDINHKHOAN, so it
            // yields at most one sum.
            sql += "   SET va.SOTIEN= (select SUM(SOTIEN) from TB_CHITIETROW v";
            sql += "   where v.IDDINHKHOAN = va.IDDINHKHOAN  ";
            sql += " and v.IdChiTietRow IN (select r.IdChiTietRow from TB_ChiTietRow r";
            sql += " inner join TB_ChiTiet ct on ct.IDCHITIETROW=r.IDCHITIETROW  ";
            sql += " where ct.ID=CHAR_TO_UUID('" + IDKho.ID.ToFireBird();
            sql +="')) " ;
            sql += "group by IDDINHKHOAN)";
            sql += " where IDDinhKhoan in (";
            sql += " select r.IDDinhkhoan from TB_CHITIETROW r";
            sql += " inner join TB_DINHKHOAN d on d.IDDINHKHOAN=r.IDDINHKHOAN";
            sql += " inner join TB_CHITIET c on r.IDCHITIETROW=c.IDCHITIETROW";
            sql += " inner join TB_Chungtu a on a.IDCHUNGTU=d.IDCHUNGTU";
            sql += " where r.IdChiTietRow IN (select v.IdChiTietRow from TB_ChiTietRow v";
            sql += " inner join TB_ChiTiet ct on ct.IDCHITIETROW=v.IDCHITIETROW  ";
            sql += " where ct.ID=CHAR_TO_UUID('" + IDKho.ID.ToFireBird() + "')) ";
            sql+="   and (a.NgayGhiSo  between :fromdate and :todate) ";
            sql+= "  and d.IDTAIKHOAN= CHAR_TO_UUID('" + tk.IDTaiKhoan.ToFireBird()+ "'))  ";

              normalSession.CreateSQLQuery(sql)
                  .SetDateTime("fromdate", fromdate)
                  .SetDateTime("todate", todate)
                  .ExecuteUpdate();
        }

        /// <summary>
        /// Same re-sum without the warehouse filter: each entry of account tk in the range gets the
        /// total SOTIEN of all its rows.
        /// </summary>
        public void UpDateDinhKhoan(DM_TaiKhoan tk, DateTime fromdate, DateTime todate)
        {
            string sql;
            sql = "update TB_DINHKHOAN va ";
            sql += "   SET va.SOTIEN= (select SUM(SOTIEN) from TB_CHITIETROW v";
            sql += "   where v.IDDINHKHOAN = va.IDDINHKHOAN  group by IDDINHKHOAN)";
            sql += " where IDDinhKhoan in (";
            sql += " select r.IDDinhkhoan from TB_CHITIETROW r";
            sql += " inner join TB_DINHKHOAN d on d.IDDINHKHOAN=r.IDDINHKHOAN";
            sql += " inner join TB_CHITIET c on r.IDCHITIETROW=c.IDCHITIETROW";
            sql += " inner join TB_Chungtu a on a.IDCHUNGTU=d.IDCHUNGTU";
            sql += "   where (a.NgayGhiSo  between :fromdate and :todate) ";
            sql += "  and d.IDTAIKHOAN= CHAR_TO_UUID('" + tk.IDTaiKhoan.ToFireBird() + "') )  ";

            normalSession.CreateSQLQuery(sql)
                .SetDateTime("fromdate", fromdate)
                .SetDateTime("todate", todate)
                 .ExecuteUpdate();
        }

        /// <summary>
        /// Counter-entries (HeSo=1) whose TaiKhoanDU equals this account's code get the summed row
        /// amounts. Those amounts come from issue entries of the item group in the same voucher; a
        /// counter-entry whose voucher has none keeps its amount.
        /// </summary>
        public void UpdateTaiKhoanDU(DM_TaiKhoan tk, DMS_NhomChiTiet ct)
        {
            // The sum takes issue entries (HESO=-1) on account tk whose rows point at items of
            // group ct. Their TAIKHOANDU must also appear as the code of an account used by some
            // entry.
            string sql;
            sql = " update TB_DINHKHOAN d ";
            sql += "set d.SoTien= coalesce((select SUM(r.sotien) from TB_CHITIETROW r inner join ";
            sql += "TB_CHITIET c on r.IDCHITIETROW=c.IDCHITIETROW inner join DM_CHITIET ct   ";
            sql += "on ct.ID=c.ID inner join TB_DINHkhoan k on k.IDDINHKHOAN=r.IDDINHKHOAN  ";
            sql += "inner join DMS_NHOMCHITIET n on n.ID=ct.IDNHOM                  ";
            sql += " where k.HESO=-1 and n.ID=CHAR_TO_UUID('" + ct.ID.ToFireBird() + "') and k.IDTAIKHOAN= CHAR_TO_UUID('" + tk.IDTaiKhoan.ToFireBird()+"') ";
            sql+= " and k.TAIKHOANDU in (select tk.ma from DM_Taikhoan tk inner join TB_DinhKhoan dk        ";
            sql += " on tk.IDTAIKHOAN=dk.IDTAIKHOAN) and d.IDChungtu=k.IDCHUNGTU ), d.SoTien) where d.TaiKhoanDU=:taiKhoanDu and d.HeSo=1  ";

            // The counter-entries are picked by tk.Ma, the account's code.
            normalSession.CreateSQLQuery(sql).SetString("taiKhoanDu", tk.Ma).ExecuteUpdate();
        }

        /// <summary>
        /// tk is a LIKE pattern matched against TAIKHOANDU, so wildcards in it widen the match. For
        /// each matching entry, only the row with the largest IDCHITIETROW, as the database orders
        /// that column, is rewritten. That row gets the whole amount of its own entry, and the
        /// entry's other rows keep their SOTIEN.
        /// </summary>
        public void UpdateChiTietRow(string tk)
        {
            string sql;
            sql = "  update TB_ChiTietRow r set r.SOTIEN= ";
            sql += "(select Sum(d.SoTien) from   ";
            sql += "TB_DINHKHOAN d  ";
            sql+="where d.TAIKHOANDU like :tk and r.IDDINHKHOAN=d.IDDINHKHOAN)";
            sql += " where r.IDCHITIETROW in ( select MAX(r.IDCHITIETROW) from TB_ChiTietRow r ";
            sql += "inner join TB_DINHKHOAN d on d.IDDINHKHOAN=r.IDDINHKHOAN";
            sql+=" where d.TAIKHOANDU like :tk  group by r.IDDINHKHOAN   ) ";

            normalSession.CreateSQLQuery(sql).SetString("tk", tk).ExecuteUpdate();
        }
    }

    /// <summary>
    /// Formats values as text for the SQL strings built above.
    /// </summary>
    public static class Extensions
    {

        /// <summary>
        /// Firebird tính theo phần byte cao trước.
        /// để tiện tính toán chúng ta chuyển đổi các trường UniqueIDENTIFIED qua chuổi String và tính toán trên đó.
        /// </summary>
        public static string ToFireBird(this Guid value)
        {
            // Bytes are written in ToByteArray order, where the first three Guid fields are
            // little-endian, so those groups differ from Guid.ToString. Dashes go before bytes 4,
            // 6, 8 and 10, giving 8-4-4-4-12 hex digits. A byte under 16 gets a leading zero, so
            // 0x0A becomes 0A.
            byte[] bytesArr = value.ToByteArray();
            string tmp = null;

            for (int i = 0; i < 16; i++)
            {
                switch (i)
                {
                    case 4:
                    case 6:
                    case 8:
                    case 10: tmp += "-"; break;
                }
                if (bytesArr[i] < 16)
                {
                    tmp += "0" + bytesArr[i].ToString("X");
                }
                else
                {
                    tmp += bytesArr[i].ToString("X");
                }
            }
            return tmp.ToUpper();
        }


        /// <summary>
        /// Writes the date as yyyy-MM-dd whatever the culture.
        /// </summary>
        public static string ToDateFireBird(this DateTime value)
        {
            // SumVatTu appends 00:00:00 or 23:59:59 to this text to form whole-day timestamp
            // bounds.
            return value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }

    }
}
