// Stand-in for the four public directory web services that the add-in reads: tel.search.ch's API,
// infobel's pages, eniro's pages and Google's maps JSON, plus the photos and logos they name.
// An HTTP server on 127.0.0.1 that answers proxy-style requests by their host and path, searching
// the listings of directories.xml by what each request names, in the shape the add-in's parsers read.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace Directories
{
	public class DirectoryServer
	{
		List<XElement> listings;
		TcpListener listener;

		public DirectoryServer(string dataFile) { listings = XDocument.Load(dataFile).Root.Elements("Listing").ToList(); }

		public static void Main(string[] args)
		{
			int port = new DirectoryServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories.xml")).Start(args.Length > 0 ? int.Parse(args[0]) : 8089);
			Console.WriteLine("Directories stand-in listening on 127.0.0.1:" + port);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Listens on 127.0.0.1 (port 0 takes a free one) and returns the port.</summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() => { try { while (true) { TcpClient c = listener.AcceptTcpClient(); ThreadPool.QueueUserWorkItem(o => serve(c)); } } catch (SocketException) { } }) { IsBackground = true }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop() { listener.Stop(); }

		void serve(TcpClient client)
		{
			using (client)
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] line = reader.ReadLine().Split(' ');
				string host = "";
				for (string h = reader.ReadLine(); !string.IsNullOrEmpty(h); h = reader.ReadLine())
					if (h.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
						host = h.Substring(5).Trim();
				Uri uri = new Uri(line[1].StartsWith("http") ? line[1] : "http://" + host + line[1]);
				string type;
				byte[] body = answer(uri, out type);
				string head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: " + type + "\r\nContent-Length: " + (body ?? new byte[0]).Length + "\r\nConnection: close\r\n\r\n";
				stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
				if (body != null)
					stream.Write(body, 0, body.Length);
			}
		}

		byte[] answer(Uri uri, out string type)
		{
			type = "text/html; charset=utf-8";
			string path = HttpUtility.UrlDecode(uri.AbsolutePath);
			NameValueCollection q = HttpUtility.ParseQueryString(uri.Query);
			string text = null;
			// Any path ending in .png gets the same blank 16-by-16 PNG in this stub, whatever
			// photo or logo it names, unlike the real directories, which serve the named image.
			if (path.EndsWith(".png"))
			{
				type = "image/png";
				using (Bitmap blank = new Bitmap(16, 16))
				using (MemoryStream png = new MemoryStream())
				{
					blank.Save(png, ImageFormat.Png);
					return png.ToArray();
				}
			}
			if (uri.Host == "tel.search.ch" && path == "/api/")
			{
				type = "application/atom+xml; charset=utf-8";
				text = telSearch(q);
			}
			else if (uri.Host == "www.infobel.com")
				text = infobel(path.Split('/')[1], path.Substring(path.LastIndexOf('/') + 1), q);
			else if (uri.Host == "infobel.com" && q["id"] != null)
				text = infobelPage(find("BE", l => a(l, "id") == q["id"]), "Phone");
			else if (uri.Host == "gulasidorna.eniro.se" && path.StartsWith("/hitta:"))
				text = eniro(path.Substring(7));
			else if (uri.Host.StartsWith("www.google.") && path.StartsWith("/maps"))
			{
				type = "text/javascript; charset=utf-8";
				text = googleMaps(uri, path, q);
			}
			return text == null ? null : Encoding.UTF8.GetBytes(text);
		}

		List<XElement> find(string country, Func<XElement, bool> match)
		{
			return listings.Where(l => (country == null || (string)l.Attribute("country") == country) && match(l)).ToList();
		}

		static string a(XElement l, string name) { return (string)l.Attribute(name) ?? ""; }
		static string digits(string s) { return new string(s.Where(char.IsDigit).ToArray()); }
		static bool has(string text, string part) { return text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) != -1; }
		static string fullName(XElement l) { return (a(l, "firstname") + " " + a(l, "name")).Trim(); }

		/// <summary>Every word must name the listing: phone digits end it (leading zeros aside), other words stand in its names or category.</summary>
		static bool names(XElement l, string words)
		{
			return words.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).All(w =>
				w.All(char.IsDigit) ? digits(a(l, "phone")).EndsWith(w.TrimStart('0')) : has(fullName(l) + " " + a(l, "category"), w));
		}

		/// <summary>A place is the listing's country code, or a part of its town, postal code, region or country.</summary>
		static bool lies(XElement l, string place)
		{
			place = (place ?? "").Trim();
			return place == "" || a(l, "country").Equals(place, StringComparison.OrdinalIgnoreCase) || (place.Length > 2 && has(a(l, "city") + "|" + a(l, "zip") + "|" + a(l, "region") + "|" + country(l), place));
		}

		static string country(XElement l) { return new Dictionary<string, string> { { "CH", "Switzerland" }, { "BE", "Belgium" }, { "SE", "Sweden" } }[a(l, "country")]; }
		static string x(string s) { return SecurityElement.Escape(s); }

		string telSearch(NameValueCollection q)
		{
			List<XElement> found = q["id"] != null ? find("CH", l => a(l, "id") == q["id"]) : find("CH", l => names(l, q["was"] ?? "") && lies(l, q["wo"]));
			int max = int.Parse(q["maxnum"] ?? "10"), pos = int.Parse(q["pos"] ?? "1");
			StringBuilder feed = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:tel=\"http://tel.search.ch/api/spec/result/1.0/\"><title>tel.search.ch</title>");
			// The key is never checked in this stub, only copied into the next link, while
			// tel.search.ch itself requires a valid key.
			if (pos + max <= found.Count)
				feed.Append("<link rel=\"next\" type=\"application/atom+xml\" href=\"" + x("http://tel.search.ch/api/?key=" + HttpUtility.UrlEncode(q["key"]) + "&was=" + HttpUtility.UrlEncode(q["was"]) + "&wo=" + HttpUtility.UrlEncode(q["wo"]) + "&maxnum=" + max + "&pos=" + (pos + max)) + "\" />");
			foreach (XElement l in found.Skip(pos - 1).Take(max))
			{
				feed.Append("<entry><title>" + x(fullName(l)) + "</title><tel:id>" + a(l, "id") + "</tel:id><tel:type>" + a(l, "type") + "</tel:type><tel:name>" + x(a(l, "name")) + "</tel:name>");
				if (a(l, "firstname") != "")
					feed.Append("<tel:firstname>" + x(a(l, "firstname")) + "</tel:firstname>");
				feed.Append("<tel:street>" + x(a(l, "street")) + "</tel:street><tel:streetno>" + a(l, "streetno") + "</tel:streetno><tel:zip>" + a(l, "zip") + "</tel:zip><tel:city>" + x(a(l, "city")) + "</tel:city><tel:canton>" + a(l, "region") + "</tel:canton><tel:phone>" + a(l, "phone") + "</tel:phone>");
				if (a(l, "email") != "")
					feed.Append("<tel:extra type=\"email\">" + x(a(l, "email")) + "</tel:extra>");
				if (a(l, "website") != "")
					feed.Append("<tel:extra type=\"website\">" + x(a(l, "website")) + "</tel:extra>");
				feed.Append("<link rel=\"alternate\" type=\"text/html\" href=\"http://tel.search.ch/detail/" + a(l, "id") + "\" /></entry>");
			}
			return feed.Append("</feed>").ToString();
		}

		string infobel(string lang, string page, NameValueCollection q)
		{
			string phone = new Dictionary<string, string> { { "fr", "Téléphone" }, { "nl", "Telefoon" } }.TryGetValue(lang, out phone) ? phone : "Phone";
			List<XElement> found;
			if (page == "inverse.aspx")
				found = find("BE", l => digits(a(l, "phone")).EndsWith((q["qPhone"] ?? "").TrimStart('0')));
			else if (page == "people.aspx")
				found = find("BE", l => a(l, "type") == "Person" && (q["qlastname"] ?? "") != "" && has(a(l, "name"), q["qlastname"]) && has(a(l, "firstname"), q["qfirstname"] ?? "") && lies(l, q["qcity"]));
			else if (page == "business.aspx")
				found = find("BE", l => a(l, "type") == "Organisation" && has(a(l, "category"), q["qNace"] ?? "") && has(a(l, "name"), q["qLastnameb"] ?? "") && lies(l, q["qCityb"]));
			else
				return null;
			return infobelPage(found, phone);
		}

		static string infobelPage(List<XElement> found, string phone)
		{
			StringBuilder html = new StringBuilder("<html><head><title>infobel</title></head><body>");
			foreach (XElement l in found)
			{
				html.Append("<div class=\"result-item\"><div><div><h2><a href=\"detail.aspx?id=" + a(l, "id") + "\"><span>" + x(fullName(l)) + "</span></a></h2><ul><div class=\"result-box-col\"><div class=\"result-zone\"><strong>"
					+ x(a(l, "street") + " " + a(l, "streetno") + ", " + a(l, "zip") + " " + a(l, "city")) + "</strong><table><tr><td>" + phone + ":</td><td>" + a(l, "phone") + "</td></tr>");
				if (a(l, "email") != "")
					html.Append("<tr><td>Email:</td><td>" + x(a(l, "email")) + "</td></tr>");
				html.Append("</table></div></div>");
				if (a(l, "type") == "Organisation")
					html.Append("<div class=\"result-box-col result-picture\"><span class=\"LogoType\"><img src=\"/logos/" + a(l, "id") + ".png\" /></span></div>");
				html.Append("</ul></div></div></div>");
			}
			return html.Append("</body></html>").ToString();
		}

		string eniro(string search)
		{
			string[] parts = search.Split(new[] { '/' }, 2);
			List<XElement> found = find("SE", l => names(l, parts[0]) && lies(l, parts.Length > 1 ? parts[1] : ""));
			StringBuilder html = new StringBuilder("<html><body><div class=\"resultpage\"><div class=\"colmask\"><div class=\"colmid\"><div class=\"colright\"><div class=\"col1wrap\"><div class=\"col1pad\"><div class=\"col1\">");
			if (found.Count > 0)
			{
				html.Append("<div id=\"result-list\">");
				foreach (XElement l in found)
					html.Append("<div class=\"hit vcard\"><div class=\"row body\"><div class=\"column grid-13\"><div class=\"row\"><div class=\"column grid-13\"><a href=\"/hitta/" + a(l, "id") + "\"><img class=\"logo\" src=\"http://gulasidorna.eniro.se/logos/" + a(l, "id") + ".png\" /></a></div></div></div>"
						+ "<div class=\"column grid-64\"><div class=\"row header\"><div class=\"column grid-64\"><h2><a href=\"/hitta/" + a(l, "id") + "\">" + x(fullName(l)) + "</a></h2></div></div>"
						+ "<div class=\"row\"><div class=\"column grid-49\"><div class=\"row adr-row\"><div class=\"column grid-19\"><ul>" + (a(l, "phone") == "" ? "" : "<li class=\"tel\"><span class=\"title\">Telefon</span><span class=\"value\">" + a(l, "phone") + "</span></li>")
						+ "<li class=\"adr-wrap\"><strong><span class=\"street-address\">" + x(a(l, "street") + " " + a(l, "streetno")) + "</span> <span class=\"locality\">" + x(a(l, "city")) + "</span></strong></li></ul></div></div></div></div></div></div></div>");
				html.Append("</div>");
			}
			else
				html.Append("<div id=\"result-list\"></div>");
			return html.Append("</div></div></div></div></div></div></div></body></html>").ToString();
		}

		/// <summary>Google Places knows the businesses of every country; q names them, near places them.</summary>
		string googleMaps(Uri uri, string path, NameValueCollection q)
		{
			List<XElement> found = path == "/maps/place" ? find(null, l => a(l, "id") == q["cid"]) : find(null, l => a(l, "type") == "Organisation" && names(l, q["q"] ?? "") && lies(l, q["near"]));
			string photos = "http://" + uri.Host + "/photos/";
			if (found.Count == 0)
				return "while(1);{overlays:{layers:[]}}";
			// Every marker gets latlng 0,0 in this stub, where Google gives each place its own
			// coordinates.
			return "while(1);{overlays:{markers:[" + string.Join(",", found.Select(l => "{cid:\"" + a(l, "id") + "\",name:\"" + a(l, "name") + "\",sxsn:\"" + a(l, "streetno") + "\",sxst:\"" + a(l, "street") + "\",sxpr:\"" + a(l, "region")
				+ "\",sxpo:\"" + a(l, "zip") + "\",sxcn:\"" + country(l) + "\",sxct:\"" + a(l, "city") + "\",latlng:{lat:0,lng:0},infoWindow:{hp:{actual_url:\"" + a(l, "website") + "\"},phones:[{number:\"" + a(l, "phone")
				+ "\"}],photoUrl:\"" + photos + a(l, "id") + ".png\",cat2:[{name:\"" + a(l, "category") + "\"}]}}")) + "]}}";
		}
	}
}
