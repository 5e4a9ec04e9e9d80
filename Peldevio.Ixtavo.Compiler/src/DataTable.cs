using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldevio.ApplicationBlocks.DataStore;

namespace Peldevio.Ixtavo.Compiler
{
	/// <summary>
	/// Encapsulates the concept of a table of data to be sent to a product
	/// </summary>
	[Serializable]
	public class TDataTable
	{
		private ArrayList m_TableEntries = new ArrayList();

		/// <summary>
		/// Gets the table entries for this Data Table
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(TTableEntry))]
		public System.Collections.ArrayList TableEntries
		{
			get 
			{ 
				return m_TableEntries; 
			}
		}

		private string    m_TableName;
		private int		 m_MaxBytesPerSRecordInternal = 16;

		/// <summary>
		/// Gets or sets the maximum bytes per S record
		/// </summary>
		public int MaxBytesPerSRecord
		{
			get 
			{ 
				return m_MaxBytesPerSRecordInternal; 
			}
			set 
			{ 
				m_MaxBytesPerSRecordInternal = value; 
			}
		}

		/// <summary>
		/// Primary constructor
		/// </summary>
		/// <param name="name"></param>
		public TDataTable (string name) 
		{
			m_TableName = name;
		}

		/// <summary>
		/// Secondary constructor
		/// </summary>
		public TDataTable () 
		{
		}

		/// <summary>
		/// Adds a table entry to this Data Table
		/// </summary>
		/// <param name="tableEntry"></param>
		public void AddEntry(TTableEntry tableEntry)
		{
			m_TableEntries.Add(tableEntry);
		}

		/// <summary>
		/// Gets a table entry from this Data Table
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public TTableEntry GetEntry(int index)
		{
			return (TTableEntry) m_TableEntries[index];
		}

		/// <summary>
		/// Compiles the Data Table without debug output
		/// </summary>
		/// <param name="startAddress"></param>
		/// <returns></returns>
		public ArrayList Compile(int startAddress)
		{
			return Compile(startAddress,false);
		}

		/// <summary>
		/// Compiles the Data Table
		/// </summary>
		/// <param name="startAddress"></param>
		/// <param name="debug"></param>
		/// <returns></returns>
		public ArrayList Compile(int startAddress, bool debug)
		{
			ArrayList retval = new ArrayList();

			int currentAddress = startAddress;

			int bytesInCurrentSRecord = 0;
			// The byte type wraps modulo 256, which the S-record checksum relies on.
			byte currentSum=0;

			string currentSRecord = "";

			XmlDocument doc = new XmlDocument();
			XmlElement elem;
			XmlAttribute attr;

			// Debug XML failures are only published, and only on NT platforms; compilation
			// continues without them.
			if(debug)
			{
				try
				{
					elem=doc.CreateElement(this.m_TableName);
					attr=doc.CreateAttribute("StartAddress");
					attr.Value= Convert.ToString(startAddress,16).ToUpper().PadLeft(4,'0');
					elem.Attributes.Append(attr);
					doc.AppendChild(elem);
				}
				catch(Exception e)
				{
					if(Environment.OSVersion.Platform == PlatformID.Win32NT) 
						ExceptionManager.Publish(e);
				}
			}

			for(int x=0;x<m_TableEntries.Count;x++)
			{
				TTableEntry currentTableEntry = this[x];
				if(debug)
				{
					try
					{
						XmlElement te=doc.CreateElement("TableEntry");
						XmlAttribute tenamea=doc.CreateAttribute("name");
						tenamea.Value=currentTableEntry.m_Name;
						XmlAttribute tedesca=doc.CreateAttribute("description");
						tedesca.Value=currentTableEntry.m_Description;
						XmlAttribute tesizea=doc.CreateAttribute("size");
						tesizea.Value=Convert.ToString(currentTableEntry.m_Size,16).ToUpper().PadLeft(2,'0');
						XmlAttribute tevaluea=doc.CreateAttribute("value");
						string temp="";
						for(int y=0;y<currentTableEntry.m_Values.Length;y++)
						{
							temp+=Convert.ToString(currentTableEntry.m_Values[y],16).ToUpper().PadLeft(2,'0');
						}
						tevaluea.Value=temp;
						te.Attributes.Append(tenamea);
						te.Attributes.Append(tedesca);
						te.Attributes.Append(tesizea);
						te.Attributes.Append(tevaluea);
						doc.FirstChild.AppendChild(te);
					}
					catch(Exception e)
					{
						if(Environment.OSVersion.Platform == PlatformID.Win32NT) 
							ExceptionManager.Publish(e);
					}
				}
				// Only the first m_Size bytes are emitted; m_Values must hold at least that many,
				// while the debug dump writes all of them.
				for(int y=0;y<currentTableEntry.m_Size;y++)
				{
					bytesInCurrentSRecord++;
					currentSum+=currentTableEntry.m_Values[y]; 
					currentSRecord+=Convert.ToString(currentTableEntry.m_Values[y],16).ToUpper().PadLeft(2,'0');
						
					
					if(bytesInCurrentSRecord >= this.MaxBytesPerSRecord)
					{
						string temp = CreateSRecord(currentAddress,currentSRecord,currentSum);
						if(debug)
						{					
							try
							{
								XmlElement se=doc.CreateElement("SRECORD");
								XmlAttribute sevaluea=doc.CreateAttribute("value");
								sevaluea.Value=temp;
								se.Attributes.Append(sevaluea);
								doc.FirstChild.AppendChild(se);
							}
							catch(Exception e)
							{
								if(Environment.OSVersion.Platform == PlatformID.Win32NT) 
									ExceptionManager.Publish(e);
							}
						}
						retval.Add(temp);
						currentAddress += bytesInCurrentSRecord;
						bytesInCurrentSRecord = 0;
						currentSum = 0;
						currentSRecord = "";
					}
				}			
			}

			// Flushes any remaining bytes as a shorter final record. An empty table yields no
			// records.
			if(bytesInCurrentSRecord != 0)
			{
				string temp = CreateSRecord(currentAddress,currentSRecord,currentSum);
				if(debug)
				{
					try
					{
						XmlElement se=doc.CreateElement("SRECORD");
						XmlAttribute sevaluea=doc.CreateAttribute("value");
						sevaluea.Value=temp;
						se.Attributes.Append(sevaluea);
						doc.FirstChild.AppendChild(se);
					}
					catch(Exception e)
					{
						if(Environment.OSVersion.Platform == PlatformID.Win32NT) 
							ExceptionManager.Publish(e);
					}
				}
				retval.Add(temp);
				currentAddress += bytesInCurrentSRecord;
				bytesInCurrentSRecord = 0;
				currentSum = 0;
				currentSRecord = "";
			}
			if(debug)
			{
				try
				{
					string realPath = TDataStore.Instance.FullPath;
					// The dump is written as <table name>.xml, so tables with the same name
					// overwrite each other.
					string debugDataPath = realPath + @"Debug\Tables\";
					Directory.CreateDirectory(debugDataPath);
					doc.Save(debugDataPath+m_TableName+".xml");
				}
				catch(Exception e)
				{
					if(Environment.OSVersion.Platform == PlatformID.Win32NT) 
						ExceptionManager.Publish(e);
				}
			}
			return retval;
		}

		/// <summary>
		/// Builds "S2", a count byte, a 24-bit address, the data and a checksum. The count covers
		/// the three address bytes, the data and the checksum byte, hence 4 plus the data length.
		/// </summary>
		private string CreateSRecord(int address, string datafield, byte currentSum)
		{
			string retval="S2";

			byte temp;
			temp=(byte)(4+datafield.Length/2);
			retval+=Convert.ToString(temp,16).ToUpper().PadLeft(2,'0');
			currentSum+=temp;

			// Only the low 24 bits of the address are encoded; higher bits are dropped by the byte
			// casts.
			byte addressUpper=(byte)(address>>16);
			byte addressMiddle=(byte)(address>>8);
			byte addressLower=(byte)(address>>0);
			retval+=Convert.ToString(addressUpper,16).ToUpper().PadLeft(2,'0');
			retval+=Convert.ToString(addressMiddle,16).ToUpper().PadLeft(2,'0');
			retval+=Convert.ToString(addressLower,16).ToUpper().PadLeft(2,'0');
			currentSum+=addressUpper;
			currentSum+=addressMiddle;
			currentSum+=addressLower;

			retval+=datafield;

			// One's complement of the low byte of the sum of the count, address and data bytes.
			// For example, a sum of 0x2A gives a checksum of 0xD5.
			byte cksm=0xFF;
			cksm-=currentSum;
			retval+=Convert.ToString(cksm,16).ToUpper().PadLeft(2,'0');
			return retval;
		}

		/// <summary>
		/// Gets or sets the table entries by index
		/// </summary>
		public TTableEntry this[int index]
		{
			get
			{
				return (TTableEntry)this.m_TableEntries[index];
			}
			set
			{
				this.m_TableEntries[index] = value;
			}
		}
	}

	/// <summary>
	/// Encapsulates the concept of a single entry in a Data Table
	/// </summary>
	public class TTableEntry 
	{
		private string m_NameInternal;

		/// <summary>
		/// Gets or sets this object's name
		/// </summary>
		public string m_Name
		{
			get
			{
				return m_NameInternal;
			}
			set
			{
				m_NameInternal = value;
			}
		}

		private string m_DescriptionInternal;

		/// <summary>
		/// Gets or sets this object's description
		/// </summary>
		public string m_Description
		{
			get
			{
				return m_DescriptionInternal;
			}
			set
			{
				m_DescriptionInternal = value;
			}
		}

		private int m_SizeInternal;

		/// <summary>
		/// Gets or sets the size of this object in bytes
		/// </summary>
		public int m_Size
		{
			get
			{
				return m_SizeInternal;
			}
			set
			{
				m_SizeInternal = value;
			}
		}

		private byte [] m_ValuesInternal;

		/// <summary>
		/// Gets or sets the data to be stored in this object
		/// </summary>
		public byte [] m_Values
		{
			get
			{
				return m_ValuesInternal;
			}
			set
			{
				m_ValuesInternal = value;
			}
		}

		/// <summary>
		/// Constructs a data entry
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="size"></param>
		/// <param name="values"></param>
		public TTableEntry(
			string name,
			string description,
			int size,
			byte []values
			)
		{
			this.m_Name = name;
			this.m_Description = description;
			this.m_Size = size;
			this.m_Values = values;
		}
	}
}
