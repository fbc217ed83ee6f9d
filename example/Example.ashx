<%@ WebHandler Language="C#" Class="Example" %>
using System.IO;
using System.Web;
using AWebProcedureFramework;

/// <summary>
/// Shows the request's name on a notice page, then on the result page that follows it.
/// </summary>
public class Example : IHttpHandler
{
	private static readonly WebProcedureItem item = new WebProcedureItem("example", "Example.ashx", WriteNotify, WriteResult);

	private static void WriteNotify(TextWriter writer)
	{
		writer.Write("<html><body><p>Hello, " + HttpUtility.HtmlEncode(HttpContext.Current.Request["name"]) + ". Your result follows in 3 seconds.</p></body></html>");
	}

	private static void WriteResult(TextWriter writer)
	{
		writer.Write("<html><body><p>Result for " + HttpUtility.HtmlEncode(HttpContext.Current.Request["name"]) + ".</p></body></html>");
	}

	public void ProcessRequest(HttpContext context)
	{
		if (context.Request["target"] == null)
		{
			context.Response.Redirect(WebProcedure.BuildWebProcedureURL(item, context.Request.QueryString));
		}
		else
		{
			WebProcedure.ProcessProcedurePage(context.Request, context.Response.AppendHeader, context.Response.Output);
		}
	}

	public bool IsReusable
	{
		get { return true; }
	}
}
