/*
 * Runs real searches with Google and NationalDirectory against a local DirectoryServer fed from
 * directories.xml. DirectoryFixture starts that server once for the "directories" collection and
 * points WebRequest.DefaultWebProxy at it, so requests made through the default proxy reach it.
 * Each test loads a directory with a locale or country code through the Loaded helper. It then
 * searches and reads entities or contact data out of the returned packets.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Directories;
using UCClient;
using UCClient.Interfaces;
using Xunit;
using static addinNationalDirectories.Tests.ContactsBaseTests;

namespace addinNationalDirectories.Tests
{
	/// <summary>Starts the directory stand-in on a free port and points the process's web proxy at it.</summary>
	public class DirectoryFixture : IDisposable
	{
		/// <summary>
		/// The data file is looked up in the app domain's base directory, next to the test
		/// assembly, so it has to be present in the output folder.
		/// </summary>
		DirectoryServer server = new DirectoryServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories.xml"));

		public DirectoryFixture()
		{
			// Passing 0 lets the server choose a free port. Start returns that port, and the proxy
			// URL is built from it. DefaultWebProxy is static and holds for the whole process.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Start(0));
		}

		/// <summary>
		/// xUnit calls this once, after every test in the collection has finished.
		/// </summary>
		public void Dispose() { server.Stop(); }
	}

	/// <summary>
	/// This name must match the Collection attribute on DirectoryTests, or xUnit will not hand
	/// those tests the shared fixture.
	/// </summary>
	[CollectionDefinition("directories")]
	public class DirectoryCollection : ICollectionFixture<DirectoryFixture> { }

	[Collection("directories")]
	public class DirectoryTests
	{
		static dbPacket[] entities(dbResult r)
		{
			// The assertion text carries the code and message, so a failed search shows why it
			// failed. On success, the rows are the children of the Entities subpacket.
			Assert.True(r.Success, r.Code + " " + r.Message);
			return r.Data.get_SubPacket("Entities", false).SubPackets.ToArray();
		}

		static string[] names(dbResult r)
		{
			// People carry ContactName and businesses CompanyName, so the name falls back to
			// CompanyName and then to an empty string.
			return entities(r).Select(e => e.get_Value("ContactName", e.get_Value("CompanyName", "")).ToString()).ToArray();
		}

		[Fact]
		public void GoogleSearchesByWhoWhereAndTelephone()
		{
			IDeviceContacts google = Loaded(new Google(), "CountryCode=be");
			Assert.Equal(new[] { "Hotel Métropole" }, names(google.Search("contact", Packet("Who=Hotel", "Where=Bruxelles", "MaxRows=5"))));
			// Without Who, MaxRows=1 caps the result at one entity.
			Assert.Single(names(google.Search("contact", Packet("Where=Bruxelles", "MaxRows=1"))));
			dbPacket place = entities(google.Search("contact", Packet("Telephone=02 217 23 00")))[0];
			// Spaces are removed before the comparison, so the check holds however the number is
			// grouped. The backslash path reaches into the nested Telephone subpacket.
			Assert.EndsWith("2172300", place.get_Value(@"Telephone\Phone1", "").ToString().Replace(" ", ""));
			// A search that matches nothing is reported as NODATA rather than as an empty success.
			Assert.Equal("NODATA", google.Search("contact", Packet("Who=Nowhere Inn")).Code);
		}

		[Fact]
		public void GoogleContactDataForASearchedId()
		{
			IDeviceContacts google = Loaded(new Google(), "CountryCode=se");
			// For Google, the Id from a search result goes to GetContactData unchanged, and the
			// returned packet carries the same Id.
			string id = entities(google.Search("contact", Packet("Who=Saturnus")))[0].get_Value("Id", "").ToString();
			dbResult r = google.GetContactData("contact", id);
			Assert.True(r.Success);
			Assert.Equal("Café Saturnus", r.Data.get_Value("CompanyName", ""));
			Assert.Equal(id, r.Data.get_Value("Id", ""));
			Assert.Equal("Stockholm", r.Data.get_Value(@"Address\Business\Town", ""));
		}

		[Fact]
		public void SwissSearchByWhoAndWhereKeepsMaxRows()
		{
			IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=de-CH");
			Assert.Equal(new[] { "Anna Muster" }, names(nd.Search("contact", Packet("Who=Muster", "Where=Zürich", "MaxRows=5"))));
			// With no MaxRows given, the search still returns a single name.
			Assert.Single(names(nd.Search("contact", Packet("Who=Muster"))));
			// Where=CH with MaxRows=50 returns 12 names, the same count the cache test at the end
			// hands out.
			Assert.Equal(12, names(nd.Search("contact", Packet("Where=CH", "MaxRows=50"))).Length);
		}

		[Fact]
		public void BelgianSearchByPhonePersonAndBusiness()
		{
			IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=fr-BE");
			Assert.Equal(new[] { "Jean Dupont" }, names(nd.Search("contact", Packet("Telephone=02 512 34 56"))));
			Assert.Equal(new[] { "Marie Dupont" }, names(nd.Search("contact", Packet("Who=Marie Dupont", "MaxRows=5"))));
			// A surname alone returns both Dupont entries in this order, while the full name
			// narrows the result to one.
			Assert.Equal(new[] { "Jean Dupont", "Marie Dupont" }, names(nd.Search("contact", Packet("Who=Dupont", "MaxRows=5"))));
			dbPacket hotel = entities(nd.Search("contact", Packet("What=Hotel", "Where=Bruxelles")))[0];
			Assert.Equal("Hotel Métropole", hotel.get_Value("CompanyName", ""));
			// Telephone is a subpacket whose first child holds the number as its inner text.
			Assert.Equal("+32 2 217 23 00", hotel.get_SubPacket("Telephone", false).SubPackets[0].InnerText);
		}

		[Fact]
		public void BelgianSearchReadsThePageOfTheLocalesLanguage()
		{
			// The same person is searched under two Belgian locales. The name of the Telephone
			// entry's child is the label in that locale's language.
			foreach (string[] localeAndLabel in new[] { new[] { "fr-BE", "Téléphone" }, new[] { "nl-BE", "Telefoon" } })
			{
				IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=" + localeAndLabel[0]);
				dbPacket person = entities(nd.Search("contact", Packet("Who=Els Maes")))[0];
				Assert.Equal(localeAndLabel[1], person.get_SubPacket("Telephone", false).SubPackets[0].Name);
			}
		}

		[Fact]
		public void SwedishSearch()
		{
			IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=sv-SE");
			dbPacket hit = entities(nd.Search("contact", Packet("Who=Anna", "Where=Stockholm", "MaxRows=5")))[0];
			// Swedish hits give the name in CompanyName, the town under Address\Main and the
			// number in a Telephone child named Telefon.
			Assert.Equal("Anna Svensson", hit.get_Value("CompanyName", ""));
			Assert.Equal("Stockholm", hit.get_Value(@"Address\Main\Town", ""));
			Assert.Equal("+46 8 654 32 10", hit.get_Value(@"Telephone\Telefon", ""));
			Assert.Equal(new[] { "Ingrid Berg" }, names(nd.Search("contact", Packet("Who=Berg", "Where=Stockholm"))));
			Assert.Equal("NODATA", nd.Search("contact", Packet("Who=Nobody")).Code);
		}

		[Fact]
		public void ContactDataBySwissAndBelgianIds()
		{
			IDeviceContacts ch = Loaded(new NationalDirectory(), "Locale=de-CH");
			string chId = entities(ch.Search("contact", Packet("Who=Bellevue")))[0].get_Value("Id", "").ToString();
			// Unlike Google, the national directory is given the country prefix followed by the
			// searched Id.
			dbResult r = ch.GetContactData("contact", "CH" + chId);
			Assert.Equal("Hotel Bellevue", r.Data.get_Value("CompanyName", ""));
			Assert.Equal("3 Kochergasse", r.Data.get_Value(@"Address\Main\Address1", ""));

			IDeviceContacts be = Loaded(new NationalDirectory(), "Locale=nl-BE");
			string beId = entities(be.Search("contact", Packet("Telephone=03 231 77 42")))[0].get_Value("Id", "").ToString();
			Assert.Equal("Pieter Janssens", be.GetContactData("contact", "BE" + beId).Data.get_Value("ContactName", ""));
			// With the directory loaded for nl-BE, an Id starting with SE gives NODATA.
			Assert.Equal("NODATA", be.GetContactData("contact", "SE/hitta/se2002").Code);
		}

		[Fact]
		public void PicturesOfSearchedPhotoUrls()
		{
			IDeviceContacts google = Loaded(new Google(), "CountryCode=ch");
			// Photo values from search results are URLs that GetPicture fetches into an image, for
			// either directory.
			string photo = entities(google.Search("contact", Packet("Who=Bäckerei")))[0].get_Value("Photo", "").ToString();
			Assert.NotNull(google.GetPicture(photo));

			IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=fr-BE");
			string logo = entities(nd.Search("contact", Packet("What=Garage")))[0].get_Value("Photo", "").ToString();
			Assert.NotNull(nd.GetPicture(logo));
		}

		[Fact]
		public void ShowContactRefusesWhatItCannotOpen()
		{
			// Google answers NODATA for a file URL. The national directory answers NOTAVAILABLE
			// for a bare id, with or without a packet, and for a detail-page URL even when the
			// packet has a Locale.
			Assert.Equal("NODATA", Loaded(new Google(), "CountryCode=ch").DoAction("showcontact", "file:///etc/passwd").Code);
			IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=fr-BE");
			Assert.Equal("NOTAVAILABLE", nd.DoAction("showcontact", "be1001", Packet()).Code);
			Assert.Equal("NOTAVAILABLE", nd.DoAction("showcontact", "be1001").Code);
			Assert.Equal("NOTAVAILABLE", nd.DoAction("showcontact", "http://infobel.com/en/Belgium/detail.aspx?id=be1001", Packet("Locale=en-US")).Code);
		}

		[Fact]
		public void SwissCacheHandsOutRecordsInOrder()
		{
			IDeviceContacts nd = new NationalDirectory();
			// The directory is only initialized, not loaded, and the cache still starts.
			// CacheRecord before CacheStart, a second CacheStart, and CacheRecord after CacheStop
			// all give WRONGSTATE.
			nd.Initialize(Packet("Locale=it-CH"));
			Assert.Equal("WRONGSTATE", nd.CacheRecord().Code);
			Assert.True(nd.CacheStart("contact").Success);
			Assert.Equal("WRONGSTATE", nd.CacheStart("contact").Code);
			// Each CacheRecord call hands out one record, in ascending Id order.
			string[] ids = Enumerable.Range(0, 3).Select(i => nd.CacheRecord().Data.get_Value("Id", "").ToString()).ToArray();
			Assert.Equal(new[] { "4c6a9e01", "4c6a9e02", "4c6a9e03" }, ids);
			Assert.True(nd.CacheStop().Success);
			Assert.Equal("WRONGSTATE", nd.CacheRecord().Code);

			IDeviceContacts be = Loaded(new NationalDirectory(), "Locale=fr-BE");
			// For fr-BE the cache is refused with UNDERLYING, so only the Swiss locale is shown to
			// cache.
			Assert.Equal("UNDERLYING", be.CacheStart("contact").Code);
		}

		[Fact]
		public void SwissCacheHandsOutEveryPageThenNoData()
		{
			IDeviceContacts nd = Loaded(new NationalDirectory(), "Locale=de-CH");
			Assert.True(nd.CacheStart("contact").Success);
			string[] ids = Enumerable.Range(0, 12).Select(i => nd.CacheRecord().Data.get_Value("Id", "").ToString()).ToArray();
			// Twelve calls return the Ids ending 01 to 12 in order, and the thirteenth call
			// reports NODATA once every record has been handed out.
			Assert.Equal(Enumerable.Range(1, 12).Select(i => "4c6a9e" + i.ToString("00")), ids);
			Assert.Equal("NODATA", nd.CacheRecord().Code);
		}
	}
}
