/*
 * Builds a fresh copy of the stock books: each instance gets new Guids and writes the account, the
 * item group and the material, then three receipts and one issue through Post. Post chains
 * Voucher, Entry and Row, and each inserts with native SQL through Query, which turns Guid
 * arguments into ToFireBird strings for CHAR_TO_UUID. The session stays open for the jobs and
 * tests that use the instance until Dispose.
 */
using System;
using System.Globalization;
using Daldadex.BLL;
using Daldadex.Common.Entity;
using Daldadex.Common.Utils;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver;

namespace Daldadex.Example
{
    /// <summary>
    /// What a caller does before the jobs run: the vi-VN culture, DaldadexStatic's settings and an
    /// NHibernate session on the database that db/setup.sh creates. It then writes the worked case
    /// (one warehouse, one material of one item group, account 152) the BLL's way: keys as
    /// CHAR_TO_UUID of ToFireBird.
    /// </summary>
    public class WorkedCase : IDisposable
    {
        /// <summary>
        /// EmployeeTests also opens this directly; Settings copies it into DaldadexStatic for
        /// EmployeeDAL.
        /// </summary>
        public const string ConnectionString = "DataSource=localhost;Database=/var/lib/firebird/3.0/data/daldadex.fdb;User=SYSDBA;Password=masterkey";
        /// <summary>
        /// The period used by Program and StockTests: the first two receipts fall before it, while
        /// the third receipt and the issue fall inside.
        /// </summary>
        public static readonly DateTime From = new DateTime(2026, 2, 1), To = new DateTime(2026, 2, 28);
        /// <summary>
        /// Static, so the mappings in the entity assembly are read once and every instance opens
        /// its session from the same factory.
        /// </summary>
        private static readonly ISessionFactory factory = new Configuration()
            .DataBaseIntegration(db =>
            {
                db.Dialect<FirebirdDialect>();
                db.Driver<FirebirdClientDriver>();
                db.ConnectionString = ConnectionString;
            })
            .AddAssembly(typeof(TB_ChiTietRow).Assembly)
            .BuildSessionFactory();

        public readonly ISession Session = factory.OpenSession();
        public readonly DM_TaiKhoan TaiKhoan = new DM_TaiKhoan { IDTaiKhoan = Guid.NewGuid(), Ma = "152" };
        public readonly DMS_NhomChiTiet Nhom = new DMS_NhomChiTiet { ID = Guid.NewGuid() };
        public readonly DM_ChiTiet Kho = new DM_ChiTiet { ID = Guid.NewGuid() }, VatTu = new DM_ChiTiet { ID = Guid.NewGuid() };
        public readonly Guid[] Receipts;
        public readonly Guid Issue;

        public WorkedCase()
        {
            Settings();
            Exec("insert into DM_TAIKHOAN values (CHAR_TO_UUID(?), ?)", TaiKhoan.IDTaiKhoan, TaiKhoan.Ma);
            Exec("insert into DMS_NHOMCHITIET values (CHAR_TO_UUID(?))", Nhom.ID);
            Exec("insert into DM_CHITIET values (CHAR_TO_UUID(?), 'VT01', CHAR_TO_UUID(?))", VatTu.ID, Nhom.ID);
            // Row derives the unit prices: 200/10 = 20, 300/10 = 30 and 100/5 = 20.
            Receipts = new[]
            {
                Post(new DateTime(2026, 1, 5), 1, 10, 200, Kho),
                Post(new DateTime(2026, 1, 10), 1, 10, 300, Kho),
                Post(new DateTime(2026, 2, 3), 1, 5, 100, Kho)
            };
            // heSo -1 makes this an issue of 4 units for 80, against counter account 632.
            Issue = Post(new DateTime(2026, 2, 15), -1, 4, 80, Kho);
        }

        public static void Settings()
        {
            CultureInfo.CurrentCulture = new CultureInfo("vi-VN");
            DaldadexStatic.ConnectionString = ConnectionString;
            DaldadexStatic.Administrator.userName = "admin";
            DaldadexStatic.PublicOption.RoundDonGia = 2;
        }

        /// <summary>
        /// A voucher with one entry of account 152 and one row of the material, in the warehouse given.
        /// </summary>
        public Guid Post(DateTime date, short heSo, decimal soLuong, decimal soTien, DM_ChiTiet kho)
        {
            // A receipt (heSo 1) is posted against counter account 331; any other heSo goes
            // against 632.
            var dinhKhoan = Entry(Voucher(date), TaiKhoan.IDTaiKhoan, heSo == 1 ? "331" : "632", heSo, soTien);
            return Row(dinhKhoan, Guid.NewGuid(), soLuong, soTien, kho);
        }

        public Guid Voucher(DateTime date)
        {
            var chungTu = Guid.NewGuid();
            Exec("insert into TB_CHUNGTU values (CHAR_TO_UUID(?), ?, 1)", chungTu, date);
            return chungTu;
        }

        public Guid Entry(Guid chungTu, Guid taiKhoan, string taiKhoanDU, short heSo, decimal soTien)
        {
            var dinhKhoan = Guid.NewGuid();
            // The insert lists no columns, so the values must follow the table's column order.
            Exec("insert into TB_DINHKHOAN values (CHAR_TO_UUID(?), CHAR_TO_UUID(?), CHAR_TO_UUID(?), ?, ?, ?)",
                dinhKhoan, chungTu, taiKhoan, taiKhoanDU, heSo, soTien);
            return dinhKhoan;
        }

        public Guid Row(Guid dinhKhoan, Guid chiTietRow, decimal soLuong, decimal soTien, DM_ChiTiet kho)
        {
            // The unit price is soTien / soLuong, so a quantity of 0 throws DivideByZeroException
            // before any insert runs.
            Exec("insert into TB_CHITIETROW values (CHAR_TO_UUID(?), CHAR_TO_UUID(?), ?, 0, ?, ?, 0)",
                chiTietRow, dinhKhoan, soLuong, soTien / soLuong, soTien);
            // Two TB_CHITIET links tie the same row to the material and to the given warehouse.
            Exec("insert into TB_CHITIET values (CHAR_TO_UUID(?), CHAR_TO_UUID(?))", chiTietRow, VatTu.ID);
            Exec("insert into TB_CHITIET values (CHAR_TO_UUID(?), CHAR_TO_UUID(?))", chiTietRow, kho.ID);
            return chiTietRow;
        }

        public void Exec(string sql, params object[] values)
        {
            Query(sql, values).ExecuteUpdate();
        }

        public object Scalar(string sql, params object[] values)
        {
            return Query(sql, values).UniqueResult();
        }

        private ISQLQuery Query(string sql, object[] values)
        {
            var query = Session.CreateSQLQuery(sql);
            for (int i = 0; i < values.Length; i++)
            {
                // Guids are sent as ToFireBird strings for the CHAR_TO_UUID calls in the SQL;
                // other values pass through unchanged, bound by position to each ?.
                query.SetParameter(i, values[i] is Guid id ? id.ToFireBird() : values[i]);
            }
            return query;
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }
}
