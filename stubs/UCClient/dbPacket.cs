// Stand-in for the host library's dbPacket: a plain tree of named packets with text, addressed by
// paths whose parts are split on '\'. Only the members that the add-in and the host stand-in call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace UCClient
{
	public class dbPacket
	{
		public string Name = "";
		public string InnerText = "";
		public List<dbPacket> SubPackets = new List<dbPacket>();

		public dbPacket() { }
		public dbPacket(string name) { Name = name; }
		public dbPacket(string name, string text) { Name = name; InnerText = text; }
		public dbPacket(XmlElement element)
		{
			Name = element.Name;
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement)
					SubPackets.Add(new dbPacket((XmlElement)node));
				else if (node is XmlText || node is XmlCDataSection)
					InnerText += node.Value;
			}
		}

		private dbPacket find(string path, bool create)
		{
			dbPacket p = this;
			foreach (string part in path.Split('\\'))
			{
				dbPacket child = p.SubPackets.FirstOrDefault(s => s.Name == part);
				if (child == null)
				{
					if (!create)
						return null;
					child = new dbPacket(part);
					p.SubPackets.Add(child);
				}
				p = child;
			}
			return p;
		}

		public object get_Value(string path, object def)
		{
			dbPacket p = find(path, false);
			if (p == null)
				return def;
			if (def == null || def is string)
				return p.InnerText;
			return Convert.ChangeType(p.InnerText, def.GetType(), CultureInfo.InvariantCulture);
		}
		public void set_Value(string path, object def, object value) { find(path, true).InnerText = Convert.ToString(value ?? def, CultureInfo.InvariantCulture); }
		public dbPacket get_SubPacket(string path, bool create) { return find(path, create) ?? new dbPacket(path.Substring(path.LastIndexOf('\\') + 1)); }
		public List<dbPacket> get_SubPackets(string name) { return SubPackets.Where(s => s.Name == name).ToList(); }
		public void Append(dbPacket p) { SubPackets.Add(p); }
		public bool Valid() { return Name != ""; }

		public override bool Equals(object obj) { return obj is dbPacket && ToString() == obj.ToString(); }
		public override int GetHashCode() { return ToString().GetHashCode(); }
		public override string ToString()
		{
			XmlDocument doc = new XmlDocument();
			return toElement(doc).OuterXml;
		}
		private XmlElement toElement(XmlDocument doc)
		{
			XmlElement e = doc.CreateElement(XmlConvert.EncodeLocalName(Name == "" ? "packet" : Name));
			if (InnerText != "")
				e.AppendChild(doc.CreateTextNode(InnerText));
			foreach (dbPacket p in SubPackets)
				e.AppendChild(p.toElement(doc));
			return e;
		}
	}
}
