// Stand-in for the host library's dbResult, XmlHelper and Translation: only the members that the
// add-in and the host stand-in call.
using System.Xml;

namespace UCClient
{
	public class dbResult
	{
		public string Status;
		public string Code;
		public string Message = "";
		public dbPacket Data;

		public dbResult(string status, string code, string message) { Status = status; Code = code; Message = message; }
		public dbResult(string status, string code) : this(status, code, "") { }
		public dbResult(string status, dbPacket data) : this(status, "NOERROR", "") { Data = data; }
		public bool Success { get { return Status == "SUCCESS"; } }
	}

	public static class XmlHelper
	{
		public static XmlElement StringToElement(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}
	}

	/// <summary>The host's translation table; none is loaded here, so every text stays as it is.</summary>
	public class Translation
	{
		public string Translate(string text) { return text; }
	}
}
