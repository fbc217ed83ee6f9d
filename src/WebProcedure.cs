/*
 * Builds a two-step page flow in which a notice page is shown first and the browser then reloads
 * into a result page. BuildWebProcedureURL registers an item in a shared static table and returns
 * its page URL with the caller's parameters, target and state=notify. ProcessProcedurePage finds
 * that item again by target. On the notify step it writes the notice and sends a REFRESH header
 * that points to the same query with state=result.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.IO;

namespace AWebProcedureFramework
{
	/// <summary>
	/// 通知ページを表示した後、自動的に結果ページへ移動する二段階のページを作成するための機能を提供します。
	/// </summary>
	public class WebProcedure
	{
		/// <summary>
		/// アイテムを登録し、パラメータとtarget、stateを付加したアイテムページのURLを作成します。
		/// </summary>
		/// <param name="item">ページURLと書き出しイベントを持つアイテムを指定します。</param>
		/// <param name="parameters">URLに付加するパラメータを指定します。</param>
		public static string BuildWebProcedureURL(WebProcedureItem item, NameValueCollection parameters)
		{
			// アイテム指定ハッシュテーブルへ登録
			lock (itemTable)
			{
				// The first item registered under an ID stays; a later item with the same ID is
				// not stored, though its own PageURL is still returned.
				if (!itemTable.ContainsKey(item.ItemIDName))
					itemTable.Add(item.ItemIDName, item);
			}

			// アイテムページURLへ送り返すパラメータの基本
			StringBuilder bld = new StringBuilder();

			// パラメータ追加
			for (int i = 0; i < parameters.Count; i++)
			{
				// Puts "?" before the first pair and "&" before later ones, e.g. {a=1}, ID "x",
				// "p.aspx" gives "p.aspx?a=1&target=x&state=notify".
				bld.Append((bld.Length > 0)? "&" : "?");
				bld.Append(HttpUtility.UrlEncode(parameters.Keys[i]));
				bld.Append("=");
				bld.Append(HttpUtility.UrlEncode(parameters[i]));
			}

			bld.Append((bld.Length > 0)? "&" : "?");
			bld.Append("target=");
			bld.Append(HttpUtility.UrlEncode(item.ItemIDName));
			bld.Append("&state=notify");

			// PageURL is expected to carry no query of its own, since the built string starts with
			// "?".
			return item.PageURL + bld.ToString();
		}

		/// <summary>
		/// リクエストのstateに応じて、通知ページまたは結果ページを書き出します。
		/// 通知ページでは、一定時間後に結果ページへ移動するREFRESHヘッダを追加します。
		/// </summary>
		/// <param name="request">HttpRequest</param>
		/// <param name="appendHeader">レスポンスヘッダを追加するデリゲート</param>
		/// <param name="writer">ページの書き出し先</param>
		public static void ProcessProcedurePage(HttpRequest request, AppendHttpResponseHeader appendHeader, TextWriter writer)
		{
			// アイテムページURLの取得
			WebProcedureItem item = defaultItem;
			// Without a registered target, the item stays defaultItem.
			if (request["target"] != null && itemTable.ContainsKey(request["target"]))
			{
				item = (WebProcedureItem)itemTable[request["target"]];
			}

			switch (request["state"])
			{
				case null:
				case "":
				case "notify":
					item.WriteNotifyPageEvent(writer);

					StringBuilder bld = new StringBuilder();

					// Keeps target and the other keys so the refreshed request reaches the same
					// item, with only state replaced.
					foreach (string key in request.QueryString.Keys)
					{
						if (key != "state")
						{
							bld.Append((bld.Length > 0)? "&" : "?");
							bld.Append(HttpUtility.UrlEncode(key));
							bld.Append("=");
							bld.Append(HttpUtility.UrlEncode(request.QueryString[key]));
						}
					}

					bld.Append((bld.Length > 0)? "&" : "?");
					bld.Append("state=result");

					// The notice page stays up for RefreshGuardTimeSecond seconds (3) before the
					// browser reloads the same page as the result step.
					appendHeader("REFRESH", RefreshGuardTimeSecond.ToString() + "; URL=" + item.PageURL + bld.ToString());
					break;

				case "result":
					item.WriteResultPageEvent(writer);
					break;

				default:
					// Any state other than empty, notify or result is rejected.
					throw new ApplicationException("未知のstateが指定されました。stateはnotifyまたはresultでなければなりません。");
			}
		}

		private static int RefreshGuardTimeSecond = 3;
		private static Hashtable itemTable = new Hashtable();
		private static WebProcedureItem defaultItem = null;
	}
}
