/*
 * Receives the payment gateway's posted callback for net-banking and UPI payments, checks it
 * against the stored fund-transfer request, verifies a SHA-512 hash, and passes a normalised
 * response to shared processing. Page_Load maps the gateway's form fields into upper-case keys in
 * a NameValueCollection and looks up the order by txnid through a stored procedure. The
 * bSendResponse flag then decides between processing and logging the raw input. Processing is
 * skipped when the lookup marks the order as missing or already handled. Exceptions are logged by
 * message and not rethrown.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT;
using FT.PGBL;
using FT.iNetNet;
using FT.GenericBL;

public partial class PaymentGateway_ResponsePayu : System.Web.UI.Page
{
 protected HtmlForm form1;
 
    protected void Page_Load(object sender, EventArgs e)
    {
        string strResponse = string.Empty;
        string sPaymentMode = string.Empty;
        string sRequestQuery = string.Empty;
        string orderId = string.Empty;
        string[] strReqString = null;

        // This starts as true, so processing runs unless one of the checks below clears it.
        bool bSendResponse = true;
        NameValueCollection nvcBankResponse = new NameValueCollection();

        Database pgDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
        DataSet dsFundTransferData = new DataSet();

        try
        {
            // Read response
            if (Request.Form != null && Request.Form.Count > 0 && Request.Form.AllKeys.Contains("txnid") && Request.Form.AllKeys.Contains("status"))
            {
                // The whole posted form is turned into text here only so it can be logged.
                strResponse = Convert.ToString(Request.Form);
                LogWriter.WriteLog("ResponsePayu.aspx", "Page_Load", "Bank response: " + strResponse, "PG");

                // Only the "NB" and "UPI" modes are handled. Any other mode, including a missing
                // one, goes to the error-log path.
                if (Convert.ToString(Request.Form["mode"]) == "NB" || Convert.ToString(Request.Form["mode"]) == "UPI")
                {
                    // TXNID and the lookup key come from txnid, while ORDERID comes from the
                    // gateway's mihpayid.
                    nvcBankResponse.Add("TXNID", Convert.ToString(Request.Form["txnid"]));
                    nvcBankResponse.Add("ORDERID", Convert.ToString(Request.Form["mihpayid"]));
                    nvcBankResponse.Add("TXNAMOUNT", Convert.ToString(Request.Form["amount"]));
                    nvcBankResponse.Add("TXNDATETIME", Convert.ToString(Request.Form["addedon"]));
                    nvcBankResponse.Add("STATUS", Convert.ToString(Request.Form["status"]));
                    nvcBankResponse.Add("RESPMSG", Convert.ToString(Request.Form["error_Message"]));
                    nvcBankResponse.Add("BANKTXNID", Convert.ToString(Request.Form["bank_ref_no"]));

                    orderId = Convert.ToString(Request.Form["txnid"]);
                    // "NB" becomes "PAYU" and "UPI" becomes "UPIPAYU", which is the mode name
                    // passed to ProcessBankResponse.
                    if (Convert.ToString(Request.Form["mode"]) == "NB")
                    {
                        sPaymentMode = "PAYU";
                    }
                    else if (Convert.ToString(Request.Form["mode"]) == "UPI")
                    {
                        sPaymentMode = "UPIPAYU";
                    }

                    // Validate response
                    dsFundTransferData = pgDatabase.ExecuteDataSet("stp_PGGetFundTransferRequest", orderId);

                    if (dsFundTransferData.Tables[0].Rows.Count > 0)
                    {
                        // The procedure reports a missing order as an Error column holding "-1",
                        // not as an empty result.
                        if (dsFundTransferData.Tables[0].Columns.Contains("Error") && Convert.ToString(dsFundTransferData.Tables[0].Rows[0]["Error"]) == "-1")
                        {
                            bSendResponse = false;
                            LogWriter.WriteLog("ResponsePayu.aspx", "Page_Load", "Record not present for Order Id: " + orderId, "PG");
                        }
                        else if (dsFundTransferData.Tables[0].Columns.Contains("IsResponseProcess") && Convert.ToBoolean(dsFundTransferData.Tables[0].Rows[0]["IsResponseProcess"]))
                        {
                            // When IsResponseProcess is true, the order has already been handled,
                            // so a repeated callback is logged and not processed again.
                            bSendResponse = false;
                            LogWriter.WriteLog("ResponsePayu.aspx", "Page_Load", "Response processed for Order Id: " + orderId, "PG");
                        }
                        else if (dsFundTransferData.Tables[0].Columns.Contains("sRequestQuery"))
                        {
                            // The stored request is a pipe-delimited string. Field 14 supplies the
                            // bank account number and field 15 starts the hash input, so this
                            // layout must match how the request was saved.
                            sRequestQuery = Convert.ToString(dsFundTransferData.Tables[0].Rows[0]["sRequestQuery"]);
                            strReqString = sRequestQuery.Split('|');
                            nvcBankResponse.Add("sBankAccountNo", strReqString[14]);
                            bSendResponse = true;
                        }
                    }

                    if (bSendResponse)
                    {
                        string hashString;

                        // The hash input joins these values with "|": field 15 of the stored
                        // request, status, five empty fields, udf5 down to udf1, email, firstname,
                        // productinfo, amount, txnid and key. For example, with every udf field
                        // empty, status is followed by eleven "|" before email.
                        hashString = strReqString[15];
                        hashString += "|" + Convert.ToString(Request.Form["status"]);
                        hashString += "|" + "" + "|" + "" + "|" + "" + "|" + "" + "|" + "" + "|" + Convert.ToString(Request.Form["udf5"]) + "|" + Convert.ToString(Request.Form["udf4"]) + "|" 
                            + Convert.ToString(Request.Form["udf3"]) + "|" + Convert.ToString(Request.Form["udf2"]) + "|" + Convert.ToString(Request.Form["udf1"]);
                        hashString += "|" + Convert.ToString(Request.Form["email"]);
                        hashString += "|" + Convert.ToString(Request.Form["firstname"]);
                        hashString += "|" + Convert.ToString(Request.Form["productinfo"]);
                        hashString += "|" + Convert.ToString(Request.Form["amount"]);
                        hashString += "|" + Convert.ToString(Request.Form["txnid"]);
                        hashString += "|" + Convert.ToString(Request.Form["key"]);
                        // The string comparison is exact and case-sensitive, so the generated hash
                        // must have the same text format as the posted hash.
                        string generatedHash = PGCommonMethods.GenerateSHA512Hash(hashString);

                        if (generatedHash != Convert.ToString(Request.Form["hash"]))
                        {
                            // A mismatch does not stop processing. It overwrites STATUS and
                            // RESPMSG, so the transaction goes on as a failure with "Invalid
                            // Hash".
                            nvcBankResponse.Set("STATUS", "FAIL");
                            nvcBankResponse.Set("RESPMSG", "Invalid Hash");
                        }

                        // Process response
                        strResponse = CommonMethods.ProcessBankResponse("ResponsePayu.aspx", sPaymentMode, nvcBankResponse, Convert.ToString(Request.UrlReferrer));
                        // The string returned by ProcessBankResponse replaces strResponse but is
                        // not written to the page here.
                        LogWriter.WriteLog("ResponsePayu.aspx", "Page_Load", "Response processing completed for Order Id: " + orderId, "PG");
                    }
                }
                else
                {
                    bSendResponse = false;
                }
            }
            else
            {
                bSendResponse = false;
            }

            // Error response
            if (!bSendResponse)
            {
                // The error log prefers the posted form and falls back to the query string, so a
                // callback that arrives with no form fields is still recorded.
                if (Request.Form != null && Request.Form.Count > 0)
                {
                    nvcBankResponse = Request.Form;
                    strResponse = Convert.ToString(nvcBankResponse);
                }
                else if (Request.QueryString.Keys.Count > 0)
                {
                    strResponse = Convert.ToString(Request.QueryString);
                }

                LogWriter.WriteLog("ResponsePayu.aspx", "Page_Load", "Error response: " + strResponse, "PG");
            }            
        }        
        catch (Exception ex)
        {
            // Only the message is logged, and the page then finishes without output of its own.
            LogWriter.WriteLog("ResponsePayu.aspx", "Page_Load", ex.Message, "PG");
        }
    }
}
