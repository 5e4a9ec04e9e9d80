/*
 * Holds one preset: a name, cable and aerial frequencies with their bands, a DAB station id and
 * two preset types. Every property setter raises ChangeItemHandler, so a containing table learns
 * of each edit. The static arrays are parallel tables indexed by a band's position in PresetBand:
 * index 0 pairs BandFM with "FM", "MHz", 75500, 108500 and 1000, and index 1 pairs BandAM with
 * "AM", "kHz", 522, 1730 and 1.
 */
using System;
using System.Xml.Serialization;

using Peldevio.ApplicationBlocks.Containers;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TPreset.
	/// </summary>
	public class TPreset
	{
		#region Enums and static methods
		/// <summary>
		/// Each static getter builds a new array on every call, so a caller that writes into the
		/// returned array changes no other caller's copy; the order must stay in step with the
		/// PresetBand members.
		/// </summary>
		public static PresetBand[] PresetBands
		{
			get {return new PresetBand[]{PresetBand.BandFM, 
											PresetBand.BandAM};}
		}
		
		public static String[] FrequencyBand
		{
			get {return new String[]{"FM", "AM"};}
		}
		
		public static String[] FrequencyRange
		{
			get {return new String[] {"MHz", "kHz"};}
		}
	
		public static int[] FrequencyMin
		{
			get {return new int[] {75500, 522};}
		}
		
		public static int[] FrequencyMax
		{
			get {return new int[] {108500, 1730};}
		}

		public static int[] FrequencyMultiplier
		{
			get {return new int[] {1000, 1};}
		}

		public enum PresetBand
		{
			BandFM,
			BandAM
		}

		public enum PresetType
		{
			None,
			Cable,
			Aerial,
			CableAerial,
			Dab
		}

		#endregion

		#region data Members
		private	string		m_name;
		private int			m_cableFrequency;
		private int			m_aerialFrequency;
		private	string		m_dabStationID;
		private PresetBand	m_aerialBand;
		private	PresetBand	m_cableBand;
		private PresetType  m_validType;
		private PresetType  m_selectedType;
		#endregion

		#region Event methods

		/// <summary>
		/// Raised with this preset as the item and index 0, because a preset does not know its
		/// position in any collection.
		/// </summary>
		public event TCollectionWithEvents.ChangeItemDelegate ChangeItemHandler;

		#endregion

		#region Properties

		public string Name
		{
			get { return m_name; }
			set 
			{
				m_name = value;
				PresetHasChanged();
			}
		}

		public int CableFrequency
		{
			get { return m_cableFrequency; }
			set
			{
				m_cableFrequency = value;	
				PresetHasChanged();
			}
		}

		public int AerialFrequency
		{
			get { return m_aerialFrequency; }
			set 
			{
				m_aerialFrequency = value;
				PresetHasChanged();
			}
		}

		public string DabStationID
		{
			get {return m_dabStationID;}
			set 
			{
				m_dabStationID = value;
				PresetHasChanged();
			}
		}

		public PresetBand AerialBand
		{
			get {return m_aerialBand;}
			set 
			{
				m_aerialBand = value;
				PresetHasChanged();
			}
		}

		public PresetBand CableBand
		{
			get {return m_cableBand;}
			set 
			{
				m_cableBand = value;
				PresetHasChanged();
			}
		}

		public PresetType ValidType
		{
			get {return m_validType;}
			set 
			{
				m_validType = value;
				PresetHasChanged();
			}
		}

		public PresetType SelectedType
		{
			get {return m_selectedType;}
			set 
			{
				m_selectedType = value;
				PresetHasChanged();
			}
		}


		#endregion

		#region Constructors and dtor
		/// <summary>
		/// Fields keep their defaults: both types are None, both bands are BandFM, frequencies are
		/// 0 and strings are null.
		/// </summary>
		public TPreset()
		{
		}

		public TPreset(string name)
		{
			// No handler can be attached yet, so these setters raise no event.
			ValidType = PresetType.None;
			SelectedType = PresetType.None;
			Name = name;
		}
		#endregion

		#region Event methods


		private void PresetHasChanged()
		{
			if(ChangeItemHandler != null)
				ChangeItemHandler(this, new TCollectionWithEventsEventArgs(this, 0));
		}


		#endregion

		#region public methods

		/// <summary>
		/// The copy is built through the setters of a fresh preset that has no subscribers, so no
		/// event fires and the source's handlers are not carried over.
		/// </summary>
		public TPreset Clone()
		{
			TPreset newPreset = new TPreset();
			newPreset.AerialBand = AerialBand;
			newPreset.AerialFrequency = AerialFrequency;
			newPreset.CableBand = CableBand;
			newPreset.CableFrequency = CableFrequency;
			newPreset.DabStationID = DabStationID;
			newPreset.Name = Name;
			newPreset.SelectedType = SelectedType;
			newPreset.ValidType = ValidType;
			return newPreset;

		}

		#endregion
	}

}
