namespace Daldadex.Common.Utils
{
    /// <summary>
    /// Settings of the running program, set by the caller.
    /// </summary>
    public static class DaldadexStatic
    {
        /// <summary>
        /// The Firebird connection string that EmployeeDAL opens.
        /// </summary>
        public static string ConnectionString;

        public static class Administrator
        {
            /// <summary>
            /// The signed-in user.
            /// </summary>
            public static string userName;
        }

        public static class PublicOption
        {
            /// <summary>
            /// Decimals of a unit price.
            /// </summary>
            public static int RoundDonGia;
        }
    }
}
