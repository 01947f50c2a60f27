/*
 * Prices an issue of a material from one warehouse by first-in-first-out. FiFoVoucher loads the
 * material's still-open receipt rows and consumes them oldest voucher first until the requested
 * quantity is covered, then returns the summed cost. Every row it draws from is copied into a
 * TB_ChiTietRow_TMP record stamped with the administrator's user name. The batch is saved through
 * TB_ChiTietRow_TMPDao on the same session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldadex.DAL;
using NHibernate;
using Daldadex.Common.Entity;

namespace Daldadex.BLL
{
    public class CostFiFo
    {
        /// <summary>
        /// The query and the temporary-row save both run on this session.
        /// </summary>
        private ISession normalSession;


        public CostFiFo(ISession session, IStatelessSession statelessSession)
        {
            normalSession = session;
        }

        public decimal FiFoVoucher(Guid wareHouse, Guid material, decimal quantity)
        {

            IList<TB_ChiTietRow_TMP> row = new List<TB_ChiTietRow_TMP>();
            // A row qualifies only if its entry has HESO=1 and it still has stock left (SOLUONG
            // above SOLUONGXUAT). It must also be linked to the material and, through the
            // subquery, to the warehouse. Ordering by posting date gives the FIFO sequence.
            string sqlSelect = "select r.* from TB_CHITIET c";

            sqlSelect += " inner join TB_CHITIETROW r on r.IDCHITIETROW=c.IDCHITIETROW";
            sqlSelect += " inner join TB_DINHKHOAN d on r.IDDINHKHOAN=d.IDDINHKHOAN";
            sqlSelect += " inner join TB_CHUNGTU ct on d.IDCHUNGTU=ct.IDCHUNGTU";

            sqlSelect += " where d.HESO=1 and c.ID=CHAR_TO_UUID('" + material.ToFireBird() + "')";
            sqlSelect += " and r.SOLUONG>r.SOLUONGXUAT";
            sqlSelect += " and r.IDCHITIETROW in";
            sqlSelect += " (";
            sqlSelect += " select ar.IDCHITIETROW from TB_CHITIET ac";
            sqlSelect += " inner join TB_CHITIETROW ar on ar.IDCHITIETROW=AC.IDCHITIETROW";
            sqlSelect += " inner JOIN TB_DINHKHOAN ad on ad.IDDINHKHOAN=AR.IDDINHKHOAN";

            sqlSelect += " where ad.HESO=1 and ac.ID=CHAR_TO_UUID('" + wareHouse.ToFireBird() + "')";
            sqlSelect += " ) order by ct.NGAYGHISO";

            IList<TB_ChiTietRow> listRow = normalSession.CreateSQLQuery(sqlSelect).AddEntity(typeof(TB_ChiTietRow)).List<TB_ChiTietRow>();

            decimal totalCost = 0;

            foreach (var item in listRow)
            {


                // The oldest row with enough left covers the remainder at a proportional share of
                // its amount, and the loop stops. Example: the first row has 10 units worth 100
                // with 4 already issued, and the next has 5 units worth 50. Asking for 8 takes
                // 100-100*4/10=60 and leaves 2, then takes 50*2/5=20, for a total of 80.
                if (item.SoLuong >= item.SoLuongXuat + quantity)
                {
                    totalCost = totalCost + item.SoTien * (quantity) / item.SoLuong;
                    item.SoLuongXuat += quantity;
                    var itemtmp = new TB_ChiTietRow_TMP();
                    itemtmp.DonGia = item.DonGia;
                    itemtmp.IDChiTietRow = item.IDChiTietRow;
                    itemtmp.SoLuong=item.SoLuong;
                    itemtmp.SoLuongXuat = item.SoLuongXuat;
                    itemtmp.SoTien = item.SoTien;
                    itemtmp.SoTienNT = item.SoTienNT;
                    itemtmp.UserName = Daldadex.Common.Utils.DaldadexStatic.Administrator.userName;
                    row.Add(itemtmp);
                    break;
                }
                // Otherwise the row's whole remaining quantity is taken at its unissued value and
                // the row is marked fully issued. If the rows run out first, the returned cost
                // covers only the stock found.
                if (item.SoLuong < item.SoLuongXuat + quantity)
                {
                    totalCost = totalCost + (item.SoTien - item.SoTien * item.SoLuongXuat / item.SoLuong);
                    quantity = quantity - (item.SoLuong - item.SoLuongXuat);
                    item.SoLuongXuat = item.SoLuong;
                    var itemtmp = new TB_ChiTietRow_TMP();
                    itemtmp.DonGia = item.DonGia;
                    itemtmp.IDChiTietRow = item.IDChiTietRow;
                    itemtmp.SoLuong = item.SoLuong;
                    itemtmp.SoLuongXuat = item.SoLuongXuat;
                    itemtmp.SoTien = item.SoTien;
                    itemtmp.SoTienNT = item.SoTienNT;
                    itemtmp.UserName = Daldadex.Common.Utils.DaldadexStatic.Administrator.userName;
                    row.Add(itemtmp);
                }

            }
            TB_ChiTietRow_TMPDao rowTmpDao = new TB_ChiTietRow_TMPDao(normalSession, null);
            rowTmpDao.Save(row);
            return totalCost;
        }

    }
}
