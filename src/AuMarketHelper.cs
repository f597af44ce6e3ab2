/*
 * Wraps a native Android billing plugin in a Unity component and turns its string replies into
 * UniRx streams. Init creates the Java object and hands it this GameObject's name; in the editor
 * no object is made, so every later request only logs and returns false or does nothing. Each
 * request method forwards to the plugin, and the answer arrives later as a JSON string in the
 * matching public Callback method. That method parses the string into an enum or a Result and
 * passes it to an On method, which pushes it through a Subject created by the matching
 * AsObservable method. Bind must succeed first, because most requests refuse to run until OnBind
 * has set IsInitialized.
 */
using UnityEngine;
using UniRx;
using UniRx.Diagnostics;



using System;
using System.Text;
using System.Linq;
using System.Xml;
using System.Security.Cryptography;

public class AuMarketHelper : MonoBehaviour
{
	/// <summary>
	/// One static logger serves every instance; its entries go through UniRx's ObservableLogger, so
	/// a listener such as DebugLogPresenter can filter them by this name.
	/// </summary>
	private static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("AuMarkertHelper");

	/// <summary>
	/// Stays null in the editor and until Init runs; CheckPlugin guards every native call against
	/// that.
	/// </summary>
	private AndroidJavaObject nativePlugin;

	/// <summary>
	/// This and the other Subjects stay null until their AsObservable method is first called, and
	/// until then the On methods drop the results that arrive.
	/// </summary>
	private Subject<BindResult> bind;

	private Subject<Result> confirmReceipt;

	private Subject<Result> issueReceipt;

	private Subject<ActionResult> invalidateItem;

	private Subject<ActionResult> joinMonthlyAcount;

	private Subject<ActionResult> resignMonthlyAcount;

	/// <summary>
	/// The tuple holds, in order, the result code and the account, apass and lifelog statuses read
	/// from a single reply.
	/// </summary>
	private Subject<Tuple<ActionResult, StatusResult, StatusResult, StatusResult>> authorizeLicense;

	/// <summary>
	/// Set by IssueReceipt and cleared only in OnIssueReceipt, so IssueReceipt returns false until
	/// the plugin's reply has come back.
	/// </summary>
	public bool IsIssueReceiptProgress { get; private set; }
	public bool IsConfirmReceiptProgress { get; private set; }
	/// <summary>
	/// Only OnBind sets this to true, and only on BindResult.SUCCESS; nothing in this class sets it
	/// back to false, Unbind included.
	/// </summary>
	public bool IsInitialized { get; private set; }
	/// <summary>
	/// Result carries no item id, so this is the only record of which item the pending issue
	/// request was for.
	/// </summary>
	public string LastIssueItemId { get; private set; }
	public string LastConfirmItemId { get; private set; }

	/// <summary>
	/// The plugin is created only outside the editor, and the GameObject's name goes to it as the
	/// argument of its Init call.
	/// </summary>
	private void Init()
	{
		if (!Application.isEditor)
		{
			nativePlugin = new AndroidJavaObject("com.kddi.aumarkethelper.unitywrapper.AuMarketHelper");
			logger.Log("Init create native plugin " + (nativePlugin != null ? "not null" : "null"));
			nativePlugin.Call("Init", name);
		}
		else
		{
			logger.Log("Init is editor");
		}
	}

	/// <summary>
	/// Logs and returns false when no plugin exists, so callers can skip the native call instead of
	/// hitting a null reference.
	/// </summary>
	private bool CheckPlugin()
	{
		if (nativePlugin == null)
		{
			logger.Log("auMarketHelper is null");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Binding skips the IsInitialized check because binding is what sets it; the outcome arrives
	/// through CallbackBind.
	/// </summary>
	public void Bind()
	{
		if (CheckPlugin())
		{
			nativePlugin.Call("Bind");
		}
	}

	public void Unbind()
	{
		if (CheckPlugin())
		{
			nativePlugin.Call("Unbind");
		}
	}

	/// <summary>
	/// Returns true only when the request actually reached the plugin, and false when not bound,
	/// when another confirm is pending, or when there is no plugin. The busy flag and item id are
	/// set before the native call, so a reply that comes back during the call still finds them in
	/// place.
	/// </summary>
	public bool ConfirmReceipt(string itemId)
	{
		logger.Log("ConfirmReceipt " + itemId);
		if (!IsInitialized)
		{
			logger.Log("ConfirmReceipt not binding");
			return false;
		}
		if (IsConfirmReceiptProgress)
		{
			logger.Log("ConfirmReceipt in progress");
			return false;
		}
		if (CheckPlugin())
		{
			IsConfirmReceiptProgress = true;
			LastConfirmItemId = itemId;
			nativePlugin.Call("confirmReceipt", itemId);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Mirrors ConfirmReceipt with its own busy flag, so one issue and one confirm can be pending
	/// at the same time, but never two of the same kind.
	/// </summary>
	public bool IssueReceipt(string itemId)
	{
		logger.Log("IssueReceipt " + itemId);
		if (!IsInitialized)
		{
			logger.Log("IssueReceipt not binding");
			return false;
		}
		if (IsIssueReceiptProgress)
		{
			logger.Log("IssueReceipt in progress");
			return false;
		}
		if (CheckPlugin())
		{
			IsIssueReceiptProgress = true;
			LastIssueItemId = itemId;
			nativePlugin.Call("issueReceipt", itemId);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike the other requests this checks neither binding nor a pending call; the result arrives
	/// through CallbackInvalidateItem.
	/// </summary>
	public void InvalidateItem(string itemId)
	{
		logger.Log("InvalidateItem " + itemId);
		if (CheckPlugin())
		{
			nativePlugin.Call("invalidateItem", itemId);
		}
	}

	/// <summary>
	/// No in-progress guard, so each call reaches the plugin and each reply is pushed separately
	/// through the join stream.
	/// </summary>
	public bool JoinMonthlyAccount()
	{
		logger.Log("JoinMonthlyAccount");
		if (!IsInitialized)
		{
			logger.Log("JoinMonthlyAccount not binding");
			return false;
		}
		if (CheckPlugin())
		{
			nativePlugin.Call("joinMonthlyAccount");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same checks as JoinMonthlyAccount; the reply comes back through
	/// CallbackResignMonthlyAccount.
	/// </summary>
	public bool ResignMonthlyAccount()
	{
		logger.Log("ResignMonthlyAccount");
		if (!IsInitialized)
		{
			logger.Log("ResignMonthlyAccount not binding");
			return false;
		}
		if (CheckPlugin())
		{
			nativePlugin.Call("resignMonthlyAccount");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs binding; the four-part reply comes back through CallbackAuthorizeLicense.
	/// </summary>
	public bool AuthorizeLicense()
	{
		logger.Log("AuthorizeLicense");
		if (!IsInitialized)
		{
			logger.Log(string.Empty);
			return false;
		}
		if (CheckPlugin())
		{
			nativePlugin.Call("authorizeLicense");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Parses the whole message and casts the numeric resultCode field to int, so a reply such as
	/// {"resultCode":-24} yields -24, which the callers cast to ActionResult.ITEM_NOT_REGISTERED.
	/// </summary>
	private int GetResultCode(string message)
	{
		JSONObject json = new JSONObject(message, -2, false, false);
		return (int)json.GetField("resultCode").n;
	}

	/// <summary>
	/// Each of these helpers parses the full message again, so CallbackAuthorizeLicense parses the
	/// same string four times.
	/// </summary>
	private int GetAccountStatusCode(string message)
	{
		JSONObject json = new JSONObject(message, -2, false, false);
		return (int)json.GetField("accountStatus").n;
	}

	private int GetApassStatusCode(string message)
	{
		JSONObject json = new JSONObject(message, -2, false, false);
		return (int)json.GetField("apassStatus").n;
	}

	private int GetLifeLogStatusCode(string message)
	{
		JSONObject json = new JSONObject(message, -2, false, false);
		return (int)json.GetField("lifelogStatus").n;
	}

	/// <summary>
	/// Public so the native side can reach it by name. Casting an int to an enum never fails, so a
	/// code with no named member passes through as an unnamed BindResult value.
	/// </summary>
	public void CallbackBind(string message)
	{
		logger.Log("CallbackBind: " + message);
		OnBind((BindResult)GetResultCode(message));
	}

	/// <summary>
	/// The whole JSON goes to Result, which pulls out the code, receipt and signature together.
	/// </summary>
	public void CallbackConfirmReceipt(string message)
	{
		logger.Log("CallbackConfirmReceipt: " + message);
		OnConfirmReceipt(new Result(message));
	}

	public void CallbackIssueReceipt(string message)
	{
		logger.Log("CallbackIssueReceipt: " + message);
		OnIssueReceipt(new Result(message));
	}

	public void CallbackInvalidateItem(string message)
	{
		logger.Log("CallbackInvalidateItem: " + message);
		OnInvalidateItem((ActionResult)GetResultCode(message));
	}

	public void CallbackJoinMonthlyAccount(string message)
	{
		logger.Log("CallbackJoinMonthlyAccount: " + message);
		OnJoinMonthlyAccount((ActionResult)GetResultCode(message));
	}

	public void CallbackResignMonthlyAccount(string message)
	{
		logger.Log("CallbackResignMonthlyAccount: " + message);
		OnResignMonthlyAcount((ActionResult)GetResultCode(message));
	}

	/// <summary>
	/// All four values come from one message, so the subscriber gets them together as a single
	/// tuple.
	/// </summary>
	public void CallbackAuthorizeLicense(string message)
	{
		logger.Log("CallbackAuthorizeLicense: " + message);
		ActionResult action = (ActionResult)GetResultCode(message);
		StatusResult account = (StatusResult)GetAccountStatusCode(message);
		StatusResult apass = (StatusResult)GetApassStatusCode(message);
		StatusResult lifelog = (StatusResult)GetLifeLogStatusCode(message);
		OnAuthorizeLicense(action, account, apass, lifelog);
	}

	/// <summary>
	/// IsInitialized is set before OnNext so subscribers already see the bound state; failure codes
	/// leave the flag as it was.
	/// </summary>
	private void OnBind(BindResult code)
	{
		if (code == BindResult.SUCCESS)
		{
			IsInitialized = true;
		}
		if (this.bind != null)
		{
			this.bind.OnNext(code);
		}
	}

	/// <summary>
	/// The busy flag is cleared before OnNext so a subscriber can start another confirm straight
	/// from its handler.
	/// </summary>
	private void OnConfirmReceipt(Result result)
	{
		IsConfirmReceiptProgress = false;
		if (this.confirmReceipt != null)
		{
			this.confirmReceipt.OnNext(result);
		}
	}

	/// <summary>
	/// Same order as OnConfirmReceipt: clear the issue flag first, then notify.
	/// </summary>
	private void OnIssueReceipt(Result result)
	{
		IsIssueReceiptProgress = false;
		if (this.issueReceipt != null)
		{
			this.issueReceipt.OnNext(result);
		}
	}

	private void OnInvalidateItem(ActionResult code)
	{
		if (invalidateItem != null)
		{
			invalidateItem.OnNext(code);
		}
	}

	private void OnJoinMonthlyAccount(ActionResult code)
	{
		if (joinMonthlyAcount != null)
		{
			joinMonthlyAcount.OnNext(code);
		}
	}

	private void OnResignMonthlyAcount(ActionResult code)
	{
		if (resignMonthlyAcount != null)
		{
			resignMonthlyAcount.OnNext(code);
		}
	}

	private void OnAuthorizeLicense(ActionResult action, StatusResult account, StatusResult apass, StatusResult lifelog)
	{
		if (authorizeLicense != null)
		{
			authorizeLicense.OnNext(new Tuple<ActionResult, StatusResult, StatusResult, StatusResult>(action, account, apass, lifelog));
		}
	}

	/// <summary>
	/// Lazily creates the Subject and returns the same one on later calls; a Subject does not
	/// replay, so replies that came before the first subscription are lost.
	/// </summary>
	public IObservable<BindResult> BindAsObservable()
	{
		return bind ?? (bind = new Subject<BindResult>());
	}

	public IObservable<Result> ConfirmReceiptAsObservable()
	{
		return confirmReceipt ?? (confirmReceipt = new Subject<Result>());
	}

	public IObservable<Result> IssueReceiptAsObservable()
	{
		return issueReceipt ?? (issueReceipt = new Subject<Result>());
	}

	public IObservable<ActionResult> InvalidateItemAsObservable()
	{
		return invalidateItem ?? (invalidateItem = new Subject<ActionResult>());
	}

	public IObservable<ActionResult> JoinMonthlyAccountAsObservable()
	{
		return joinMonthlyAcount ?? (joinMonthlyAcount = new Subject<ActionResult>());
	}

	public IObservable<ActionResult> ResignMonthlyAccountAsObservable()
	{
		return resignMonthlyAcount ?? (resignMonthlyAcount = new Subject<ActionResult>());
	}

	public IObservable<Tuple<ActionResult, StatusResult, StatusResult, StatusResult>> AuthorizeLicenseAsObservable()
	{
		return authorizeLicense ?? (authorizeLicense = new Subject<Tuple<ActionResult, StatusResult, StatusResult, StatusResult>>());
	}

    /// <summary>
    /// Parsed result of an issue or confirm reply; receipt and signature are read as strings next
    /// to the numeric code.
    /// </summary>
    public class Result
    {
        public ActionResult code;
        public string receipt;
        public string signature;

        public Result(string message)
        {
            var json = new JSONObject(message, -2, false, false);
            code = (ActionResult)json.GetField("resultCode").n;
            receipt = json.GetField("receipt").str;
            signature = json.GetField("signature").str;
        }
    }

    #region Enums
    /// <summary>
    /// The plugin's bind codes; CallbackBind casts the raw integer straight to this enum.
    /// </summary>
    public enum BindResult
    {
        SUCCESS = 0,
		MARKET_APP_NOTHING = -1,
		PERMISSION_ERROR = -2,
        APPLICATION_ERROR = -99
    }

	/// <summary>
	/// Members are not in numeric order and some integers in the range have no name; those still
	/// cast without error and show as plain numbers.
	/// </summary>
	public enum ActionResult
	{
		SUCCESS = 0,
		CONNECT_ERROR = -1,
		SERVER_ERROR = -2,
		SERVER_MAINTENANCE = -3,
		AUTH_ERROR = -4,
		UPDATING = -5,
		NEED_VERSION_UP = -6,
		INPUT_ERROR = -8,
		CAPTCHA_ERROR = -9,
		ITEM_NOT_REGISTERED = -24,
		AUONE_TOKEN_NOT_SETUP = -40,
		DISABLED_AUIDSETTING = -93,
		MARKET_APP_DISCONNECT = -98,
		APPLICATION_ERROR = -99,
		ITEM_BUY_CANCEL = -20,
		ITEM_ALREADY_BOUGHT = -21,
		PC_RELATION_ERROR = -90,
		OVER_CREDIT_LIMIT = -91,
		ITEM_SETTING_EXCLUDED = -27,
		JOIN_CANCELD = -10,
		ALREADY_JOINED = -11,
		APPLI_NOT_REGISTERED = -14
	}

	/// <summary>
	/// Shared by the account, apass and lifelog fields of the license reply.
	/// </summary>
	public enum StatusResult
	{
		NOT_ACCOUNT_APPLI = 0,
		JOINED = 1,
		NOT_JOINED = 2,
		ERROR = -1
	}
    #endregion

    #region Helpers
    /// <summary>
    /// Parsed view of a receipt XML. isValid is false if loading fails or any expected node is
    /// missing: SelectSingleNode then returns null, reading InnerText throws, and the catch leaves
    /// fields read before the failure filled and the rest empty.
    /// </summary>
    public class Receipt
    {
        public readonly bool isValid;

        public readonly string item_id = string.Empty;
        public readonly string pay_info_no = string.Empty;
        public readonly string validity_count = string.Empty;
        public readonly string used_count = string.Empty;
        public readonly string validity_term = string.Empty;
        public readonly string pay_date = string.Empty;
        public readonly string issue_date = string.Empty;
        public readonly string issue_id = string.Empty;
        public readonly string commodity_id = string.Empty;
        public readonly string summary = string.Empty;

        public Receipt(string text)
        {
            var doc = new XmlDocument();
            // With no resolver, the document loads without fetching external resources such as
            // DTDs or entities.
            doc.XmlResolver = null;
            try
            {
                // Removes every backslash before parsing, so escaped text such as <\/item_id>
                // becomes </item_id>; any backslash that belongs to the data is removed as well.
                doc.LoadXml(text.Replace("\\", string.Empty));
                // Each path picks only the first receipt element under /root/receipts.
                item_id = doc.SelectSingleNode("/root/receipts/receipt/item_id").InnerText;
                pay_info_no = doc.SelectSingleNode("/root/receipts/receipt/pay_info_no").InnerText;
                validity_count = doc.SelectSingleNode("/root/receipts/receipt/validity_count").InnerText;
                used_count = doc.SelectSingleNode("/root/receipts/receipt/used_count").InnerText;
                validity_term = doc.SelectSingleNode("/root/receipts/receipt/validity_term").InnerText;
                pay_date = doc.SelectSingleNode("/root/receipts/receipt/pay_date").InnerText;
                issue_date = doc.SelectSingleNode("/root/receipts/receipt/issue_date").InnerText;
                issue_id = doc.SelectSingleNode("/root/receipts/receipt/issue_id").InnerText;
                commodity_id = doc.SelectSingleNode("/root/receipts/receipt/commodity_id").InnerText;
                summary = doc.SelectSingleNode("/root/receipts/receipt/summary").InnerText;
                this.isValid = true;
            }
            catch
            {
                this.isValid = false;
            }
        }

        /// <summary>
        /// Prints one field per line for logging; the used_count and validity_term lines start with
        /// a space.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                    "item_id {0}\n" +
                    "pay_info_no {1}\n" +
                    "validity_count {2}\n" +
                    " used_count {3}\n" +
                    " validity_term {4}\n" +
                    "pay_date {5}\n" +
                    "issue_date {6}\n" +
                    "issue_id {7}\n" +
                    "commodity_id {8}\n" +
                    "summary {9}"
                    , item_id
                    , pay_info_no
                    , validity_count
                    , used_count
                    , validity_term
                    , pay_date
                    , issue_date
                    , issue_id
                    , commodity_id
                    , summary
                    );
        }

        /// <summary>
        /// Nests three JSON levels. The purchase record is printed and escaped into the payload's
        /// json field, then the payload is printed and escaped into the outer Payload field. The
        /// inner record therefore goes through encode twice, and a quote in it becomes \" after the
        /// first round and \\\" after the second.
        /// </summary>
        public string CreateApiJson(string productId, string signature)
        {
            // Puts a backslash before each slash, backslash and double quote, so a"b/c becomes
            // a\"b\/c; all other characters pass through unchanged.
            Func<string, string> encode = (text) =>
            {
                StringBuilder resultBuilder = new StringBuilder();
                foreach (char currentChar in text)
                {
                    if (currentChar == '/' || currentChar == '\\' || currentChar == '"')
                    {
                        resultBuilder.Append('\\');
                        resultBuilder.Append(currentChar);
                    }
                    else
                    {
                        resultBuilder.Append(currentChar);
                    }
                }
                return resultBuilder.ToString();
            };

            var jsonObject = new JSONObject();
            jsonObject.AddField("orderId", this.issue_id);
            // The package name comes from the running app's identifier, not from the receipt.
            jsonObject.AddField("packageName", Application.identifier);
            jsonObject.AddField("productId", productId);
            jsonObject.AddField("purchaseTime", this.issue_date);
            jsonObject.AddField("purchaseState", 0);
            jsonObject.AddField("purchaseToken", string.Empty);
            var payloadObject = new JSONObject();
            payloadObject.AddField("json", encode(jsonObject.Print(false)));
            payloadObject.AddField("signature", signature);
            var productJsonObject = new JSONObject();
            productJsonObject.AddField("Store", "AuMarket");
            // issue_id fills both the record's orderId and the outer TransactionID.
            productJsonObject.AddField("TransactionID", this.issue_id);
            productJsonObject.AddField("Payload", encode(payloadObject.Print(false)));
            return productJsonObject.Print(false);
        }
    }

    #endregion
}
