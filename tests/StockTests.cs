/*
 * Runs the stock jobs of CostFiFo and TypeCostInventoryBLL on the worked case and reads the
 * results back with native SQL. The base WorkedCase constructor writes the case before this
 * constructor builds the BLL on the same session. Tests that post extra rows do so before calling
 * a job. The expected numbers come from the unit prices: 20 for the first and third receipt, 30
 * for the second.
 */
using System;
using Daldadex.BLL;
using Daldadex.Common.Entity;
using Daldadex.Example;
using Xunit;

namespace Daldadex.Tests
{
    /// <summary>
    /// Each test runs on its own copy of the worked case, written by WorkedCase.
    /// </summary>
    public class StockTests : WorkedCase
    {
        private readonly DM_ChiTiet khoKhac = new DM_ChiTiet { ID = Guid.NewGuid() };
        private readonly TypeCostInventoryBLL bll;

        public StockTests()
        {
            bll = new TypeCostInventoryBLL(Session, null);
        }

        private decimal RowValue(string column, Guid row)
        {
            // The column name is pasted into the SQL, so only fixed names are passed; if no row is
            // found, the decimal cast throws.
            return (decimal)Scalar("select " + column + " from TB_CHITIETROW where IDCHITIETROW=CHAR_TO_UUID(?)", row);
        }

        private decimal EntryAmount(Guid row)
        {
            return (decimal)Scalar("select d.SOTIEN from TB_DINHKHOAN d join TB_CHITIETROW r on r.IDDINHKHOAN=d.IDDINHKHOAN where r.IDCHITIETROW=CHAR_TO_UUID(?)", row);
        }

        [Fact]
        public void FiFoVoucherIssuesOldestReceiptsFirst()
        {
            var fifo = new CostFiFo(Session, null);
            // 10 units from the first receipt at 20 and 2 from the second at 30: 200 + 60 = 260.
            Assert.Equal(260m, fifo.FiFoVoucher(Kho.ID, VatTu.ID, 12));
            Assert.Equal(10m, RowValue("SOLUONGXUAT", Receipts[0]));
            Assert.Equal(2m, RowValue("SOLUONGXUAT", Receipts[1]));
            Assert.Equal("admin", Scalar("select USERNAME from TB_CHITIETROW_TMP where IDCHITIETROW=CHAR_TO_UUID(?)", Receipts[1]));

            // 8 + 5 units are left: the cost of those comes back, and the TMP row of receipt 2 is updated.
            Assert.Equal(340m, fifo.FiFoVoucher(Kho.ID, VatTu.ID, 20));
            // The remaining 8 units at 30 = 240 plus 5 at 20 = 100 make 340, though 20 units were
            // asked for.
            Assert.Equal(5m, RowValue("SOLUONGXUAT", Receipts[2]));
            // 2 from the first call plus 8 now gives 10.
            Assert.Equal(10m, Scalar("select SOLUONGXUAT from TB_CHITIETROW_TMP where IDCHITIETROW=CHAR_TO_UUID(?)", Receipts[1]));
        }

        [Fact]
        public void SumVatTuAddsPeriodReceiptsToOpeningBalance()
        {
            // 25 units = 10 + 10 before the period + 5 inside it; 600 = 200 + 300 + 100; the
            // in-period issue of 4 does not lower the total.
            var line = Assert.Single(bll.SumVatTu(From, To, TaiKhoan.Ma, Nhom.ID, Kho));
            Assert.Equal(("VT01", 25m, 600m), (line.Ma, line.SoLuong, line.SoTien));

            // An issue before the period lowers the opening balance; another warehouse's receipt is left out.
            Post(new DateTime(2026, 1, 20), -1, 2, 40, Kho);
            Post(new DateTime(2026, 2, 4), 1, 7, 70, khoKhac);
            line = Assert.Single(bll.SumVatTu(From, To, TaiKhoan.Ma, Nhom.ID, Kho));
            // 25 - 2 = 23 and 600 - 40 = 560; the 7 units posted to khoKhac are not counted.
            Assert.Equal((23m, 560m), (line.SoLuong, line.SoTien));
        }

        [Fact]
        public void UpdateGiaRepricesIssues()
        {
            var issueKhac = Post(new DateTime(2026, 2, 16), -1, 4, 80, khoKhac);
            // Unit price 500 / 20 = 25, so the 4-unit issue becomes 100, while khoKhac's issue and
            // the receipt keep their amounts.
            bll.UpdateGiaTheoKho(TaiKhoan, VatTu, 20, 500, From, To, Kho);
            Assert.Equal((25m, 100m), (RowValue("DONGIA", Issue), RowValue("SOTIEN", Issue)));
            Assert.Equal(80m, RowValue("SOTIEN", issueKhac));
            Assert.Equal(100m, RowValue("SOTIEN", Receipts[2]));

            // Without a warehouse both issues are repriced: 600 / 20 = 30, times 4 = 120.
            bll.UpdateGia(TaiKhoan, VatTu, 20, 600, From, To);
            Assert.Equal(120m, RowValue("SOTIEN", Issue));
            Assert.Equal(120m, RowValue("SOTIEN", issueKhac));

            Assert.Throws<DivideByZeroException>(() => bll.UpdateGiaTheoKho(TaiKhoan, VatTu, 0, 500, From, To, Kho));
        }

        [Fact]
        public void UpDateDinhKhoanTotalsEntriesFromRows()
        {
            bll.UpdateGiaTheoKho(TaiKhoan, VatTu, 20, 500, From, To, Kho);
            // The issue's entry takes the sum of its rows, 100, after the repricing above.
            bll.UpDateDinhKhoanTheoKho(TaiKhoan, From, To, Kho);
            Assert.Equal(100m, EntryAmount(Issue));

            bll.UpdateGia(TaiKhoan, VatTu, 20, 600, From, To);
            bll.UpDateDinhKhoan(TaiKhoan, From, To);
            Assert.Equal(120m, EntryAmount(Issue));
        }

        [Fact]
        public void UpdateTaiKhoanDUSetsCounterEntryOfSameVoucher()
        {
            var giaVon = new DM_TaiKhoan { IDTaiKhoan = Guid.NewGuid(), Ma = "632" };
            Exec("insert into DM_TAIKHOAN values (CHAR_TO_UUID(?), ?)", giaVon.IDTaiKhoan, giaVon.Ma);
            var chungTu = Voucher(new DateTime(2026, 2, 20));
            Row(Entry(chungTu, TaiKhoan.IDTaiKhoan, giaVon.Ma, -1, 90), Guid.NewGuid(), 3, 90, Kho);
            Row(Entry(chungTu, TaiKhoan.IDTaiKhoan, giaVon.Ma, -1, 30), Guid.NewGuid(), 1, 30, Kho);
            // A counter-entry of the same voucher on 632, starting at 0; the two issue entries
            // above total 90 + 30 = 120.
            var doiUng = Entry(chungTu, giaVon.IDTaiKhoan, TaiKhoan.Ma, 1, 0);
            // A counter-entry whose voucher has no issue entry keeps its amount.
            var khongXuat = Entry(Voucher(new DateTime(2026, 2, 21)), giaVon.IDTaiKhoan, TaiKhoan.Ma, 1, 50);

            bll.UpdateTaiKhoanDU(TaiKhoan, Nhom);
            Assert.Equal(120m, Scalar("select SOTIEN from TB_DINHKHOAN where IDDINHKHOAN=CHAR_TO_UUID(?)", doiUng));
            Assert.Equal(50m, Scalar("select SOTIEN from TB_DINHKHOAN where IDDINHKHOAN=CHAR_TO_UUID(?)", khongXuat));
        }

        [Fact]
        public void UpdateChiTietRowGivesEntryTotalToHighestRow()
        {
            // A fresh counter-account code, so the pattern below matches only entries that share
            // its first four random hex characters.
            var taiKhoanDU = "911" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var dinhKhoan = Entry(Voucher(From), TaiKhoan.IDTaiKhoan, taiKhoanDU, 1, 250);
            // The two row ids differ only in their first byte, 0 and 255, so high is the higher
            // id.
            var id = Guid.NewGuid().ToByteArray();
            id[0] = 0;
            var low = Row(dinhKhoan, new Guid(id), 1, 10, Kho);
            id[0] = 255;
            var high = Row(dinhKhoan, new Guid(id), 1, 10, Kho);

            bll.UpdateChiTietRow(taiKhoanDU.Substring(0, 7) + "%");
            // The entry's 250 goes to the higher row; the lower row keeps its 10.
            Assert.Equal((10m, 250m), (RowValue("SOTIEN", low), RowValue("SOTIEN", high)));
        }

        [Fact]
        public void FireBirdLiterals()
        {
            // The first three groups come out byte-reversed and in upper case, so the string lists
            // the Guid's bytes in ToByteArray order.
            Assert.Equal("33221100-5544-7766-8899-AABBCCDDEEFF", new Guid("00112233-4455-6677-8899-aabbccddeeff").ToFireBird());
            Assert.Equal("2026-02-03", new DateTime(2026, 2, 3, 10, 0, 0).ToDateFireBird());
        }
    }
}
