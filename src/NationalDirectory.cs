/*
 * Looks up people and businesses in national phone directories for Switzerland, Belgium and
 * Sweden, and serves them to a contacts host through the ContactsBase overrides. The country after
 * the locale's hyphen picks the back end. The Swiss one is an Atom XML API queried with the
 * configured key. Belgian and Swedish results are HTML pages scraped with HtmlAgilityPack XPath
 * queries. Searches return an "Entities" packet wrapped in a "packet" packet inside a dbResult,
 * while single lookups return one entry packet. Swiss caching is a sequence of cacheStart,
 * repeated cacheRecord and then cacheStop, which share the cacheEntries, cacheIndex, cacheNS and
 * cacheNext fields to walk the feed page by page.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Collections.Generic;
using UCClient;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Web;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using addinNationalDirectories.Properties;

namespace addinNationalDirectories
{
    /// <summary>
    /// The host calls the overridden members for search, display, lookup, caching and
    /// configuration. The only state kept between calls is the Swiss caching cursor and the
    /// configuration page object.
    /// </summary>
    public class NationalDirectory : ContactsBase
    {
        #region Loading, unloading & configuration

        /// <summary>
        /// Entry nodes of the feed page being handed out. It is null before cacheStart and after
        /// cacheStop, and cacheRecord then falls through to fetching cacheNext.
        /// </summary>
        System.Xml.XmlNodeList cacheEntries;
        /// <summary>
        /// Index in cacheEntries of the entry the next cacheRecord returns. It is set back to 0
        /// whenever a new page is loaded.
        /// </summary>
        int cacheIndex;
        /// <summary>
        /// Namespace manager built in cacheStart and reused by cacheRecord to query every later
        /// page.
        /// </summary>
        XmlNamespaceManager cacheNS;

        /// <summary>
        /// Describes a single configuration page whose Id, cfgND, is the name getProperty answers
        /// with pageND.
        /// </summary>
        UCClient.dbPacket _configControls = new UCClient.dbPacket(UCClient.XmlHelper.StringToElement("<ConfigurationControls><Page1><Id>cfgND</Id><Name>Configuration</Name></Page1></ConfigurationControls>"));
        /// <summary>
        /// Returns the same packet built once when the object is constructed.
        /// </summary>
        protected override UCClient.dbPacket m_configurationControls { get { return _configControls; } }

        /// <summary>
        /// A new bitmap is made from the icon resource on each access, for both sizes.
        /// </summary>
        protected override Image icon16 { get { return Resources.ab16.ToBitmap(); } }

        protected override Image icon32 { get { return Resources.ab32.ToBitmap(); } }
        protected override string name { get { return "National Directories"; } }
        /// <summary>
        /// The first two characters of id are a country code, matched case-insensitively, and the
        /// rest is that directory's own id. For example "CH123" calls getContactDataCH("123"), and
        /// "BE" followed by an absolute URL fetches that page. SE and any other code return null.
        /// An id shorter than two characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        protected override UCClient.dbPacket getContactData(string id)
        {
            switch (id.Substring(0, 2).ToUpper())
            {
                case "SE":  // Sweden
                    break;
                case "BE":  // Belgium
                    return getContactDataBE(id.Substring(2));
                case "CH":  // Switzerland
                    return getContactDataCH(id.Substring(2));
            }
            return null;
        }
        /// <summary>
        /// Fetches a single Swiss record by its directory id and maps the first feed entry. Returns
        /// null when the feed holds no entry; network and XML errors propagate to the caller.
        /// </summary>
        private UCClient.dbPacket getContactDataCH(string id)
        {
            WebClient wc = new WebClient();
            String uri = "http://tel.search.ch/api/?key=" + m_config.get_Value("APIKey", "YOUR_TEL_SEARCH_API_KEY").ToString() + "&id=" + id;
            String response = wc.DownloadString(uri);

            XmlDocument ret = new XmlDocument();
            // The atom prefix resolves feed structure and the tel prefix resolves the directory's
            // own fields, in every XPath query below.
            XmlNamespaceManager mgr = new XmlNamespaceManager(ret.NameTable);
            mgr.AddNamespace("atom", "http://www.w3.org/2005/Atom");
            mgr.AddNamespace("tel", "http://tel.search.ch/api/spec/result/1.0/");
            ret.LoadXml(response);
            // Only the first entry is used, even if the feed carries more.
            XmlNode entry = ret.SelectSingleNode("atom:feed/atom:entry", mgr);

            if (entry == null)
                return null;
            else
                return getContactForCacheCH(entry, mgr);
        }
        /// <summary>
        /// Returns the inner text of the first node matching query under nod. It returns the
        /// default when nod is null or nothing matches. An element that is present but empty yields
        /// "", not the default.
        /// </summary>
        private String xmlGetInnerText(XmlNode nod, String query, XmlNamespaceManager mgr, String @default)
        {
            if (nod == null)
                return @default;
            if (nod.SelectSingleNode(query, mgr) == null)
                return @default;
            return nod.SelectSingleNode(query, mgr).InnerText;
        }
        /// <summary>
        /// Here id is the absolute result-page URL that parseBE stored as Id. A relative or
        /// malformed id returns null without any request. The page is parsed with a limit of 1, so
        /// at most the first result item becomes the returned entity.
        /// </summary>
        private UCClient.dbPacket getContactDataBE(string id)
        {
            Uri uri;
            if (Uri.TryCreate(id, UriKind.Absolute, out uri))
            {
                WebRequest req;
                WebResponse resp;

                HtmlDocument resultat = new HtmlDocument();
                UCClient.dbPacket results = null;
                int limit = 1;

                // Turning off declared-encoding reading stops the loader from switching charset
                // because of a meta tag. The Encoding.Default passed to Load then decides the
                // decoding.
                resultat.OptionReadEncoding = false;

                req = WebRequest.Create(uri);
                resp = req.GetResponse();
                // The finally closes the response even when parsing throws.
                try { resultat.Load(resp.GetResponseStream(), Encoding.Default); }
                finally { resp.Close(); }
                parseBE("result", resultat, ref limit, ref results);
                // results stays null when no result item had an h2 heading. Otherwise its first
                // sub-packet is the single parsed entity.
                return results == null ? null : results.SubPackets[0];

            }
            return null;
        }
        /// <summary>
        /// type is treated as an absolute image URL, such as a Photo value set by parseBE or
        /// findSE, and state is not used. Anything that does not parse as an absolute URI gives
        /// null.
        /// </summary>
        protected override Image getPicture(string type, string state)
        {
            Uri uri;
            if (Uri.TryCreate(type, UriKind.Absolute, out uri))
            {
                // The decoded image is copied into a new Bitmap before the stream and the
                // downloaded image are disposed, because an image from Image.FromStream needs its
                // stream to stay open.
                WebRequest wr = WebRequest.Create(uri);
                using (WebResponse resp = wr.GetResponse())
                using (Image download = Image.FromStream(resp.GetResponseStream()))
                    return new Bitmap(download);
            }
            return null;
        }
        /// <summary>
        /// Caching works only when the configured Locale ends in "-CH"; other locales throw
        /// NotImplementedException. After the reset, a cacheRecord call without a new cacheStart
        /// sees null entries and an empty cacheNext, and returns NODATA.
        /// </summary>
        protected override void cacheStop()
        {
            if (!m_config.get_Value("Locale", "").ToString().EndsWith("-CH"))
                throw new NotImplementedException();

            cacheEntries = null;
            cacheNext = "";
            cacheNS = null;
            cacheIndex = 0;
        }
        /// <summary>
        /// Loads the first page of an empty-query listing and remembers the next-page link;
        /// cacheRecord continues from there. A first page with no next link leaves it empty.
        /// </summary>
        protected override void cacheStart()
        {
            // This is the same Swiss-only guard as in cacheStop and cacheRecord.
            if (!m_config.get_Value("Locale", "").ToString().EndsWith("-CH"))
                throw new NotImplementedException();

            WebClient wc = new WebClient();
            String uri = "http://tel.search.ch/api/?key=" + m_config.get_Value("APIKey", "YOUR_TEL_SEARCH_API_KEY").ToString() + "&was=";
            String response = wc.DownloadString(uri);

            XmlDocument doc = new XmlDocument();
            // Kept in a field rather than a local because cacheRecord queries later pages with it.
            cacheNS = new XmlNamespaceManager(doc.NameTable);
            cacheNS.AddNamespace("atom", "http://www.w3.org/2005/Atom");
            cacheNS.AddNamespace("tel", "http://tel.search.ch/api/spec/result/1.0/");
            doc.LoadXml(response);
            cacheEntries = doc.SelectNodes("atom:feed/atom:entry", cacheNS);
            cacheNext = doc.CreateNavigator().Evaluate("string(atom:feed/atom:link[@rel='next']/@href)", cacheNS).ToString();
            // Starting at 0 makes the first cacheRecord return entry 0 of this page.
            cacheIndex = 0;
        }
        /// <summary>
        /// id is a path on the Swedish directory host, the href that findSE stored as Id, and is
        /// opened in the default browser. lang is accepted but not used.
        /// </summary>
        UCClient.dbResult actShowContactSE(string id, string lang)
        {
            if (!openWebPage("http://gulasidorna.eniro.se" + id))
                return new UCClient.dbResult("FAILURE", "NOTAVAILABLE", String.Format("Contact address not supported: {0}", id));
            return errSuccess;
        }
        /// <summary>
        /// Only absolute http or https addresses reach Process.Start, which hands the URL to the
        /// shell's default handler. For example, a ShowURI of "about:" plus an error message has
        /// scheme "about" and returns false, so the caller reports NOTAVAILABLE.
        /// </summary>
        private static bool openWebPage(string address)
        {
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return false;
            Process.Start(uri.AbsoluteUri);
            return true;
        }
        /// <summary>
        /// Fetches the record by id, takes the entry's HTML alternate link and opens that page.
        /// </summary>
        protected UCClient.dbResult actShowContactCH(string id)
        {
            WebClient wc = new WebClient();
            String uri = "http://tel.search.ch/api/?key=" + m_config.get_Value("APIKey", "YOUR_TEL_SEARCH_API_KEY").ToString() + "&id=" + id;
            String response = wc.DownloadString(uri);

            XmlDocument ret = new XmlDocument();
            XmlNamespaceManager mgr = new XmlNamespaceManager(ret.NameTable);
            mgr.AddNamespace("atom", "http://www.w3.org/2005/Atom");
            ret.LoadXml(response);
            // The uri variable is reused to hold the page link. Only the atom prefix is registered
            // because no tel element is queried here.
            uri = ret.SelectSingleNode("atom:feed/atom:entry/atom:link[@rel='alternate' and @type='text/html']", mgr).Attributes["href"].Value;

            if (!openWebPage(uri))
                return new UCClient.dbResult("FAILURE", "NOTAVAILABLE", String.Format("Contact address not supported: {0}", uri));

            return errSuccess;
        }
        protected override UCClient.dbResult actShowContact(string id, UCClient.dbPacket vars)
        {
            // Locale comes from the call's vars, then from configuration, and finally defaults to
            // "en-UK". It must contain a hyphen; with none, LastIndexOf returns -1 and Substring
            // throws ArgumentOutOfRangeException.
            string locale = vars.get_Value("Locale", m_config.get_Value("Locale", "en-UK")).ToString();
            // The language is everything before the last hyphen, so "fr-BE" gives "fr".
            string lang = locale.Substring(0, locale.LastIndexOf('-'));
            // Country is everything after the first hyphen. "fr-BE" gives "BE", but "de-Latn-CH"
            // gives "Latn-CH", which falls to the unsupported-country result.
            string country = locale.Substring(locale.IndexOf('-') + 1);

            switch (country.ToUpper())
            {
                case "CH":  // Switzerland
                    return actShowContactCH(id);
                case "SE":  // Sweden
                    return actShowContactSE(id, lang);
                case "BE":  // Belgium
                    // Belgian ids are already full URLs, so they are opened as they are.
                    return actShowContactURL(id);
                default:
                    return new UCClient.dbResult("FAILURE", "NOTAVAILABLE", String.Format("Pop country not supported: {0}", country));
            }
        }
        /// <summary>
        /// Opens id directly, and reports NOTAVAILABLE when openWebPage rejects it.
        /// </summary>
        private UCClient.dbResult actShowContactURL(string id)
        {
            if (!openWebPage(id))
                return new UCClient.dbResult("FAILURE", "NOTAVAILABLE", String.Format("Contact address not supported: {0}", id));
            return errSuccess;
        }
        /// <summary>
        /// Each call hands out one mapped entry and advances cacheIndex. For example, with a
        /// 10-entry page and cacheIndex at 10, the next page is fetched from cacheNext, the index
        /// is reset, entry 0 is returned and the index becomes 1.
        /// </summary>
        protected override UCClient.dbResult cacheRecord()
        {
            if (!m_config.get_Value("Locale", "").ToString().EndsWith("-CH"))
                throw new NotImplementedException();

            WebClient wc;
            string response;
            XmlDocument doc;
            UCClient.dbPacket ret;

            if (cacheEntries == null || cacheEntries.Count <= cacheIndex)
            {
                // The last page had no next link, so every record has been handed out.
                if (cacheNext == "")
                    return new UCClient.dbResult("FAILURE", "NODATA", "No more records");
                wc = new WebClient();
                response = wc.DownloadString(cacheNext);

                doc = new XmlDocument();
                doc.LoadXml(response);
                // cacheNS from cacheStart resolves the prefixes on this newly loaded page as well.
                cacheEntries = doc.SelectNodes("atom:feed/atom:entry", cacheNS);
                cacheIndex = 0;
                // The last page has no next link, which leaves cacheNext empty.
                cacheNext = doc.CreateNavigator().Evaluate("string(atom:feed/atom:link[@rel='next']/@href)", cacheNS).ToString();
            }
            // Uses the same mapping as getContactDataCH, so cached records and looked-up records
            // carry the same fields.
            ret = getContactForCacheCH(cacheEntries[cacheIndex], cacheNS);
            cacheIndex++;

            return new UCClient.dbResult("SUCCESS", ret);
        }
        /// <summary>
        /// Builds an "entry" packet from a Swiss feed entry. Any missing tel field becomes "". The
        /// keys are backslash paths, the same form testResult reads with get_SubPacket.
        /// </summary>
        private UCClient.dbPacket getContactForCacheCH(XmlNode entry, XmlNamespaceManager mgr)
        {
            UCClient.dbPacket ret = new UCClient.dbPacket("entry");
            ret.set_Value("Id", null, xmlGetInnerText(entry, "tel:id", mgr, ""));

            try
            {
                // When the entry has no HTML alternate link, the chained lookup throws and the
                // catch stores "about:" plus the message. openWebPage later rejects that value.
                ret.set_Value("ShowURI", null, entry.SelectSingleNode("atom:link[@rel='alternate' and @type='text/html']", mgr).Attributes["href"].Value);
            }
            catch (Exception ex)
            {
                ret.set_Value("ShowURI", null, "about:" + ex.Message);
            }
            // Only a tel:type of "Organisation" gives Company; any other value, including a
            // missing one, gives Contact.
            ret.set_Value("ContactType", null, xmlGetInnerText(entry, "tel:type", mgr, "") == "Organisation" ? "Company" : "Contact");
            if (ret.get_Value("ContactType", null).ToString() == "Contact")
            {
                // The first name and name are joined by a space and trimmed, so a missing first
                // name leaves just the name.
                ret.set_Value("ContactName", null, (xmlGetInnerText(entry, "tel:firstname", mgr, "") + " " + xmlGetInnerText(entry, "tel:name", mgr, "")).Trim());
            }
            else
            {
                ret.set_Value("CompanyName", null, xmlGetInnerText(entry, "tel:name", mgr, ""));
            }
            ret.set_Value("Telephone\\Phone1", null, xmlGetInnerText(entry, "tel:phone", mgr, ""));
            // The street number comes before the street, and the pair is trimmed when either part
            // is empty.
            ret.set_Value("Address\\Main\\Address1", null, (xmlGetInnerText(entry, "tel:streetno", mgr, "") + " " + xmlGetInnerText(entry, "tel:street", mgr, "")).Trim());
            ret.set_Value("Address\\Main\\City", null, xmlGetInnerText(entry, "tel:city", mgr, ""));
            // The canton is stored as State and the zip code as PostalCode.
            ret.set_Value("Address\\Main\\State", null, xmlGetInnerText(entry, "tel:canton", mgr, ""));
            ret.set_Value("Address\\Main\\PostalCode", null, xmlGetInnerText(entry, "tel:zip", mgr, ""));
            ret.set_Value("Email", null, xmlGetInnerText(entry, "tel:extra[@type='email']", mgr, ""));
            ret.set_Value("Website", null, xmlGetInnerText(entry, "tel:extra[@type='website']", mgr, ""));

            return ret;
        }
        #endregion

        /// <summary>
        /// Shows the configuration dialog modally. cfg is reassigned to the dialog's Config only
        /// when the result is OK; any other result leaves the caller's reference as it was.
        /// </summary>
        protected override DialogResult configure(ref UCClient.dbPacket cfg)
        {
            frmCfgND dlgConfiguration = new frmCfgND();
            dlgConfiguration.Config = cfg;
            DialogResult dr = dlgConfiguration.ShowDialog();
            if (dr == DialogResult.OK)
                cfg = dlgConfiguration.Config;
            return dr;
        }

        /// <summary>
        /// The single configuration page object that getProperty returns for "cfgND".
        /// </summary>
        cfgND pageND = new cfgND();

        /// <summary>
        /// Each div whose class starts with "result-item" and that has an h2 becomes an entity
        /// named entityType. Entities go into results, which is created on first use, and limit is
        /// decremented. limit is passed by ref so findBE can run its next search with what remains.
        /// At least one entity is added per page even if limit starts at 0, because the check comes
        /// after the decrement.
        /// </summary>
        void parseBE(String entityType, HtmlDocument resultat, ref int limit, ref UCClient.dbPacket results)
        {

            UCClient.dbPacket entity, result;
            // SelectNodes returns null when nothing matches, which is why the query is checked
            // before the loop.
            if (resultat.DocumentNode.SelectNodes("//div[starts-with(@class,'result-item')]") != null)
                foreach (HtmlNode row in resultat.DocumentNode.SelectNodes("//div[starts-with(@class,'result-item')]"))
                {
                    HtmlNode name = row.SelectSingleNode("div/div/h2");
                    string telLabel = "";
                    if (name != null)
                    {
                        entity = new UCClient.dbPacket(entityType);
                        // The name link sits either in a span inside the h2 or directly under it.
                        HtmlNode link = name.SelectSingleNode("span/a");
                        if (link == null) link = name.SelectSingleNode("a");
                        if (link != null)
                        {
                            // The relative href is prefixed with a fixed site path, giving the
                            // absolute URL that getContactDataBE and actShowContactURL accept.
                            entity.set_Value("Id", null, "http://infobel.com/en/Belgium/" + link.GetAttributeValue("href", ""));
                            // Business pages keep the name in a span inside the link; the "result"
                            // and "person" calls take the link's whole text.
                            if (entityType == "business")
                                entity.set_Value("CompanyName", null, HtmlEntity.DeEntitize(link.SelectSingleNode("span").InnerText));
                            else
                                entity.set_Value("ContactName", null, HtmlEntity.DeEntitize(link.InnerText));
                        }
                        HtmlNode infos = row.SelectSingleNode("div/div/ul");
                        if (infos != null)
                        {
                            // Two page layouts are handled. Without result-zone blocks, the city
                            // and phone rows are li elements; with them, the address is in strong
                            // and the phones are in table rows.
                            HtmlNodeCollection details = infos.SelectNodes("div[@class='result-box-col']/div[@class='result-zone']");
                            if (details == null)
                            {
                                entity.set_Value("Address\\Business\\City", null, HtmlEntity.DeEntitize(infos.SelectSingleNode("li[@class='adr']/div/span[@class='locality']").InnerText));

                                details = infos.SelectNodes("li/div[@class='data tel']");
                                if (details != null)
                                {
                                    foreach (HtmlNode item in details)
                                    {
                                        // The label is the preceding sibling's text with its last
                                        // character removed, so "Tel:" gives "Tel". When it is
                                        // empty, the label is read from a comment between "TYPE="
                                        // and "-->"; for example "<!--TYPE=Fax-->" would give
                                        // "Fax".
                                        telLabel = item.PreviousSibling.InnerText.Trim();
                                        if (telLabel != "")
                                        {
                                            telLabel = telLabel.Remove(telLabel.Length - 1);
                                        }
                                        else
                                        {
                                            telLabel = item.ChildNodes[1].ChildNodes[1].InnerText;
                                            telLabel = telLabel.Substring(telLabel.IndexOf("TYPE=") + 5);
                                            telLabel = telLabel.Substring(0, telLabel.IndexOf("-->"));
                                        }
                                        if (telLabel != "Email")
                                        {
                                            // The label is cut at the first '/', '\' or '*', so
                                            // "Tel/Fax" becomes "Tel" before it is used as a
                                            // packet name.
                                            int pos = telLabel.IndexOfAny(new char[] { '/', '\\', '*' });
                                            if (pos != -1)
                                                telLabel = telLabel.Substring(0, pos);
                                            // Each number becomes a child packet named by its
                                            // label under the entity's Telephone packet, so
                                            // several numbers can coexist.
                                            result = new UCClient.dbPacket(telLabel);
                                            result.InnerText = HtmlEntity.DeEntitize(item.InnerText.Trim());
                                            entity.get_SubPacket("Telephone", true).Append(result);
                                        }

                                        else if (item.ChildNodes[1].FirstChild.Name != "a")
                                        {
                                            entity.set_Value("Email", null, HtmlEntity.DeEntitize(item.ChildNodes[1].FirstChild.InnerText.Trim()));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (HtmlNode item in details)
                                {
                                    // The strong element's text is stored as the whole
                                    // Address\Main value.
                                    if (item.SelectSingleNode("strong") != null)
                                        entity.set_Value("Address\\Main", null, HtmlEntity.DeEntitize(item.SelectSingleNode("strong").InnerText));
                                    int phoneRows = 0;
                                    HtmlNodeCollection nums = item.SelectNodes("table/tr");
                                    if (nums != null)
                                    {
                                        // A leading comment such as "<!--PHONELIST/@COUNT = 2-->"
                                        // gives the phone row count. The 23-character prefix is
                                        // skipped and the digits up to the next '-' are parsed, so
                                        // this example yields 2. Without that comment, every row
                                        // counts as a phone row.
                                        if (!(item.FirstChild != null && item.FirstChild.Name == "#comment" && item.FirstChild.InnerText.StartsWith("<!--PHONELIST/@COUNT = ") && int.TryParse(item.FirstChild.InnerText.Substring(23, item.FirstChild.InnerText.IndexOf('-', 24) - 23), out phoneRows)))
                                            phoneRows = nums.Count;
                                        for (int i = 0; i < phoneRows; i++)
                                        {
                                            // The label is the first cell minus its last
                                            // character. If that is empty, it is taken from the
                                            // comment in the second cell, and if there is none, it
                                            // is "Phone".
                                            telLabel = nums[i].ChildNodes[0].InnerText.Trim();
                                            if (telLabel != "")
                                            {
                                                telLabel = telLabel.Remove(telLabel.Length - 1);
                                            }
                                            else if (nums[i].ChildNodes[1].ChildNodes.Count > 1)
                                            {
                                                telLabel = nums[i].ChildNodes[1].ChildNodes[1].InnerText;
                                                telLabel = telLabel.Substring(telLabel.IndexOf("TYPE=") + 5);
                                                telLabel = telLabel.Substring(0, telLabel.IndexOf("-->"));
                                            }
                                            else
                                            {
                                                telLabel = "Phone";
                                            }
                                            int pos = telLabel.IndexOfAny(new char[] { '/', '\\', '*' });
                                            if (pos != -1)
                                                telLabel = telLabel.Substring(0, pos);
                                            // Rows labelled Email or Web are not added as phones.
                                            // When their value is not a link, its text is stored
                                            // in Email.
                                            if (telLabel != "Email" && telLabel != "Web")
                                            {
                                                result = new UCClient.dbPacket(telLabel);
                                                result.InnerText = HtmlEntity.DeEntitize(nums[i].ChildNodes[1].FirstChild.InnerText.Trim());
                                                entity.get_SubPacket("Telephone", true).Append(result);
                                            }
                                            else if (nums[i].ChildNodes[1].FirstChild.Name != "a")
                                            {
                                                entity.set_Value("Email", null, HtmlEntity.DeEntitize(nums[i].ChildNodes[1].ChildNodes[0].InnerText.Trim()));
                                            }
                                        }
                                        // Rows past the counted phones are only checked for a
                                        // literal "Email:" label.
                                        for (int i = phoneRows; i < nums.Count; i++)
                                        {
                                            if (nums[i].ChildNodes[0].InnerText.Trim() == "Email:" && nums[i].ChildNodes[1].FirstChild.Name != "a")
                                            {
                                                entity.set_Value("Email", null, HtmlEntity.DeEntitize(nums[i].ChildNodes[1].FirstChild.InnerText.Trim()));
                                            }
                                        }
                                    }
                                }
                            }
                            // The logo image's src is prefixed with the site host and stored as
                            // Photo, which getPicture can then download.
                            infos = infos.SelectSingleNode("div[@class='result-box-col result-picture']");
                            if (infos != null)
                            {
                                infos = infos.SelectSingleNode("span[@class='LogoType']/img");
                                if (infos != null)
                                    entity.set_Value("Photo", null, HtmlEntity.DeEntitize("http://infobel.com" + infos.GetAttributeValue("src", "")));
                            }
                        }
                        // results is created only when the first entity is found, so callers read
                        // null as no hits.
                        if (results == null)
                        {
                            results = new UCClient.dbPacket("Entities");
                        }
                        results.SubPackets.Add(entity);
                        --limit;
                        if (limit <= 0)
                            break;
                    }
                }
        }
        /// <summary>
        /// Next-page URL of the Swiss feed being cached, or "" when there is none; cacheRecord
        /// treats "" as the end of the data.
        /// </summary>
        string cacheNext = "";
        /// <summary>
        /// Six language codes are matched case-insensitively and placed in the site path as given;
        /// any other code falls back to the English path.
        /// </summary>
        private string urlWithLangBE(string lang)
        {
            switch (lang.ToLower())
            {
                case "en":
                case "fr":
                case "es":
                case "de":
                case "nl":
                case "it":
                    return string.Format("http://www.infobel.com/{0}/belgium/", lang);
                default:
                    return "http://www.infobel.com/en/belgium/";
            }
        }

        /// <summary>
        /// A phone number runs only the reverse lookup. Otherwise, when what is empty, the person
        /// search runs first and the business search runs with whatever limit remains. For example,
        /// limit 5 with 3 people found leaves 2 for businesses. All hits share one Entities packet.
        /// </summary>
        private UCClient.dbResult findBE(string tel, string who, string where, string what, string lang, int limit)
        {
            string url = urlWithLangBE(lang);
            UCClient.dbPacket results = null;
            if (tel != "")
            {
                HtmlDocument resultat = new HtmlDocument();
                resultat.OptionReadEncoding = false;
                // tel reaches this point as digits only from find, so it is inserted without
                // encoding.
                WebRequest req = WebRequest.Create(string.Format("{0}inverse.aspx?qPhone={1}", url, tel));
                WebResponse resp = req.GetResponse();
                try { resultat.Load(resp.GetResponseStream(), Encoding.Default); }
                finally { resp.Close(); }
                parseBE("result", resultat, ref limit, ref results);
            }
            else
            {
                if (what == "")
                {
                    HtmlDocument resultat = new HtmlDocument();
                    resultat.OptionReadEncoding = false;
                    string fname = "", lname = who;
                    // who is split at the first space into first and last name; a single word
                    // is the last name.
                    if (who.IndexOf(' ') != -1)
                    {
                        // "Jan de Vries" gives the first name "Jan" and the last name "de Vries".
                        fname = who.Substring(0, who.IndexOf(' '));
                        lname = who.Substring(who.IndexOf(' ') + 1);
                    }
                    WebRequest req = WebRequest.Create(string.Format("{0}people.aspx?qlastname={1}&qfirstname={2}&qcity={3}", url, HttpUtility.UrlEncode(lname), HttpUtility.UrlEncode(fname), HttpUtility.UrlEncode(where)));
                    WebResponse resp = req.GetResponse();
                    try { resultat.Load(resp.GetResponseStream(), Encoding.Default); }
                    finally { resp.Close(); }
                    parseBE("person", resultat, ref limit, ref results);
                }
                if (limit > 0)
                {
                    HtmlDocument resultat = new HtmlDocument();
                    resultat.OptionReadEncoding = false;
                    // The business search uses the whole who as the name and what as the activity,
                    // and it also runs when only what is given.
                    WebRequest req = WebRequest.Create(string.Format("{0}business.aspx?qNace={1}&qLastnameb={2}&qCityb={3}", url, HttpUtility.UrlEncode(what), HttpUtility.UrlEncode(who), HttpUtility.UrlEncode(where)));
                    WebResponse resp = req.GetResponse();
                    try { resultat.Load(resp.GetResponseStream(), Encoding.Default); }
                    finally { resp.Close(); }
                    parseBE("business", resultat, ref limit, ref results);
                }
            }
            if (results != null)
            {
                UCClient.dbPacket packet = new UCClient.dbPacket("packet", "");
                packet.SubPackets.Add(results);
                return new UCClient.dbResult("SUCCESS", packet);
            }
            else
                return new UCClient.dbResult("FAILURE", "NODATA");
        }

        /// <summary>
        /// Telephone is reduced to its digits, so "+41 (0)44 123" becomes "41044123". MaxRows
        /// defaults to 1. The country is taken from the locale just as in actShowContact.
        /// </summary>
        protected override UCClient.dbResult find(UCClient.dbPacket vars)
        {
            string locale = vars.get_Value("Locale", m_config.get_Value("Locale", "en-UK")).ToString();
            string lang = locale.Substring(0, locale.LastIndexOf('-'));
            string country = locale.Substring(locale.IndexOf('-') + 1);
            StringBuilder sb = new StringBuilder();
            foreach (char ch in vars.get_Value("Telephone", "").ToString())
            {
                if (ch >= '0' && ch <= '9')
                    sb.Append(ch);
            }
            string sTel = sb.ToString();
            string sWho = vars.get_Value("Who", "").ToString();
            string sWhere = vars.get_Value("Where", "").ToString();
            string sWhat = vars.get_Value("What", "").ToString();
            switch (country.ToUpper())
            {
                case "CH":  // Switzerland
                    return findCH(sWho, sWhere, sWhat, sTel, Convert.ToInt32(vars.get_Value("MaxRows", 1)));
                case "BE":  // Belgium
                    return findBE(sTel, sWho, sWhere, sWhat, lang, Convert.ToInt32(vars.get_Value("MaxRows", 1)));
                case "SE":  // Sweden
                    return findSE(sTel, sWho, sWhere, sWhat, Convert.ToInt32(vars.get_Value("MaxRows", 1)));
                default:
                    return new UCClient.dbResult("FAILURE", "NOTAVAILABLE", String.Format("Search country not supported: {0}", country));
            }
        }
        /// <summary>
        /// The limit is capped at 200. The query sends where, then either the phone digits or who
        /// and what, then maxnum. Pages are followed through their next links until the limit is
        /// reached or no next link remains; for example, a limit of 30 with 10 entries per page
        /// reads 3 pages.
        /// </summary>
        protected UCClient.dbResult findCH(string sWho, string sWhere, string sWhat, string sTel, int iLimit)
        {
            UCClient.dbPacket ret = null;
            Int32 count = 0;
            if (iLimit > 200)
                iLimit = 200;

            WebClient wc = new WebClient();
            String uri = "http://tel.search.ch/api/?key=" + m_config.get_Value("APIKey", "YOUR_TEL_SEARCH_API_KEY").ToString() + "&wo=" + HttpUtility.UrlEncode(sWhere) + "&was=";

            if (sTel != "")
                uri += sTel;
            else
                uri += HttpUtility.UrlEncode(sWho) + "+" + HttpUtility.UrlEncode(sWhat);
            uri = uri + "&maxnum=" + iLimit;

            String response = wc.DownloadString(new System.Uri(uri));

            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
            mgr.AddNamespace("atom", "http://www.w3.org/2005/Atom");
            mgr.AddNamespace("tel", "http://tel.search.ch/api/spec/result/1.0/");
            doc.LoadXml(response);
            XmlNode feed = doc.SelectSingleNode("atom:feed", mgr);
            do
            {
                foreach (XmlNode entry in feed.SelectNodes("atom:entry", mgr))
                {
                    UCClient.dbPacket contact = new UCClient.dbPacket("entry");
                    contact.set_Value("Id", null, xmlGetInnerText(entry, "tel:id", mgr, ""));
                    try
                    {
                        contact.set_Value("ShowURI", null, entry.SelectSingleNode("atom:link[@rel='alternate' and @type='text/html']", mgr).Attributes["href"].Value);
                    }
                    catch (Exception ex)
                    {
                        contact.set_Value("ShowURI", null, "about:" + ex.Message);
                    }
                    // This mapping is lighter than getContactForCacheCH: it holds no street,
                    // canton, zip or website.
                    contact.set_Value("ContactType", null, xmlGetInnerText(entry, "tel:type", mgr, "") == "Organisation" ? "Company" : "Contact");
                    if (contact.get_Value("ContactType", null).ToString() == "Contact")
                    {
                        contact.set_Value("ContactName", null, (xmlGetInnerText(entry, "tel:firstname", mgr, "") + " " + xmlGetInnerText(entry, "tel:name", mgr, "")).Trim());
                    }
                    else
                    {
                        contact.set_Value("CompanyName", null, xmlGetInnerText(entry, "tel:name", mgr, ""));
                    }
                    contact.set_Value("Telephone\\Phone1", null, xmlGetInnerText(entry, "tel:phone", mgr, ""));
                    contact.set_Value("Address\\Main\\City", null, xmlGetInnerText(entry, "tel:city", mgr, ""));
                    contact.set_Value("Email", null, xmlGetInnerText(entry, "tel:extra[@type='email']", mgr, ""));
                    if (ret == null)
                    {
                        ret = new UCClient.dbPacket("Entities", "");
                    }
                    ret.SubPackets.Add(contact);
                    count++;

                    // This break ends the current page. The check after the loop then stops
                    // another page from being fetched.
                    if (count == iLimit)
                        break;
                }

                if (count >= iLimit)
                    break;
                if (feed.SelectSingleNode("atom:link[@rel='next']", mgr) == null)
                    break;
                response = wc.DownloadString(new System.Uri(feed.SelectSingleNode("atom:link[@rel='next']", mgr).Attributes["href"].Value));
                // The next page is loaded into the same document, so mgr, built on its name table,
                // still resolves the prefixes.
                doc.LoadXml(response);
                feed = doc.SelectSingleNode("atom:feed", mgr);
            } while (count < iLimit);

            if (ret == null)
                return new UCClient.dbResult("FAILURE", "NODATA", "");
            else
            {
                UCClient.dbPacket packet = new UCClient.dbPacket("packet", "");
                packet.SubPackets.Add(ret);
                return new UCClient.dbResult("SUCCESS", packet);
            }
        }
        /// <summary>
        /// Compares the digits of each number. It returns true when neither test has digits, or
        /// when found's digits end with either test's digits. Tests longer than 4 digits lose
        /// leading zeros first: found "+41 44 123 45 67" gives "41441234567", and test "044 123 45
        /// 67" gives "441234567", which matches.
        /// </summary>
        bool telMatch(string found, string test, string test2)
        {
            string fval = "", tval = "", tval2 = "";
            foreach (char ch in found)
            {
                if (ch >= '0' && ch <= '9')
                    fval += ch;
            }
            foreach (char ch in test)
            {
                if (ch >= '0' && ch <= '9')
                    tval += ch;
            }
            foreach (char ch in test2)
            {
                if (ch >= '0' && ch <= '9')
                    tval2 += ch;
            }
            if (tval == "" && tval2 == "")
                return true;
            if (tval.Length > 4)
                tval = tval.TrimStart('0');
            if (tval2.Length > 4)
                tval2 = tval2.TrimStart('0');
            if ((tval != "" && fval.EndsWith(tval)) || (tval2 != "" && fval.EndsWith(tval2)))
                return true;
            return false;
        }

        /// <summary>
        /// The phone criterion uses tel's digits. When tel has none, digits found in who serve as
        /// the phone instead, and the name check is then waived. Each criterion that is supplied
        /// must match for the result to be true.
        /// </summary>
        bool testResult(UCClient.dbPacket p, string tel, string who, string where)
        {
            // make sure there is at least one number matching, plus one name (person or company) and the where field in the address
            bool foundTel = false;
            bool foundWho = false;
            bool foundWhere = false;
            string actualTel = "", whoTel = "";
            foreach (char ch in tel)
            {
                if (ch >= '0' && ch <= '9')
                    actualTel += ch;
            }
            // Leading zeros are dropped only from numbers longer than 4 digits, so a short number
            // such as "0123" keeps its zero.
            if (actualTel.Length > 4)
                actualTel = actualTel.TrimStart('0');
            if (actualTel == "")
                foreach (char ch in who)
                {
                    if (ch >= '0' && ch <= '9')
                        whoTel += ch;
                }
            if (whoTel.Length > 4)
                whoTel = whoTel.TrimStart('0');

            if (actualTel != "" || whoTel != "")
            {
                foreach (UCClient.dbPacket subp in p.get_SubPackets("Telephone"))
                {
                    string entryTel = "";
                    // Reads the Tel value of each Telephone child and compares its digits by
                    // suffix.
                    foreach (char ch in subp.get_Value("Tel", "").ToString())
                    {
                        if (ch >= '0' && ch <= '9')
                            entryTel += ch;
                    }
                    if (actualTel != "")
                    {
                        if (entryTel.EndsWith(actualTel))
                        {
                            foundTel = true;
                            break;
                        }
                    }
                    if (whoTel != "")
                    {
                        if (entryTel.EndsWith(whoTel))
                        {
                            foundTel = true;
                            break;
                        }
                    }
                }
            }
            if (who != "")
            {
                // The name matches as a case-insensitive substring of either ContactName or
                // CompanyName.
                if (p.get_Value("ContactName", "").ToString().IndexOf(who, StringComparison.CurrentCultureIgnoreCase) != -1)
                    foundWho = true;
                if (p.get_Value("CompanyName", "").ToString().IndexOf(who, StringComparison.CurrentCultureIgnoreCase) != -1)
                    foundWho = true;
            }
            if (where != "")
            {
                // where must appear case-insensitively in the text of some child of the main
                // address.
                foreach (UCClient.dbPacket subp in p.get_SubPacket("Address\\Main", false).SubPackets)
                {
                    if (subp.InnerText.IndexOf(where, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        foundWhere = true;
                        break;
                    }
                }
            }
            if (actualTel != "" || whoTel != "")
            {
                if (!foundTel)
                    return false;
            }
            if (who != "" && whoTel == "" && !foundWho)
                return false;
            if (where != "" && !foundWhere)
                return false;
            return true;
        }
        /// <summary>
        /// tel, who and what are joined by '+' into a single search path, followed by where. Each
        /// hit with a non-empty header link becomes a "hit" entity: its Id is the href that
        /// actShowContactSE opens, and it carries the name, logo, phones and locality.
        /// </summary>
        UCClient.dbResult findSE(string tel, string who, string where, string what, int limit)
        {
            HtmlDocument resultat = new HtmlDocument();
            // Here the page's declared charset, together with byte-order-mark detection in Load,
            // chooses the decoding.
            resultat.OptionReadEncoding = true;
            // An empty collection, not null, when a result list has no hits or an entry no phones.
            resultat.OptionEmptyCollection = true;
            WebRequest req = WebRequest.Create(string.Format("http://gulasidorna.eniro.se/hitta:{0}+{1}+{2}/{3}", tel, HttpUtility.UrlEncode(who), HttpUtility.UrlEncode(what), HttpUtility.UrlEncode(where)));
            WebResponse resp = req.GetResponse();
            resultat.Load(resp.GetResponseStream(), true);
            resp.Close();

            UCClient.dbPacket results = null;
            int nbrows = 0;

            // corps de page du résultat : //div[@class='resultpage']/div[@class='colmask']/div[@class='colmid']/div[@class='colright']/div[@class='col1wrap']/div[@class='col1pad']/div[@class='col1']/div[@id='result-list']
            HtmlNode resultList = resultat.DocumentNode.SelectSingleNode("//div[@class='resultpage']/div[@class='colmask']/div[@class='colmid']/div[@class='colright']/div[@class='col1wrap']/div[@class='col1pad']/div[@class='col1']/div[@id='result-list']");
            if (resultList != null)
            {
                foreach (HtmlNode row in resultList.SelectNodes("div[starts-with(@class,'hit ')]"))
                {
                    // The check runs before each row, so a limit of 0 returns NODATA. This differs
                    // from parseBE, which keeps one hit.
                    if (nbrows >= limit)
                        break;

                    UCClient.dbPacket entity = null;
                    HtmlNode nod2 = row.SelectSingleNode("div[@class='row body']/div[@class='column grid-64']/div[@class='row header']/div[@class='column grid-64']");
                    if (nod2 != null)
                    {
                        HtmlNode link = nod2.SelectSingleNode("h2/a");
                        // Hits without an href are skipped and do not count toward the limit.
                        if (link.GetAttributeValue("href", "") != "")
                        {
                            entity = new UCClient.dbPacket("hit");
                            entity.set_Value("Id", null, link.GetAttributeValue("href", ""));
                            entity.set_Value("CompanyName", null, link.InnerText);
                            link = row.SelectSingleNode("div[@class='row body']/div[@class='column grid-13']/div[@class='row']/div[@class='column grid-13']/a/img[@class='logo']");
                            if (link != null)
                            {
                                entity.set_Value("Photo", null, link.GetAttributeValue("src", ""));
                            }
                            nod2 = row.SelectSingleNode("div[@class='row body']/div[@class='column grid-64']/div[@class='row']/div[@class='column grid-49']/div[@class='row adr-row']/div[@class='column grid-19']/ul");
                            if (nod2 != null)
                            {
                                foreach (HtmlNode telItem in nod2.SelectNodes("li[@class='tel']"))
                                {
                                    // Each phone packet is named after the title span's text and
                                    // holds the value span's text.
                                    UCClient.dbPacket phone = new UCClient.dbPacket(telItem.SelectSingleNode("span[@class='title']").InnerText);
                                    phone.InnerText = telItem.SelectSingleNode("span[@class='value']").InnerText;
                                    entity.get_SubPacket("Telephone", true).Append(phone);
                                }
                                link = nod2.SelectSingleNode("li[@class='adr-wrap']/strong");
                                if (link != null)
                                {
                                    nod2 = link.SelectSingleNode("span[@class='locality']");
                                    if (nod2 != null)
                                    {
                                        // The locality is stored as Town under the main address.
                                        entity.set_Value("Address\\Main\\Town", null, nod2.InnerText);
                                    }
                                }
                            }
                            if (results == null)
                            {
                                results = new UCClient.dbPacket("Entities");
                            }
                            results.SubPackets.Add(entity);
                            ++nbrows;
                        }
                    }
                }
            }

            if (results != null)
            {
                UCClient.dbPacket packet = new UCClient.dbPacket("packet", "");
                packet.SubPackets.Add(results);
                return new UCClient.dbResult("SUCCESS", packet);
            }
            else
                return new UCClient.dbResult("FAILURE", "NODATA");
        }

        /// <summary>
        /// Property names are matched case-insensitively. "cfgnd" gives the configuration page,
        /// "capabilities" a packet with the text "Cache=No", and any other name gives null.
        /// </summary>
        protected override object getProperty(string name)
        {
            switch (name.ToLower())
            {
                case "cfgnd":
                    return pageND;

                case "capabilities":
                    return new UCClient.dbPacket("Capabilities", "Cache=No");
            }
            return null;
        }

        /// <summary>
        /// The lifecycle hooks do nothing, because every request builds its own client and
        /// document.
        /// </summary>
        protected override void initialize()
        {

        }

        protected override void load()
        {
        }

        protected override void unload()
        {
        }

    }
}
