/*
 * Tests the lifecycle of the Google and NationalDirectory add-ins through their IDeviceContacts
 * interface: result codes before and after Initialize, Load and Unload, the name, icon and
 * configuration-page properties, and a round trip through the frmCfgND dialog. The static helpers
 * Packet and Loaded build configuration or search packets and bring a directory to the loaded
 * state. DirectoryTests imports both helpers with a static using.
 */
using System.Linq;
using System.Windows.Forms;
using addinNationalDirectories;
using UCClient;
using UCClient.Interfaces;
using Xunit;

// Windows Forms under Mono is not safe on two threads at once: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace addinNationalDirectories.Tests
{
	public class ContactsBaseTests
	{
		/// <summary>One packet from Key=Value pairs, as the host hands in configuration and search values.</summary>
		public static dbPacket Packet(params string[] pairs)
		{
			dbPacket p = new dbPacket("Configuration");
			// Each pair is split at its first equals sign, so a value may itself contain '=':
			// "a=b=c" gives key a and value "b=c". "Name=" gives an empty value, and a pair
			// without '=' uses the whole text as both key and value, because IndexOf returns -1.
			foreach (string pair in pairs)
				p.set_Value(pair.Split('=')[0], null, pair.Substring(pair.IndexOf('=') + 1));
			return p;
		}

		/// <summary>A directory as the host starts it: created, initialized with the pairs, then loaded.</summary>
		public static IDeviceContacts Loaded(IDeviceContacts directory, params string[] pairs)
		{
			directory.Initialize(Packet(pairs));
			// The assertion sits in the helper, so a directory that fails to load stops the test
			// here and not at a later search.
			Assert.True(directory.Load().Success);
			return directory;
		}

		[Fact]
		public void WithoutConfigurationNothingLoads()
		{
			IDeviceContacts d = new NationalDirectory();
			// A directory that was never initialized has no configuration, so Load, GetContactData
			// and CacheStart answer NODATA. CacheRecord, with no cache started, answers DATAERROR.
			Assert.Equal("NODATA", d.Load().Code);
			Assert.Equal("NODATA", d.GetContactData("contact", "CH1").Code);
			Assert.Equal("NODATA", d.CacheStart("contact").Code);
			Assert.Equal("DATAERROR", d.CacheRecord().Code);
		}

		[Fact]
		public void ReinitializeWithAnEqualConfigurationKeepsTheLoadedState()
		{
			IDeviceContacts d = Loaded(new NationalDirectory(), "Locale=de-CH");
			// An equal packet is recognised and State stays LOADED. A different locale resets
			// State to CREATED, so Search answers NOSESSION until Load runs again.
			Assert.Equal("Config hasn't changed", d.Initialize(Packet("Locale=de-CH")).Message);
			Assert.Equal("LOADED", d.State);
			Assert.True(d.Initialize(Packet("Locale=fr-BE")).Success);
			Assert.Equal("CREATED", d.State);
			Assert.Equal("fr-BE", ((dbPacket)d.GetProperty("configuration")).get_Value("Locale", ""));
			Assert.Equal("NOSESSION", d.Search("contact", Packet("Who=Muster")).Code);
		}

		[Fact]
		public void UnloadDropsTheConfiguration()
		{
			IDeviceContacts d = Loaded(new Google(), "CountryCode=ch");
			Assert.True(d.Unload().Success);
			Assert.Equal("UNLOADED", d.State);
			// Unload clears the stored configuration, which is why the next Load finds nothing and
			// answers NODATA.
			Assert.Null(d.GetProperty("configuration"));
			Assert.Equal("NODATA", d.Load().Code);
		}

		[Fact]
		public void SearchNeedsLoadATermAndTheContactType()
		{
			IDeviceContacts d = new Google();
			d.Initialize(Packet("CountryCode=ch"));
			// The session is checked first. After Load, a packet holding only Timeout and MaxRows
			// has no search term and gets MISSINGPARAMETER, and any type other than contact gets
			// COMMANDNOTSUPPORTED.
			Assert.Equal("NOSESSION", d.Search("contact", Packet("Who=Hotel")).Code);
			d.Load();
			Assert.Equal("MISSINGPARAMETER", d.Search("contact", Packet("Timeout=500", "MaxRows=3")).Code);
			Assert.Equal("COMMANDNOTSUPPORTED", d.Search("company", Packet("Who=Hotel")).Code);
		}

		[Fact]
		public void UnknownActionsAndTypesAreRefused()
		{
			IDeviceContacts d = Loaded(new NationalDirectory(), "Locale=de-CH");
			// An unknown action gives NOTAVAILABLE, while an empty action or an empty id gives
			// MISSINGPARAMETER. The company type is refused by GetContactData and CacheStart as
			// well.
			Assert.Equal("NOTAVAILABLE", d.DoAction("call", "CH1").Code);
			Assert.Equal("MISSINGPARAMETER", d.DoAction("", "CH1").Code);
			Assert.Equal("MISSINGPARAMETER", d.DoAction("showcontact", "").Code);
			Assert.Equal("NOTAVAILABLE", d.GetContactData("company", "CH1").Code);
			Assert.Equal("MISSINGPARAMETER", d.GetContactData("contact", "").Code);
			Assert.Equal("COMMANDNOTSUPPORTED", d.CacheStart("company").Code);
		}

		[Fact]
		public void NameIsTheConfiguredOneElseTheDirectorysOwn()
		{
			IDeviceContacts google = new Google();
			google.SetProperty("Translation", new Translation());
			Assert.Equal("Google Places", google.GetProperty("name"));
			// An empty Name value falls back to the directory's own name, and a non-empty one
			// replaces it.
			google.Initialize(Packet("Name="));
			Assert.Equal("Google Places", google.GetProperty("name"));
			google.Initialize(Packet("Name=Places nearby"));
			Assert.Equal("Places nearby", google.GetProperty("name"));
			Assert.Equal("National Directories", new NationalDirectory().GetProperty("Name"));
		}

		[Fact]
		public void IconsComeInTheirSizes()
		{
			foreach (IDeviceContacts d in new IDeviceContacts[] { new Google(), new NationalDirectory() })
			{
				Assert.Equal(16, d.GetPicture("icon16").Width);
				// The key is written in capitals here and still resolves, while text that is
				// neither an icon key nor a picture URL yields null.
				Assert.Equal(32, d.GetPicture("ICON32").Height);
				Assert.Null(d.GetPicture("not a url"));
			}
		}

		[Fact]
		public void GoogleConfigureAppliesTheConfiguration()
		{
			IDeviceContacts d = new Google();
			dbResult r = d.Configure(Packet("CountryCode=be"));
			Assert.True(r.Success);
			Assert.Equal("be", r.Data.get_Value("CountryCode", ""));
			// Assert.Same checks by reference that the packet returned in Data is the instance the
			// directory keeps as its configuration.
			Assert.Same(r.Data, d.GetProperty("configuration"));
		}

		[Fact]
		public void EachConfigurationPageIsHandedOutByItsId()
		{
			foreach (IDeviceContacts d in new IDeviceContacts[] { new Google(), new NationalDirectory() })
			{
				// The configurationcontrols packet holds one subpacket per page, and each page's
				// Id is itself a property name that returns that page as a UserControl.
				dbPacket pages = (dbPacket)d.GetProperty("configurationcontrols");
				Assert.NotEmpty(pages.SubPackets);
				foreach (dbPacket page in pages.SubPackets)
					Assert.IsAssignableFrom<UserControl>(d.GetProperty(page.get_Value("Id", "").ToString()));
			}
		}

		[Fact]
		public void ConfigurationDialogTakesLocaleAndKeyInAndOut()
		{
			// The form is disposed by the using block. Config is written and read back, and
			// Timeout is expected as the integer 500.
			using (frmCfgND form = new frmCfgND())
			{
				form.Config = Packet("Locale=fr-BE", "APIKey=k1", "Timeout=500");
				dbPacket config = form.Config;
				Assert.Equal("fr-BE", config.get_Value("Locale", ""));
				Assert.Equal("k1", config.get_Value("APIKey", ""));
				Assert.Equal(500, config.get_Value("Timeout", 0));
			}
		}
	}
}
