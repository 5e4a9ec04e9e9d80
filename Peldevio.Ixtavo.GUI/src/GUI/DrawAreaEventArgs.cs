/*
 * Event-argument classes that carry a room, a room with its image, a room control unit or a source
 * device. One also carries a right-click menu selection together with the source, unit and room it
 * applies to.
 */
namespace Peldevio.Ixtavo.GUI
{
	using System;
	
	public class TDrawAreaRoomEventArgs : EventArgs
	{
		public TRoom m_Room;
		public TDrawAreaRoomEventArgs(TRoom room)
		{
			m_Room = room;
		}
	}

	/// <summary>
	/// The room and image are set once in the constructor and exposed only through read-only
	/// properties. In the other classes, handlers can reassign the public fields.
	/// </summary>
	public class TDrawAreaRoomImageEventArgs : EventArgs
	{
		private System.Drawing.Image m_roomImage;
		private TRoom m_room;

		public TDrawAreaRoomImageEventArgs(TRoom room, System.Drawing.Image image)
		{
			m_roomImage = image;
			m_room = room;
		}

		public System.Drawing.Image RoomImage{get{return m_roomImage;}}
		public TRoom Room{get{return m_room;}}
	}

	public class TDrawAreaRcuEventArgs : EventArgs
	{
		public TRoomControlUnit m_RCU;
		public TDrawAreaRcuEventArgs(TRoomControlUnit rcu)
		{
			m_RCU = rcu;
		}
	}

	public class TDrawAreaSourceEventArgs : EventArgs
	{
		public TSourceDevice m_Source;
		public TDrawAreaSourceEventArgs(TSourceDevice product)
		{
			
			m_Source = product;
		}
	}

	public class TDrawAreaRightBtnSourceDeviceEventArgs : EventArgs
	{
		public TSourceDevice m_Source;
		public TDrawAreaRightBtnSourceDeviceEventArgs(TSourceDevice source)
		{
			
			m_Source = source;
		}
	}

	public class TDrawAreaRightBtnRoomEventArgs : EventArgs
	{
		public TRoom m_Room;
		public TSourceDevice m_Source;
		public TRoomControlUnit m_Rcu;
		public string m_MenuOption;
		/// <summary>
		/// The parameters come in the order source, rcu, room, menu option, not the field order.
		/// Any of them may be null, since nothing is checked.
		/// </summary>
		public TDrawAreaRightBtnRoomEventArgs(TSourceDevice source, TRoomControlUnit rcu, TRoom room, string mnuSelected)
		{
			m_Room = room;
			m_Source = source;
			m_Rcu = rcu;
			m_MenuOption = mnuSelected;
		}
	}
}
