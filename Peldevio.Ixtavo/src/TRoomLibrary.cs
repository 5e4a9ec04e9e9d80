using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.DataStore;

namespace Peldevio.Ixtavo
{
	// TRoomLibrary is a singleton class; the room templates kept in the data folder, one
	// XML file per room, keyed by room name (the name of the room's product)

	public sealed class TRoomLibrary
	{
		// member variables
		private static volatile TRoomLibrary m_Instance = null;
		private static object syncObject = new object();
		private Hashtable m_Rooms;
		private string m_RoomsDirectory;

		// constructor - Singleton so therefore private
		private TRoomLibrary()
		{
			m_Rooms = new Hashtable();

			// set directory for Rooms; FullPath ends in a separator
			m_RoomsDirectory = TDataStore.Instance.FullPath + @"Rooms\";

			// create rooms directory if it does not exist
			System.IO.Directory.CreateDirectory(m_RoomsDirectory);

			// load all known rooms
			LoadRooms();
		}


		// Property - returns instance of this singleton class
		public static TRoomLibrary Instance
		{
			get
			{
				// lock and create instance if this is first call
				if (m_Instance == null) 
				{
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TRoomLibrary();
						}
					}
				}

				// return instance
				return m_Instance;
			}
		}


		// method to load all known rooms; an unreadable file, or a second file with the same room
		// name, is skipped
		private void LoadRooms()
		{
			string [] Rooms = System.IO.Directory.GetFiles(m_RoomsDirectory, "*.xml");

			foreach (string Room in Rooms)
			{
				try
				{
					using (System.IO.FileStream roomStream = new FileStream(Room, FileMode.Open, FileAccess.Read))
					{
						TRoom room = this.DeserializeRoom(roomStream);
						m_Rooms.Add(room.RoomName, room);
					}
				}
				catch {}
			}
		}


		/// <summary>
		/// Returns a new copy of the room template named by the product, or null when there is
		/// none. Each call gives a separate room, so a template can be placed more than once.
		/// </summary>
		public TRoom GetRoom(TProductDetails product)
		{
			if (!m_Rooms.ContainsKey(product.ProductName))
				return null;

			using (MemoryStream stream = new MemoryStream())
			{
				this.SerializeRoom((TRoom)m_Rooms[product.ProductName], stream);
				stream.Position = 0;
				return this.DeserializeRoom(stream);
			}
		}


		// method to add a room template, stored under its room name
		public void AddRoom(TRoom room)
		{
			// add to dictionary
			m_Rooms.Add(room.RoomName, room);

			// write to disk
			using (Stream stream = new FileStream(m_RoomsDirectory + room.RoomName + ".xml", FileMode.Create, FileAccess.Write))
			{
				this.SerializeRoom(room, stream);
			}
		}

		// method to remove a room template
		public void RemoveRoom(string roomName)
		{
			// only delete if it exists
			if (m_Rooms.ContainsKey(roomName))
			{
				m_Rooms.Remove(roomName);
				System.IO.File.Delete(m_RoomsDirectory + roomName + ".xml");
			}
		}

		private TRoom DeserializeRoom(Stream stream)
		{
			try
			{
				XmlSerializer deserializer = new XmlSerializer(typeof(TRoom));
				return (TRoom)deserializer.Deserialize(stream);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to deserialize room from stream", e);
			}
		}

		private void SerializeRoom(TRoom room, Stream stream)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(TRoom));
				serializer.Serialize(stream, room);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to serialize room " + room.RoomName, e);
			}
		}
	}
}
