/*
 * Looks up businesses through Google Maps' JSON output and turns each result into the host's
 * dbPacket contact format. find picks a regional host from the country code, findGoogleMaps builds
 * the query URL, getMarkers downloads and slices the response, and getPerson maps each marker to a
 * packet, which testResult then checks against the phone, name and place the caller gave. The JSON
 * is read by small string scanners (jsonSelectValue, jsonGetArray, jsonUnescape) that work on raw
 * text, not on a parsed tree. load fills the host list that find reads, so it must run before any
 * search. Stored Ids are place page URLs, which getContactData refetches and actShowContact opens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UCClient;
using System.Windows.Forms;
using System.Net;
using System.Web;
using System.Drawing;
using HtmlAgilityPack;

namespace addinNationalDirectories
{
    public class Google:ContactsBase
    {
        /// <summary>
        /// Regional host names filled by load. find scans them in order and takes the first whose
        /// end matches the country code, so this is null until load has run.
        /// </summary>
        string[] countries;

        protected override Image icon16
        {
            get { return addinNationalDirectories.Properties.Resources.Places16.ToBitmap(); }
        }

        protected override Image icon32
        {
            get { return addinNationalDirectories.Properties.Resources.Places32.ToBitmap(); }
        }

        protected override string name
        {
            get { return trans.Translate("Google Places"); }
        }

        /// <summary>
        /// The page Id in this XML is the same key that getProperty answers with the
        /// pagePoweredByGoogle instance.
        /// </summary>
        dbPacket _configControls = new dbPacket(XmlHelper.StringToElement("<ConfigurationControls><Page1><Id>cfgPoweredByGoogle</Id><Name>Disclaimer - Third Party Content</Name></Page1></ConfigurationControls>"));
        protected override dbPacket m_configurationControls
        {
            get { return _configControls; }
        }

        cfgPoweredByGoogle pagePoweredByGoogle = new cfgPoweredByGoogle();

        /// <summary>
        /// Treats type as an absolute image URL and downloads it through the default proxy. It
        /// returns null when type is not an absolute URL or when the request or decoding throws.
        /// </summary>
        protected override System.Drawing.Image getPicture(string type, string state)
        {
            Uri uri;
            Image img;
            if (Uri.TryCreate(type, UriKind.Absolute, out uri))
            {
                try
                {
                    WebRequest req = WebRequest.Create(uri);
                    req.Proxy = WebRequest.DefaultWebProxy;
                    // Image.FromStream needs its stream open for the image's whole lifetime, so
                    // the download is copied into a new Bitmap before the response and stream are
                    // disposed.
                    using (WebResponse resp = req.GetResponse())
                    using (Image download = Image.FromStream(resp.GetResponseStream()))
                        img = new Bitmap(download);
                }
                catch
                {
                    img = null;
                }
            }
            else
                return null;

            return img;
        }

        protected override dbResult actShowContact(string id, dbPacket vars)
        {
            Uri uri;
            // Only http and https Ids reach Process.Start, so a file path or another scheme is
            // never handed to the shell. Those Ids return FAILURE with NODATA instead.
            if (!Uri.TryCreate(id, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return new dbResult("FAILURE", "NODATA");
            System.Diagnostics.Process.Start(uri.AbsoluteUri);
            return errSuccess;
        }

        protected override DialogResult configure(ref dbPacket cfg)
        {
            // Returns OK without showing any UI and leaves cfg unchanged. The CountryCode that
            // find reads comes from m_config, and from the search vars when they carry one.
            return DialogResult.OK;
        }

        protected override dbResult find(dbPacket vars)
        {
            string googleUrl = "";
            // A CountryCode in the search vars overrides the configured one, and the configured
            // one defaults to "us".
            string countryCode = vars.get_Value("CountryCode",m_config.get_Value("CountryCode","us")).ToString();
            foreach (string country in countries)
            {
                if (countryCode != "" && country.EndsWith(countryCode, StringComparison.CurrentCultureIgnoreCase))
                {
                    googleUrl = "http://" + country;
                    break;
                }
            }
            // This fallback applies when no regional host matches: the code is empty, or a value
            // that no host ends with.
            if (googleUrl == "")
                googleUrl = "http://www.google.com";

            string cleanTel = "";
            // Keeps digits only, so "+44 (123) 456" becomes "44123456" in the query.
            foreach (char c in vars.get_Value("Telephone", "").ToString())
            {
                if (c >= '0' && c <= '9')
                    cleanTel += c;
            }

            // MaxRows defaults to 1, so a single contact comes back unless the caller asks for
            // more.
            return findGoogleMaps(googleUrl,cleanTel , vars.get_Value("Who", "").ToString(), vars.get_Value("What", "").ToString(), vars.get_Value("Where", "").ToString(), Convert.ToInt32(vars.get_Value("MaxRows", 1)), countryCode);

        }

        private bool telMatch(string found, string test, string test2)
        {
            string foundTel = "";
            string actualTel = "";
            string actualTel2 = "";
            foreach (char c in found)
            {
                if (c >= '0' && c <= '9')
                    foundTel += c;
            }
            foreach (char c in test)
            {
                if(c>='0' && c<='9')
                    actualTel+=c;
            }
            foreach (char c in test2)
            {
                if(c>='0' && c<='9')
                    actualTel2+=c;
            }
            if (actualTel == "" && actualTel2 == "")
                return true;
            if (actualTel.Length > 4)
                actualTel = actualTel.TrimStart('0');
            if (actualTel2.Length > 4)
                actualTel2 = actualTel2.TrimStart('0');

            if((actualTel != "" && foundTel.EndsWith(actualTel))||(actualTel2 != "" && foundTel.EndsWith(actualTel2)))
                return true;
            return false;
        }

        /// <summary>
        /// Splits a JSON array into the raw text of its top-level elements. It tracks brace depth,
        /// bracket depth and whether it is inside quotes, and cuts only at commas where all three
        /// are zero. Example: "[{a:1},{b:[2,3]}]" gives "{a:1}" and "{b:[2,3]}", because the comma
        /// inside [2,3] has a bracket depth of 1. Empty input gives an empty array.
        /// </summary>
        private string[] jsonGetArray(string json)
        {
            if (json == "")
                return new string[0];
            List<string> retStrings = new List<string>();
            string input = json;
            int braces = 0;
            int brackets = 0;
            int inquotes = 0;
            // The outer brackets are removed only when the text starts with '[', and the last
            // character is assumed to be the closing ']'.
            if(input[0]=='[')
            {
                input=input.Remove(0,1);
                input=input.Remove(input.Length-1);
            }
            int i = 0;
            while (i < input.Length)
            {
                // The counters restart for each element, because every cut happens at depth zero
                // outside quotes.
                braces=brackets=inquotes=0;
                for(;i<input.Length;i++)
                {
                    switch(input[i])
                    {
                        case '{':
                            braces++;
                            break;
                        case '}':
                            braces--;
                            break;
                        case '[':
                            brackets++;
                            break;
                        case ']':
                            brackets--;
                            break;
                        case '"':
                            inquotes=1-inquotes;
                            break;
                        // A backslash before a quote flips the quote state, and the quote itself
                        // flips it back. The net effect is that an escaped quote never ends a
                        // string.
                        case '\\':
                            if(input[i+1]=='"')
                                inquotes=1-inquotes;
                            break;
                    }
                    if(input[i]==','&&braces==0&&brackets==0&&inquotes==0)
                    {
                        // After each cut the consumed element and its comma are removed and i
                        // restarts at 0, so indices always count from the start of the remaining
                        // text.
                        retStrings.Add(input.Substring(0,i));
                        input=input.Remove(0,i+1);
                        i = 0;
                        break;
                    }
                }
            }
            // When the inner loop reaches the end without a cut, i equals the remaining length, so
            // this adds the whole remainder as the last element.
            retStrings.Add(input.Substring(0, i));
            return retStrings.ToArray();
        }

        /// <summary>
        /// Turns only \xHH sequences into the character with that code. Every other backslash
        /// sequence passes through unchanged. Example: "A\x26B" becomes "A&amp;B".
        /// </summary>
        private string jsonUnescape(string escaped)
        {
            string ret = "";
            for (int i = 0; i < escaped.Length; i++)
            {
                if (escaped[i] == '\\' && escaped[i + 1] == 'x')
                {
                    ret+=(char)Convert.ToByte(escaped.Substring(i + 2, 2),16);
                    // The added 3 plus the loop's own increment skip all four characters of the
                    // \xHH sequence.
                    i += 3;
                }
                else
                    ret += escaped[i];
            }
            return ret;
        }

        /// <summary>
        /// Follows a slash-separated path of keys through nested objects and returns the value
        /// text, with its surrounding quotes removed and \x escapes decoded. It returns def when a
        /// key is not found. Example: for "{cid:"42",name:"Cafe"}" and path "name", the cid member
        /// is skipped at its top-level comma, "name" matches, and the result is Cafe. For
        /// "latlng/lat", the first step yields the inner object and the second reads lat from it.
        /// </summary>
        private string jsonSelectValue(string json, string path,string def)
        {
            string input = json;
            string name = "";
            string ret = "";
            int nextColon = 0;
            int braces = 0;
            int brackets = 0;
            int inquotes = 0;

            foreach (string nextName in path.Split('/'))
            {
                // Each path step strips one enclosing pair of braces, so the members of the
                // current object can be scanned as key:value text.
                if (input[0] == '{')
                    input = input.Substring(1, input.Length - 2);

                while (input != "")
                {
                    nextColon = input.IndexOf(':');
                    if (nextColon == -1)
                        return def;
                    // The key is the raw text before the first colon. It matches a path segment
                    // only when written exactly like it, with no quotes or spaces.
                    name = input.Substring(0, nextColon);
                    braces = brackets = inquotes = 0;
                    // nextColon is reused as the scan index. It stops at the member's top-level
                    // comma, or at the end of the text for the last member.
                    for (nextColon++; nextColon < input.Length; nextColon++)
                    {
                        switch (input[nextColon])
                        {
                            case '{':
                                braces++;
                                break;
                            case '}':
                                braces--;
                                break;
                            case '[':
                                brackets++;
                                break;
                            case ']':
                                brackets--;
                                break;
                            case '"':
                                inquotes = 1 - inquotes;
                                break;
                            case '\\':
                                if (input[nextColon + 1] == '"')
                                    inquotes = 1 - inquotes;
                                break;
                        }
                        if (input[nextColon] == ',' && braces == 0 && brackets == 0 && inquotes == 0)
                            break;
                    }
                    // On a match, the text is trimmed to just this member's value: first
                    // everything from its comma on is cut, then everything up to and including its
                    // key colon. The next path segment then works on that value.
                    if (name == nextName)
                    {
                        if (nextColon < input.Length)
                        {
                            input = input.Remove(nextColon);
                            input = input.Remove(0, input.IndexOf(':') + 1);
                        }
                        else
                            input = input.Remove(0, input.IndexOf(':') + 1);
                        break;
                    }
                    else
                    {
                        // A mismatch drops this member and its comma. If the member was the last
                        // one, the key is absent and def is returned.
                        if (nextColon < input.Length)
                            input = input.Remove(0, nextColon + 1);
                        else
                            return def;
                    }
                }
            }
            // A quoted value loses its first and last characters. Numbers, objects and arrays are
            // returned as raw text.
            if (input[0] == '\"')
                ret = input.Substring(1, input.Length - 2);
            else
                ret = input;
            return jsonUnescape(ret);
        }

        /// <summary>
        /// Builds a maps query from the phone digits, who and what, with near set to where or,
        /// failing that, the country code. It then fetches the markers and keeps those that pass
        /// testResult, up to limit. A limit of zero or below never equals the positive count, so
        /// every passing marker is kept.
        /// </summary>
        private dbResult findGoogleMaps(string url, string tel, string who, string what, string where, int limit,string near)
        {
            string req = url + "/maps?q=" + tel;
            // The "%20" separators are added only after a non-empty part. Example: tel "0123", who
            // "Bob", what "cafe" gives "q=0123%20Bob%20cafe", while an empty tel leaves
            // "q=Bob%20cafe".
            if (!req.EndsWith("="))
                req += "%20";
            req+= HttpUtility.UrlEncode(who);
            if (!req.EndsWith("%20"))
                req+= "%20";
            req += HttpUtility.UrlEncode(what);
            // A where value is URL-encoded, but the country code fallback is appended as it is.
            if (where != "")
                req += "&near=" + HttpUtility.UrlEncode(where);
            else
                req += "&near=" + near;
            req += "&output=json";
            string[] marks = getMarkers(req);

            int found = 0;

            dbPacket entities = null;
            foreach (string mark in marks)
            {
                dbPacket person = getPerson(url, mark);

                if (testResult(person, tel, who, where))
                {
                    if (entities == null)
                        entities = new dbPacket("Entities");
                    entities.SubPackets.Add(person);
                    found++;
                    if (found == limit)
                        break;
                }
            }
            // The Entities packet is created only for the first accepted marker, so a search where
            // nothing passes returns FAILURE with NODATA rather than an empty list.
            if (entities != null)
            {
                dbPacket ret = new dbPacket("packet");
                ret.SubPackets.Add(entities);
                return new dbResult("SUCCESS", ret);
            }

            return new dbResult("FAILURE", "NODATA");
        }

        /// <summary>
        /// Requests a maps JSON page and returns its markers as raw text, one per element.
        /// </summary>
        private string[] getMarkers(string req)
        {
            HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(req);
            httpWReq.Proxy = WebRequest.DefaultWebProxy;
            HttpWebResponse httpWResp = (HttpWebResponse)httpWReq.GetResponse();
            System.Text.Encoding enc;
            // The decoding follows the charset the response declares, and Encoding.Default is used
            // when it declares none.
            if (httpWResp.CharacterSet != ""){
                enc = System.Text.Encoding.GetEncoding(httpWResp.CharacterSet);
            }
            else
                enc = System.Text.Encoding.Default;

            System.IO.TextReader reader = new System.IO.StreamReader(httpWResp.GetResponseStream(), enc,true);
            string json = reader.ReadToEnd();
            httpWResp.Close();
            // jsonSelectValue strips an outer brace only when the text starts with '{', so the
            // first nine characters of the body are dropped before parsing.
            json = json.Substring(9);
            string[] marks = new string[0];
            string markers = jsonSelectValue(json, "overlays/markers","");
            // Only an array value is split. Any other value, or a missing markers path, gives an
            // empty array.
            if (markers != "" && markers[0] == '[')
                marks = jsonGetArray(markers);
            return marks;
        }

        /// <summary>
        /// Maps one marker to a contact packet whose Id is the place page on the host url.
        /// </summary>
        private dbPacket getPerson(string url, string mark)
        {
            dbPacket person = new dbPacket();
            // The Id is the place page URL on the same regional host. getContactData and
            // actShowContact both rely on this form.
            person.set_Value("Id", null, url + "/maps/place?cid=" + jsonSelectValue(mark, "cid",""));
            person.set_Value("CompanyName", null, jsonSelectValue(mark, "name",""));
            // Street is built from two marker fields joined by a space, so it is " " when both are
            // missing.
            person.set_Value(@"Address\Business\Street", null, jsonSelectValue(mark, "sxsn", "") + " " + jsonSelectValue(mark, "sxst", ""));
            person.set_Value(@"Address\Business\County", null, jsonSelectValue(mark, "sxpr", ""));
            person.set_Value(@"Address\Business\PostalCode", null, jsonSelectValue(mark, "sxpo", ""));
            person.set_Value(@"Address\Business\Country", null, jsonSelectValue(mark, "sxcn", ""));
            person.set_Value(@"Address\Business\Town", null, jsonSelectValue(mark, "sxct", ""));

            person.set_Value("Latitude", null, jsonSelectValue(mark, "latlng/lat", ""));
            person.set_Value("Longitude", null, jsonSelectValue(mark, "latlng/lng", ""));


            // Web, phones, photo and category come from the nested infoWindow object. When it is
            // absent, only the name, address and coordinates are set.
            string extra = jsonSelectValue(mark, "infoWindow","");
            if (extra != "")
            {
                person.set_Value("Web", null, jsonSelectValue(extra, "hp/actual_url", ""));
                string tels = jsonSelectValue(extra, "phones","");
                if (tels != "")
                {
                    int i = 1;
                    // Phones are stored as Telephone\Phone1, Phone2 and so on, in array order.
                    // testResult compares against these subpackets.
                    foreach (string tel1 in jsonGetArray(tels))
                    {
                        person.set_Value("Telephone\\Phone" + i, null, jsonSelectValue(tel1, "number", ""));
                        i++;
                    }
                }
                person.set_Value("Photo", null, jsonSelectValue(extra, "photoUrl",""));
                // Only the first cat2 element is used, and its name defaults to "Company". When
                // cat2 is absent, jsonGetArray receives "" and the loop does not run.
                foreach (string cat in jsonGetArray(jsonSelectValue(extra, "cat2","")))
                {
                    person.set_Value("ContactType", null, jsonSelectValue(cat, "name","Company"));
                    break;
                }
            }
            return person;
        }

        /// <summary>
        /// The Id is the place page URL that find stores; the place is fetched as JSON and mapped
        /// as a search marker is.
        /// </summary>
        protected override dbPacket getContactData(string id)
        {
            string[] marks = getMarkers(id + "&output=json");
            if (marks.Length == 0)
                return null;
            return getPerson(new Uri(id).GetLeftPart(UriPartial.Authority), marks[0]);
        }

        // Capabilities say Cache=No, so Google offers no cache.
        protected override dbResult cacheRecord()
        {
            throw new NotImplementedException();
        }

        protected override void cacheStart()
        {
            throw new NotImplementedException();
        }

        protected override void cacheStop()
        {
            throw new NotImplementedException();
        }

        private string cleanTel(string dirtyTel)
        {
            string cleaned = "";
            foreach (char c in dirtyTel)
            {
                if ((c >= '0' && c <= '9') || c == '+')
                    cleaned += c;
            }
            return cleaned;
        }

        /// <summary>
        /// Decides whether a mapped contact fits the search. Each criterion the caller gave must
        /// hold: the phone digits, the name text and the place text. Criteria left empty are
        /// ignored.
        /// </summary>
        private bool testResult(dbPacket person, string tel, string who, string where)
        {
            bool telFound = false;
            bool whoFound = false;
            bool whereFound = false;
            string actualTel = "";
            string whoTel = "";
            foreach (char c in tel)
            {
                if (c >= '0' && c <= '9')
                    actualTel += c;
            }
            // Leading zeros are dropped only from numbers longer than four digits, so "0123
            // 456789" becomes "123456789" and still matches a listed "+44 123 456789" by suffix.
            if (actualTel.Length > 4)
                actualTel = actualTel.TrimStart('0');
            // With no phone given, digits inside who are tried as a phone number, so a number
            // typed into the name field still matches.
            if (actualTel == "")
            {
                foreach (char c in who)
                {
                    if (c >= '0' && c <= '9')
                        whoTel += c;
                }
                if (whoTel.Length > 4)
                    whoTel = whoTel.TrimStart('0');
            }

            if (actualTel != "" || whoTel != "")
            {
                foreach (dbPacket phone in person.get_SubPacket("Telephone", false).SubPackets)
                {
                    string foundTel = "";
                    foreach (char c in phone.InnerText)
                    {
                        if (c >= '0' && c <= '9')
                            foundTel += c;
                    }
                    // A phone matches when any listed number's digits end with the searched
                    // digits. This lets a local number match one stored with a country prefix.
                    if ((actualTel != "" && foundTel.EndsWith(actualTel)) || (whoTel != "" && foundTel.EndsWith(whoTel)))
                    {
                        telFound = true;
                        break;
                    }
                }
            }

            // Name matching is a case-insensitive substring test against ContactName or
            // CompanyName.
            if (who != "")
            {
                if (person.get_Value("ContactName", "").ToString().IndexOf(who, StringComparison.CurrentCultureIgnoreCase) != -1)
                    whoFound = true;
                if (person.get_Value("CompanyName", "").ToString().IndexOf(who, StringComparison.CurrentCultureIgnoreCase) != -1)
                    whoFound = true;
            }

            // The place matches when any field under Address\Business contains where, ignoring
            // case.
            if (where != "")
            {
                foreach (dbPacket part in person.get_SubPacket("Address\\Business", false).SubPackets)
                {
                    if (part.InnerText.IndexOf(where, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        whereFound = true;
                        break;
                    }
                }
            }

            if ((actualTel != "" || whoTel != "") && !telFound)
                return false;
            // When who's digits were used as a phone, who is not also required to appear in the
            // name.
            if (who != "" && whoTel == "" && !whoFound)
                return false;
            if (where != "" && !whereFound)
                return false;
            return true;
        }

        protected override object getProperty(string name)
        {
            // Property names are matched case-insensitively. Capabilities reports Cache=No, and
            // the key for the disclaimer page returns that page's instance.
            switch (name.ToLower())
            {
                case "capabilities":
                    return new dbPacket("Capabilities", "Cache=No");
                case "cfgpoweredbygoogle":
                    return pagePoweredByGoogle;
                default:
                    return null;
            }
        }

        protected override void initialize()
        {
        }

        protected override void load()
        {
            // find takes the first host here whose end matches the country code, so the order of
            // this list decides ties.
            countries=new string[]{"www.google.ad",
"www.google.ae",
"www.google.am",
"www.google.as",
"www.google.at",
"www.google.az",
"www.google.ba",
"www.google.be",
"www.google.bg",
"www.google.bi",
"www.google.bs",
"www.google.by",
"www.google.ca",
"www.google.cd",
"www.google.cg",
"www.google.ci",
"www.google.cl",
"www.google.cn",
"www.google.co.bw",
"www.google.co.ck",
"www.google.co.cr",
"www.google.co.id",
"www.google.co.il",
"www.google.co.in",
"www.google.co.jp",
"www.google.co.ke",
"www.google.co.kr",
"www.google.co.ls",
"www.google.co.ma",
"www.google.co.nz",
"www.google.co.th",
"www.google.co.ug",
"www.google.co.uk",
"www.google.co.uz",
"www.google.co.ve",
"www.google.co.vi",
"www.google.co.za",
"www.google.co.zm",
"www.google.co.zw",
"www.google.com.af",
"www.google.com.ag",
"www.google.com.ai",
"www.google.com.ar",
"www.google.com.au",
"www.google.com.bd",
"www.google.com.bh",
"www.google.com.bn",
"www.google.com.bo",
"www.google.com.br",
"www.google.com.bz",
"www.google.com.co",
"www.google.com.cu",
"www.google.com.do",
"www.google.com.ec",
"www.google.com.eg",
"www.google.com.et",
"www.google.com.fj",
"www.google.com.gh",
"www.google.com.gi",
"www.google.com.gt",
"www.google.com.gy",
"www.google.com.hk",
"www.google.com.jm",
"www.google.com.ly",
"www.google.com.mx",
"www.google.com.my",
"www.google.com.na",
"www.google.com.nf",
"www.google.com.ng",
"www.google.com.ni",
"www.google.com.np",
"www.google.com.om",
"www.google.com.pa",
"www.google.com.pe",
"www.google.com.ph",
"www.google.com.pk",
"www.google.com.pr",
"www.google.com.py",
"www.google.com.qa",
"www.google.com.sa",
"www.google.com.sb",
"www.google.com.sg",
"www.google.com.sv",
"www.google.com.tj",
"www.google.com.uy",
"www.google.com.vc",
"www.google.com.vn",
"www.google.cz",
"www.google.de",
"www.google.dj",
"www.google.dk",
"www.google.dm",
"www.google.ee",
"www.google.fi",
"www.google.fm",
"www.google.fr",
"www.google.ge",
"www.google.gg",
"www.google.gl",
"www.google.gm",
"www.google.gp",
"www.google.gr",
"www.google.hn",
"www.google.hr",
"www.google.ht",
"www.google.hu",
"www.google.ie",
"www.google.im",
"www.google.is",
"www.google.it",
"www.google.it.ao",
"www.google.je",
"www.google.jo",
"www.google.kg",
"www.google.kh",
"www.google.ki",
"www.google.kz",
"www.google.la",
"www.google.li",
"www.google.lk",
"www.google.lt",
"www.google.lu",
"www.google.lv",
"www.google.md",
"www.google.mn",
"www.google.ms",
"www.google.mt",
"www.google.mu",
"www.google.mv",
"www.google.mw",
"www.google.nl",
"www.google.no",
"www.google.nr",
"www.google.nu",
"www.google.pl",
"www.google.pn",
"www.google.pt",
"www.google.ru",
"www.google.rw",
"www.google.sc",
"www.google.sh",
"www.google.sn",
"www.google.st",
"www.google.tk",
"www.google.tl",
"www.google.tm",
"www.google.to",
"www.google.tt",
"www.google.vg",
"www.google.vu",
"www.google.ws"
            };
        }

        protected override void unload()
        {
        }
    }
}
