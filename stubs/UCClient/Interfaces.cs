// Stand-in for the host library's device interfaces: the members that ContactsBase implements.
using System.Drawing;

namespace UCClient.Interfaces
{
	public enum ValidationResult { Unknown, Valid, Invalid }

	public interface IDevice
	{
		delegate void PendingEventEventHandler(IDevice sender, dbPacket data);
		delegate void DeviceEventEventHandler(IDevice sender, dbPacket data);
		event PendingEventEventHandler PendingEvent;
		event DeviceEventEventHandler DeviceEvent;

		string Id { get; set; }
		bool Disabled { get; set; }
		string State { get; set; }
		Image GetPicture(string type);
		Image GetPicture(string type, string state);
		dbResult DoAction(string action, string id);
		dbResult DoAction(string action, string id, dbPacket vars);
		void SetProperty(string s, object o);
		object GetProperty(string name);
		void AddLogRow(string s);
		dbResult Load();
		dbResult Unload();
		dbResult Configure(dbPacket config);
		dbResult Initialize(dbPacket config);
	}

	public interface IDeviceContacts : IDevice
	{
		dbResult Search(string type, dbPacket ucsearchvars);
		dbResult GetContactData(string type, string id);
		dbResult GetContactData(string type, string id, dbPacket vars);
		dbResult CacheStart(string type);
		dbResult CacheRecord();
		dbResult CacheStop();
		dbResult Delete(string type, string id);
		dbResult Save(string type, string id, dbPacket values);
		dbPacket GetActions(dbPacket entity, string type);
		ValidationResult ValidateDestination(string dest, bool styleOnly);
	}
}
