/*
 * Records a payment gateway's response. The values are joined with pipes and saved through a
 * stored procedure under the TXNID order id, the payment mode and the STATUS. The call is then
 * logged with the referrer, and the joined string is returned.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.GenericBL;

namespace FT.iNetNet
{
    public class CommonMethods
    {
        public static string ProcessBankResponse(string pageName, string paymentMode, NameValueCollection bankResponse, string urlReferrer)
        {
            // Keys are dropped, so the fields are told apart only by their order in the
            // collection: TXNID=7 then STATUS=S gives "7|S".
            string strResponseQuery = string.Join("|", bankResponse.AllKeys.Select(key => bankResponse[key]));
            string orderId = Convert.ToString(bankResponse["TXNID"]);

            Database pgDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
            pgDatabase.ExecuteDataSet("stp_PGUpdateFundTransferResponse", orderId, paymentMode, Convert.ToString(bankResponse["STATUS"]), strResponseQuery);

            LogWriter.WriteLog(pageName, "ProcessBankResponse", "Response recorded for Order Id: " + orderId + ": " + strResponseQuery + ", referrer: " + urlReferrer, "PG");
            return strResponseQuery;
        }
    }
}
