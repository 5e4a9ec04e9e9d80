using System;
using System.Collections;
using System.IO;
using Peldevio.ApplicationBlocks.DataStore;

namespace Peldevio.Ixtavo.Compiler
{
	/// <summary>
	/// Provides access to the compiler in a manner suitable for its use in Ixtavo
	/// </summary>
	public class TCompiler
	{
		private Hashtable m_MapTable = new Hashtable();

		private string    m_MapFilenameInternal  = @"MAPFILE.txt";

		/// <summary>
		/// Gets or sets the filename to be used for the map file
		/// </summary>
		public string MapFilename
		{
			get 
			{ 
				return m_MapFilenameInternal; 
			}
			set 
			{ 
				m_MapFilenameInternal = value; 
			}
		}

		private string    m_RCUSoftwareFilenameInternal = @"IXTAVO.U20";

		/// <summary>
		/// Gets or sets the filename to be used for the RCU software file
		/// </summary>
		public string RCUSoftwareFilename
		{
			get 
			{ 
				return m_RCUSoftwareFilenameInternal; 
			}
			set 
			{ 
				m_RCUSoftwareFilenameInternal = value; 
			}
		}

		private string    m_RCURCCodesFilenameInternal  = @"RCCODE.DAT";

		/// <summary>
		/// Gets or sets the filename to be used for the RCU RC codes file
		/// </summary>
		public string RCURCCodesFilename
		{
			get 
			{ 
				return m_RCURCCodesFilenameInternal; 
			}
			set 
			{ 
				m_RCURCCodesFilenameInternal = value; 
			}
		}

		private string    m_RCUSoftwareVersion;

		/// <summary>
		/// Gets the RCU software version as specified in the map file
		/// </summary>
		public string RCUSoftwareVersion
		{
			get { return m_RCUSoftwareVersion; }
		}

		private string m_RCUVersionNumber = "not specified";

		/// <summary>
		/// Gets the RCU version string associated with the RCU software version
		/// </summary>
		public string RCUVersionNumber
		{
			get { return m_RCUVersionNumber; }
		}

		private static TCompiler m_InstanceInternal;

		/// <summary>
		/// Gets the singleton instance of the compiler
		/// </summary>
		public static TCompiler Instance
		{
			get
			{
				if (m_InstanceInternal == null)
				{
					m_InstanceInternal = new TCompiler();
				}
				return m_InstanceInternal;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected TCompiler () 
		{
			// The map file must be read first, because both version checks compare against the
			// VERSION value it sets.
			ReadMapFile();
			CheckRCUSoftwareFileVersion();
			CheckRCURCCodesFileVersion();
		}

		/// <summary>
		/// Checks that the RCU software file matches the version in the map file
		/// </summary>
		public void CheckRCUSoftwareFileVersion()
		{
			string realPath = TDataStore.Instance.FullPath;
			try
			{
				using(FileStream softwareFile = new FileStream(realPath + RCUSoftwareFilename, FileMode.Open, FileAccess.Read))
				{
					StreamReader file=new StreamReader(softwareFile);

					string buf = file.ReadLine();

					string firstWord = "";
					int index = 0;
					// An empty first line throws here, and a missing file or line throws before
					// it; the catch below reports either case as unreadable.
					char ch=buf[index++];
					while(index<buf.Length && ch!=' ')
					{
						firstWord+=ch;
						ch=buf[index++];
					}
					if(firstWord!="VERSION")			
					{
						throw new Exception("Invalid RCU Software file - "+RCUSoftwareFilename);
					}				

					string number = "";
					while(index<buf.Length && ch==' ')
					{ch=buf[index++];}				
					while(index<buf.Length && ch!=' ')
					{
						number+=ch;
						ch=buf[index++];
					}
					// The loop exits after reading the last character without appending it, so it
					// is added here unless it was a space.
					if(ch!=' ')
					{
						number+=ch;
					}
					if(number!=this.RCUSoftwareVersion)
					{
						throw new Exception("Incorrect version number - "+ RCUSoftwareFilename);
					}
				}
			}
			catch
			{
				throw new Exception("Unreadable RCU Software file - " + RCUSoftwareFilename);
			}
		}

		/// <summary>
		/// Reads the RCU code version from the RCU software file
		/// </summary>
		public void GetRCUCodeVersion()
		{
			String versionString = "";
			string realPath = TDataStore.Instance.FullPath;
			try
			{
				using(FileStream softwareFile = new FileStream(realPath + RCUSoftwareFilename, FileMode.Open, FileAccess.Read)) 
				{
					StreamReader file=new StreamReader(softwareFile);

					versionString = file.ReadLine();
					versionString = versionString.Substring(versionString.Length - 4);

					versionString = Convert.ToInt32(versionString, 16).ToString();
					// A value below 10 leaves fewer than two digits, so Insert gets a negative
					// index and throws.
					versionString = versionString.Insert(versionString.Length - 2, ".");

					this.m_RCUVersionNumber = versionString;
				}
			}
			catch
			{
				throw new Exception("Unreadable RCU Software file - " + RCUSoftwareFilename);
			}
		}

		/// <summary>
		/// Checks the file version
		/// </summary>
		public void CheckRCURCCodesFileVersion()
		{
			string realPath = TDataStore.Instance.FullPath;
			try
			{
				using(FileStream codesFile = new FileStream(realPath + RCURCCodesFilename, FileMode.Open, FileAccess.Read))
				{
					StreamReader file=new StreamReader(codesFile);

					string buf = file.ReadLine();

					string firstWord = "";
					int index = 0;
					char ch=buf[index++];
					while(index<buf.Length && ch!=' ')
					{
						firstWord+=ch;
						ch=buf[index++];
					}
					if(firstWord!=";VERSION")			
					{
						throw new Exception("Invalid RC Codes file - "+RCURCCodesFilename);
					}				

					string number = "";
					while(index<buf.Length && ch==' ')
					{ch=buf[index++];}				
					while(index<buf.Length && ch!=' ')
					{
						number+=ch;
						ch=buf[index++];
					}
					if(ch!=' ')
					{
						number+=ch;
					}
					if(number!=this.RCUSoftwareVersion)
					{
						throw new Exception("Incorrect version number - "+ RCURCCodesFilename);
					}
				}
			}
			catch
			{
				throw new Exception("Unreadable RC Codes file - " + RCURCCodesFilename);
			}
		}

		/// <summary>
		/// Reads the map file
		/// </summary>
		public void ReadMapFile()
		{
			// Cleared first so that rereading the file does not fail on duplicate keys.
			m_MapTable.Clear();
			string realPath = TDataStore.Instance.FullPath;
			try
			{
				using(FileStream mapFile = new FileStream(realPath+MapFilename, FileMode.Open, FileAccess.Read))
				{
					StreamReader file=new StreamReader(mapFile);

					string buf = file.ReadLine();
					while(buf != null)
					{
						string firstWord = "";
						int index = 0;
						char ch=buf[index++];
						while(index<buf.Length && ch!=' ')
						{
							firstWord+=ch;
							ch=buf[index++];
						}
										
						if(firstWord=="VERSION")
						{
							string num = "";
							while(index<buf.Length && ch==' ')
							{ch=buf[index++];}				
							while(index<buf.Length && ch!=' ')
							{
								num+=ch;
								ch=buf[index++];
							}
							if(ch!=' ')
							{
								num+=ch;
							}
							// A later VERSION line replaces an earlier one.
							m_RCUSoftwareVersion=num;
						}
						else
						{
							string num="";					
							while(index<buf.Length && ch==' ')
							{ch=buf[index++];}				
							while(index<buf.Length && ch!=' ')
							{
								num+=ch;
								ch=buf[index++];
							}
							// The loop exits after reading the last character without appending it,
							// so it is added here unless it was a space, as in the VERSION branch.
							if(ch!=' ')
							{
								num+=ch;
							}
							num=num.Substring(2,num.Length-2);
							int x = Convert.ToInt32(num,16);
							// A duplicate table name makes Add throw, which is reported as an
							// unreadable map file.
							m_MapTable.Add(firstWord,x);
						}
						buf = file.ReadLine();
					}
				}
			}
			catch
			{
				throw new Exception("Unreadable Map file - " + MapFilename);
			}
		}

		/// <summary>
		/// Gets a specific address in the RCU software map
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public int GetAddress(string tableName)
		{
			// An unknown name returns null from the Hashtable, so the cast throws
			// NullReferenceException.
			return (int)m_MapTable[tableName];
		}

		/// <summary>
		/// Gets the names of all the known sections within the RCU software
		/// </summary>
		/// <returns></returns>
		public ArrayList GetTableNames()
		{
			ArrayList retval = new ArrayList();
			foreach(string name in m_MapTable.Keys)
			{
				retval.Add(name);
			}
			return retval;
		}
	}
}
