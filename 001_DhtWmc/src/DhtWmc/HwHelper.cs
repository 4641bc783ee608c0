/*
 * Serves as the Media Center UI model for the audio outputs. It exposes localized titles and
 * labels, the per-output helper singletons, and BooleanChoice objects that the UI binds for the
 * selected output and for each output's Fentetia switch. Output order is fixed as 7.1, 5.1,
 * headphones, audio out, Spdif, and only outputs with HardwareFound are listed, so ValidChoices,
 * HelperList and AudioHardwareIndex share indexes. Construction subscribes to core audio device
 * events, which bump HardwareChangeCount and raise its property change on the application thread.
 * ReloadApp then either resets every cached wrapper and reloads, or just bumps
 * FentetiaChangeCount.
 */
namespace DhtWmc
{
	using System;
	using System.Timers;
	using Microsoft.MediaCenter.Hosting;
	using Microsoft.MediaCenter.UI;
	using Microsoft.MediaCenter;
	using System.Collections.Generic;
	using System.Collections;
	using CoreAudLib;
	using CoreAudDefs;
	using VistaHwWrapper;

	public class HwHelper:ModelItem
	{
		object theUI;
		public object TheUI {
			get {return theUI;}
			set {theUI = value;}
		}

		/// <summary>
		/// Set only after all five tech-enable choices are filled without an exception; until then
		/// each TechnologyEnabled get tries again.
		/// </summary>
		bool techEnableInitialized;
		/// <summary>
		/// Once set it is never cleared here, so it keeps reporting a past failure.
		/// </summary>
		bool errorDuringDiscovery;
		/// <summary>
		/// Stays 0 when no listed output is the default render device, which selects the first
		/// entry.
		/// </summary>
		int audioHardwareIndexDefault;
		bool audioHardwareIndexDefaultInitialized;

		public HwHelper()
		{
			SubscribeToHwChangeEvent();
		}

		#region property wrappers
		public string Title_Speakers_7_1			{get{return DhtWmcRes.SH.Title_Speakers_7_1;		}}
		public string Title_Speakers_5_1
		{
			get
			{
				// Reports the 4-speaker title when the 5.1 device's format has 4 channels, and the
				// 5.1 title otherwise, including when no 5.1 device exists.
				if (Speakers_5_1.Instance != null 
					&& Speakers_5_1.Instance.DeviceCore.Format.Format.nChannels == 4)
				{
					return DhtWmcRes.SH.Title_Speakers_4;
				}
				return DhtWmcRes.SH.Title_Speakers_5_1;
			}
		}
		public string Title_HeadPhones				{get{return DhtWmcRes.SH.Title_HeadPhones;			}}
		public string Title_AudioOut				{get{return DhtWmcRes.SH.Title_AudioOut;			}}
		public string Title_SPDIF					{get{return DhtWmcRes.SH.Title_SPDIF;				}}

		public string LabelMoreInfo					{get{return DhtWmcRes.SH.LabelMoreInfo;				}}
		public string LabelPlayTest					{get{return DhtWmcRes.SH.LabelPlayTest;				}}
		public string LabelExit						{get{return DhtWmcRes.SH.LabelExit;					}}
		public string LabelDimension				{get{return DhtWmcRes.SH.LabelDimension;			}}
		public string LabelCenterWidth				{get{return DhtWmcRes.SH.LabelCenterWidth;			}}
		public string LabelPanorama					{get{return DhtWmcRes.SH.LabelPanorama;				}}
		public string LabelDefaults					{get{return DhtWmcRes.SH.LabelDefaults;				}}
		public string LabelEnablePl2x				{get{return DhtWmcRes.SH.LabelEnablePl2x;			}}
		public string LabelEnablePl2				{get{return DhtWmcRes.SH.LabelEnablePl2;			}}
		public string LabelEnableHeadphone			{get{return DhtWmcRes.SH.LabelEnableHP;				}}
		public string LabelEnableVirtualSpeaker		{get{return DhtWmcRes.SH.LabelEnableVS;				}}
		public string LabelEnableDigitalLive		{get{return DhtWmcRes.SH.LabelEnableDDL;			}}

		public static string MoreInfoPl2x			{get{return DhtWmcRes.SH.MoreInfoPl2x; 				}}
		public static string MoreInfoPl2			{get{return DhtWmcRes.SH.MoreInfoPl2; 				}}
		public static string MoreInfoHeadphone		{get{return DhtWmcRes.SH.MoreInfoHeadphone; 		}}
		public static string MoreInfoVirtualSpeaker	{get{return DhtWmcRes.SH.MoreInfoVirtualSpeaker; 	}}
		public static string MoreInfoDigitalLive	{get{return DhtWmcRes.SH.MoreInfoDigitalLive; 		}}

		public string  MessageDeviceNotFound		{get{return "This output device was not found.";		}}
		#endregion

		/************************************************************************\
		 * Instances of each of the helper objects that control individual      *
		 * MyHardware instances.                                                *
		\************************************************************************/
		public HelperSpeaker5_1 Speakers5_1 
		{
			get { return HelperSpeaker5_1.Instance; }
		}
		public HelperSpeaker7_1 Speakers7_1 
		{
			get { return HelperSpeaker7_1.Instance; }
		}
		public HelperHeadPhone HeadPhones 
		{
			get { return HelperHeadPhone.Instance; }
		}
		public HelperAudioOut AudioOut 
		{
			get { return HelperAudioOut.Instance; }
		}
		public HelperSpdif Spdif 
		{
			get { return HelperSpdif.Instance; }
		}


		/************************************************************************\
		 * Choice lists used to communicate with the individual hardware UIs    *
		\************************************************************************/
		BooleanChoice choiceSpeakers7_1 = new BooleanChoice();
		public BooleanChoice ChoiceSpeakers7_1
		{
			set { choiceSpeakers7_1 = value; }
			get { return choiceSpeakers7_1; }
		}

		BooleanChoice choiceSpeakers5_1 = new BooleanChoice();
		public BooleanChoice ChoiceSpeakers5_1
		{
			set { choiceSpeakers5_1 = value; }
			get { return choiceSpeakers5_1; }
		}

		BooleanChoice choiceHeadPhones = new BooleanChoice();
		public BooleanChoice ChoiceHeadPhones
		{
			set { choiceHeadPhones = value; }
			get { return choiceHeadPhones; }
		}

		BooleanChoice choiceAudioOut = new BooleanChoice();
		public BooleanChoice ChoiceAudioOut
		{
			set { choiceAudioOut = value; }
			get { return choiceAudioOut; }
		}

		BooleanChoice choiceSpdif = new BooleanChoice();
		public BooleanChoice ChoiceSpdif
		{
			set { choiceSpdif = value; }
			get { return choiceSpdif; }
		}
		
		BooleanChoice technologyEnabledSpeakers7_1 = new BooleanChoice();
		BooleanChoice technologyEnabledSpeakers5_1 = new BooleanChoice();
		BooleanChoice technologyEnabledHeadPhones = new BooleanChoice();
		BooleanChoice technologyEnabledAudioOut = new BooleanChoice();
		BooleanChoice technologyEnabledSpdif = new BooleanChoice();
		
		/// <summary>
		/// Reads each found output's current Fentetia setting and label into its choice; choices
		/// for missing outputs keep their defaults.
		/// </summary>
		private void EnsureTechEnableInitialized()
		{
			if (techEnableInitialized == false)
			{
				try 
				{
					if (Speakers7_1.HardwareFound)
					{
						technologyEnabledSpeakers7_1.Value = Speakers7_1.EnableFentetiaTechnology;
						technologyEnabledSpeakers7_1.Description = this.LabelEnablePl2x;
					}
					if (Speakers5_1.HardwareFound)
					{
						technologyEnabledSpeakers5_1.Value = Speakers5_1.EnableFentetiaTechnology;
						technologyEnabledSpeakers5_1.Description = this.LabelEnablePl2;
					}
					if (HeadPhones.HardwareFound)
					{
						technologyEnabledHeadPhones.Value = HeadPhones.EnableFentetiaTechnology;
						technologyEnabledHeadPhones.Description = this.LabelEnableHeadphone;
					}
					if (AudioOut.HardwareFound)
					{
						technologyEnabledAudioOut.Value = AudioOut.EnableFentetiaTechnology;
						technologyEnabledAudioOut.Description = this.LabelEnableVirtualSpeaker;
					}
					if (Spdif.HardwareFound)
					{
						technologyEnabledSpdif.Value = Spdif.EnableFentetiaTechnology;
						technologyEnabledSpdif.Description = this.LabelEnableDigitalLive;
					}
					techEnableInitialized = true;
				}
				catch(Exception ex)
				{
					// A throw partway leaves earlier choices filled and the init flag false, so
					// the next get reads every output again.
					errorDuringDiscovery = true;
					LogLine(ex);
				}
			}
		}

		public bool ErrorDuringDiscovery
		{
			get { return errorDuringDiscovery; }
		}
		#region properties
		public BooleanChoice TechnologyEnabledSpeakers7_1 {
			get 
			{
				EnsureTechEnableInitialized();
				return technologyEnabledSpeakers7_1; 
			}
		}
		public BooleanChoice TechnologyEnabledSpeakers5_1 {
			get 
			{
				EnsureTechEnableInitialized();
				return technologyEnabledSpeakers5_1; 
			}
		}
		public BooleanChoice TechnologyEnabledHeadPhones {
			get 
			{
				EnsureTechEnableInitialized();
				return technologyEnabledHeadPhones; 
			}
		}
		public BooleanChoice TechnologyEnabledAudioOut {
			get 
			{
				EnsureTechEnableInitialized();
				return technologyEnabledAudioOut; 
			}
		}
		public BooleanChoice TechnologyEnabledSpdif {
			get 
			{
				EnsureTechEnableInitialized();
				return technologyEnabledSpdif; 
			}
		}
		#endregion

		/// <summary>
		/// Builds a new array on every get. The order is fixed as 7.1, 5.1, headphones, audio out,
		/// SPDIF, and must match HelperList so indexes line up. While nothing is selected, each get
		/// also sets the first choice to true.
		/// </summary>
		public BooleanChoice[] ValidChoices 
		{
			get 
			{
				ArrayList outList = new ArrayList();
				if (Speakers7_1.HardwareFound) outList.Add(ChoiceSpeakers7_1);
				if (Speakers5_1.HardwareFound) outList.Add(ChoiceSpeakers5_1);
				if (HeadPhones.HardwareFound) outList.Add(ChoiceHeadPhones);
				if (AudioOut.HardwareFound) outList.Add(ChoiceAudioOut);
				if (Spdif.HardwareFound) outList.Add(ChoiceSpdif);
				BooleanChoice[] outArray = (BooleanChoice[])outList.ToArray(typeof(BooleanChoice));
				// audioHardwareIndex itself stays at -1 here; only the first choice's Value
				// changes.
				if (outArray.Length > 0 && audioHardwareIndex < 0)
				{
					outArray[0].Value = true;
				}
				return outArray;
			}
		}

		/// <summary>
		/// Built fresh on each get with the same order and filter as ValidChoices, so entry i here
		/// belongs to choice i there.
		/// </summary>
		public List<HelperBase> HelperList
		{
			get
			{
				List<HelperBase> outList = new List<HelperBase>();
				if (Speakers7_1.HardwareFound) outList.Add(Speakers7_1);
				if (Speakers5_1.HardwareFound) outList.Add(Speakers5_1);
				if (HeadPhones.HardwareFound) outList.Add(HeadPhones);
				if (AudioOut.HardwareFound) outList.Add(AudioOut);
				if (Spdif.HardwareFound) outList.Add(Spdif);
				return outList;
			}
		}

		public int AudioHardwareIndexDefault
		{
			get
			{
				// The flag is set before the search, so the value is computed once and later
				// device changes don't update it; a throw in the loop also leaves it set, with the
				// value still 0.
				if (audioHardwareIndexDefaultInitialized == false)
				{
					audioHardwareIndexDefaultInitialized = true;
					List<HelperBase> valid = this.HelperList; 
					for (int i = 0; i < valid.Count; i++)
					{
						if (valid[i].MyHardware.DeviceCore.IsDefaultRenderDevice == true) 
						{
							audioHardwareIndexDefault = i;
							break;
						}
					}
				}
				return audioHardwareIndexDefault;
			}
		}
		int audioHardwareIndex = -1;
		public int AudioHardwareIndex
		{
			get { return audioHardwareIndex; }
			set 
			{ 
				audioHardwareIndex = value; 
				// The value is always stored. Out-of-range values leave the choices untouched.
				if (0 <= audioHardwareIndex && audioHardwareIndex < this.ValidChoices.Length)
				{
					// ValidChoices is rebuilt on each access, but it returns the same
					// BooleanChoice objects, so these writes stick. Example: with three choices
					// and value 1, choice 1 becomes true and choices 0 and 2 false.
					for (int i = 0; i < this.ValidChoices.Length; i++)
					{
						if (i == audioHardwareIndex)
							this.ValidChoices[i].Value = true;
						else
							this.ValidChoices[i].Value = false;
					}
				}
			}
		}

		#region HwHelper

		public void ExitToStartMenu()
		{
			Class1.ExitToStartMenu();
		}

		/// <summary>
		/// Volatile because the device event handlers below may write it off the application thread
		/// while the UI reads it.
		/// </summary>
		volatile int hardwareChangeCount;
		public int HardwareChangeCount
		{
			get { return hardwareChangeCount; }
			set 
			{ 
				// The property change is raised only for a real change. Off the application thread
				// it is queued with DeferredInvoke so the UI model is notified on its own thread.
				bool fnChange = value != hardwareChangeCount;
				hardwareChangeCount = value; 
				if (fnChange)
				{
					if( Application.IsApplicationThread)
					{
						HardwareChangeCountFn(null);
					}
					else
					{
						Application.DeferredInvoke(HardwareChangeCountFn);
					}
				}
			}
		}
		void HardwareChangeCountFn(Object ob)
		{
			FirePropertyChanged("HardwareChangeCount");
		}

		/// <summary>
		/// Same pattern as HardwareChangeCount, bumped by ReloadApp when only a Fentetia setting
		/// changed.
		/// </summary>
		volatile int fentetiaChangeCount;
		public int FentetiaChangeCount
		{
			get { return fentetiaChangeCount; }
			set 
			{ 
				bool fnChange = value != fentetiaChangeCount;
				fentetiaChangeCount = value; 
				if (fnChange)
				{
					if( Application.IsApplicationThread)
					{
						FentetiaChangeCountFn(null);
					}
					else
					{
						Application.DeferredInvoke(FentetiaChangeCountFn);
					}
				}
			}
		}
		void FentetiaChangeCountFn(Object ob)
		{
			FirePropertyChanged("FentetiaChangeCount");
		}

		void SubscribeToHwChangeEvent()
		{
			// Each HwHelper constructed adds its own handlers to these static events.
			CoreAudEvents.OnDeviceConfigChanged += OnDeviceConfigChanged;
			CoreAudEvents.OnDevicePropertyChanged += OnDevicePropertyChanged;
		}

		/// <summary>
		/// Device additions or removals and property changes are handled alike: log the current
		/// count, increment it, return true.
		/// </summary>
		public bool OnDeviceConfigChanged(bool deviceAdded, string deviceId)
		{
			Aodev.LogLine("hardwareChangeCount = {0}", hardwareChangeCount);
			HardwareChangeCount += 1;
			return true;
		}

		public bool OnDevicePropertyChanged(string deviceId)
		{
			Aodev.LogLine("hardwareChangeCount = {0}", hardwareChangeCount);
			HardwareChangeCount += 1;
			return true;
		}

		/// <summary>
		/// Decides between a full reload and a Fentetia-only refresh. A differing count forces a
		/// reload, for example three render device ids against two present outputs. With equal
		/// counts, a speaker-mode change on any output also forces a reload. Otherwise a changed
		/// Fentetia setting only bumps FentetiaChangeCount.
		/// </summary>
		public void ReloadApp()
		{
			bool countChanged = false;
			bool fentetiaChanged = false;
			string[] haveDevStrs = Aodev.ca.GetRenderDeviceAllIds();
			if (haveDevStrs.Length != this.HelperList.Count)
			{
				countChanged = true;
			}
			if (!countChanged)
			{
				// HelperList is rebuilt on each use, so it reflects HardwareFound as read at that
				// moment.
				foreach(HelperBase helper in this.HelperList)
				{
					if (helper.MyHardware != null && helper.MyHardware.DeviceCore != null)
					{
						AodevCoreBase impl = helper.MyHardware.DeviceCore as AodevCoreBase;
						if (impl != null && impl.CheckIfSpeakerModeChanged() == true)
						{
							countChanged = true;
							// Later outputs are not checked for Fentetia changes, since the full
							// reload covers them.
							break;
						}
						if (impl != null && impl.CheckIfFentetiaSettingChanged() == true)
						{
							fentetiaChanged = true;
						}
					}
				}
			}
			if (countChanged)
			{
				// Order matters: clear the shared device state, drop each wrapper's cached
				// Instance, then clear each helper's cached hardware, so lookups after the reload
				// find fresh wrappers.
				Aodev.Reset();
				ResetAllAodevInstances();
				foreach (HelperBase helper in this.HelperList)
				{
					helper.ResetMyHardware();
				}
				Class1.ReloadApp();
			}
			else if (fentetiaChanged)
			{
				FentetiaChangeCount += 1;
			}
		}

		/// <summary>
		/// Nulling each Instance makes its next get search Aodev.AllDevices again.
		/// </summary>
		static void ResetAllAodevInstances()
		{
			VistaHwWrapper.AudioOut.Instance = null;
			Headphones.Instance = null;
			VistaHwWrapper.Spdif.Instance = null;
			Speakers_5_1.Instance = null;
			Speakers_7_1.Instance = null;
		}
		#endregion

		public void TestDelayedEvent()
		{
		}
	}
}
