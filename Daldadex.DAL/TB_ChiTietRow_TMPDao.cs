using System.Collections.Generic;
using Daldadex.Common.Entity;
using NHibernate;

namespace Daldadex.DAL
{
    public class TB_ChiTietRow_TMPDao
    {
        private ISession normalSession;

        public TB_ChiTietRow_TMPDao(ISession session, IStatelessSession statelessSession)
        {
            normalSession = session;
        }

        /// <summary>
        /// Writes the batch, one TB_CHITIETROW_TMP row for each receipt row: a row recorded by an
        /// earlier issue is updated. The flush also writes the session's changed receipt rows.
        /// </summary>
        public void Save(IList<TB_ChiTietRow_TMP> rows)
        {
            foreach (var item in rows)
            {
                normalSession.Merge(item);
            }
            normalSession.Flush();
        }
    }
}
