/*
 * Reads a text room-definition file line by line and exposes what it finds through one lazily
 * created shared instance. A caller resets the state by assigning Complete, opens a file with
 * SetPath (which also reads the customer block), then calls GetNextRoom repeatedly; each call
 * fills the room fields and key-value pairs up to END_ROOM, and Complete turns true once nothing
 * follows. Every parsing loop matches a fixed-length prefix of each line against keywords through
 * GetLinePrefix. Each loop hands sub-blocks to helpers that read from the same StreamReader, so
 * each helper must consume exactly its own block. Sources, presets and groups build up across
 * rooms until the next reset.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{
	public class TRoomDefFileParser
	{
		/// <summary>
		/// Holds the single instance. Instance fills it on first access.
		/// </summary>
		private static TRoomDefFileParser m_Parser;
		/// <summary>
		/// Creates the parser on first read and returns that same object afterwards. The
		/// constructor is private, so this is the only way to get a parser.
		/// </summary>
		public static TRoomDefFileParser Instance
		{
			get
			{
				if (m_Parser == null)
				{
					m_Parser = new TRoomDefFileParser();
				}

				return m_Parser;
			}
		}

		/// <summary>
		/// Box and room numbers from the most recent INTE line, set by ExtractSocketData.
		/// </summary>
		private int m_roomNbr = 0;
		private int m_roomBoxNbr = 0;
		/// <summary>
		/// Highest box number seen so far. ExtractSocketData and CountRequiredSockets only ever
		/// raise it, and only the Complete setter puts it back to zero.
		/// </summary>
		private int m_NbrBoxes = 0;
		
		//Customer strings
		string m_InstName;
		string m_InstDescription;
		string m_CustName;
		string m_CustStreet;
		string m_CustCity;
		string m_CustRegion;
		string m_CustCode;
		string m_CustPhone;
		
		/// <summary>
		/// Kept so that CountRequiredSockets can reopen the same file with a second reader.
		/// </summary>
		string m_FilePath;
		string m_RoomName;
		string m_Controller;
		string m_DedicatedAmp;
		bool m_EndOfFile;
		bool m_MainRoom;
		bool m_rs232;
		int m_volLimit;
		/// <summary>
		/// A value type whose Modes list is a reference, so copies of a SourceDef share one list.
		/// CheckModes relies on this when it adds modes to a copy passed by value.
		/// </summary>
		public struct SourceDef
		{
			public string UserName;
			public int Input;
			public string DeviceType;
			public string ModelName;
			public string DefaultMode;
			public string Country;
			public ArrayList Modes;
		};

		/// <summary>
		/// As with SourceDef, copies share the Rooms list. This is why CreateGroups can add rooms
		/// through a foreach copy.
		/// </summary>
		public struct Group
		{
			public string Name;
			public ArrayList Rooms;
		};

		public struct PresetDef
		{
			public int Frequency;
			public string Name;
			public string Type;
		};

		/// <summary>
		/// The one reader that all parsing methods advance in turn. Its position after each helper
		/// decides which line the caller's loop sees next.
		/// </summary>
		StreamReader m_StreamReader;

		//KVPs
		TKeyValuePair m_pairSaverType = new TKeyValuePair();
		/// <summary>
		/// Each of these objects is created once with the parser and filled again whenever its
		/// keyword appears in a room.
		/// </summary>
		TKeyValuePair m_pairSaverTime = new TKeyValuePair();
		TKeyValuePair m_pairPowerOffDisplay = new TKeyValuePair();
		TKeyValuePair m_pairGlobalOffEnable = new TKeyValuePair();
		TKeyValuePair m_pairIREnable = new TKeyValuePair();
		TKeyValuePair m_pairBackLight = new TKeyValuePair();
		TKeyValuePair m_pairCommandTrapping = new TKeyValuePair();

		/// <summary>
		/// Cleared at the start of every GetNextRoom call, so it holds only the current room's
		/// pairs, including the numbered RCU serial and flag entries.
		/// </summary>
		ArrayList m_KeyValuePairs = new ArrayList();
		ArrayList m_Sources = new ArrayList();

		ArrayList m_MainRoomSources = new ArrayList();
		ArrayList m_Presets = new ArrayList();
		ArrayList m_Groups = new ArrayList();
		

		private TRoomDefFileParser()
		{
			m_EndOfFile = false;
		}


		/// <summary>
		/// Reading it tells whether the last GetNextRoom call reached the end of the file.
		/// </summary>
		public bool Complete
		{
			get
			{
				return m_EndOfFile;
			}
			// Assigning any value resets every parsed field, count and list, and stores that value
			// as the end-of-file flag. The reader and file path are left as they are, so this
			// belongs before SetPath when a new file is parsed.
			set
			{
				m_InstName = null;
				m_InstDescription = null;
				m_CustName = null;
				m_CustStreet = null;
				m_CustCity = null;
				m_CustRegion = null;
				m_CustCode = null;
				m_CustPhone = null;
				m_RoomName = null;
				m_Controller = null;
				m_DedicatedAmp = null;
				m_EndOfFile = value;
				m_MainRoom = false;
				m_roomNbr = 0;
				m_roomBoxNbr = 0;
				m_NbrBoxes = 0;
				m_rs232 = false;
				m_volLimit = -1;		// defaults to -1 to indicate not present in file
				m_KeyValuePairs.Clear();
				m_Sources.Clear();
				m_MainRoomSources.Clear();
				m_Presets.Clear();
				m_Groups.Clear();
			}
		}


		public String InstName
		{
			get
			{
				return m_InstName;
			}
		}

		public String CustName
		{
			get
			{
				return m_CustName;
			}
		}

		public String InstDescription
		{
			get
			{
				return m_InstDescription;
			}
		}

		public String Street
		{
			get
			{
				return m_CustStreet;
			}
		}

		public String City
		{
			get
			{
				return m_CustCity;
			}
		}

		public String Region
		{
			get
			{
				return m_CustRegion;
			}
		}

		public String Code
		{
			get
			{
				return m_CustCode;
			}
		}

		public String Phone
		{
			get
			{
				return m_CustPhone;
			}
		}
		
		public String RoomName
		{
			get
			{
				return m_RoomName;
			}
		}

		public bool MainRoom
		{
			get
			{
				return m_MainRoom;
			}
		}

		public int RoomNumber
		{
			get
			{
				return m_roomNbr;
			}
		}

		public int RoomBoxNumber
		{
			get
			{
				return m_roomBoxNbr;
			}
		}

		public int RoomBoxes
		{
			get
			{
				return m_NbrBoxes;
			}
		}

		public string Controller
		{
			get
			{
				return m_Controller;
			}
		}

		/// <summary>
		/// FormatText reads this field when it builds the controller name, so a value set here can
		/// be merged into an Intersekt controller name and then cleared.
		/// </summary>
		public string DedicatedAmp
		{
			get
			{
				return m_DedicatedAmp;
			}
			set
			{
				m_DedicatedAmp = value;
			}
		}

		/// <summary>
		/// Stays at -1 until a VOLU line parses. GetNextRoom does not reset it, so a room without
		/// that line reports the last value parsed since the Complete reset.
		/// </summary>
		public int VolLimit
		{
			get
			{
				return m_volLimit;
			}
		}

		/// <summary>
		/// True only when the current room has an RS23 line, because GetNextRoom sets it back to
		/// false before each room.
		/// </summary>
		public bool RS232
		{
			get
			{
				return m_rs232;
			}
		}

		public ArrayList KeyValuePairs
		{
			get
			{
				return m_KeyValuePairs;
			}
		}
		
		public ArrayList Sources
		{
			get
			{
				return m_Sources;
			}
		}

		public ArrayList MainRoomSourceView
		{
			get
			{
				return m_MainRoomSources;
			}
		}

		public ArrayList Presets
		{
			get
			{
				return m_Presets;
			}
		}

		public ArrayList Groups
		{
			get
			{
				return m_Groups;
			}
		}
		/// <summary>
		/// Opens the reader and consumes the whole customer block, so the first later GetNextRoom
		/// call starts on the line after COMPILE or END_CUS.
		/// </summary>
		public void SetPath(string path)
		{
			m_FilePath = path;
			m_StreamReader = new StreamReader(m_FilePath);
			ReadCustomerDetails();
		}

		/// <summary>
		/// Accepts a file only when its first line, trimmed, is exactly CUSTOMER. Any exception,
		/// such as a missing file or an empty one whose first ReadLine gives null, leaves the
		/// result false.
		/// </summary>
		public bool ValidFile(string filename)
		{
			bool ret = false;

			try
			{
				StreamReader reader = new StreamReader(filename);
				string line = reader.ReadLine().Trim();

				if (line == "CUSTOMER")
					ret = true;
			}
			catch {}

			return ret;
		}

		/// <summary>
		/// Closes the shared reader. Only CountRequiredSockets opens it again; otherwise SetPath
		/// must be called before any further parsing.
		/// </summary>
		public void CloseFile()
		{
			m_StreamReader.Close();
		}

		/// <summary>
		/// Matches the first two characters after the leading spaces, so for example NA and ID
		/// select the installation name and description. Lines with an unknown prefix are skipped.
		/// The ending COMPILE or END_CUS line has already been read when the loop exits.
		/// </summary>
		private void ReadCustomerDetails()
		{
			string currentLine = m_StreamReader.ReadLine();
			string line2Word = GetLinePrefix(currentLine, 2);

			// The loop stops on a line starting with COMPILE or END_CUS, or at the end of the file.
			while (currentLine != null && GetLinePrefix(currentLine, 7) != "COMPILE" && GetLinePrefix(currentLine, 7) != "END_CUS")
			{
				switch (line2Word)
				{
					// The NA value fills both the installation name and the customer name.
					case "NA":
						m_InstName = GetText(currentLine, 4);
						m_CustName = m_InstName;
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					case "ST":
						m_CustStreet = GetText(currentLine, 4);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					case "CI":
						m_CustCity = GetText(currentLine, 4);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					case "RE":
						m_CustRegion = GetText(currentLine, 4);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					case "CO":
						m_CustCode = GetText(currentLine, 4);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					case "PH":
						m_CustPhone = GetText(currentLine, 4);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					case "ID":
						m_InstDescription = GetText(currentLine, 4);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
					default:
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 2);
						break;
				}
			}
		}

		/// <summary>
		/// Returns everything after the first space of the trimmed line. For example, KEY TRUE
		/// gives TRUE. Callers compare this exactly against TRUE, so the check is case-sensitive.
		/// </summary>
		private string GetBool(string fullLine)
		{
			string line = fullLine.Trim();

			return line.Substring(line.IndexOf(" ") + 1);
		}

		/// <summary>
		/// Parses the last space-separated token as a base-10 integer. For example, INDEX 3 gives
		/// 3. A non-numeric token throws FormatException to the caller.
		/// </summary>
		private int GetInt(string fullLine)
		{
			string line = fullLine.Trim();

			line = line.Substring(line.LastIndexOf(" ") + 1);

			return (Convert.ToInt32(line, 10));
		}

		/*
		 *	line : full line to process
		 *	start : index of start of text to extract
		 * 
		 *	returns : string containing extracted text
		 */
		private string GetText(string line, int start)
		{
			// Skips the first space and the character after it (the opening quote), then drops the
			// last character (the closing quote). Trace: KEY "Lounge" has its space at index 3,
			// Substring(5) gives Lounge" and trimming the end gives Lounge.
			string tempLine = line.TrimStart(' ');
			int ind = tempLine.IndexOf(" ");

			// Returns null when there are too few characters after the space to hold a value.
			if (tempLine.Length >= ind+2)
			{
				tempLine = tempLine.Substring(ind + 2);
				return tempLine.Substring(0, tempLine.Length - 1);
			}

			return null;
		}

		/// <summary>
		/// Turns a device name from the file into the display name used for the controller and
		/// dedicated amplifier. It looks the name up in the Hashtable to get an index and then
		/// switches on that index.
		/// </summary>
		private string FormatText(string line, int start)
		{
			string formattedLine = null;
			Hashtable transSrcType = new Hashtable(46, 0.5f); 
		
			transSrcType.Add("KairnLineLevel", 0);
			transSrcType.Add("Intersekt8", 1);
			transSrcType.Add("Intersekt16", 2);
			transSrcType.Add("AV System Controller", 3);
			transSrcType.Add("KairnPhono", 4);
			transSrcType.Add("Intersekt 8 Kairn Line Level", 5);
			transSrcType.Add("Intersekt 8 Kairn Phono", 6);
			transSrcType.Add("Intersekt 16 Kairn Line Level", 7);
			transSrcType.Add("Intersekt 16 Kairn Phono", 8);
			transSrcType.Add("Intersekt 8 Kisto", 9);
			transSrcType.Add("Intersekt 16 Kisto", 10);
			transSrcType.Add("MajikLineLevel", 11);
			transSrcType.Add("MajikPhono", 12);
			transSrcType.Add("Loewe", 13);
			transSrcType.Add("ClassikK", 14);
			transSrcType.Add("Classik Movie", 15);
			transSrcType.Add("Classik Movie Di", 16);
			transSrcType.Add("Klimax Kontrol", 17);
			transSrcType.Add("Local Receiver", 18);
			transSrcType.Add("Room Amp", 19);
			transSrcType.Add("Direktor", 20);
			transSrcType.Add("Kisto", 21);
       
			// Takes the text from two characters past the first space at or after start, skipping
			// that space and the opening quote, then drops the closing quote.
			line = line.Substring(line.IndexOf(" ", start) + 2);
			line = line.Substring(0, line.Length-1);
           
			// A name missing from the table gives null, which no case matches, so it becomes
			// unknown.
			switch(transSrcType[line])
			{
				case 0:
					formattedLine = "KAIRN Line Level";
					break;
				case 1:
					// An Intersekt controller merges with a dedicated amplifier already parsed for
					// this room into one name and clears the amplifier. This only works when the
					// DEDI line comes before the CONT line. Example: DEDI "KairnLineLevel" then
					// CONT "Intersekt8" gives INTERSEKT8 KairnLineLevel and a null DedicatedAmp.
					switch (m_DedicatedAmp)
					{
						case "KAIRN Line Level":
							m_DedicatedAmp = null;
							formattedLine = "INTERSEKT8 KairnLineLevel";
							break;
						case "KAIRN Phono":
							m_DedicatedAmp = null;
							formattedLine = "INTERSEKT8 Kairn Phono";
							break;
						case "INTERSEKT8 Kisto":
							m_DedicatedAmp = null;
							formattedLine = "INTERSEKT8 Kisto";
							break;
						// Here the amplifier value is kept, and the controller gets the plain
						// Intersekt name.
						case "AV System Controller":
							formattedLine = "INTERSEKT 8";
							break; 
						default:
							formattedLine = "INTERSEKT 8";
							break;
					}
					break;
				case 2:
					switch (m_DedicatedAmp)
					{
						case "KAIRN Line Level":
							m_DedicatedAmp = null;
							formattedLine = "INTERSEKT16 KairnLineLevel";
							break;
						case "KAIRN Phono":
							m_DedicatedAmp = null;
							formattedLine = "INTERSEKT16 Kairn Phono";
							break;
						case "INTERSEKT16 Kisto":
							m_DedicatedAmp = null;
							formattedLine = "INTERSEKT16 Kisto";
							break;
						case "AV System Controller":
							formattedLine = "INTERSEKT 16";
							break;
						default:
							formattedLine = "INTERSEKT 16";
							break;
					}
					break;
				case 3:
					formattedLine = "AV 5103";
					break;
				case 4:
					formattedLine = "KAIRN Phono";
					break;
				case 5:
					formattedLine = "INTERSEKT8 KairnLineLevel";
					break;
				case 6:
					formattedLine = "INTERSEKT8 Kairn Phono";
					break;
				case 7:
					formattedLine = "INTERSEKT16 KairnLineLevel";
					break;
				case 8:
					formattedLine = "INTERSEKT16 Kairn Phono";
					break;
				case 9:
					formattedLine = "INTERSEKT8 Kisto";
					break;
				case 10:
					formattedLine = "INTERSEKT16 Kisto";
					break;
				case 11:
					formattedLine = "MAJIK Line Level";
					break;
				case 12:
					formattedLine = "MAJIK Phono";
					break;
				case 13:
					formattedLine = "LOEWE";
					break;
				case 14:
					formattedLine = "CLASSIK Music";
					break;
				case 15:
					formattedLine = "CLASSIK Movie";
					break;
				case 16:
					formattedLine = "CLASSIK Movie Di";
					break;
				case 17:
					formattedLine = "KLIMAX KONTROL";
					break;
				case 18:
					formattedLine = "LINE RECEIVER";
					break;
				case 19:
					formattedLine = "ROOM AMP";
					break;
				case 20:
					formattedLine = "DIREKTOR";
					break;
				case 21:
					formattedLine = "KISTO";
					break;
				default:
					formattedLine = "unknown";
					break;
			}

			return formattedLine;
		}

		/*
		 *	
		 *	Purpose: Checks word for exact match, to avoid substring duplication (e.g. SOURCE contains OURC)
		 *	
		 *	Params: fullLine : Line to process
		 *			length : Length of required string
		 *	
		 *	Returns: new line or null if not exact
		 */
		private string GetLinePrefix(string fullLine, int length)
		{
			// Returns null for a null line. A line shorter than length is returned whole after
			// trimming, which lets short keywords such as RCU or END_RCUS match even when a longer
			// length is asked for.
			string tempLine = null;

			if (fullLine != null)
			{
				tempLine = fullLine.TrimStart(' ');

				if (tempLine.Length >= length)
					tempLine = tempLine.Substring(0, length);
			}

			return tempLine;
		}

		/// <summary>
		/// Parses one room block, from the current reader position through END_ROOM. Each line is
		/// classified by its first four characters, looked up in transWord.
		/// </summary>
		public void GetNextRoom()
		{
			string currentLine = m_StreamReader.ReadLine();
			Hashtable transWord = new Hashtable(34, 0.5f);
			transWord.Add("ROOM", 0);	 //RoomName	
			transWord.Add("MAIN", 1);	 //MainRoom
			transWord.Add("INTE", 2);	 //ExtractSocket
			transWord.Add("DEDI", 3);	 //DedicatedAmp
			transWord.Add("RS23", 4);	 //RS232
			transWord.Add("VOLU", 5);	 //VolLimit
			transWord.Add("GROU", 6);	 //Add Room To Group
			transWord.Add("RCUS", 7);	 //Rcu Serial Num / Flags
			transWord.Add("SAVE", 8);	 //SaverType
			transWord.Add("TIME", 9);	 //SaverTime
			transWord.Add("POWE", 10);	 //PowerOffDisplay
			transWord.Add("GLOB", 11);	 //GlobalOffEnable
			transWord.Add("CONT", 12);	 //Controller
			transWord.Add("INPU", 13);	 //CreateSource
			transWord.Add("REMO", 14);	 //CreateMainRoomSourceView
			transWord.Add("END_", 15);	 //End
       
			// The first line is classified before the loop, and every case reads and classifies
			// the next line itself.
			string line2Word = GetLinePrefix(currentLine, 4);

			// Per-room state is reset here. Sources, presets, groups and the volume limit are not,
			// so they carry over from earlier rooms.
			m_KeyValuePairs.Clear();
			m_rs232 = false;			// defaults to false for Room files created before v3

			m_DedicatedAmp = null;		// SoftServer RoomDef files don't include this line 

			// The comparison is exact and untrimmed, so END_ROOM must sit at the start of its line
			// with nothing after it.
			while (currentLine != "END_ROOM")
			{
				// A prefix missing from transWord yields null and falls to default, which skips
				// the line.
				switch(transWord[line2Word])
				{
					case 0:
						m_RoomName = GetText(currentLine, 0);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 1:
						if (GetBool(currentLine) == "TRUE")
							m_MainRoom = true;
						else
							m_MainRoom = false;
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 2:
						ExtractSocketData(currentLine);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 3:
						// Must come before the CONT line for FormatText to merge an Intersekt
						// controller with this amplifier.
						m_DedicatedAmp = FormatText(currentLine, 10);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 4:
						m_rs232 = true;
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 5:
						// A value that does not convert to a 16-bit integer is ignored, and the
						// previous limit stays.
						string limit = GetText(currentLine, 4);
						try
						{
							m_volLimit = Convert.ToInt16(limit, 10);
						}
						catch {}
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 6:
						// The group names sit on the line after the GROU keyword, so that line is
						// read and handed over, and the following line becomes the next to
						// classify.
						CreateGroups(m_StreamReader.ReadLine());
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 7:
						// CreateRcu reads through END_RCUS itself, so the next ReadLine gets the
						// line after that block.
						CreateRcu();
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 8:
						m_pairSaverType.Key = "SaverType";
						m_pairSaverType.Value = GetText(currentLine, 6);
						m_KeyValuePairs.Add(m_pairSaverType);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 9:
						m_pairSaverTime.Key = "SaverTime";
						m_pairSaverTime.Value = GetText(currentLine, 5);
						m_KeyValuePairs.Add(m_pairSaverTime);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 10:
						m_pairPowerOffDisplay.Key = "PowerOffDisplay";
						m_pairPowerOffDisplay.Value = GetText(currentLine, 10);
						m_KeyValuePairs.Add(m_pairPowerOffDisplay);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 11:
						m_pairGlobalOffEnable.Key = "GlobalOffEnable";
						// The value is stored as the text of a bool. TRUE in the file gives True,
						// and anything else gives False.
						m_pairGlobalOffEnable.Value = (GetBool(currentLine) == "TRUE").ToString();
						m_KeyValuePairs.Add(m_pairGlobalOffEnable);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 12:
						m_Controller = FormatText(currentLine, 12);
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 13:
						// The source name comes from this line's quoted text. CreateSource then
						// reads the block through END_INPUT.
						CreateSource(GetText(currentLine, 6));
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					case 14:
						CreateMainRoomSourceView();
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					// END_ROOM ends the loop before the switch is reached, so this case only skips
					// other END_ lines.
					case 15:
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
					default:
						currentLine = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(currentLine, 4);
						break;
				}
			}

			// Reads the line after END_ROOM without using it. If nothing is left after it, the
			// file counts as complete.
			currentLine = m_StreamReader.ReadLine();

			if (m_StreamReader.Peek() == -1)
				m_EndOfFile = true;
		}

		/// <summary>
		/// Reads the RCU block that follows the RCUS line and adds numbered pairs. The counter
		/// starts at 1 and goes up after each flags line, giving SerialNumber1, Flags1,
		/// SerialNumber2, Flags2 and so on.
		/// </summary>
		private void CreateRcu()
		{
			TKeyValuePair kvp;
			int RcuKeyCount = 1;
			string line = m_StreamReader.ReadLine();
			// Each read takes the length of the keyword that comes next in the block's fixed order:
			// RCU, RCU_SERIAL, RCU_FLAGS, END_RCU, then the next RCU or END_RCUS.
			string line2Word = GetLinePrefix(line, 3);

			// Trace: RCU read with length 3 hits default, and the next read with length 10 gives
			// RCU_SERIAL. Length 9 then gives RCU_FLAGS and length 7 gives END_RCU, which hits
			// default. Length 10 then returns the short RCU or END_RCUS whole, so the loop repeats
			// or ends.
			while (line2Word != "END_RCUS")
			{
				switch (line2Word)
				{
					case "RCU_SERIAL":
						kvp = new TKeyValuePair();
						kvp.Key = "SerialNumber" + RcuKeyCount.ToString();
						kvp.Value = GetText(line, 10);
						m_KeyValuePairs.Add(kvp);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 9);
						break;
					case "RCU_FLAGS":
						CheckOptions(line, RcuKeyCount);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 7);
						RcuKeyCount++;
						break;
					default:
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 10);
						break;
				}
			}
		}

		/// <summary>
		/// Splits a quoted, comma-separated flags list and stores the entries joined by plus signs,
		/// leaving out WATCHDOG.
		/// </summary>
		private void CheckOptions(string line, int count)
		{
			ArrayList options = new ArrayList();

			// The keyword goes, so a single value is read as the last of a list.
			line = line.Trim();
			line = line.Substring(line.IndexOf(" "));

			int pos = line.IndexOf(",");
			TKeyValuePair kvp = new TKeyValuePair();
			string tempString;

			// Each pass takes the text between the leading space and the comma, minus the
			// character before the comma, then drops the leading quote. The rest of the line is
			// kept for the next pass. Trace for KEY "A", "B": the first pass yields A and leaves
			// "B".
			while (pos > -1)
			{
				tempString = line.Substring(line.IndexOf(" ") + 1, line.IndexOf(",") - line.IndexOf(" ") - 2);
				line = line.Substring(pos + 1);
				tempString = tempString.Substring(1, tempString.Length - 1);
				options.Add(tempString);
				pos = line.IndexOf(",");
			}

			// The final entry sits two characters in, after the space and opening quote, and stops
			// before the closing quote. So  "B" yields B.
			tempString = line.Substring(2, line.Length - 3);
			options.Add(tempString);			

			kvp.Key = "Flags" + count.ToString();
			string lineValue = null;

			// Example: A, WATCHDOG and B build A+B+, and the last plus is cut off below to give
			// A+B.
			foreach (string option in options)
			{
				if (option != "WATCHDOG")
				{
					lineValue += option;
					lineValue += "+";
				}
			}

			lineValue = lineValue.Substring(0, lineValue.Length - 1);
			kvp.Value = lineValue;

			m_KeyValuePairs.Add(kvp);
		}

		/// <summary>
		/// Builds one SourceDef from the lines up to END_INPUT and appends it to m_Sources. A
		/// missing line leaves its field at the struct default.
		/// </summary>
		private void CreateSource(string name)
		{
			SourceDef source = new SourceDef();
			source.UserName = name;
			source.Modes = new ArrayList();

			string line = m_StreamReader.ReadLine();
			string line2Word = GetLinePrefix(line, 4);

			// The comparison uses the trimmed line, so END_INPUT may be indented, unlike END_ROOM.
			while (line.Trim() != "END_INPUT")
			{
				switch (line2Word)
				{
					case "INDE":
						source.Input = GetInt(line);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case "DEVI":
						// Names the file marks as unsupported are turned into Error by
						// ValidateSourceType before they are stored.
						source.ModelName = ValidateSourceType(GetText(line, 7));
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case "DEFA":
						source.DefaultMode = GetText(line, 13);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case "MODE":
						CheckModes(source, line);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case "TYPE":
						source.DeviceType = GetText(line, 5);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case "PRES":
						// The count on this line says how many following lines CreatePresets
						// reads. The presets go into the shared list, not into this source.
						CreatePresets(GetInt(line));
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case "COUN":
						source.Country = GetText(line, 8);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					default:
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
				}
			}

			m_Sources.Add(source);
		}

		/// <summary>
		/// Collects the main-room source entries of a REMOTE block into m_MainRoomSources. Each
		/// END_ line inside the block closes one entry, and the loop ends at END_REMOTE.
		/// </summary>
		private void CreateMainRoomSourceView()
		{
			Hashtable transWord = new Hashtable(22, 0.5f);
			transWord.Add("INPU", 0);	 //Input	
			transWord.Add("DEVI", 1);	 //DeviceModel
			transWord.Add("DEFA", 2);	 //DefaultMode
			transWord.Add("MODE", 3);	 //Modes
			transWord.Add("TYPE", 4);	 //DeviceType
			transWord.Add("PRES", 5);	 //CreatePresets
			transWord.Add("COUN", 6);	 //Country
			transWord.Add("INDE", 7);	 //IndexLength
			transWord.Add("END_", 8);	 //End
			transWord.Add("AV_R", 9);

			// One struct is reused for every entry. Only its Modes list is replaced after an entry
			// is stored, so other fields keep their values until a new line overwrites them.
			SourceDef source = new SourceDef();
			source.Modes = new ArrayList();

			string line = m_StreamReader.ReadLine();
			string line2Word = GetLinePrefix(line, 4);

			while (line.Trim() != "END_REMOTE")
			{
				switch(transWord[line2Word])
				{
					case 0:
						source.UserName = GetText(line, 6);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 1:
						source.ModelName = ValidateSourceType(GetText(line, 7));
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 2:
						source.DefaultMode = GetText(line, 13);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 3:
						CheckModes(source, line);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 4:
						source.DeviceType = GetText(line, 13);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 5:
						CreatePresets(GetInt(line));
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 6:
						source.Country = GetText(line, 8);
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					// The INDE line is skipped here, unlike in CreateSource, so main-room entries
					// keep the default input.
					case 7:
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 8:
						// Adding stores a copy of the struct that keeps the current Modes list.
						// The new list stops the next entry's modes from being added to the stored
						// one. The second ReadLine skips the line after the END_ line without
						// looking at it.
						m_MainRoomSources.Add(source);
						source.Modes = new ArrayList();
						line = m_StreamReader.ReadLine();
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					case 9:
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
					default:
						line = m_StreamReader.ReadLine();
						line2Word = GetLinePrefix(line, 4);
						break;
				}
			}
		}

		/// <summary>
		/// Maps a few device names from the file to the names the rest of the program uses. Two
		/// become Error, tuner names lose their suffix, IntersektPhono becomes Phono, and any other
		/// name passes through unchanged.
		/// </summary>
		private string ValidateSourceType(string name)
		{
			string newName = name;

			switch (name)
			{
				case "Classik Movie System":
					newName = "Error";
					break;
				case "Loewe Tuner":
					newName = "Loewe";
					break;
				case "Pekin Tuner":
					newName = "Pekin";
					break;
				case "ClassikK CD":
					newName = "Error";
					break;
				case "Sondek CD12":
				case "Loewe CD":
				default:
					break;
				case "IntersektPhono":
					newName = "Phono";
					break;
			}
			
			return newName;
		}

		/// <summary>
		/// Uses the same quoted-list parsing as CheckOptions. Trace for KEY "CD", "DVD": CD is
		/// added in the loop, and DVD is taken from the remaining  "DVD". Changes reach the caller
		/// because Modes is a shared reference.
		/// </summary>
		private void CheckModes(SourceDef source, string line)
		{
			// The keyword goes, so a single value is read as the last of a list.
			line = line.Trim();
			line = line.Substring(line.IndexOf(" "));

			int pos = line.IndexOf(",");
			string tempString;

			while (pos > -1)
			{
				tempString = line.Substring(line.IndexOf(" ") + 1, line.IndexOf(",") - line.IndexOf(" ") - 2);
				line = line.Substring(pos + 1);
				tempString = tempString.Substring(1, tempString.Length - 1);
				source.Modes.Add(tempString);
				pos = line.IndexOf(",");
			}

			tempString = line.Substring(2, line.Length - 3);
			source.Modes.Add(tempString);			
		}

		/// <summary>
		/// Reads exactly count lines. A line that fails to parse still uses up its read, so the
		/// next preset starts on the right line.
		/// </summary>
		private void CreatePresets(int count)
		{
			for (int index = 0; index < count; index++)
			{
				try
				{
					PresetDef preset;
					// Drops the first two characters after trimming. The frequency is the text
					// before the character just ahead of the first comma. The name sits between
					// the first and last characters of the next field, and the type is everything
					// after the second comma.
					string tempLine = m_StreamReader.ReadLine().Trim();
					tempLine = tempLine.Substring(2).Trim();

					preset.Frequency = Convert.ToInt32(tempLine.Substring(0, tempLine.IndexOf(",") - 1), 10);
					tempLine = tempLine.Substring(tempLine.IndexOf(",") + 1).Trim();

					int Length = tempLine.IndexOf(",");

					preset.Name = tempLine.Substring(1, Length - 2);
					preset.Type = tempLine.Substring(Length + 1);

					m_Presets.Add(preset);
				}
				catch (Exception)
				{
					// A bad line shows a message box and is left out, and parsing goes on.
					MessageBox.Show("Failed to create preset - skipping");
				}
			}
		}

		/// <summary>
		/// Adds the current room name to each group named on the line, creating any group not yet
		/// in m_Groups. The ROOM line must come before GROU, or the previous room's name is used.
		/// </summary>
		private void CreateGroups(string line)
		{
			bool bFound = false;
			// The last character of the line is dropped before splitting, and each comma-separated
			// piece is trimmed of its spaces and quotes, so a group name may hold a space.
			line = line.Substring(0, line.Length - 1);
			foreach (string index in line.Split(','))
			{
				bFound = false;
				foreach (Group group in m_Groups)
				{
					if (group.Name == index.Trim().Trim('"'))
					{
						// group is a copy of the struct, but Rooms refers to the same list stored
						// in m_Groups, so the room is recorded there.
						group.Rooms.Add(m_RoomName);
						bFound = true;
						break;
					}
				}

				if (! bFound)
				{
					Group newGroup = new Group();
					newGroup.Rooms = new ArrayList();
					newGroup.Name = index.Trim().Trim('"');
					newGroup.Rooms.Add(m_RoomName);					
					m_Groups.Add(newGroup);
				}
			}
		}

		/// <summary>
		/// Reads the box number from the part of the line before the first comma, and the room
		/// number from the last token of the whole line, which comes after the comma.
		/// </summary>
		private void ExtractSocketData(string fullLine)
		{
			// Extract the ROOM Box Nbr.
			string line = GetText(fullLine.Substring(0, fullLine.IndexOf(",")), 0);
			m_roomBoxNbr = GetInt(line);

			line = GetText(fullLine, fullLine.IndexOf(",", 0));
			m_roomNbr = GetInt(line);

			// Keeps m_NbrBoxes at the highest box number among the rooms parsed so far.
			if (m_roomBoxNbr > m_NbrBoxes)
				m_NbrBoxes = m_roomBoxNbr;
		}

		/// <summary>
		/// Rereads the whole file with a second reader to raise m_NbrBoxes to the highest box
		/// number on any INTERFACE_POSITION line. It then reopens the shared reader and advances it
		/// to just past the first END_ROOM line.
		/// </summary>
		public void CountRequiredSockets( )
		{
			CloseFile();
			StreamReader sr = new StreamReader(m_FilePath);
			string currentLine = sr.ReadLine();

			// Peek is tested before each pass, so each line handled here was read on the previous
			// pass.
			while (sr.Peek() != -1)
			{
				currentLine = currentLine.TrimStart(' ');
				// Ensure enough characters in currentLine before substring
				if (currentLine.Length > 18 && currentLine.Substring(0, 18) == "INTERFACE_POSITION")
				{
					string line = GetText(currentLine.Substring(0, currentLine.IndexOf(",")), 0);

					if (GetInt(line) > m_NbrBoxes)
						m_NbrBoxes = GetInt(line);
				}
				currentLine = sr.ReadLine();
			}

			// The new reader replaces the closed one. The do-while below leaves the next line
			// after the first room as the following read.
			m_StreamReader = new StreamReader(m_FilePath);
			
			do
				currentLine = m_StreamReader.ReadLine();
			while (currentLine != "END_ROOM");
		}
	}
}
