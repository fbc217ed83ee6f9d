/*
 * Defines the item that ties an ID and page URL to the two page-writing callbacks, plus the
 * delegate used to add response headers.
 */
using System.Web;
using System.IO;

namespace AWebProcedureFramework
{
	public delegate void AppendHttpResponseHeader(string name, string val);
	public delegate void WriteNotifyPage(TextWriter writer);
	public delegate void WriteResultPage(TextWriter writer);

	public class WebProcedureItem
	{
		/// <summary>
		/// Used as the registration key and as the target query value.
		/// </summary>
		public readonly string ItemIDName;
		public readonly string PageURL;
		public readonly WriteNotifyPage WriteNotifyPageEvent;
		public readonly WriteResultPage WriteResultPageEvent;
	
		public WebProcedureItem(string itemIDName, string pageURL, WriteNotifyPage writeNotifyPageEvent, WriteResultPage writeResultPageEvent)
		{
			ItemIDName = itemIDName;
			PageURL = pageURL;
			WriteNotifyPageEvent = writeNotifyPageEvent;
			WriteResultPageEvent = writeResultPageEvent;
		}
	}
}
