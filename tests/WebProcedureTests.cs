/*
 * Tests the procedure framework by registering items whose pages write a known marker, then
 * running query strings through ProcessProcedurePage into a StringWriter. The header callback
 * saves its arguments in fields so the tests can check them. Each test registers its own ID before
 * processing a query that names it as target.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using Xunit;

namespace AWebProcedureFramework.Tests
{
	public class WebProcedureTests
	{
		/// <summary>
		/// AppendHeader sets this when the page writes a header. It stays null when no header is
		/// written, as ResultWritesResultPage checks.
		/// </summary>
		private string headerName;
		private string headerValue;

		private void AppendHeader(string name, string val)
		{
			headerName = name;
			headerValue = val;
		}

		/// <summary>
		/// Registers an item whose pages write "notify:" or "result:" and its ID, and returns its notice URL.
		/// </summary>
		private static string Register(string id, NameValueCollection parameters)
		{
			return WebProcedure.BuildWebProcedureURL(new WebProcedureItem(id, "page.aspx",
				delegate(TextWriter w) { w.Write("notify:" + id); },
				delegate(TextWriter w) { w.Write("result:" + id); }), parameters);
		}

		private string Process(string queryString)
		{
			StringWriter writer = new StringWriter();
			WebProcedure.ProcessProcedurePage(new HttpRequest("", "http://localhost/page.aspx", queryString), AppendHeader, writer);
			return writer.ToString();
		}

		[Fact]
		public void BuildWebProcedureURLEncodesParametersAndKeepsFirstItem()
		{
			NameValueCollection parameters = new NameValueCollection();
			parameters.Add("a", "1");
			parameters.Add("name", "x y&z");
			// Parameters come first in insertion order and are form-encoded, with a space as + and
			// & as %26. Then come target and state=notify.
			Assert.Equal("page.aspx?a=1&name=x+y%26z&target=build+id&state=notify", Register("build id", parameters));
			Assert.Equal("page.aspx?target=build+id&state=notify", Register("build id", new NameValueCollection()));

			// This registers the same ID again with null pages. The next assertion shows that the
			// first registration's result page is still used.
			WebProcedure.BuildWebProcedureURL(new WebProcedureItem("build id", "other.aspx", null, null), new NameValueCollection());
			Assert.Equal("result:build id", Process("target=build+id&state=result"));
		}

		/// <summary>
		/// Notify handling is expected when state is notify, empty or missing.
		/// </summary>
		[Theory]
		[InlineData("&state=notify")]
		[InlineData("&state=")]
		[InlineData("")]
		public void NotifyWritesNoticeAndRefreshesToResult(string state)
		{
			Register("notify", new NameValueCollection());
			Assert.Equal("notify:notify", Process("name=Taro&target=notify" + state));
			Assert.Equal("REFRESH", headerName);
			// The refresh keeps the incoming parameters in order, swaps state to result and waits
			// 3 seconds.
			Assert.Equal("3; URL=page.aspx?name=Taro&target=notify&state=result", headerValue);
		}

		[Fact]
		public void ResultWritesResultPage()
		{
			Register("result", new NameValueCollection());
			Assert.Equal("result:result", Process("target=result&state=result"));
			Assert.Null(headerName);
		}

		[Fact]
		public void UnknownStateThrows()
		{
			Register("unknown", new NameValueCollection());
			// An unrecognized state such as bogus raises ApplicationException.
			Assert.Throws<ApplicationException>(() => Process("target=unknown&state=bogus"));
		}
	}
}
