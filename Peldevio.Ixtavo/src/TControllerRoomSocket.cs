// TControllerRoomSocket.cs
using System;

namespace Peldevio.Ixtavo
{
	[Serializable()]
	public class TControllerRoomSocket
	{
		/// <summary>
		/// A new socket starts enabled, with box and socket numbers 0 and no room name.
		/// </summary>
		private bool m_Enabled = true;
		private int m_RoomBoxNumber = 0;
		private int m_RoomSocketNumber = 0;
		private string m_RoomName = null;

		public bool Enabled 
		{
			get{return m_Enabled;}
			set{m_Enabled = value;}
		}

		public int RoomBoxNumber 
		{
			get{return m_RoomBoxNumber;}
			set{m_RoomBoxNumber = value;}
		}

		public int RoomSocketNumber 
		{
			get{return m_RoomSocketNumber;}
			set{m_RoomSocketNumber = value;}
		}
		
		public string RoomName 
		{
			get{return m_RoomName;}
			set{m_RoomName = value;}
		}

		public TControllerRoomSocket()
		{}

		/// <summary>
		/// Copies all four values into a new socket; they are ints, a bool and an immutable string,
		/// so the copy can be changed without affecting the original.
		/// </summary>
		public TControllerRoomSocket Clone()
		{
			TControllerRoomSocket rs = new TControllerRoomSocket();
			rs.RoomBoxNumber = this.RoomBoxNumber;
			rs.RoomName = this.RoomName;
			rs.RoomSocketNumber = this.RoomSocketNumber;
			rs.Enabled = this.Enabled;
			return rs;
		}
	}
}
