/*
 * An abstract base for a contacts device plugin that implements the public IDeviceContacts
 * surface. It checks arguments, tracks load and caching state with two ManualResetEvents, writes
 * each outcome to a dbPacket log, and hands the real work to protected abstract hooks that
 * subclasses supply. The expected order is Configure or Initialize to set m_config, then Load,
 * then Search, GetContactData or the caching calls, and finally Unload. GetContactData and
 * CacheStart load on demand, but Search refuses to run while unloaded. Most public methods catch
 * exceptions and return them as FAILURE dbResults through errException.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using UCClient;
using UCClient.Interfaces;

namespace addinNationalDirectories
{
	public abstract class ContactsBase: IDeviceContacts
	{
		#region IDevice implementation
		#region Members

		#region private
		private string m_Id = "";
		/// <summary>
		/// Holds CREATED, LOADED, UNLOADED or ERROR as set by Initialize, Load and Unload. No
		/// method reads it back.
		/// </summary>
		private string m_State = "CREATED";
		private bool m_Disabled = false;
		#endregion

		#region protected
		protected dbPacket m_config = null;
		/// <summary>
		/// Load replaces this packet at its start, so the log only holds rows written since the
		/// last Load attempt.
		/// </summary>
		protected dbPacket m_Log = new dbPacket("Log", "");
		/// <summary>
		/// Starts signalled, so a new instance counts as unloaded. WaitOne(0, true) is used
		/// throughout as a non-blocking test of the flag. Load resets it and Unload sets it.
		/// </summary>
		protected ManualResetEvent mreUnloaded = new ManualResetEvent(true); // signalled when unloaded
		/// <summary>
		/// CacheStart sets this and CacheStop resets it. CacheRecord refuses to run unless it is
		/// set.
		/// </summary>
		protected ManualResetEvent mreCaching = new ManualResetEvent(false); // signalled when caching
		/// <summary>
		/// Serialises calls to find, so only one subclass search runs at a time. Search waits for
		/// it up to a timeout.
		/// </summary>
		private object findLock = new Object();
		#endregion

		#endregion // members
		#region Events
		/// <summary>
		/// The add and remove accessors are empty, so subscriptions are discarded and these events
		/// are never raised.
		/// </summary>
		public event IDevice.PendingEventEventHandler PendingEvent { add {} remove{} } // not implemented
		public event IDevice.DeviceEventEventHandler DeviceEvent { add {} remove {} } // not implemented
		#endregion // events
		#region Properties

		#region public
		public string Id { get { return m_Id; } set { m_Id = value; } }
		public bool Disabled { get { return m_Disabled; } set { m_Disabled = value; } }
		public string State { get { return m_State; } set { m_State = value; } }
		#endregion

		#region NI
		/// <summary>
		/// Delete and Save always return COMMANDNOTSUPPORTED, and GetActions returns an empty
		/// packet.
		/// </summary>
		public dbResult Delete(string type, string id)	{ return new dbResult("FAILURE", "COMMANDNOTSUPPORTED", ""); }
		public dbResult Save(string type, string id, dbPacket values) { return new dbResult("FAILURE", "COMMANDNOTSUPPORTED", ""); }
		public dbPacket GetActions(dbPacket entity, string type) { return new dbPacket(); }
		public UCClient.Interfaces.ValidationResult ValidateDestination(string dest, bool styleOnly)
		{ 
			return default(UCClient.Interfaces.ValidationResult); 
		}
		#endregion

		/// <summary>
		/// These overloads forward to the full versions with defaults: an empty state, a fresh
		/// empty vars packet, or null vars.
		/// </summary>
		public Image GetPicture(string type) { return GetPicture(type, ""); }
		public dbResult DoAction(string action, string id) { return DoAction(action, id, new dbPacket()); }
		public dbResult GetContactData(string type, string id) { return GetContactData(type, id, null); }
		/// <summary>
		/// Only "translation" is recognised, in any case, and it replaces the static trans shared
		/// by every instance. Other names are ignored. A value that is not a Translation makes the
		/// cast throw, and nothing here catches it.
		/// </summary>
		public void SetProperty(string s, object o)
		{
			switch(s.ToLower())
			{
				case "translation":
					ContactsBase.trans = (Translation)o;
					break;
			}
		}
		#endregion // properties
		#region Methods

		#region Process Requests
		public dbResult DoAction(string action, string id, dbPacket vars)
		{
			try {
				// The empty check runs before ToLower. A null action therefore throws inside the
				// try and comes back as an UNDERLYING failure.
				if(action == "")
				{
					AddLogRow("DoAction failed because action was not specified");
					return new dbResult("FAILURE", "MISSINGPARAMETER", "Action must be specified");
				}
				// showcontact is the only action handled, and it requires a non-empty id.
				switch (action.ToLower()) {
					case "showcontact":
						if (id == "")
						{
							AddLogRow("DoAction failed because id was not specified");
							return new dbResult("FAILURE", "MISSINGPARAMETER", "Id must be specified");
						}
						return actShowContact(id, vars);
					default:
						AddLogRow("DoAction failed because don't know how to '" + action + "'");
						return new dbResult("FAILURE", "NOTAVAILABLE", "");
				}
			} catch(Exception e) { return errException("DoAction",e.Message); }
		}

		// type can only be contact
		public dbResult GetContactData(string type, string id, dbPacket vars)
		{
			try {
				// The checks run in this order: type, configuration, id, then the load on demand.
				if (type.ToLower() != "contact") 
				{
					AddLogRow("GetContactData failed because type '" + type + "' is not supported");
					return new dbResult("FAILURE", "NOTAVAILABLE", "");
				}
				if (m_config == null)
				{
					AddLogRow("GetContactData failed because configuration has not been set");
					return new dbResult("FAILURE", "NODATA", "Configuration has not been set");
				}
				if (id == "")
				{
					AddLogRow("GetContactData failed because id was not specified");
					return new dbResult("FAILURE", "MISSINGPARAMETER", "Id must be specified");
				}
				// If the device is not yet loaded it is loaded here. A failed Load result is
				// returned unchanged.
				if(mreUnloaded.WaitOne(0,true))
				{
					dbResult loadResult = Load();
					if (!loadResult.Success)
						return loadResult;
				}
				// A null packet from the subclass means the contact was not found.
				dbPacket rp = getContactData(id);
				if (rp != null)
					return new dbResult("SUCCESS", rp);
				else
					return new dbResult("FAILURE","NODATA","Contact not found");
			} catch(Exception e) { return errException("GetContactData",e.Message); }
		}
		#endregion

		#region Configuration
		public object GetProperty(string name)
		{
			switch(name.ToLower())
			{
				case "log": return m_Log;
				case "name": 
					// Falls back to the subclass name when the config is missing, invalid, or has
					// an empty Name. For example, a config with Name "" yields this.name.
					if (m_config == null || !m_config.Valid() || string.Empty.Equals(m_config.get_Value("Name","").ToString()))
						return this.name;
					else					
						return m_config.get_Value("Name", this.name).ToString();
				// Returns the full type name of the concrete subclass, not of this base.
				case "shortname": return this.GetType().FullName;
				case "configuration": return m_config;
				case "configurationcontrols": return m_configurationControls;
				default: return getProperty(name);
			}
		}
		public void AddLogRow(string s)
		{
			dbPacket row = new dbPacket("Row", "");
			// The time uses the sortable "s" format, which has no fractional seconds.
			row.set_Value("Time",null,DateTime.Now.ToString("s"));
			row.set_Value("Data",null,s);
			m_Log.Append(row);
		}
		public Image GetPicture(string type, string state)
		{
			switch(type.ToLower())
			{
				case "icon16": return icon16;
				case "icon32": return icon32;
				default: return getPicture(type, state);
			}
		}
		#endregion

		#region Load/Unload
		public dbResult Load()
		{
			m_Log = new dbPacket("Log","");
			if (m_config == null) 
			{
				AddLogRow("Load failed because configuration hasn't been set");
				return new dbResult("FAILURE", "NODATA", "Configuration has not been set");
			}
			// A second Load reports SUCCESS with "Already loaded" and does not call load() again.
			if (!mreUnloaded.WaitOne(0,true))
			{
				AddLogRow("Load will be skipped because already loaded");
				return new dbResult("SUCCESS","NOERROR", "Already loaded"); // ignore
			}
			try {
				load();
				// The flag is cleared only after load() returns. If load throws, the device stays
				// unloaded with state ERROR, and a later call can try again.
				mreUnloaded.Reset();
				m_State = "LOADED";
				AddLogRow("Load succeeded");
				return errSuccess;
			} catch(Exception e) { 
				m_State = "ERROR"; 
				return errException("Load",e.Message); 
			}
		}
		/// <summary>
		/// There is no state check, so unload() runs even when nothing is loaded. Clearing m_config
		/// makes Load, GetContactData and CacheStart fail with NODATA until Initialize runs again.
		/// </summary>
		public dbResult Unload()
		{
			try {
				unload();
				mreUnloaded.Set();
				m_State = "UNLOADED";
				m_config = null; // unload configuration too (for safety)
				AddLogRow("Unload succeeded");
				return errSuccess;
			} catch(Exception e) { 
				m_State = "ERROR"; 
				return errException("Unload",e.Message); 
			}
		}

		/// <summary>
		/// Logs the failing function name and wraps the exception message under the UNDERLYING
		/// code.
		/// </summary>
		private dbResult errException(string function, string message)
		{
			AddLogRow(function + " failed. Exception: " + message);
			return new dbResult("FAILURE", "UNDERLYING", message);
		}

		#endregion

		#region Configure & Init
		public dbResult Configure(dbPacket config)
		{
			try {
				dbPacket newConfig = config;
				// configure may swap the packet through ref, for example after a dialog; only an
				// OK result applies it, and the possibly replaced packet is returned unless
				// Initialize fails, whose result is returned instead.
				if (configure(ref newConfig) == DialogResult.OK)
				{
					dbResult initResult = Initialize(newConfig);
					if (!initResult.Success)
						return initResult;
					return new dbResult("SUCCESS", newConfig);
				} else
					return new dbResult("FAILURE","ABORTED","Cancelled");
			} catch (Exception e) {
				return errException("Configure",e.Message);
			}
		}
		private dbPacket _configControls = new dbPacket(XmlHelper.StringToElement("<ConfigurationControls/>"));
		#endregion

		public dbResult Initialize(dbPacket config)
		{
			// A config equal to the current one by dbPacket.Equals returns SUCCESS without
			// unloading or calling initialize().
			if (config.Equals(m_config))
			{
				AddLogRow("Ignoring re-initialize, config hasn't changed");
				return new dbResult("SUCCESS","NOERROR","Config hasn't changed"); // no need to re-initialize if unchanged
			}
			// if currently loaded, unload before re-initializing
			if (!mreUnloaded.WaitOne(0,true))
			{
				AddLogRow("Re-initialize forces unload");
				Unload(); 
			}

			// The config is stored before initialize() runs, so it stays in place even if
			// initialize throws.
			m_config = config;
			try {
				initialize();
				// The state returns to CREATED, not LOADED. A Load, or a call that loads on
				// demand, is still needed.
				m_State = "CREATED";
				AddLogRow("Initialize succeeded");
				return errSuccess;
			} catch (Exception e) { 
				m_State = "ERROR"; 
				return errException("Initialize",e.Message); 
			}
		}

		#region Search & Cache

		public dbResult Search(string type, dbPacket ucsearchvars) 
		{
			if(type.ToLower() != "contact")
			{
				AddLogRow("Search failed because can't search '" + type + "'");
				return new dbResult("FAILURE", "COMMANDNOTSUPPORTED", "");
			}
			if (mreUnloaded.WaitOne(0,true))
			{
				AddLogRow("Search failed because not loaded");
				return new dbResult("FAILURE","NOSESSION","Not loaded");
			}
			// At least one of Telephone, Who, Where or What must be non-empty.
			if (ucsearchvars.get_Value("Telephone","").ToString() == "" &&
				ucsearchvars.get_Value("Who","").ToString() == "" &&
				ucsearchvars.get_Value("Where","").ToString() == "" &&
				ucsearchvars.get_Value("What","").ToString() == "")
			{
				AddLogRow("Search failed because nothing to search for");
				return new dbResult("FAILURE", "MISSINGPARAMETER", "Search terms must be specified");
			}
			// if/when another search is already in progress, wait for it to finish first
			int timeout = (int)ucsearchvars.get_Value("Timeout",(int)m_config.get_Value("Timeout",10000));
			// The finally below exits the lock only on this path, after TryEnter has succeeded.
			if(!Monitor.TryEnter(findLock, timeout))
			{
				AddLogRow("Search failed because timeout waiting for previous search(es) to finish");
				return new dbResult("FAILURE", "TIMEOUT", "");
			}
			try {
				return find(ucsearchvars);
			} catch (Exception e) {
				return errException("Search",e.Message);
			} finally { Monitor.Exit(findLock); }
		}


		// type can only be contact at this stage
		// caching must have been set up and not terminated
		public dbResult CacheRecord()
		{
			if (m_config == null)
			{
				AddLogRow("CacheRecord failed because configuration hasn't been set");
				return new dbResult("FAILURE", "DATAERROR", "Configuration has not been set");
			}
			// CacheRecord fails with WRONGSTATE unless a successful CacheStart has run and no
			// CacheStop has followed.
			if (!mreCaching.WaitOne(0,true))
			{
				AddLogRow("CacheRecord failed because CacheStart hasn't been called");
				return new dbResult("FAILURE","WRONGSTATE","Not caching");
			}
			try {
				return cacheRecord();
			} catch(Exception e) { return errException("CacheRecord",e.Message); }
		}
		public dbResult CacheStart(string type)
		{
			if (type.ToLower() != "contact") 
			{
				AddLogRow("CacheStart failed because cannot cache '" + type + "'");
				return new dbResult("FAILURE", "COMMANDNOTSUPPORTED", "Cannot cache '" + type + "'s");
			}
			if (m_config == null)
			{
				AddLogRow("CacheStart failed because configuration has not been set");
				return new dbResult("FAILURE", "NODATA", "Configuration has not been set");
			}
			// As in GetContactData, the device is loaded on demand, and a failed Load is returned
			// as is.
			if(mreUnloaded.WaitOne(0,true))
			{
				dbResult loadResult = Load();
				if (!loadResult.Success)
					return loadResult;
			}
			if (mreCaching.WaitOne(0,true))
			{
				AddLogRow("CacheStart failed because already caching");
				return new dbResult("FAILURE","WRONGSTATE","Already caching");
			}

			try {
				// The caching flag is set only after cacheStart() succeeds. A failure leaves it
				// clear, so CacheStart can be retried.
				cacheStart();
				mreCaching.Set();
				return errSuccess;
			} catch(Exception e) { return errException("CacheStart",e.Message); }
		}
		public dbResult CacheStop()
		{
			try {
				// There is no state check here. The flag is reset only if cacheStop() does not
				// throw.
				cacheStop();
				mreCaching.Reset();
				return errSuccess;
			} catch(Exception e) { return errException("CacheStop",e.Message); }
		}
		#endregion

		#region Abstract methods
		/// <summary>
		/// These hooks are called from the public methods above. Exceptions from the action, data,
		/// load, unload, configure, initialize, find and cache hooks become UNDERLYING failures.
		/// getProperty, getPicture and the name and icon properties are called outside any try.
		/// </summary>
		protected abstract dbResult actShowContact(string id, dbPacket vars);
		protected abstract dbPacket getContactData(string id);
		protected abstract object getProperty(string name);
		protected abstract dbPacket m_configurationControls { get; }
		protected abstract string name { get; }
		protected abstract Image icon16 {get;}
		protected abstract Image icon32 { get; }
		protected abstract Image getPicture(string type, string state);
		protected abstract void load();
		protected abstract void unload();
		protected abstract DialogResult configure(ref dbPacket cfg);
		protected abstract void initialize();
		

		protected abstract dbResult find(dbPacket vars);
		protected abstract dbResult cacheRecord();
		protected abstract void cacheStart();
		protected abstract void cacheStop();
		#endregion

		#endregion // methods
		#endregion // IDevice implementation

		#region Translation
		/// <summary>
		/// This field is static, so a SetProperty call on any instance changes the translation for
		/// all of them.
		/// </summary>
		static internal Translation trans = new Translation();
		/// <summary>
		/// Load, Unload, Initialize and CacheStart return this same object on success, and so does
		/// CacheStop.
		/// </summary>
		protected dbResult errSuccess = new dbResult("SUCCESS","NOERROR","");
		#endregion
	}
}
