// Stand-in for the host program that loads the add-in: it creates one directory through
// IDeviceContacts, initializes and loads it, runs one command and prints the results and the log.
// Usage: Host.exe <Google|NationalDirectory> <command> [argument] [Key=Value ...]
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using addinNationalDirectories;
using UCClient;
using UCClient.Interfaces;

namespace Host
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("Host.exe <Google|NationalDirectory> <search|contact id|show id|picture icon16|icon32|URL|cache n|configure|pages> [Key=Value ...]");
				return;
			}
			IDeviceContacts directory = (IDeviceContacts)Activator.CreateInstance(typeof(ContactsBase).Assembly.GetType("addinNationalDirectories." + args[0], true));
			int pairs = new[] { "contact", "show", "picture", "cache" }.Contains(args[1]) ? 3 : 2;
			string argument = args.Length > 2 && pairs == 3 ? args[2] : "";
			// The Key=Value pairs make one packet: the configuration and the search values.
			dbPacket values = new dbPacket("Configuration");
			foreach (string pair in args.Skip(pairs).Where(a => a.Contains("=")))
				values.set_Value(pair.Substring(0, pair.IndexOf('=')), null, pair.Substring(pair.IndexOf('=') + 1));

			directory.SetProperty("translation", new Translation());
			print(directory.Initialize(values));
			print(directory.Load());
			switch (args[1])
			{
				case "search": print(directory.Search("contact", values)); break;
				case "contact": print(directory.GetContactData("contact", argument, values)); break;
				case "show": print(directory.DoAction("showcontact", argument, values)); break;
				case "picture":
					Image picture = directory.GetPicture(argument);
					Console.WriteLine(picture == null ? "no picture" : "picture " + picture.Width + "x" + picture.Height);
					break;
				case "cache":
					print(directory.CacheStart("contact"));
					for (int i = 0; i < int.Parse(argument); i++)
						print(directory.CacheRecord());
					print(directory.CacheStop());
					break;
				case "configure": print(directory.Configure(values)); break;
				case "pages": showPages(directory); break;
				default: Console.WriteLine("unknown command " + args[1]); break;
			}
			Console.WriteLine(directory.GetProperty("log"));
		}

		static void print(dbResult r)
		{
			Console.WriteLine(r.Status + " " + r.Code + " " + r.Message + (r.Data == null ? "" : Environment.NewLine + r.Data));
		}

		/// <summary>A window with the directory's icon and each page that "configurationcontrols" lists.</summary>
		static void showPages(IDeviceContacts directory)
		{
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true };
			panel.Controls.Add(new PictureBox { Image = directory.GetPicture("icon32"), Size = new Size(32, 32) });
			foreach (dbPacket page in ((dbPacket)directory.GetProperty("configurationcontrols")).SubPackets)
			{
				Console.WriteLine("page " + page.get_Value("Id", "") + ": " + page.get_Value("Name", ""));
				panel.Controls.Add(new Label { Text = page.get_Value("Name", "").ToString(), AutoSize = true });
				panel.Controls.Add((Control)directory.GetProperty(page.get_Value("Id", "").ToString()));
			}
			Form form = new Form { Text = directory.GetProperty("name").ToString(), ClientSize = new Size(460, 260) };
			form.Controls.Add(panel);
			Application.Run(form);
		}
	}
}
